/*
 * Wraps a string array of items in a UIItemDTO data contract. If the member is absent, Items is
 * left null rather than empty.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="UIItemCollectionDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class UIItemCollectionDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        [DataMemberAttribute(Name="items", Order=1)]
        public string[] Items
        {
            get; set;
        }
    }
}
