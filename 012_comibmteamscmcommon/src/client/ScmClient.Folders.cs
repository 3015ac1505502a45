using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.client
{
    public partial class ScmClient
    {
        /// <summary>
        /// The folder of the component in the workspace or stream, by its item id, with the items
        /// directly below it; a TeamRepositoryException when there is no such folder.
        /// </summary>
        public VersionableDTO GetFolderVersionableForId(ITeamRepository repository, String workspaceItemId, String componentItemId, String folderItemId, IProgressMonitor monitor)
        {
            return GetVersionableForId(repository, workspaceItemId, componentItemId, "Folder", folderItemId, monitor);
        }
    }
}
