using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The daemon calls of the sandbox explorer.
    /// </summary>
    public partial interface IFilesystemDaemonRestService
    {
        /// <summary>
        /// Moves the versionable (a file or folder of a share) under the folder of the component
        /// in the workspace, and in the sandbox.
        /// </summary>
        void postMoveInRepository(String sandboxPath, String repositoryUrl, String workspaceItemId, String sourceComponentItemId, String versionableItemId,
            String versionableItemType, String targetComponentItemId, String targetComponentName, String targetFolderItemId,
            ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler, ParmsOutOfSyncInstructions outOfSyncInstructions, IProgressMonitor monitor);

        /// <summary>
        /// Deletes the shared folders (sandbox paths) from their components in the workspace and
        /// from the sandbox.
        /// </summary>
        void postDeleteShares(String sandboxPath, String[] paths, IProgressMonitor monitor);

        /// <summary>
        /// Shares the folders (sandbox paths) in the component of the workspace, creating the
        /// workspace (from the seed) or the component when a name is given for them instead of an
        /// id, and adds the ignore rules.
        /// </summary>
        ShareResultDTO postShare(String sandboxPath, String repositoryUrl, String workspaceItemId, String newWorkspaceName, String seedWorkspaceItemId,
            String componentItemId, String newComponentName, String[] paths, ParmsJazzIgnoreRule[] ignoreRules, IProgressMonitor monitor);

        /// <summary>
        /// Stops sharing the folders (sandbox paths): their metadata is removed, the files stay.
        /// </summary>
        void postDisconnect(String sandboxPath, String[] paths, IProgressMonitor monitor);
    }
}
