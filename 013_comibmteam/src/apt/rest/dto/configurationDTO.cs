/*
 * Describes a configurable element by id, name, description and implementation strings plus
 * key/value parameters. PlanMode2DTO and PlanModeDTO hold instances of it,
 * CreateIterationPlanResultDTO lists them as planTypes, and PlanEditorTabConfigurationDTO extends
 * it with a priority.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class ConfigurationDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // configurationDTO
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


        [DataMember(Name = "description", Order = 3)]
        public System.String Description
        {
            get;
            set;
        }


        [DataMember(Name = "implementation", Order = 4)]
        public System.String Implementation
        {
            get;
            set;
        }


        /// <summary>
        /// Each ParameterDTO is a key/value string pair, and duplicate keys are not rejected here.
        /// </summary>
        [DataMember(Name = "parameters", Order = 5)]
        public ParameterDTO[] Parameters
        {
            get;
            set;
        }


        /// <summary>
        /// Typed as a string rather than a Boolean, so the sender's text is kept as it arrived.
        /// </summary>
        [DataMember(Name = "deprecated", Order = 6)]
        public System.String Deprecated
        {
            get;
            set;
        }




	}
}
