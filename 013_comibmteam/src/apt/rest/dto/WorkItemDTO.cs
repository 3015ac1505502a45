/*
 * Carries a work item as a UIItemDTO data contract. It holds attribute values as strings, nested
 * progress information, and the workflow, parent, type and project area as strings.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="WorkItemDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class WorkItemDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        [DataMemberAttribute(Name="attributeValues", Order=1)]
        public string[] AttributeValues
        {
            get; set;
        }
        /// <summary>
        /// This is the only nested object in the class, and it stays null when the payload omits
        /// progressInformation.
        /// </summary>
        [DataMemberAttribute(Name="progressInformation", Order=2)]
        public ProgressInformationDTO ProgressInformation
        {
            get; set;
        }
        [DataMemberAttribute(Name="workflow", Order=3)]
        public string Workflow
        {
            get; set;
        }
        /// <summary>
        /// Parent is a string, so child work items are not nested inside this DTO.
        /// </summary>
        [DataMemberAttribute(Name="parent", Order=4)]
        public string Parent
        {
            get; set;
        }
        [DataMemberAttribute(Name="workItemType", Order=5)]
        public string WorkItemType
        {
            get; set;
        }
        [DataMemberAttribute(Name="projectArea", Order=6)]
        public string ProjectArea
        {
            get; set;
        }
    }
}
