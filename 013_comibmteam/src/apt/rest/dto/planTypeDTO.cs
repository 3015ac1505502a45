/*
 * Describes a plan type as a UI item. It carries an id, a name, the plan modes and plan checks it
 * lists, a scheduler, a default plan mode and a deprecated marker, all as strings or string
 * arrays.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class PlanTypeDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // planTypeDTO
        [DataMember(Name = "id", Order = 1)]
        public System.String Id
        {
            get;
            set;
        }


        [DataMember(Name = "name", Order = 2)]
        public System.String Name
        {
            get;
            set;
        }


        [DataMember(Name = "planModes", Order = 3)]
        public System.String[] PlanModes
        {
            get;
            set;
        }


        [DataMember(Name = "planChecks", Order = 4)]
        public System.String[] PlanChecks
        {
            get;
            set;
        }


        [DataMember(Name = "scheduler", Order = 5)]
        public System.String Scheduler
        {
            get;
            set;
        }


        /// <summary>
        /// Nothing here checks that defaultPlanMode appears in planModes.
        /// </summary>
        [DataMember(Name = "defaultPlanMode", Order = 6)]
        public System.String DefaultPlanMode
        {
            get;
            set;
        }


        /// <summary>
        /// A string, like ConfigurationDTO.Deprecated, so its value is carried as text.
        /// </summary>
        [DataMember(Name = "deprecated", Order = 7)]
        public System.String Deprecated
        {
            get;
            set;
        }




	}
}
