/*
 * Gives a workflow state an id string and an integer state group in a UIItemDTO data contract.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="WorkflowStateDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class WorkflowStateDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        /// <summary>
        /// This int defaults to 0 when the payload omits it.
        /// </summary>
        [DataMemberAttribute(Name="stateGroup", Order=1)]
        public int StateGroup
        {
            get; set;
        }
        [DataMemberAttribute(Name="id", Order=2)]
        public string Id
        {
            get; set;
        }
    }
}
