using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The daemon's calls about the history of files and components: change sets and baselines
    /// of a repository, the states of a file, and the compare of two states.
    /// </summary>
    public partial interface IFilesystemDaemonRestService
    {
        /// <summary>
        /// The change sets of the repository, described as the parameters' settings say.
        /// </summary>
        ChangeSetSyncDTO[] getChangeSets(ParmsGetChangeSets parms, IProgressMonitor monitor);

        GetBaselinesDTO getBaselines(ParmsGetBaselines parms, IProgressMonitor monitor);

        void postDeleteContent(ParmsDeleteContent parms, IProgressMonitor monitor);

        /// <summary>
        /// The path below the sandbox where the versionable of the component of the workspace is
        /// loaded; empty when it is not loaded there.
        /// </summary>
        String getShareablePath(String sandboxPath, String repositoryUrl, String workspaceItemId, String componentItemId,
            String versionableItemId, String versionableItemType, IProgressMonitor monitor);

        /// <summary>
        /// Replaces the file in the sandbox (where the component is loaded) by the state.
        /// </summary>
        LoadResultDTO postLoadFileState(String sandboxPath, String repositoryUrl, String componentItemId, String fileItemId, String fileItemStateId, IProgressMonitor monitor);

        /// <summary>
        /// Opens the compare of two states of an item.
        /// </summary>
        void postShowItemCompare(com.ibm.team.filesystem.service.rest.ParmsShowItemCompare parms, IProgressMonitor monitor);
    }
}
