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
        /// The file with the id in the component of the workspace or stream; null when it is not
        /// there.
        /// </summary>
        public VersionableDTO GetFileVersionableForId(ITeamRepository repository, String workspaceItemId, String componentItemId, String fileItemId, IProgressMonitor monitor)
        {
            ParmsGetVersionableChildren parms = new ParmsGetVersionableChildren()
            {
                contextItemNamespace = WORKSPACE_NAMESPACE,
                contextItemType = WORKSPACE_TYPE,
                contextItemId = workspaceItemId,
                componentItemId = componentItemId,
                versionableItemNamespaces = new String[] { FILE_ITEM_NAMESPACE },
                versionableItemTypes = new String[] { FILE_ITEM_TYPE },
                versionableItemIds = new String[] { fileItemId }
            };
            VersionableDTO[] versionables = GetScmRichClientRestService(repository).getVersionableChildren(parms, monitor);
            return versionables != null && versionables.Length > 0 ? versionables[0] : null;
        }
    }
}
