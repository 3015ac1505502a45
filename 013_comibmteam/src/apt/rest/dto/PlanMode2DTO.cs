/*
 * Describes a plan mode as a serializable data contract. Its view, group, sort and bar settings
 * are plain strings, while its colours, filters and columns are arrays of nested contracts.
 * SharedPlanModeDTO extends it, so these ten members are written before the owner, scope and isOk
 * members declared there.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    /// <summary>
    /// Each wire name comes from the DataMember Name, so the C# property can be renamed without
    /// changing the payload. Changing a Name or an Order does change the format.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class PlanMode2DTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // planModeDTO2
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


        [DataMember(Name = "barMode", Order = 3)]
        public System.String BarMode
        {
            get;
            set;
        }


        [DataMember(Name = "viewMode", Order = 4)]
        public System.String ViewMode
        {
            get;
            set;
        }


        [DataMember(Name = "groupMode", Order = 5)]
        public System.String GroupMode
        {
            get;
            set;
        }


        [DataMember(Name = "sortMode", Order = 6)]
        public System.String SortMode
        {
            get;
            set;
        }


        [DataMember(Name = "colors", Order = 7)]
        public ColorizeDTO[] Colors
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


        [DataMember(Name = "columns", Order = 9)]
        public ColumnDescriptorDTO[] Columns
        {
            get;
            set;
        }


        [DataMember(Name = "checks", Order = 10)]
        public System.String[] Checks
        {
            get;
            set;
        }




	}
}
