using System;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.client
{
    public partial class FilesystemClient
    {
        /// <summary>
        /// Each line of the file at the state, in the component of the workspace, with the change
        /// set that last changed it.
        /// </summary>
        public LineBlameDTO[] GetBlame(ITeamRepository repository, String workspaceItemId, String componentItemId, String fileItemId, String fileItemStateId, IProgressMonitor monitor)
        {
            ParmsGetBlame parms = new ParmsGetBlame()
            {
                workspaceItemId = workspaceItemId,
                componentItemId = componentItemId,
                fileItemId = fileItemId,
                fileStateId = fileItemStateId
            };
            return GetFilesystemRestService(repository).getBlame(parms, monitor) ?? new LineBlameDTO[0];
        }
    }
}
