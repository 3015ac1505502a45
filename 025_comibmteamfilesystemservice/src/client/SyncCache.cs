using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The sync view of the current sandbox (what is loaded there, the local, outgoing and
    /// incoming changes and the conflicts), read from its daemon, with what the views ask of it.
    /// Listeners hear when it is read again.
    /// </summary>
    public class SyncCache
    {
        public enum TRACING
        {
            INFO,
            WARNING,
            ERROR
        }

        /// <summary>
        /// The state of a path of the current sandbox.
        /// </summary>
        public class SyncInfo : com.ibm.team.filesystem.client.SyncInfo
        {
        }

        /// <summary>
        /// A component loaded in the current sandbox.
        /// </summary>
        public class LoadedComponent : com.ibm.team.filesystem.client.LoadedComponent
        {
        }

        public class SyncViewEventArgs : EventArgs
        {
            public SyncViewEventArgs(SyncViewDTO syncView) { SyncView = syncView; }
            public SyncViewDTO SyncView { get; private set; }
            /// <summary>The same view, under the name the pending changes and sandbox views read.</summary>
            public SyncViewDTO SyncViewDTO { get { return SyncView; } }
            /// <summary>The sandbox (copy file area) that the view is of.</summary>
            public String CFA { get; set; }
        }

        public class SyncStatusEventArgs : EventArgs
        {
            public readonly List<String> resourcePaths;
            public SyncStatusEventArgs(List<String> resourcePaths) { this.resourcePaths = resourcePaths; }
            /// <summary>Whether the locked resources are to be read again.</summary>
            public bool updateLocks;
            /// <summary>The folders (full paths) holding resources whose ignored state changed.</summary>
            public List<String> ignoredResources;
            /// <summary>The IDE's projects whose state changed as a whole (null when only the resources did).</summary>
            public List<Object> pscp2Projects;
        }

        /// <summary>
        /// The sync view read again, and whether the ignored or locked resources changed with it.
        /// </summary>
        public class ScheduledUpdatesEventArgs : EventArgs
        {
            public ScheduledUpdatesEventArgs(SyncViewDTO syncView, bool ignoredResources, bool lockedResources)
            {
                SyncView = syncView;
                IgnoredResources = ignoredResources;
                LockedResources = lockedResources;
            }

            public SyncViewDTO SyncView { get; private set; }
            public bool IgnoredResources { get; private set; }
            public bool LockedResources { get; private set; }
        }

        public class LoadedComponentsEventArgs : EventArgs
        {
            public LoadedComponentsEventArgs(List<com.ibm.team.filesystem.client.LoadedComponent> loadedComponents) { LoadedComponents = loadedComponents; }
            public List<com.ibm.team.filesystem.client.LoadedComponent> LoadedComponents { get; private set; }
        }

        public delegate void SyncViewHandler(object sender, SyncViewEventArgs e);
        public delegate void SyncStatusHandler(object sender, SyncStatusEventArgs e);
        public delegate void ScheduledUpdatesHandler(object sender, ScheduledUpdatesEventArgs e);
        public delegate void LoadedComponentsHandler(object sender, LoadedComponentsEventArgs e);

        public event SyncViewHandler SyncViewEvent;
        public event SyncStatusHandler SyncStatusEvent;
        public event ScheduledUpdatesHandler ScheduledUpdatesEvent;
        public event LoadedComponentsHandler LoadedComponentsEvent;

        private static readonly SyncCache instance = new SyncCache();

        private readonly object sync = new object();
        private SyncViewDTO syncView;
        private HashSet<String> ignored = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
        private List<String> changedIgnores = new List<String>();

        public static SyncCache Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The sandbox whose sync view is cached, null when none is set.
        /// </summary>
        public SandboxWorkingCopy CurrentSandbox { get; private set; }

        public static void LOG(String message, TRACING level)
        {
            RTCTrace.Msg(level == TRACING.ERROR ? TraceLevel.Error : level == TRACING.WARNING ? TraceLevel.Warning : TraceLevel.Info, "SyncCache: " + message);
        }

        /// <summary>
        /// The current sandbox's path, null when none is set.
        /// </summary>
        public String GetCopyFileArea()
        {
            SandboxWorkingCopy sandbox = CurrentSandbox;
            return sandbox == null ? null : sandbox.DisplayName;
        }

        /// <summary>
        /// Makes the sandbox the current one and reads its sync view.
        /// </summary>
        public void SetCurrentCopyFileArea(String sandbox, IProgressMonitor monitor)
        {
            CurrentSandbox = String.IsNullOrEmpty(sandbox) ? null : new SandboxWorkingCopy(sandbox);
            FilesystemClient.DefaultInstance.CurrentSandbox = sandbox;
            if (CurrentSandbox == null)
            {
                lock (sync)
                {
                    syncView = null;
                    ignored = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
                }
                monitor.Done();
                Notify(null, false);
                return;
            }
            Refresh(monitor);
        }

        /// <summary>
        /// Reads the sync view of the current sandbox again and tells the listeners.
        /// </summary>
        public void RaiseSyncViewEvent()
        {
            if (CurrentSandbox != null)
            {
                Refresh(new NullProgressMonitor());
            }
        }

        private void Refresh(IProgressMonitor monitor)
        {
            String sandbox = GetCopyFileArea();
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 2);
            try
            {
                SyncViewDTO view = FilesystemClient.DefaultInstance.GetSyncView(sandbox, new SubProgressMonitor(monitor, 1));
                HashSet<String> ignoredNow = new HashSet<String>(
                    (FilesystemClient.DefaultInstance.GetIgnoredPaths(sandbox, new SubProgressMonitor(monitor, 1)) ?? new String[0]).Select(com.ibm.team.filesystem.client.SyncInfo.Normalize),
                    StringComparer.OrdinalIgnoreCase);
                bool ignoresChanged;
                lock (sync)
                {
                    syncView = view;
                    ignoresChanged = !ignored.SetEquals(ignoredNow);
                    changedIgnores = ignored.Except(ignoredNow).Union(ignoredNow.Except(ignored)).ToList();
                    ignored = ignoredNow;
                }
                Notify(view, ignoresChanged);
            }
            finally
            {
                monitor.Done();
            }
        }

        private void Notify(SyncViewDTO view, bool ignoresChanged)
        {
            SyncViewHandler viewHandler = SyncViewEvent;
            if (viewHandler != null)
            {
                viewHandler(this, new SyncViewEventArgs(view) { CFA = GetCopyFileArea() });
            }
            ScheduledUpdatesHandler updatesHandler = ScheduledUpdatesEvent;
            if (updatesHandler != null)
            {
                updatesHandler(this, new ScheduledUpdatesEventArgs(view, ignoresChanged, false));
            }
            LoadedComponentsHandler loadedHandler = LoadedComponentsEvent;
            if (loadedHandler != null)
            {
                loadedHandler(this, new LoadedComponentsEventArgs(GetLoadedComponents()));
            }
            List<String> paths = ChangedPaths(view);
            SyncStatusHandler statusHandler = SyncStatusEvent;
            if (statusHandler != null)
            {
                String sandbox = GetCopyFileArea();
                statusHandler(this, new SyncStatusEventArgs(paths)
                {
                    updateLocks = sandbox != null,
                    ignoredResources = sandbox == null ? null : changedIgnores.Select(path => System.IO.Path.GetDirectoryName(FilesystemClient.DefaultInstance.GetOSPath(sandbox, path, null))).Distinct().ToList()
                });
            }
            SyncEventsMediator.DefaultInstance.OnSyncStatusChanged(this, paths);
            SyncEventsMediator.DefaultInstance.OnLoadedComponentsChanged(this, GetLoadedComponents());
        }

        /// <summary>
        /// The sandbox-relative paths the view names a change or conflict for.
        /// </summary>
        private static List<String> ChangedPaths(SyncViewDTO view)
        {
            List<String> paths = new List<String>();
            foreach (ComponentSyncDTO component in Components(view).Select(c => c.Value))
            {
                foreach (UnresolvedFolderSyncDTO folder in component.Unresolved ?? new UnresolvedFolderSyncDTO[0])
                {
                    paths.AddRange((folder.LocalChanges ?? new LocalChangeSyncDTO[0]).Select(c => c.Path));
                    paths.AddRange((folder.Conflicts ?? new ConflictSyncDTO[0]).Select(c => c.PathHint));
                }
            }
            paths.AddRange(AllOutgoingChanges(view).Select(c => c.Change.PathHint));
            return paths.Where(p => p != null).Distinct().ToList();
        }

        /// <summary>
        /// The sync view of the current sandbox as last read; null when none is set.
        /// </summary>
        public SyncViewDTO GetSyncView()
        {
            lock (sync)
            {
                return syncView;
            }
        }

        /// <summary>
        /// The names of the workspaces loaded in the current sandbox, with their flow targets.
        /// </summary>
        public String GetSyncViewDescription()
        {
            SyncViewDTO view = GetSyncView();
            if (view == null || view.Workspaces == null)
            {
                return String.Empty;
            }
            return String.Join(", ", view.Workspaces.Select(w => String.IsNullOrEmpty(w.TargetWorkspaceName) ? w.WorkspaceName : w.WorkspaceName + " -> " + w.TargetWorkspaceName).ToArray());
        }

        /// <summary>
        /// The state of the path (a full path) in the current sandbox; all false for a path in
        /// no sandbox or another one.
        /// </summary>
        public SyncInfo GetSyncStatus(String path)
        {
            String sandbox = GetCopyFileArea();
            SyncInfo info = new SyncInfo();
            if (sandbox == null || path == null || !String.Equals(FilesystemClient.DefaultInstance.GetCopyFileArea(path), sandbox, StringComparison.OrdinalIgnoreCase))
            {
                return info;
            }
            String relative = FilesystemClient.DefaultInstance.GetRelativePath(path, sandbox);
            com.ibm.team.filesystem.client.SyncInfo.Fill(info, GetSyncView(), relative);
            info.Ignored = IsIgnored(relative);
            info.Shared |= !info.Ignored && Components(GetSyncView()).Any(c => c.Value.Loaded)
                && FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, relative, new NullProgressMonitor()).Shared;
            return info;
        }

        /// <summary>
        /// Whether the path (relative to the current sandbox) or a folder above it is ignored.
        /// </summary>
        public bool IsIgnored(String relativePath)
        {
            String path = com.ibm.team.filesystem.client.SyncInfo.Normalize(relativePath);
            lock (sync)
            {
                while (path.Length > 0)
                {
                    if (ignored.Contains(path))
                    {
                        return true;
                    }
                    int slash = path.LastIndexOf('/');
                    path = slash < 0 ? String.Empty : path.Substring(0, slash);
                }
            }
            return false;
        }

        /// <summary>
        /// Whether a local change under the folder (relative to the current sandbox) is an
        /// addition.
        /// </summary>
        public bool AreThereAdditionsUnderFolderPath(String folderPath, IProgressMonitor monitor)
        {
            String sandbox = GetCopyFileArea();
            String folder = com.ibm.team.filesystem.client.SyncInfo.Normalize(sandbox != null && System.IO.Path.IsPathRooted(folderPath)
                ? FilesystemClient.DefaultInstance.GetRelativePath(folderPath, sandbox) : folderPath);
            try
            {
                return Components(GetSyncView()).Select(c => c.Value)
                    .SelectMany(c => c.Unresolved ?? new UnresolvedFolderSyncDTO[0])
                    .SelectMany(f => f.LocalChanges ?? new LocalChangeSyncDTO[0])
                    .Any(c => c.AdditionType && com.ibm.team.filesystem.client.SyncInfo.Normalize(c.Path).StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase));
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Whether the component is in the view but not loaded in the sandbox.
        /// </summary>
        public bool IsComponentNotLocal(String componentItemId)
        {
            return Components(GetSyncView()).Any(c => c.Value.ComponentItemId == componentItemId && !c.Value.Loaded);
        }

        /// <summary>
        /// The workspaces of the current sandbox that have a component loaded.
        /// </summary>
        public List<WorkspaceWrapper> GetLoadedWorkspaces()
        {
            SyncViewDTO view = GetSyncView();
            return (view == null || view.Workspaces == null ? new WorkspaceSyncDTO[0] : view.Workspaces)
                .Where(w => (w.Components ?? new ComponentSyncDTO[0]).Any(c => c.Loaded))
                .Select(w => new WorkspaceWrapper(w.RepositoryUrl, w.WorkspaceItemId, w.WorkspaceName, null, w, false))
                .ToList();
        }

        public List<com.ibm.team.filesystem.client.LoadedComponent> GetLoadedComponents()
        {
            return Components(GetSyncView()).Where(c => c.Value.Loaded).Select(c => (com.ibm.team.filesystem.client.LoadedComponent)new LoadedComponent
            {
                repositoryUrl = c.Key.RepositoryUrl,
                workspaceItemId = c.Key.WorkspaceItemId,
                componentItemId = c.Value.ComponentItemId,
                componentName = c.Value.ComponentName
            }).ToList();
        }

        private static IEnumerable<KeyValuePair<WorkspaceSyncDTO, ComponentSyncDTO>> Components(SyncViewDTO view)
        {
            return (view == null || view.Workspaces == null ? new WorkspaceSyncDTO[0] : view.Workspaces)
                .SelectMany(w => (w.Components ?? new ComponentSyncDTO[0]).Select(c => new KeyValuePair<WorkspaceSyncDTO, ComponentSyncDTO>(w, c)));
        }

        /// <summary>
        /// A change of a change set, with the change set and where it is.
        /// </summary>
        internal class ChangeInView
        {
            public WorkspaceSyncDTO Workspace;
            public ComponentSyncDTO Component;
            public ChangeSetSyncDTO ChangeSet;
            public ChangeSyncDTO Change;
        }

        private static IEnumerable<ChangeInView> Changes(SyncViewDTO view, Func<ComponentSyncDTO, ChangeSetSyncDTO[]> changeSets)
        {
            foreach (KeyValuePair<WorkspaceSyncDTO, ComponentSyncDTO> component in Components(view))
            {
                foreach (ChangeSetSyncDTO changeSet in changeSets(component.Value) ?? new ChangeSetSyncDTO[0])
                {
                    foreach (ChangeSyncDTO change in (changeSet.Changes ?? new ChangeFolderSyncDTO[0]).SelectMany(f => (f.Changes ?? new ChangeSyncDTO[0]).Concat(f.FolderChange == null ? new ChangeSyncDTO[0] : new[] { f.FolderChange })))
                    {
                        yield return new ChangeInView { Workspace = component.Key, Component = component.Value, ChangeSet = changeSet, Change = change };
                    }
                }
            }
        }

        internal static IEnumerable<ChangeInView> AllOutgoingChanges(SyncViewDTO view)
        {
            return Changes(view, c => c.OutgoingChangeSetsAfterBasis);
        }

        private static IEnumerable<ChangeInView> AllIncomingChanges(SyncViewDTO view)
        {
            return Changes(view, c => c.IncomingChangeSetsAfterBasis);
        }

        private static OutgoingFileSyncInformation ToOutgoing(WorkspaceSyncDTO workspace, ComponentSyncDTO component, ChangeSetSyncDTO changeSet)
        {
            return new OutgoingFileSyncInformation
            {
                changesetId = changeSet.ChangeSetItemId,
                changeSetComment = changeSet.ChangeSetComment,
                sourceRepositoryURI = workspace.RepositoryUrl,
                sourceWorkspaceId = workspace.WorkspaceItemId,
                targetWorkspaceId = component.TargetWorkspaceItemId ?? workspace.TargetWorkspaceItemId,
                wkspSyncDTO = workspace,
                compSyncDTO = component,
                changeSetSyncDTO = changeSet
            };
        }

        /// <summary>
        /// The outgoing change sets that change one of the versionables, each once.
        /// </summary>
        public void GetChangesetDataForOutgoingFiles(String[] versionableIds, out OutgoingFileSyncInformation[] infos, IProgressMonitor monitor)
        {
            GetOutgoing(versionableIds, false, out infos, monitor);
        }

        /// <summary>
        /// As GetChangesetDataForOutgoingFiles, of the active (still open) change sets only.
        /// </summary>
        public void GetActiveChangesetDataForOutgoingFiles(String[] versionableIds, out OutgoingFileSyncInformation[] infos, IProgressMonitor monitor)
        {
            GetOutgoing(versionableIds, true, out infos, monitor);
        }

        private void GetOutgoing(String[] versionableIds, bool activeOnly, out OutgoingFileSyncInformation[] infos, IProgressMonitor monitor)
        {
            try
            {
                HashSet<String> ids = new HashSet<String>(versionableIds ?? new String[0]);
                infos = AllOutgoingChanges(GetSyncView())
                    .Where(c => ids.Contains(c.Change.VersionableItemId) && (!activeOnly || c.ChangeSet.IsActive))
                    .GroupBy(c => c.ChangeSet.ChangeSetItemId).Select(g => g.First())
                    .Select(c => ToOutgoing(c.Workspace, c.Component, c.ChangeSet)).ToArray();
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The outgoing change sets with the ids, in the order given; ids the view does not hold
        /// are left out.
        /// </summary>
        public void GetChangeSetDataForChangeSetIds(String[] changeSetIds, out OutgoingFileSyncInformation[] infos, IProgressMonitor monitor)
        {
            try
            {
                List<OutgoingFileSyncInformation> found = new List<OutgoingFileSyncInformation>();
                foreach (String id in changeSetIds ?? new String[0])
                {
                    foreach (KeyValuePair<WorkspaceSyncDTO, ComponentSyncDTO> component in Components(GetSyncView()))
                    {
                        ChangeSetSyncDTO changeSet = (component.Value.OutgoingChangeSetsAfterBasis ?? new ChangeSetSyncDTO[0]).FirstOrDefault(cs => cs.ChangeSetItemId == id);
                        if (changeSet != null)
                        {
                            found.Add(ToOutgoing(component.Key, component.Value, changeSet));
                            break;
                        }
                    }
                }
                infos = found.ToArray();
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The incoming change sets that change one of the versionables (or one of the paths,
        /// relative to the current sandbox or full), each once with all it changes.
        /// </summary>
        public void GetChangesetDataForIncomingFiles(String[] paths, String[] versionableIds, out IncomingFileSyncInformation[] infos, IProgressMonitor monitor)
        {
            try
            {
                String sandbox = GetCopyFileArea();
                HashSet<String> ids = new HashSet<String>(versionableIds ?? new String[0]);
                List<String> relative = (paths ?? new String[0]).Where(p => p != null)
                    .Select(p => sandbox != null && System.IO.Path.IsPathRooted(p) ? FilesystemClient.DefaultInstance.GetRelativePath(p, sandbox) : p).ToList();
                List<ChangeInView> incoming = AllIncomingChanges(GetSyncView()).ToList();
                infos = incoming
                    .Where(c => ids.Contains(c.Change.VersionableItemId) || relative.Any(p => com.ibm.team.filesystem.client.SyncInfo.SamePath(c.Change.PathHint, p)))
                    .Select(c => c.ChangeSet.ChangeSetItemId).Distinct()
                    .Select(id =>
                    {
                        List<ChangeInView> changes = incoming.Where(c => c.ChangeSet.ChangeSetItemId == id).ToList();
                        ChangeInView first = changes[0];
                        return new IncomingFileSyncInformation
                        {
                            changeSetItemId = id,
                            wkspSyncDTO = first.Workspace,
                            compSyncDTO = first.Component,
                            changeSetSyncDTO = first.ChangeSet,
                            versionableIds = changes.Select(c => c.Change.VersionableItemId).Distinct().ToArray(),
                            pathHints = changes.Select(c => c.Change.PathHint).ToArray(),
                            newPathHints = changes.Where(c => c.Change.MoveType).Select(c => c.Change.PathHint).ToArray()
                        };
                    }).ToArray();
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The conflicts on the versionables.
        /// </summary>
        public void GetConflictChangesDataById(List<String> versionableIds, out List<ConflictFileSyncInfo> infos, IProgressMonitor monitor)
        {
            try
            {
                infos = new List<ConflictFileSyncInfo>();
                foreach (KeyValuePair<WorkspaceSyncDTO, ComponentSyncDTO> component in Components(GetSyncView()))
                {
                    foreach (ConflictSyncDTO conflict in (component.Value.Unresolved ?? new UnresolvedFolderSyncDTO[0]).SelectMany(f => f.Conflicts ?? new ConflictSyncDTO[0]))
                    {
                        if (versionableIds.Contains(conflict.VersionableItemId))
                        {
                            infos.Add(new ConflictFileSyncInfo
                            {
                                conflictId = conflict.VersionableItemId,
                                path = conflict.PathHint,
                                conflictType = conflict.ConflictTypeOutgoing,
                                wkspSyncDTO = component.Key,
                                compSyncDTO = component.Value
                            });
                        }
                    }
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The incoming baselines of the components.
        /// </summary>
        public void GetIncomingBaselinesInformation(String[] componentItemIds, out IncomingBaselineInformation[] infos, IProgressMonitor monitor)
        {
            try
            {
                HashSet<String> ids = new HashSet<String>(componentItemIds ?? new String[0]);
                infos = Components(GetSyncView()).Where(c => ids.Contains(c.Value.ComponentItemId))
                    .SelectMany(c => (c.Value.IncomingBaselines ?? new BaselineSyncDTO[0]).Select(b => new IncomingBaselineInformation
                    {
                        baselineItemId = b.BaselineItemId,
                        wkspSyncDTO = c.Key,
                        compSyncDTO = c.Value,
                        baselineSyncDTO = b
                    })).ToArray();
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// True when the current sandbox has the component of the workspace loaded.
        /// </summary>
        public bool IsLoadedComponent(String repositoryUrl, String workspaceItemId, String componentItemId)
        {
            return GetLoadedComponents().Any(c => SameRepository(c.repositoryUrl, repositoryUrl) && c.workspaceItemId == workspaceItemId && c.componentItemId == componentItemId);
        }

        /// <summary>
        /// True when the current sandbox has any component of the workspace loaded.
        /// </summary>
        public bool IsWorkspaceLoaded(String repositoryUrl, String workspaceItemId)
        {
            return GetLoadedComponents().Any(c => SameRepository(c.repositoryUrl, repositoryUrl) && c.workspaceItemId == workspaceItemId);
        }

        /// <summary>
        /// True when some but not all of the named components of the workspace are loaded.
        /// </summary>
        public bool IsWorkspacePartiallyLoaded(String repositoryUrl, String workspaceItemId, List<String> componentItemIds)
        {
            int loaded = componentItemIds.Count(id => IsLoadedComponent(repositoryUrl, workspaceItemId, id));
            return loaded > 0 && loaded < componentItemIds.Count;
        }

        private static bool SameRepository(String url1, String url2)
        {
            return String.Equals((url1 ?? String.Empty).TrimEnd('/'), (url2 ?? String.Empty).TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Tells listeners when the state of paths of the current sandbox may have changed.
    /// </summary>
    public class SyncEventsMediator
    {
        public class SyncStatusEventArgs : EventArgs
        {
            public readonly List<String> resourcePaths;
            public SyncStatusEventArgs(List<String> resourcePaths) { this.resourcePaths = resourcePaths; }
        }

        private static readonly SyncEventsMediator defaultInstance = new SyncEventsMediator();

        public static SyncEventsMediator DefaultInstance
        {
            get { return defaultInstance; }
        }

        public event EventHandler<SyncStatusEventArgs> SyncStatusEvent;

        /// <summary>
        /// The paths (relative to the sandbox) whose state may have changed.
        /// </summary>
        public void OnSyncStatusChanged(object sender, List<String> resourcePaths)
        {
            EventHandler<SyncStatusEventArgs> handler = SyncStatusEvent;
            if (handler != null)
            {
                handler(sender, new SyncStatusEventArgs(resourcePaths));
            }
        }

        public class LoadedComponentsEventArgs : EventArgs
        {
            public LoadedComponentsEventArgs(List<LoadedComponent> loadedComponents) { LoadedComponents = loadedComponents; }
            public List<LoadedComponent> LoadedComponents { get; private set; }
        }

        public delegate void LoadedComponentsHandler(object sender, LoadedComponentsEventArgs e);

        public event LoadedComponentsHandler LoadedComponentsEvent;

        /// <summary>
        /// The components now loaded in the sandbox, after a load or unload.
        /// </summary>
        public void OnLoadedComponentsChanged(object sender, List<LoadedComponent> loadedComponents)
        {
            LoadedComponentsHandler handler = LoadedComponentsEvent;
            if (handler != null)
            {
                handler(sender, new LoadedComponentsEventArgs(loadedComponents));
            }
        }
    }
}
