/*
 * Parameter wrapper for a blame request, with plain string fields for the workspace, component,
 * baseline, change set, file item and file state ids.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.rest
{
    public class ParmsGetBlame : IParameterWrapper
    {
        public string workspaceItemId;
        public string componentItemId;
        public string baselineItemId;
        public string changeSetItemId;
        public string fileItemId;
        public string fileStateId;
    }
}
