/*
 * Describes a plan mode whose view, group provider, sort and bar settings are full
 * ConfigurationDTO objects, unlike PlanMode2DTO, where the matching members are strings. It also
 * carries a store string and a shared plan mode id, and it lists columns as plain strings.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    /// <summary>
    /// Derives from Value, not UIItemDTO, so it is unrelated to PlanMode2DTO and SharedPlanModeDTO
    /// in the type hierarchy, and a cast between them is not possible.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class PlanModeDTO : com.ibm.team.repository.dtos.Value
    {

        // planModeDTO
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


        [DataMember(Name = "store", Order = 3)]
        public System.String Store
        {
            get;
            set;
        }


        [DataMember(Name = "sharedPlanModeId", Order = 4)]
        public System.String SharedPlanModeId
        {
            get;
            set;
        }


        [DataMember(Name = "viewMode", Order = 5)]
        public ConfigurationDTO ViewMode
        {
            get;
            set;
        }


        /// <summary>
        /// The wire name is groupProvider, while PlanMode2DTO uses groupMode, so the two payloads
        /// differ here in name as well as in type.
        /// </summary>
        [DataMember(Name = "groupProvider", Order = 6)]
        public ConfigurationDTO GroupProvider
        {
            get;
            set;
        }


        [DataMember(Name = "sortMode", Order = 7)]
        public ConfigurationDTO SortMode
        {
            get;
            set;
        }


        [DataMember(Name = "filters", Order = 8)]
        public ConfigurationDTO[] Filters
        {
            get;
            set;
        }


        [DataMember(Name = "barMode", Order = 9)]
        public ConfigurationDTO BarMode
        {
            get;
            set;
        }


        [DataMember(Name = "colors", Order = 10)]
        public ColorizeDTO[] Colors
        {
            get;
            set;
        }


        [DataMember(Name = "columns", Order = 11)]
        public System.String[] Columns
        {
            get;
            set;
        }




	}
}
