/*
 * Describes a category as a UIItemDTO data contract with an id, a parent held as a string, and
 * archived and unassigned flags.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="CategoryItemDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class CategoryItemDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        [DataMemberAttribute(Name="categoryId", Order=1)]
        public string CategoryId
        {
            get; set;
        }
        /// <summary>
        /// Parent is a plain string rather than a nested CategoryItemDTO, so no category tree is
        /// nested in the payload.
        /// </summary>
        [DataMemberAttribute(Name="parent", Order=2)]
        public string Parent
        {
            get; set;
        }
        [DataMemberAttribute(Name="archived", Order=3)]
        public bool Archived
        {
            get; set;
        }
        [DataMemberAttribute(Name="unassigned", Order=4)]
        public bool Unassigned
        {
            get; set;
        }
    }
}
