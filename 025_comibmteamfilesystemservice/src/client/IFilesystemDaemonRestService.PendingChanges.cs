using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.conflict;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The daemon's calls of the pending changes view: check-in, deliver, accept and the other
    /// updates of workspaces with their sandbox, conflicts, patches, locks and the descriptions
    /// of sync view nodes. Each operation's dilemma answers travel with it.
    /// </summary>
    public partial interface IFilesystemDaemonRestService
    {
        CheckInResultDTO postCheckInChanges(ParmsCheckInChanges parms, IProgressMonitor monitor);

        DeliverResultDTO postDeliverChanges(ParmsDeliverChanges parms, IProgressMonitor monitor);

        WorkspaceUpdateResultDTO postWorkspaceUpdate(ParmsWorkspaceUpdate parms, IProgressMonitor monitor);

        SuspendResultDTO postSuspendChangeSets(ParmsChangeSetsOperation parms, IProgressMonitor monitor);

        DiscardResultDTO postDiscardChangeSets(ParmsChangeSetsOperation parms, IProgressMonitor monitor);

        void postCompleteChangeSets(ParmsChangeSetsOperation parms, IProgressMonitor monitor);

        void postCurrentChangeSet(ParmsChangeSetsOperation parms, IProgressMonitor monitor);

        void postRelocateChanges(ParmsRelocateChanges parms, IProgressMonitor monitor);

        ResolveAutoMergeResultDTO postAutoResolve(ParmsResolveConflicts parms, IProgressMonitor monitor);

        ResolveAsMergedResultDTO postResolveAsMerged(ParmsResolveConflicts parms, IProgressMonitor monitor);

        /// <summary>
        /// Which of the conflicts need a parent folder to be resolved with the proposed versions.
        /// </summary>
        ResolveWithProposedEvaluationDTO postEvaluateResolveWithProposed(ParmsResolveConflicts parms, IProgressMonitor monitor);

        ResolveWithProposedResultDTO postResolveWithProposed(ParmsResolveWithProposed parms, IProgressMonitor monitor);

        MergePatchDTO postMergePatches(String sandboxPath, ParmsMergePatch parms, IProgressMonitor monitor);

        /// <summary>
        /// The locks on the files of the flow targets of the sandbox's workspaces.
        /// </summary>
        LockedResourcesDTO getLockedResources(String sandboxPath, IProgressMonitor monitor);

        DescriptionSyncDTO getSyncDescription(ParmsSyncDescription parms, IProgressMonitor monitor);

        SameOccurrencesSyncDTO getSyncSameOccurrences(ParmsSyncSameOccurrences parms, IProgressMonitor monitor);

        /// <summary>
        /// The baseline with its change sets that the active workspace has not got.
        /// </summary>
        BaselineSyncDTO getChangeSetsBaseline(ParmsChangeSetsBaseline parms, IProgressMonitor monitor);

        AssociateChangeRequestInfoDTO[] getAssociateChangeRequestInfo(ParmsAssociateChangeRequestInfo parms, IProgressMonitor monitor);

        /// <summary>
        /// Moves or renames the file or folder (paths below the sandbox) as a pending change.
        /// </summary>
        void postMove(String sandboxPath, String path, String newPath, IProgressMonitor monitor);

        /// <summary>
        /// Renames the root folder of the share of the component in the workspace.
        /// </summary>
        void postRenameShare(String sandboxPath, String repositoryUrl, String workspaceItemId, String componentItemId, String versionableItemId,
            String oldName, String newName, IProgressMonitor monitor);

        /// <summary>
        /// The repositories the daemon knows.
        /// </summary>
        TeamRepositoriesDTO getTeamRepositories(IProgressMonitor monitor);
    }
}
