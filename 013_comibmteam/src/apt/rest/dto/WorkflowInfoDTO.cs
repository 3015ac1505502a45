/*
 * Describes a workflow as a UIItemDTO data contract: an id, string arrays of states, resolutions
 * and actions, and a start action string.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="WorkflowInfoDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class WorkflowInfoDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        [DataMemberAttribute(Name="id", Order=1)]
        public string Id
        {
            get; set;
        }
        [DataMemberAttribute(Name="states", Order=2)]
        public string[] States
        {
            get; set;
        }
        [DataMemberAttribute(Name="resolutions", Order=3)]
        public string[] Resolutions
        {
            get; set;
        }
        [DataMemberAttribute(Name="actions", Order=4)]
        public string[] Actions
        {
            get; set;
        }
        /// <summary>
        /// StartAction is a separate string. Nothing here checks it against the Actions array.
        /// </summary>
        [DataMemberAttribute(Name="startAction", Order=5)]
        public string StartAction
        {
            get; set;
        }
    }
}
