using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The calls that the SCM daemon of a sandbox answers: what is loaded where, the state of
    /// its files, and the operations that change the sandbox together with its workspaces.
    /// </summary>
    [RestServiceName("com.ibm.team.filesystem.client.internal.rest.IFilesystemRestClient")]
    public partial interface IFilesystemDaemonRestService : ITeamModelledRestService
    {
        SyncViewDTO getSyncView(String sandboxPath, IProgressMonitor monitor);

        /// <summary>
        /// The properties of each path (relative to the sandbox), in order.
        /// </summary>
        ResourcePropertiesDTO[] getResourceProperties(String sandboxPath, String[] paths, bool computeFully, IProgressMonitor monitor);

        /// <summary>
        /// The paths of the sandbox that are ignored.
        /// </summary>
        String[] getIgnoredPaths(String sandboxPath, IProgressMonitor monitor);

        /// <summary>
        /// Rereads the paths from disk.
        /// </summary>
        void postRefresh(String sandboxPath, String[] paths, IProgressMonitor monitor);

        void postAddIgnoreRules(String sandboxPath, String repositoryUrl, String workspaceItemId, ParmsJazzIgnoreRule[] rules, IProgressMonitor monitor);

        void postRemoveIgnoreRules(String sandboxPath, String repositoryUrl, String workspaceItemId, ParmsJazzIgnoreRule[] rules, IProgressMonitor monitor);

        /// <summary>
        /// Checks the paths in: into the change set when one is named, else into the current
        /// change set of each component (a new one when there is none).
        /// </summary>
        CheckInResultDTO postCheckIn(String sandboxPath, String repositoryUrl, String workspaceItemId, String componentItemId, String changeSetItemId,
            String[] paths, String[] versionableItemIds, IProgressMonitor monitor);

        CreateResultDTO postCreateChangeSet(String sandboxPath, String repositoryUrl, String workspaceItemId, String componentItemId, String comment, IProgressMonitor monitor);

        void postChangeSetComments(ParmsSetChangeSetComment[] comments, IProgressMonitor monitor);

        DeliverResultDTO postDeliver(String sandboxPath, String[] changeSetItemIds, String repositoryUrl, String workspaceItemId,
            ParmsDeliverDilemmaHandler deliverDilemmaHandler, ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler,
            ParmsOutOfSyncInstructions outOfSyncInstructions, ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler,
            ParmsDeliveryRequiresHistoryReorderingDilemmaHandler deliveryRequiresHistoryReorderingDilemmaHandler, IProgressMonitor monitor);

        WorkspaceUpdateResultDTO postAccept(String sandboxPath, String[] changeSetItemIds, String[] baselineItemIds, String repositoryUrl, String workspaceItemId,
            ParmsWorkspaceUpdateDilemmaHandler workspaceUpdateDilemmaHandler, ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler,
            ParmsOutOfSyncInstructions outOfSyncInstructions, ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler, IProgressMonitor monitor);

        UndoLocalChangesResultDTO postUndoLocalChanges(String sandboxPath, ParmsUndoLocalChanges parms, IProgressMonitor monitor);

        UndoCheckedInChangesResultDTO postUndoCheckedInChanges(String sandboxPath, ParmsUndoCheckedInChanges parms, IProgressMonitor monitor);

        /// <summary>
        /// The shares of the sandbox that are out of sync with their workspaces.
        /// </summary>
        ShareDTO[] getOutOfSyncShares(String sandboxPath, IProgressMonitor monitor);

        VerifyInSyncResultDTO getVerifyInSync(String sandboxPath, String repositoryUrl, String workspaceItemId, String[] componentItemIds, bool singleStep, IProgressMonitor monitor);

        /// <summary>
        /// Loads the folders of the components (each "component|item|type|load as" entry; all of
        /// a component when only it is named), or what the load rule says.
        /// </summary>
        LoadResultDTO postLoad(String sandboxPath, String repositoryUrl, String workspaceItemId, String[] toLoad, String loadRuleFile, String loadRuleContent,
            String loadRuleComponentItemId, String loadRuleFileItemId, IProgressMonitor monitor);

        /// <summary>
        /// What postLoad with the same arguments would meet.
        /// </summary>
        LoadEvaluationDTO getLoadEvaluation(String sandboxPath, String repositoryUrl, String workspaceItemId, String[] toLoad, String loadRuleFile,
            String loadRuleComponentItemId, String loadRuleFileItemId, IProgressMonitor monitor);

        /// <summary>
        /// Makes the workspace the one whose changes the sandbox tracks.
        /// </summary>
        void postActivate(String sandboxPath, String repositoryUrl, String workspaceItemId, IProgressMonitor monitor);

        /// <summary>
        /// Opens the compare of the local file with a state of its item.
        /// </summary>
        void postShowLocalChangeCompare(com.ibm.team.filesystem.service.rest.ParmsShowLocalChangeCompare parms, IProgressMonitor monitor);

        /// <summary>
        /// Opens the merge of the conflict on the versionable.
        /// </summary>
        void postShowMerge(String sandboxPath, String versionableItemId, IProgressMonitor monitor);

        void postUnload(String sandboxPath, String repositoryUrl, String workspaceItemId, String[] componentItemIds, bool deleteContent, IProgressMonitor monitor);    }
}
