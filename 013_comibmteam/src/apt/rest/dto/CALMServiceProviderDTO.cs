/*
 * Carries a service provider entry as a UIItemDTO data contract with a link type id, a link name,
 * a service document URL and two dialog flags. Each member is a plain auto-property with no
 * checks.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="CALMServiceProviderDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class CALMServiceProviderDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        [DataMemberAttribute(Name="linkTypeId", Order=1)]
        public string LinkTypeId
        {
            get; set;
        }
        [DataMemberAttribute(Name="linkName", Order=2)]
        public string LinkName
        {
            get; set;
        }
        [DataMemberAttribute(Name="serviceDocumentUrl", Order=3)]
        public string ServiceDocumentUrl
        {
            get; set;
        }
        /// <summary>
        /// Both dialog flags are bools, so a payload that omits them deserializes them as false.
        /// </summary>
        [DataMemberAttribute(Name="hasSelectionDialog", Order=4)]
        public bool HasSelectionDialog
        {
            get; set;
        }
        [DataMemberAttribute(Name="hasCreationDialog", Order=5)]
        public bool HasCreationDialog
        {
            get; set;
        }
    }
}
