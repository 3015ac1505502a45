/*
 * Refresh event payload naming a workspace and two arrays of component ids. The static TYPE string
 * identifies the event kind and is not part of any instance.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    public class AcceptQueueDTORefreshEvent : IParameterWrapper
    {
        public static string TYPE = "AcceptQueueDTORefreshEvent";
        public string workspaceId;
        public string[] componentIdsWithCurrentPatchChanges;
        public string[] componentIdsWithAcceptQueueChanges;
    }
}
