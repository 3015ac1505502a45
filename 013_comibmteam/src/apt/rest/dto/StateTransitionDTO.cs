/*
 * Records a transition as a UIItemDTO data contract, with the date held as a long and the work
 * item id as an int.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="StateTransitionDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class StateTransitionDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        /// <summary>
        /// The date is a raw long, and no conversion happens here.
        /// </summary>
        [DataMemberAttribute(Name="transitionDate", Order=1)]
        public long TransitionDate
        {
            get; set;
        }
        [DataMemberAttribute(Name="workItemId", Order=2)]
        public int WorkItemId
        {
            get; set;
        }
    }
}
