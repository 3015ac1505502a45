using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm;

namespace com.ibm.team.filesystem.service.@internal.rest
{
    /// <summary>
    /// The repository calls of the snapshot and change request commands of the pending changes
    /// and search views.
    /// </summary>
    public partial interface IFilesystemRestService
    {
        CreateBaselineSetResultDTO postCreateSnapshot(ParmsCreateSnapshot parms, IProgressMonitor monitor);

        void postDeleteSnapshot(String snapshotItemId, IProgressMonitor monitor);

        Workspace postPromoteSnapshot(String snapshotItemId, String workspaceItemId, IProgressMonitor monitor);

        void postRemoveChangeRequest(String changeSetItemId, String linkItemId, String targetUri, bool removeFromChangeSet, IProgressMonitor monitor);
    }
}
