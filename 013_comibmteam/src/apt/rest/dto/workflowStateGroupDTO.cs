/*
 * Describes a workflow state group as a UI item with its own id, a topLevelGroupId string and an
 * array of StateResolutionPairDTO entries.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class WorkflowStateGroupDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // workflowStateGroupDTO
        [DataMember(Name = "id", Order = 1)]
        public System.String Id
        {
            get;
            set;
        }


        /// <summary>
        /// The top-level group is referenced by an id string and not embedded, so the serializer
        /// does not follow it.
        /// </summary>
        [DataMember(Name = "topLevelGroupId", Order = 2)]
        public System.String TopLevelGroupId
        {
            get;
            set;
        }


        [DataMember(Name = "stateResolutionPairs", Order = 3)]
        public StateResolutionPairDTO[] StateResolutionPairs
        {
            get;
            set;
        }




	}
}
