/*
 * Event payload with a state string plus change set, workspace and component ids; the static TYPE
 * string gives the event name.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    public class NewChangeSetInSyncViewEvent : IParameterWrapper
    {
		public static string TYPE = "NewChangeSetInSyncViewEvent";
        public string state;
        public string changeSetId;
        public string workspaceId;
        public string componentId;

    }
}
