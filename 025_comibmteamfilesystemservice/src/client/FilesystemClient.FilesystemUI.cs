using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.internalimpl;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The calls that the pending changes view (027) makes besides those of
    /// FilesystemClient.PendingChanges.cs.
    /// </summary>
    public partial class FilesystemClient
    {
        public static bool IsFolder(com.ibm.team.filesystem.rest.client.conflict.ConflictedChangeDTO change) { return change != null && IsType(change.VersionableItemType, FOLDER_TYPE); }

        /// <summary>
        /// The snapshots of the workspace or stream, from its repository.
        /// </summary>
        public GetBaselineSetsDTO GetSnapshots(ParmsWorkspace parms, IProgressMonitor monitor)
        {
            return new GetBaselineSetsDTO { BaselineSets = GetService(GetRepository(parms.repositoryUrl)).getSnapshots(parms.workspaceItemId, monitor) };
        }

        /// <summary>
        /// The baselines of the component: those in the history of the workspace (at most max of
        /// them) when the parameters name one, else all of the repository.
        /// </summary>
        public GetBaselinesDTO GetBaselines(ParmsGetBaselines parms, IProgressMonitor monitor)
        {
            return GetService(GetRepository(parms.repositoryUrl)).getBaselines(parms, monitor);
        }

        public PendingPatchesDTO GetPendingPatches(String sandbox, ParmsPendingPatches parms, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).getPendingPatches(sandbox, parms, monitor);
        }

        public AcceptAsPatchDTO AcceptAsPatch(String sandbox, ParmsAcceptAsPatch parms, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postAcceptAsPatch(sandbox, parms, monitor);
        }

        public ResourcePropertiesDTO[] GetResourceProperties(String sandbox, String[] paths, bool computeFully, IProgressMonitor monitor)
        {
            return GetResourcePropertiesFromOSPaths(sandbox, paths, computeFully, monitor);
        }

        /// <summary>
        /// Links the change set of the repository to the change request.
        /// </summary>
        public void AddChangeRequest(String repositoryUrl, ParmsAddChangeRequest parms, IProgressMonitor monitor)
        {
            GetService(TeamRepositoryClient.DefaultInstance.GetTeamRepository(repositoryUrl)).postAddChangeRequest(parms, monitor);
        }
    }
}
