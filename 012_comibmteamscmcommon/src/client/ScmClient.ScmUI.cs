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
        /// The file with the id in the component of the workspace or stream; a
        /// TeamRepositoryException when it is not there.
        /// </summary>
        public VersionableDTO GetFileVersionableForId(ITeamRepository repository, String workspaceItemId, String componentItemId, String fileItemId, IProgressMonitor monitor)
        {
            return GetVersionableForId(repository, workspaceItemId, componentItemId, FILE_ITEM_TYPE, fileItemId, monitor);
        }

        /// <summary>
        /// The versionable of the file system type ("FileItem", "Folder") with the id in the
        /// component of the workspace or stream. The service answers an entry without a versionable
        /// for an id the component does not hold: that is a TeamRepositoryException here, as the
        /// callers (load as, the load wizard's folders) take the versionable as found or failed.
        /// </summary>
        private VersionableDTO GetVersionableForId(ITeamRepository repository, String workspaceItemId, String componentItemId, String versionableItemType, String versionableItemId, IProgressMonitor monitor)
        {
            ParmsGetVersionableChildren parms = new ParmsGetVersionableChildren()
            {
                contextItemNamespace = WORKSPACE_NAMESPACE,
                contextItemType = WORKSPACE_TYPE,
                contextItemId = workspaceItemId,
                componentItemId = componentItemId,
                versionableItemNamespaces = new String[] { FILE_ITEM_NAMESPACE },
                versionableItemTypes = new String[] { versionableItemType },
                versionableItemIds = new String[] { versionableItemId }
            };
            VersionableDTO[] versionables = GetScmRichClientRestService(repository).getVersionableChildren(parms, monitor);
            if (versionables == null || versionables.Length == 0 || versionables[0].Versionable == null)
            {
                throw new com.ibm.team.repository.TeamRepositoryException("No " + versionableItemType + " " + versionableItemId + " in component " + componentItemId);
            }
            return versionables[0];
        }
    }
}
