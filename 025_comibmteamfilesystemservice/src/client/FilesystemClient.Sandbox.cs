using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.service.fsdaemon;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The sandbox calls: answered by the SCM daemon that serves the sandbox, which is started
    /// on first use.
    /// </summary>
    public partial class FilesystemClient
    {
        /// <summary>
        /// The state of a file against its workspace and the workspace's flow target.
        /// </summary>
        public enum SyncStatus
        {
            IN_SYNC,
            OUTGOING,
            INCOMING,
            CONFLICT
        }

        /// <summary>
        /// What to load of a component: all of it (its root folder), some of its folders, or one
        /// folder or file loaded as another name.
        /// </summary>
        public class FoldersInComponent
        {
            public FoldersInComponent(String componentItemId, String rootFolderItemId, String componentName)
            {
                ComponentItemId = componentItemId;
                FolderItemIds = new[] { rootFolderItemId };
                Name = componentName;
            }

            public FoldersInComponent(String componentItemId, String[] folderItemIds)
            {
                ComponentItemId = componentItemId;
                FolderItemIds = folderItemIds;
            }

            public FoldersInComponent(String componentItemId, String itemId, String itemType, String loadAs)
            {
                ComponentItemId = componentItemId;
                FolderItemIds = new[] { itemId };
                ItemType = itemType;
                LoadAs = loadAs;
            }

            public String ComponentItemId { get; private set; }
            public String[] FolderItemIds { get; private set; }
            public String Name { get; private set; }
            /// <summary>"folder" or "file" when one item is loaded as LoadAs.</summary>
            public String ItemType { get; private set; }
            public String LoadAs { get; private set; }

            /// <summary>
            /// One "component|item|type|load as" entry for each item.
            /// </summary>
            internal IEnumerable<String> ToEntries()
            {
                return (FolderItemIds ?? new String[0]).Select(id => String.Join("|", ComponentItemId, id ?? "", ItemType ?? "folder", LoadAs ?? ""));
            }
        }

        private readonly Dictionary<String, FilesystemDaemon> daemons = new Dictionary<String, FilesystemDaemon>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The sandbox that the views show, null when none is set.
        /// </summary>
        public String CurrentSandbox { get; set; }

        /// <summary>
        /// The daemon's service for the sandbox, starting the daemon when none serves it.
        /// </summary>
        private IFilesystemDaemonRestService GetDaemonService(String sandbox)
        {
            if (String.IsNullOrEmpty(sandbox))
            {
                throw new ArgumentException("No sandbox");
            }
            FilesystemDaemon daemon;
            lock (daemons)
            {
                if (!daemons.TryGetValue(sandbox, out daemon) || !daemon.IsAttachedToARunningDaemon())
                {
                    daemon = new FilesystemDaemon(sandbox);
                    daemon.Start(new NullProgressMonitor());
                    daemons[sandbox] = daemon;
                }
            }
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo { RepositoryURI = daemon.ConnectionInfo.BaseURI.ToString() };
            CookieContainer cookies = new CookieContainer();
            return RepositoryRestInvocationProxy.CreateServerRestProxy<IFilesystemDaemonRestService>(new TeamRepository(info, null), repository => cookies);
        }

        /// <summary>
        /// Stops the daemons of the sandboxes.
        /// </summary>
        public void StopDaemons(IProgressMonitor monitor)
        {
            List<FilesystemDaemon> running;
            lock (daemons)
            {
                running = daemons.Values.ToList();
                daemons.Clear();
            }
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(running.Count, 1));
            try
            {
                foreach (FilesystemDaemon daemon in running)
                {
                    daemon.Stop(new SubProgressMonitor(monitor, 1));
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The sandbox (a folder holding the ".jazz5" metadata folder) that holds the path; null
        /// when the path is in none.
        /// </summary>
        public String GetCopyFileArea(String path)
        {
            return SandboxUtil.FindExistingSandboxInParentHieracrchy(path);
        }

        /// <summary>
        /// The path below the sandbox, with '/' separators and no leading one.
        /// </summary>
        public String GetRelativePath(String path, String sandbox)
        {
            String full = Path.GetFullPath(path);
            String root = Path.GetFullPath(sandbox).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                full = full.Substring(root.Length + 1);
            }
            else if (String.Equals(full, root, StringComparison.OrdinalIgnoreCase))
            {
                full = String.Empty;
            }
            return full.Replace('\\', '/').Trim('/');
        }

        /// <summary>
        /// The path below the sandbox of a path that is in it (relative paths stay as they are).
        /// </summary>
        public String GetSandboxPath(String sandbox, String path, IProgressMonitor monitor)
        {
            return Path.IsPathRooted(path) ? GetRelativePath(path, sandbox) : path.Replace('\\', '/').Trim('/');
        }

        /// <summary>
        /// The full path in the file system of a path below the sandbox.
        /// </summary>
        public String GetOSPath(String sandbox, String relativePath, IProgressMonitor monitor)
        {
            String relative = (relativePath ?? String.Empty).Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
            return Path.Combine(sandbox, relative);
        }

        public SyncViewDTO GetSyncView(String sandbox, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).getSyncView(sandbox, monitor);
        }

        public ResourcePropertiesDTO GetResourceProperties(String sandbox, String path, IProgressMonitor monitor)
        {
            return GetResourceProperties(sandbox, path, false, monitor);
        }

        public ResourcePropertiesDTO GetResourceProperties(String sandbox, String path, bool computeFully, IProgressMonitor monitor)
        {
            ResourcePropertiesDTO[] properties = GetDaemonService(sandbox).getResourceProperties(sandbox, new[] { GetSandboxPath(sandbox, path, null) }, computeFully, monitor);
            return properties == null || properties.Length == 0 ? null : properties[0];
        }

        public ResourcePropertiesDTO[] GetResourceProperties(String sandbox, String[] paths, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).getResourceProperties(sandbox, paths.Select(path => GetSandboxPath(sandbox, path, null)).ToArray(), false, monitor);
        }

        /// <summary>
        /// The paths of the sandbox (relative to it) that its ignore rules keep out.
        /// </summary>
        public String[] GetIgnoredPaths(String sandbox, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).getIgnoredPaths(sandbox, monitor);
        }

        /// <summary>
        /// Rereads the path (all of the sandbox when none is given) from disk.
        /// </summary>
        public void RefreshResource(String sandbox, String path, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postRefresh(sandbox, path == null ? null : new[] { GetSandboxPath(sandbox, path, null) }, monitor);
        }

        public void AddIgnorePatterns(String sandbox, String repositoryUrl, String workspaceItemId, ParmsJazzIgnoreRule[] rules, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postAddIgnoreRules(sandbox, repositoryUrl, workspaceItemId, rules, monitor);
        }

        public void RemoveIgnorePatterns(String sandbox, String repositoryUrl, String workspaceItemId, ParmsJazzIgnoreRule[] rules, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postRemoveIgnoreRules(sandbox, repositoryUrl, workspaceItemId, rules, monitor);
        }

        /// <summary>
        /// Whether a share of the current sandbox is out of sync; the names of their components.
        /// </summary>
        public bool AreThereOutofSyncWorkspaces(out List<String> outOfSyncComponentNames, IProgressMonitor monitor)
        {
            outOfSyncComponentNames = new List<String>();
            if (String.IsNullOrEmpty(CurrentSandbox))
            {
                monitor.Done();
                return false;
            }
            foreach (ShareDTO share in GetDaemonService(CurrentSandbox).getOutOfSyncShares(CurrentSandbox, monitor) ?? new ShareDTO[0])
            {
                outOfSyncComponentNames.Add(share.ComponentName);
            }
            return outOfSyncComponentNames.Count > 0;
        }

        /// <summary>
        /// The state of the path: from the sync view of the sandbox.
        /// </summary>
        public SyncStatus? GetSyncStatus(String sandbox, String path, IProgressMonitor monitor)
        {
            SyncViewDTO view = GetSyncView(sandbox, monitor);
            if (view == null)
            {
                return null;
            }
            SyncInfo info = SyncInfo.Compute(view, GetSandboxPath(sandbox, path, null));
            return info.Conflict ? SyncStatus.CONFLICT : info.Outgoing ? SyncStatus.OUTGOING : info.Incoming ? SyncStatus.INCOMING : SyncStatus.IN_SYNC;
        }

        /// <summary>
        /// The state the item had before the outgoing change of the current sandbox's sync view;
        /// false when it has no such change.
        /// </summary>
        public bool GetPreviousStateId(String itemId, out String previousStateId)
        {
            previousStateId = null;
            SyncViewDTO view = SyncCache.Instance.GetSyncView();
            ChangeSyncDTO change = SyncCache.AllOutgoingChanges(view).Select(c => c.Change).FirstOrDefault(c => c.VersionableItemId == itemId);
            if (change == null || String.IsNullOrEmpty(change.BeforeStateId))
            {
                return false;
            }
            previousStateId = change.BeforeStateId;
            return true;
        }

        /// <summary>
        /// Checks the file's changes in to the current change set of its component.
        /// </summary>
        public CheckInResultDTO CheckInChanges(String sandbox, String path, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postCheckIn(sandbox, null, null, null, null, new[] { GetSandboxPath(sandbox, path, null) }, null, monitor);
        }

        /// <summary>
        /// Checks the paths in to the change set (the current one when none is named). The rest of
        /// the parameters are those the daemon takes as given.
        /// </summary>
        public CheckInResultDTO CheckInShareables(String sandbox, String repositoryUrl, String changeSetItemId, String comment, String[] relativePaths,
            ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler, ParmsOutOfSyncInstructions outOfSyncInstructions, ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postCheckIn(sandbox, repositoryUrl, null, null, changeSetItemId, relativePaths, null, monitor);
        }

        public CheckInResultDTO CheckInVersionables(String sandbox, String repositoryUrl, String workspaceItemId, String componentItemId, String changeSetItemId, String comment,
            String[] versionableItemIds, ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler, ParmsOutOfSyncInstructions outOfSyncInstructions, IProgressMonitor monitor)
        {
            ParmsCheckInRequest request = new ParmsCheckInRequest { workspace = new ParmsWorkspace { repositoryUrl = repositoryUrl, workspaceItemId = workspaceItemId },
                componentItemId = componentItemId, changeSetItemId = changeSetItemId, comment = comment, versionableItemIds = versionableItemIds };
            return CheckIn(sandbox, new ParmsCheckInChanges { requests = new[] { request }, outOfSyncInstructions = outOfSyncInstructions }, monitor);
        }

        public CreateResultDTO CreateNewChangeSet(String sandbox, String repositoryUrl, String workspaceItemId, String componentItemId, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postCreateChangeSet(sandbox, repositoryUrl, workspaceItemId, componentItemId, null, monitor);
        }

        public void SetChangeSetComment(ParmsSetChangeSetComment[] comments, IProgressMonitor monitor)
        {
            GetDaemonService(CurrentSandbox).postChangeSetComments(comments, monitor);
        }

        public void SetChangeSetComment(ParmsSetChangeSetComment comment, IProgressMonitor monitor)
        {
            SetChangeSetComment(new[] { comment }, monitor);
        }

        /// <summary>
        /// Delivers the change sets of the outgoing files to the workspace's flow target.
        /// </summary>
        public DeliverResultDTO DeliverFiles(String sandbox, ParmsDeliverDilemmaHandler deliverDilemmaHandler, ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler,
            ParmsOutOfSyncInstructions outOfSyncInstructions, ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler,
            ParmsDeliveryRequiresHistoryReorderingDilemmaHandler deliveryRequiresHistoryReorderingDilemmaHandler, OutgoingFileSyncInformation[] files, IProgressMonitor monitor)
        {
            OutgoingFileSyncInformation first = files.FirstOrDefault();
            return GetDaemonService(sandbox).postDeliver(sandbox, files.Select(file => file.changesetId).Distinct().ToArray(),
                first == null ? null : first.sourceRepositoryURI, first == null ? null : first.sourceWorkspaceId,
                deliverDilemmaHandler, pendingChangesDilemmaHandler, outOfSyncInstructions, sandboxUpdateDilemmaHandler, deliveryRequiresHistoryReorderingDilemmaHandler, monitor);
        }

        public DeliverResultDTO DeliverFiles(String sandbox, OutgoingFileSyncInformation[] files, IProgressMonitor monitor)
        {
            return DeliverFiles(sandbox, null, null, null, null, null, files, monitor);
        }

        /// <summary>
        /// Accepts the change sets of the incoming files and the incoming baselines.
        /// </summary>
        public WorkspaceUpdateResultDTO AcceptFiles(String sandbox, IncomingFileSyncInformation[] files, IncomingBaselineInformation[] baselines,
            ParmsWorkspaceUpdateDilemmaHandler workspaceUpdateDilemmaHandler, ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler,
            ParmsOutOfSyncInstructions outOfSyncInstructions, ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler, IProgressMonitor monitor)
        {
            files = files ?? new IncomingFileSyncInformation[0];
            baselines = baselines ?? new IncomingBaselineInformation[0];
            WorkspaceSyncDTO workspace = files.Select(f => f.wkspSyncDTO).Concat(baselines.Select(b => b.wkspSyncDTO)).FirstOrDefault(w => w != null);
            return GetDaemonService(sandbox).postAccept(sandbox, files.Select(f => f.changeSetItemId).Distinct().ToArray(),
                baselines.Select(b => b.baselineItemId).Distinct().ToArray(), workspace == null ? null : workspace.RepositoryUrl, workspace == null ? null : workspace.WorkspaceItemId,
                workspaceUpdateDilemmaHandler, pendingChangesDilemmaHandler, outOfSyncInstructions, sandboxUpdateDilemmaHandler, monitor);
        }

        public WorkspaceUpdateResultDTO AcceptFiles(String sandbox, IncomingFileSyncInformation[] files, IncomingBaselineInformation[] baselines, IProgressMonitor monitor)
        {
            return AcceptFiles(sandbox, files, baselines, null, null, null, null, monitor);
        }

        public UndoLocalChangesResultDTO UndoLocalChanges(String sandbox, ParmsUndoLocalChanges parms, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postUndoLocalChanges(sandbox, parms, monitor);
        }

        public UndoCheckedInChangesResultDTO UndoCheckedInChanges(String sandbox, ParmsUndoCheckedInChanges parms, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postUndoCheckedInChanges(sandbox, parms, monitor);
        }

        /// <summary>
        /// Which shares of the workspace (only those of the components, when given) in the current
        /// sandbox are out of sync, and what reloading them would meet.
        /// </summary>
        public VerifyInSyncResultDTO GetOutOfSyncItems(String repositoryUrl, String workspaceItemId, List<String> componentItemIds, bool singleStep, IProgressMonitor monitor)
        {
            return GetDaemonService(CurrentSandbox).getVerifyInSync(CurrentSandbox, repositoryUrl, workspaceItemId,
                componentItemIds == null ? null : componentItemIds.ToArray(), singleStep, monitor);
        }

        /// <summary>
        /// Makes the workspace the one the sandbox tracks.
        /// </summary>
        public void Activate(String sandbox, ITeamRepository repository, String workspaceItemId, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postActivate(sandbox, repository.ConnectionInfo.RepositoryURI, workspaceItemId, monitor);
        }

        public LoadResultDTO LoadWorkspace(String sandbox, ITeamRepository repository, String workspaceItemId, FoldersInComponent[] toLoad, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postLoad(sandbox, repository.ConnectionInfo.RepositoryURI, workspaceItemId, ToEntries(toLoad), null, null, null, null, monitor);
        }

        /// <summary>
        /// Loads what the load rule says: the remote one (its component and file) or the local
        /// file with its content.
        /// </summary>
        public LoadResultDTO LoadWorkspace(String sandbox, ITeamRepository repository, String workspaceItemId, bool useRemoteLoadRule, String localLoadRuleFile,
            String loadRuleContent, String loadRuleComponentItemId, String loadRuleFileItemId, IProgressMonitor monitor)
        {
            return useRemoteLoadRule
                ? GetDaemonService(sandbox).postLoad(sandbox, repository.ConnectionInfo.RepositoryURI, workspaceItemId, null, null, null, loadRuleComponentItemId, loadRuleFileItemId, monitor)
                : GetDaemonService(sandbox).postLoad(sandbox, repository.ConnectionInfo.RepositoryURI, workspaceItemId, null, localLoadRuleFile, loadRuleContent, null, null, monitor);
        }

        public LoadEvaluationDTO ValidateLoadWorkspace(String sandbox, ITeamRepository repository, String workspaceItemId, FoldersInComponent[] toLoad, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).getLoadEvaluation(sandbox, repository.ConnectionInfo.RepositoryURI, workspaceItemId, ToEntries(toLoad), null, null, null, monitor);
        }

        public LoadEvaluationDTO ValidateLoadFromLoadRule(String sandbox, ITeamRepository repository, String workspaceItemId, String loadRuleComponentItemId, String loadRuleFileItemId, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).getLoadEvaluation(sandbox, repository.ConnectionInfo.RepositoryURI, workspaceItemId, null, null, loadRuleComponentItemId, loadRuleFileItemId, monitor);
        }

        public LoadEvaluationDTO ValidateLoadFromLoadRule(String sandbox, ITeamRepository repository, String workspaceItemId, String localLoadRuleFile, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).getLoadEvaluation(sandbox, repository.ConnectionInfo.RepositoryURI, workspaceItemId, null, localLoadRuleFile, null, null, monitor);
        }

        public void UnloadComponents(String sandbox, ITeamRepository repository, String workspaceItemId, String[] componentItemIds, bool deleteContent, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postUnload(sandbox, repository.ConnectionInfo.RepositoryURI, workspaceItemId, componentItemIds, deleteContent, monitor);
        }

        public void ShowLocalChangeCompare(String sandbox, com.ibm.team.filesystem.service.rest.ParmsShowLocalChangeCompare parms, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postShowLocalChangeCompare(parms, monitor);
        }

        public void ShowMerge(String sandbox, String versionableItemId, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postShowMerge(sandbox, versionableItemId, monitor);
        }

        private static String[] ToEntries(FoldersInComponent[] toLoad)
        {
            return toLoad == null ? null : toLoad.SelectMany(folders => folders.ToEntries()).ToArray();
        }
    }
}
