/*
 * Every operation here forwards to a REST service: sandbox operations go through
 * GetDaemonService(sandbox), and snapshot and change request operations go through GetService for
 * a repository. Paths the caller gives in file system form are converted with GetSandboxPath
 * before they are sent. Operations that take a parameter object first write the sandbox into its
 * sandboxPath, so the daemon gets the sandbox in the request body as well as choosing the service.
 * The static predicates sort change, local change and conflict DTOs by their VersionableItemType
 * string.
 */
using System;
using System.Linq;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.conflict;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The calls of the pending changes view and its operations: each goes to the daemon of the
    /// sandbox, or, for the snapshots and change set links, to the repository.
    /// </summary>
    public partial class FilesystemClient
    {
        /// <summary>
        /// IsType compares these type strings ordinally and ignoring case, so a reported type of
        /// "Folder" or "SYMBOLIC_LINK" still matches.
        /// </summary>
        public const string FILE_TYPE = "file";
        public const string FOLDER_TYPE = "folder";
        public const string SYMBOLIC_LINK_TYPE = "symbolic_link";

        /// <summary>
        /// Every predicate returns false for a null DTO; when the type is null or empty, only the
        /// IsFile overloads return true.
        /// </summary>
        public static bool IsFile(ChangeSyncDTO change) { return change != null && IsType(change.VersionableItemType, FILE_TYPE); }
        public static bool IsFile(LocalChangeSyncDTO change) { return change != null && IsType(change.VersionableItemType, FILE_TYPE); }
        public static bool IsFile(ConflictSyncDTO conflict) { return conflict != null && IsType(conflict.VersionableItemType, FILE_TYPE); }

        public static bool IsFolder(ChangeSyncDTO change) { return change != null && IsType(change.VersionableItemType, FOLDER_TYPE); }
        public static bool IsFolder(LocalChangeSyncDTO change) { return change != null && IsType(change.VersionableItemType, FOLDER_TYPE); }
        public static bool IsFolder(ConflictSyncDTO conflict) { return conflict != null && IsType(conflict.VersionableItemType, FOLDER_TYPE); }

        public static bool IsSymLink(ChangeSyncDTO change) { return change != null && IsType(change.VersionableItemType, SYMBOLIC_LINK_TYPE); }
        public static bool IsSymLink(LocalChangeSyncDTO change) { return change != null && IsType(change.VersionableItemType, SYMBOLIC_LINK_TYPE); }
        public static bool IsSymLink(ConflictSyncDTO conflict) { return conflict != null && IsType(conflict.VersionableItemType, SYMBOLIC_LINK_TYPE); }

        /// <summary>
        /// A symbolic link is neither a file nor a folder here: for the type "symbolic_link" both
        /// checks are false, so callers must test IsSymLink separately.
        /// </summary>
        public static bool IsFileOrFolder(ChangeSyncDTO change) { return IsFile(change) || IsFolder(change); }
        public static bool IsFileOrFolder(LocalChangeSyncDTO change) { return IsFile(change) || IsFolder(change); }
        public static bool IsFileOrFolder(ConflictSyncDTO conflict) { return IsFile(conflict) || IsFolder(conflict); }

        /// <summary>
        /// A versionable of no given type is a file, as the daemon reports files.
        /// </summary>
        private static bool IsType(String type, String expected)
        {
            // Example: a null type becomes "file", so with expected "folder" the result is false
            // and with expected "file" it is true; a type "FILE" against "file" is also true.
            return String.Equals(String.IsNullOrEmpty(type) ? FILE_TYPE : type, expected, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rereads the sandbox from disk and returns its sync view.
        /// </summary>
        public SyncViewDTO GetRefreshSyncView(String sandbox, IProgressMonitor monitor)
        {
            // Two units of work, one for each daemon call; the refresh runs first so that the sync
            // view read next reflects what is on disk.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 2);
            try
            {
                GetDaemonService(sandbox).postRefresh(sandbox, null, new SubProgressMonitor(monitor, 1));
                return GetDaemonService(sandbox).getSyncView(sandbox, new SubProgressMonitor(monitor, 1));
            }
            finally
            {
                // Runs on success and on an exception from either call, so the caller's monitor is
                // always finished.
                monitor.Done();
            }
        }

        /// <summary>
        /// Rereads the paths (in the file system) from disk.
        /// </summary>
        public void RefreshResources(String sandbox, String[] paths, IProgressMonitor monitor)
        {
            // Each file system path is converted relative to the same sandbox before sending;
            // unlike GetRefreshSyncView, which passes null for the path array, this sends only the
            // given paths, and a null array makes the LINQ Select throw.
            GetDaemonService(sandbox).postRefresh(sandbox, paths.Select(path => GetSandboxPath(sandbox, path, null)).ToArray(), monitor);
        }

        /// <summary>
        /// The properties of each path in the file system, in order.
        /// </summary>
        public ResourcePropertiesDTO[] GetResourcePropertiesFromOSPaths(String sandbox, String[] paths, bool computeFully, IProgressMonitor monitor)
        {
            // Paths are converted as in RefreshResources, keeping their order; computeFully is
            // passed to the daemon unchanged.
            return GetDaemonService(sandbox).getResourceProperties(sandbox, paths.Select(path => GetSandboxPath(sandbox, path, null)).ToArray(), computeFully, monitor);
        }

        /// <summary>
        /// Renames the file or folder in the sandbox (both paths in the file system), so that the
        /// rename becomes a pending change.
        /// </summary>
        public void Rename(String sandbox, String oldPath, String newPath, IProgressMonitor monitor)
        {
            // Both the old and the new path are converted relative to the same sandbox, so the
            // rename must stay within it.
            GetDaemonService(sandbox).postMove(sandbox, GetSandboxPath(sandbox, oldPath, null), GetSandboxPath(sandbox, newPath, null), monitor);
        }

        /// <summary>
        /// Renames the shared root folder of a component in its workspace, and in the sandbox.
        /// </summary>
        public void RenameInRepository(String sandbox, ResourcePropertiesDTO resource, String newName, String oldName, IProgressMonitor monitor)
        {
            // When the resource has no share, the repository URL, context and component are all
            // sent as null, and only the item id and the two names identify the rename.
            GetDaemonService(sandbox).postRenameShare(sandbox, resource.Share == null ? null : resource.Share.RepositoryURL,
                resource.Share == null ? null : resource.Share.ContextItemId, resource.Share == null ? null : resource.Share.ComponentItemId,
                resource.ItemId, oldName, newName, monitor);
        }

        public void SetChangeSetComment(String repositoryUrl, String changeSetItemId, String comment, IProgressMonitor monitor)
        {
            // Wraps the repository URL, change set id and comment into the parameter object and
            // hands it to the SetChangeSetComment overload that takes it.
            SetChangeSetComment(new ParmsSetChangeSetComment { changeSet = new ParmsChangeSet { repositoryUrl = repositoryUrl, changeSetItemId = changeSetItemId }, comment = comment }, monitor);
        }

        /// <summary>
        /// Read only: the sandbox selects the daemon and is also passed as the query argument.
        /// </summary>
        public LockedResourcesDTO GetLockedResources(String sandbox, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).getLockedResources(sandbox, monitor);
        }

        /// <summary>
        /// The parameter object goes to the daemon unchanged; unlike the operations below, its
        /// sandbox path is not set here.
        /// </summary>
        public MergePatchDTO MergePatches(String sandbox, ParmsMergePatch parms, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postMergePatches(sandbox, parms, monitor);
        }

        public CheckInResultDTO CheckIn(String sandbox, ParmsCheckInChanges parms, IProgressMonitor monitor)
        {
            // Overwrites any sandboxPath the caller set, and changes the caller's object; each
            // operation down to ResolveWithProposed follows the same pattern.
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postCheckInChanges(parms, monitor);
        }

        public DeliverResultDTO Deliver(String sandbox, ParmsDeliverChanges parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postDeliverChanges(parms, monitor);
        }

        public WorkspaceUpdateResultDTO UpdateWorkspaces(String sandbox, ParmsWorkspaceUpdate parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postWorkspaceUpdate(parms, monitor);
        }

        public SuspendResultDTO Suspend(String sandbox, ParmsChangeSetsOperation parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postSuspendChangeSets(parms, monitor);
        }

        public DiscardResultDTO Discard(String sandbox, ParmsChangeSetsOperation parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postDiscardChangeSets(parms, monitor);
        }

        /// <summary>
        /// Like SetCurrentChangeSet and Relocate, this returns no result to the caller.
        /// </summary>
        public void Complete(String sandbox, ParmsChangeSetsOperation parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            GetDaemonService(sandbox).postCompleteChangeSets(parms, monitor);
        }

        public void SetCurrentChangeSet(String sandbox, ParmsChangeSetsOperation parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            GetDaemonService(sandbox).postCurrentChangeSet(parms, monitor);
        }

        public void Relocate(String sandbox, ParmsRelocateChanges parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            GetDaemonService(sandbox).postRelocateChanges(parms, monitor);
        }

        public ResolveAutoMergeResultDTO AutoResolve(String sandbox, ParmsResolveConflicts parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postAutoResolve(parms, monitor);
        }

        public ResolveAsMergedResultDTO ResolveAsMerged(String sandbox, ParmsResolveConflicts parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postResolveAsMerged(parms, monitor);
        }

        /// <summary>
        /// Uses the same conflict parameters as AutoResolve and ResolveAsMerged but returns an
        /// evaluation DTO; ResolveWithProposed then takes its own parameter type.
        /// </summary>
        public ResolveWithProposedEvaluationDTO EvaluateResolveWithProposed(String sandbox, ParmsResolveConflicts parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postEvaluateResolveWithProposed(parms, monitor);
        }

        public ResolveWithProposedResultDTO ResolveWithProposed(String sandbox, ParmsResolveWithProposed parms, IProgressMonitor monitor)
        {
            parms.sandboxPath = sandbox;
            return GetDaemonService(sandbox).postResolveWithProposed(parms, monitor);
        }

        /// <summary>
        /// Snapshot calls go to the repository's service rather than a daemon, so they need no
        /// sandbox and the caller supplies the repository.
        /// </summary>
        public CreateBaselineSetResultDTO CreateSnapshot(ITeamRepository repository, ParmsCreateSnapshot parms, IProgressMonitor monitor)
        {
            return GetService(repository).postCreateSnapshot(parms, monitor);
        }

        public void DeleteSnapshot(ITeamRepository repository, String snapshotItemId, IProgressMonitor monitor)
        {
            GetService(repository).postDeleteSnapshot(snapshotItemId, monitor);
        }

        /// <summary>
        /// Makes the snapshot one of the workspace (or stream) and returns that workspace.
        /// </summary>
        public Workspace PromoteSnapshot(ITeamRepository repository, String snapshotItemId, String workspaceItemId, IProgressMonitor monitor)
        {
            // The promoted workspace is returned straight from the service.
            return GetService(repository).postPromoteSnapshot(snapshotItemId, workspaceItemId, monitor);
        }

        /// <summary>
        /// Removes the link of the change set to the change request (a link item, with its target).
        /// </summary>
        public void RemoveChangeRequest(String repositoryUrl, String changeSetItemId, String linkItemId, String targetUri, bool removeFromChangeSet, IProgressMonitor monitor)
        {
            // Unlike the snapshot calls, this takes only the URL and looks up the repository
            // itself through TeamRepositoryClient.
            ITeamRepository repository = com.ibm.team.repository.client.internalimpl.TeamRepositoryClient.DefaultInstance.GetTeamRepository(repositoryUrl);
            // The removeFromChangeSet flag and the link and target identifiers are passed to the
            // service unchanged.
            GetService(repository).postRemoveChangeRequest(changeSetItemId, linkItemId, targetUri, removeFromChangeSet, monitor);
        }
    }
}
