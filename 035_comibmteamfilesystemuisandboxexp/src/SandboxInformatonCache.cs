/*
 * Keeps one process-wide record of sync state per sandbox path, built from the sync views that
 * SyncCache publishes, and tells listeners through SandboxCacheUpdated when that record changes.
 * On each sync view, SyncViewEventHandler walks every workspace and component. It turns unresolved
 * local changes, conflicts, outgoing changes and incoming changes into SandboxItemSyncInfo entries
 * keyed by full path, resolving item IDs to paths through FullPathsByVersionableCache or through
 * batched FindShareablesInSandbox lookups. It then diffs the new map against the previous one into
 * CacheUpdates, swaps the new map in and raises the event, after which listeners read
 * CacheUpdates, MoveVictims and the Get methods. Lock and ignore status events instead work out
 * the affected parent folders and ask SandboxExplorerEventMediator to refresh them, and all state
 * lives in the single DefaultInstance, whose constructor wires up the SyncCache handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.foundation.core.io;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    /// <summary>
    /// This is an applicaion-scoped singleton instance that maintains state for all of the sandbox update statuses (incoming changes, local changes). 
    /// Information in this cache is used to populate icon overlays and to draw colored text on the Sandboxes tab.
    /// </summary>
    /// 
    ///  [tag:csharp:sandboxexplorer:sandboxinformatoncache]
    public class SandboxInformatonCache
    {
        /// <summary>
        /// This event is triggered when the cache determines that the information in it has changed (i.e. when new sync results are available).  
        /// The event indicates to any listeners that they should update their overlays and colored texts using the LockedOverlayHelper 
        /// or PendingSyncOverlayHelper to determine what the result should be.  The helper should not be used directly by listeners
        /// for coloring file nodes because the user preferences for different Sandoxes will not be properly taken into acount.
        /// </summary>
        public event System.EventHandler<SandboxCacheEventArgs> SandboxCacheUpdated;

        /// <summary>
        /// This method is invoked to trigger the SandboxCacheUpdated event handler.
        /// </summary>
        /// <param name="statusUpdate">
        /// A Boolean indicating whether the cache is reporting only that sync state has been discovered (as opposed to 
        /// new items have been added or some other dramatic change).
        /// </param>
        public void OnSandboxCacheUpdated(bool statusUpdate)
        {
            // The null check skips raising when no listener is attached, and handlers run
            // synchronously on the calling thread. Within this class it is called with true for
            // ignored-resource schedule updates and with false after a full sync view has been
            // processed.
            if (SandboxCacheUpdated != null)
                SandboxCacheUpdated(this, new SandboxCacheEventArgs(statusUpdate));
        }

        /// <summary>
        /// A list of the items in the cache that were updated as a result of the last sync information update. May be length 0.
        /// Note that this needs to be queried by listeners as a result of the SandboxCacheUpdated event.
        /// Immediately after that event, it will have the latest information.
        /// </summary>
        public List<string> CacheUpdates { get { return cacheUpdates; } }

        /// <summary>
        /// When a move is involved in a sync, the agent artificially creates a sync entry for the produced "delete" change (or local change) to accommodate
        /// the fact that the Java model does will not provide a delete for a moved file. (clients need to see it).
        /// However, this can lead to a "theme" forming where the shadowed delete can create a highlight for a folder in the middle
        /// of what should be a seamless move.  
        /// This mechanism identifies this case and instructs listeners to adjust their thresholds under which highlight colors are 
        /// applied when one folder is an ancestor folder of another.
        /// </summary>
        public List<string> MoveVictims { get { return moveVictims; } }

        /// <summary>
        /// A singleton instance of this class.
        /// </summary>
        public static SandboxInformatonCache DefaultInstance
        {
            // Lazily creates the one instance. The lock around the null check keeps two first
            // callers from each building an instance, which would register the SyncCache handlers
            // twice.
            get
            {
                lock (lockClass)
                {
                    if (instance == null)
                    {
                        instance = new SandboxInformatonCache();
                    }
                }
                return instance; 
            }
        }

        /// <summary>
        /// Paths whose lock status is tracked. The status refresh reads this list to add each
        /// entry's parent folder to the folders it refreshes.
        /// </summary>
        internal List<String> LockedItemsCache = new List<String>();
        /// <summary>
        /// Paths whose ignored status is tracked, read alongside LockedItemsCache for the same
        /// parent-folder refresh.
        /// </summary>
        internal List<String> IgnoredItemsCache = new List<string>();
        /// <summary>
        /// Maps a versionable item ID to the full name recorded by AddProspectiveMoveVictims.
        /// Outgoing delete and move changes look it up to mark the item's former location as a move
        /// victim.
        /// </summary>
        internal Dictionary<string, string> MovedItemsCache = new Dictionary<string, string>();
        /// <summary>
        /// Full paths of incoming folder additions that ProcessAddedFoldersIfNeeded found present
        /// in the sandbox. It is cleared at the start of every non-null sync view and refilled
        /// during it.
        /// </summary>
        internal List<String> AcceptedFoldersCache = new List<string>();
        /// <summary>
        /// Maps a versionable item ID to its last known full sandbox path, so repeated sync views
        /// can skip a FindShareablesInSandbox lookup. This class only adds or overwrites entries
        /// and never clears the map.
        /// </summary>
        internal Dictionary<String, String> FullPathsByVersionableCache = new Dictionary<String, String>();
        /// <summary>
        /// Incoming folder additions still waiting to be found in the sandbox, keyed by versionable
        /// ID. Entries survive across sync views until ProcessAddedFoldersIfNeeded resolves them to
        /// a path and removes them.
        /// </summary>
        internal Dictionary<String, FilesystemClient.VersionableSearchTuple> PotentialAcceptedFolders = new Dictionary<String, FilesystemClient.VersionableSearchTuple>();

        /// <summary>
        /// Backs CacheUpdates: the paths whose sync info differs between the previous and the
        /// current sync view.
        /// </summary>
        private List<string> cacheUpdates = new List<string>();
        /// <summary>
        /// Backs MoveVictims: former locations of moved items, rebuilt during each sync view.
        /// </summary>
        private List<string> moveVictims = new List<string>();
        /// <summary>
        /// Current sync info keyed by full sandbox path. Each sync view replaces it with a freshly
        /// built map, and both Get methods read from it.
        /// </summary>
        private Dictionary<string, SandboxItemSyncInfo> syncInfos = new Dictionary<string, SandboxItemSyncInfo>();

        /// <summary>
        /// Private, so DefaultInstance is the only way to create the cache; each construction
        /// subscribes to three SyncCache events.
        /// </summary>
        private SandboxInformatonCache()
        {
            // Full sync views rebuild the per-path sync info.
            SyncCache.Instance.SyncViewEvent += new SyncCache.SyncViewHandler(SyncViewEventHandler);
            // Lock and ignore status changes trigger a folder refresh rather than a rebuild.
            SyncCache.Instance.SyncStatusEvent += new SyncCache.SyncStatusHandler(SyncStatusEventHandler);
            // Scheduled updates are routed to SyncStatusUpdateEventHandler, which forwards only
            // ignored-resource updates.
            SyncCache.Instance.ScheduledUpdatesEvent += new SyncCache.ScheduledUpdatesHandler(SyncStatusUpdateEventHandler);
        }

        /// <summary>
        /// Raises a status-only update when the scheduled update concerns ignored resources and
        /// drops every other scheduled update. No cache list is touched, so listeners still see the
        /// CacheUpdates of the last sync view.
        /// </summary>
        private void SyncStatusUpdateEventHandler(object o, SyncCache.ScheduledUpdatesEventArgs e)
        {
            if (e.IgnoredResources)
            {
                OnSandboxCacheUpdated(true);
            }
        }

        /// <summary>
        /// Collects the folders whose lock or ignore state may have changed and asks the sandbox
        /// explorer to refresh them, doing the work inside an OperationRunner with a
        /// HiddenProgressViewer.
        /// </summary>
        private void SyncStatusEventHandler(object o, SyncCache.SyncStatusEventArgs e)
        {
            // The delegate receives the throwaway input object and a progress monitor from the
            // runner. Its null return value carries no result.
            OperationRunner<Object, Object> updater = new OperationRunner<Object, Object>(new HiddenProgressViewer());
            updater.Run(delegate(object input, IProgressMonitor monitor)
            {
                // Starts the work with a total of 15 units: 2 up front, 2 for the lock query when
                // locks are updated, 6 for the refresh when any folder is queued, and 2 in the
                // finally block. At most 12 are therefore reported before Done.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SandboxExplorerResources.REFRESH_LOCAL_CHANGES_MESSAGE, 15);
                try
                {
                    monitor.Worked(2);
                    List<String> folders = new List<string>();

                    // get a list of folders that should updated based on updated lock status
                    if (e.updateLocks)
                    {
                        // Queries the lock set of the current sandbox. Each locked item
                        // contributes its containing folder, so the listing that shows the item
                        // gets refreshed.
                        LockedResourcesDTO locks = FilesystemClient.DefaultInstance.GetLockedResources(FilesystemClient.DefaultInstance.CurrentSandbox, new SubProgressMonitor(monitor, 2));
                        LockedShareableDTO[] lockedShareables = locks.LockedShareables;
                        // A null or empty lock list leaves folders empty at this point.
                        if ((lockedShareables != null) && (lockedShareables.Length > 0))
                        {
                            foreach (LockedShareableDTO dto in lockedShareables)
                            {
                                // Builds the absolute path from the share's sandbox root and its
                                // relative path, then takes the directory. Items with no parent
                                // directory are skipped.
                                string path = ResilientPath.Combine(dto.LockedShareable.SandboxPath, PathUtil.GetResourcePath(dto.LockedShareable.RelativePath));
                                string dir = ResilientPath.GetDirectoryName(path);
                                if (dir != null)
                                {
                                    // Linear duplicate check with ResilientPath.Equals, so two
                                    // locked files in C:\sb\p queue C:\sb\p only once.
                                    bool exists = false;
                                    foreach (String s in folders)
                                    {
                                        if (ResilientPath.Equals(s, dir))
                                        {
                                            exists = true;
                                            break;
                                        }
                                    }

                                    if (!exists)
                                    {
                                        folders.Add(dir);
                                    }
                                }   
                            }
                        }
                    }

                    // Ignored resources are appended as given, without the duplicate check; the
                    // checks below still compare against them.
                    if (e.ignoredResources != null)
                    {
                        folders.AddRange(e.ignoredResources);
                    }

                    // collect a list of parents of all items whose locking/ignored status changed.
                    List<String> selectedItems = new List<string>();
                    // Parents of the tracked locked and ignored items are refreshed too, each one
                    // deduplicated against everything queued so far.
                    selectedItems.AddRange(LockedItemsCache);
                    selectedItems.AddRange(IgnoredItemsCache);
                    foreach (String selectedItem in selectedItems)
                    {
                        String dir = ResilientPath.GetDirectoryName(selectedItem);
                        bool exists = false;
                        foreach (String s in folders)
                        {
                            if (ResilientPath.Equals(s, dir))
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (!exists)
                        {
                            folders.Add(dir);
                        }
                    }

                    // tell the sandbox explorer to refresh itself
                    if (folders.Count > 0)
                    {
                        // Refreshes only when something was queued, passing the current SyncCache
                        // sandbox and a 6-unit sub-monitor to the mediator.
                        SandboxExplorerEventMediator.DefaultInstance.OnRefreshFolders(this,SyncCache.Instance.CurrentSandbox,folders, new SubProgressMonitor(monitor, 6));
                    }

                    return null;
                }
                finally
                {
                    // Runs even when the lock query or the refresh throws, so the monitor is
                    // always closed.
                    monitor.Worked(2);
                    monitor.Done();
                }


            }, new Object(), null);
        }
        

        /// <summary>
        /// Rebuilds the path-to-sync-info map from a sync view. For each component it processes
        /// unresolved local changes and conflicts first, then outgoing change sets, then incoming
        /// ones. Later phases add flags to entries created by earlier ones, and local moves
        /// recorded in the first phase redirect paths in the later ones. IDs without a cached path
        /// are batched per change folder and resolved with one FindShareablesInSandbox call.
        /// </summary>
        private void SyncViewEventHandler(object sender, SyncCache.SyncViewEventArgs e)
        {
            SyncViewDTO viewInfo = e.SyncViewDTO;
            // cfa is the base path taken from the event args. Every relative local change path is
            // combined with it, and it is passed to each FindShareablesInSandbox call.
            string cfa = e.CFA;

            // Maps a local move's old full path to its new full path. Every later lookup that
            // lands on an old path is redirected, so flags accumulate on the item's current
            // location.
            Dictionary<string, string> updatedMovedItems = new Dictionary<string, string>();

            // update the lists
            CacheUpdates.Clear();
            // Together with CacheUpdates above, these lists are emptied before the view is read
            // because they describe one view only.
            MoveVictims.Clear();
            AcceptedFoldersCache.Clear();

            // The new map is built separately so the previous one stays available for the diff at
            // the end.
            Dictionary<string, SandboxItemSyncInfo> currentSyncInfos = new Dictionary<string, SandboxItemSyncInfo>();

            // With a null view or no workspaces, the lists above are left empty, syncInfos is kept
            // as it was and no update event is raised.
            if ((viewInfo != null) && (viewInfo.Workspaces != null))
            {
                foreach (WorkspaceSyncDTO workspace in viewInfo.Workspaces)
                {
                    if (workspace.Components != null)
                    {
                        foreach (ComponentSyncDTO comp in workspace.Components)
                        {
                            // gather the unresolved local changes and conflicts
                            if (comp.Unresolved != null)
                            {
                                foreach (UnresolvedFolderSyncDTO changeSet in comp.Unresolved)
                                {
                                    if (changeSet.LocalChanges != null)
                                    {
                                        foreach (LocalChangeSyncDTO change in changeSet.LocalChanges)
                                        {
                                            // Any '/' in the change path becomes the platform
                                            // separator before ResilientPath normalization and
                                            // combination with cfa; for example, proj/src/A.cs
                                            // becomes proj\src\A.cs on Windows.
                                            string outgoingPath = ResilientPath.GetResilientPath(change.Path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
                                            String outgoingFullPath = ResilientPath.Combine(cfa, outgoingPath);
                                            bool itemIsFile = FilesystemClient.IsFile(change);
                                            bool outgoingItemIsSymlink = FilesystemClient.IsSymLink(change);
                                            bool outgoingAdd = change.AdditionType;
                                            bool outgoingDelete = change.DeletionType;

                                            // An item reported by several local changes keeps one
                                            // entry. The Added and Deleted values set after this
                                            // branch come from the last such change.
                                            if (currentSyncInfos.ContainsKey(outgoingFullPath)) // already got this item
                                            {
                                                currentSyncInfos[outgoingFullPath].Unresolved = true;
                                            }
                                            else
                                            {
                                                SandboxItemSyncInfo info = new SandboxItemSyncInfo();
                                                info.Unresolved = true;
                                                currentSyncInfos.Add(outgoingFullPath, info);

                                                // A differing original path marks a move or rename.
                                                // The old full path is mapped to the new one and
                                                // listed as a move victim, and Moved takes the
                                                // change's move type. This happens only for the
                                                // first local change seen for a path.
                                                if (change.OriginalPath != null && !(string.Equals(change.OriginalPath, change.Path)))
                                                {
                                                    string path = ResilientPath.GetResilientPath(change.OriginalPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
                                                    string prospectiveVictimFullName = ResilientPath.Combine(cfa, path);
                                                    updatedMovedItems.Add(prospectiveVictimFullName, outgoingFullPath);
                                                    MoveVictims.Add(prospectiveVictimFullName);
                                                    currentSyncInfos[outgoingFullPath].Moved = change.MoveType;
                                                }
                                            }
                                            currentSyncInfos[outgoingFullPath].Added = outgoingAdd;
                                            currentSyncInfos[outgoingFullPath].Deleted = outgoingDelete;



                                        }
                                    }


                                    // Conflicts with a cached path are applied at once. The rest
                                    // are collected, with their DTOs kept in the same order, for
                                    // one batch lookup.
                                    if (changeSet.Conflicts != null)
                                    {
                                        List<FilesystemClient.VersionableSearchTuple> versionals = new List<FilesystemClient.VersionableSearchTuple>();
                                        List<ConflictSyncDTO> conflictsList = new List<ConflictSyncDTO>();
                                        foreach (ConflictSyncDTO conflict in changeSet.Conflicts)
                                        {
                                            String versionableId = conflict.VersionableItemId;
                                            if (FullPathsByVersionableCache.ContainsKey(versionableId) == false)
                                            {
                                                FilesystemClient.VersionableSearchTuple tup = new FilesystemClient.VersionableSearchTuple(workspace.RepositoryUrl, workspace.WorkspaceItemId, comp.ComponentItemId, versionableId, conflict.VersionableItemType);
                                                versionals.Add(tup);
                                                conflictsList.Add(conflict);
                                            }
                                            else
                                            {
                                                // The cached path is redirected through local moves.
                                                // An existing entry becomes both unresolved and
                                                // conflicting, while a new entry only gets Conflict.
                                                // The cache is then rewritten with the redirected
                                                // path, so later views start from the new location.
                                                String path = FullPathsByVersionableCache[versionableId];
                                                if (updatedMovedItems.ContainsKey(path))
                                                {
                                                    path = updatedMovedItems[path];
                                                }
                                                if (currentSyncInfos.ContainsKey(path))
                                                {
                                                    currentSyncInfos[path].Unresolved = true;
                                                    currentSyncInfos[path].Conflict = true;
                                                }
                                                else
                                                {
                                                    SandboxItemSyncInfo info = new SandboxItemSyncInfo();
                                                    info.Conflict = true;
                                                    currentSyncInfos.Add(path, info);
                                                }
                                                FullPathsByVersionableCache[versionableId] = path;
                                            }
                                        }

                                        // A failed lookup is logged and treated as no result. This
                                        // batch's conflicts then get no entry in this view and
                                        // stay uncached for the next one.
                                        FilesystemClient.VersionableFullPath[] vfp;
                                        try
                                        {
                                            vfp = FilesystemClient.DefaultInstance.FindShareablesInSandbox(cfa, versionals.ToArray(), new NullProgressMonitor());
                                        }
                                        catch (Exception e2)
                                        {
                                            vfp = null;
                                            RTCTrace.Msg(TraceLevel.Warning, "Unable to fetch data for versionables " + e2);
                                        }
                                        if ((vfp != null) && (vfp.Length > 0))
                                        {
                                            // Results are read by position: vfp[c] answers the
                                            // request built for conflictsList[c]. A null slot
                                            // means the item was not found in the sandbox and is
                                            // skipped.
                                            for (int c = 0; c < conflictsList.Count; c++)
                                            {
                                                if (vfp[c] != null)
                                                {
                                                    string path = ResilientPath.GetResilientPath(vfp[c].FullPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
                                                    if (path != null)
                                                    {
                                                        String versionableId = conflictsList[c].VersionableItemId;
                                                        if (updatedMovedItems.ContainsKey(path))
                                                        {
                                                            path = updatedMovedItems[path];
                                                        }
                                                        if (currentSyncInfos.ContainsKey(path))
                                                        {
                                                            currentSyncInfos[path].Unresolved = true;
                                                            currentSyncInfos[path].Conflict = true;

                                                        }
                                                        else
                                                        {
                                                            SandboxItemSyncInfo info = new SandboxItemSyncInfo();
                                                            info.Conflict = true;
                                                            currentSyncInfos.Add(path, info);

                                                        }

                                                        // Caching the resolved path lets the next view take
                                                        // the quick branch above for this conflict.
                                                        FullPathsByVersionableCache[versionableId] = path;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                            // gather the outgoing change
                            if (comp.OutgoingChangeSetsAfterBasis != null)
                            {
                                foreach (ChangeSetSyncDTO changeSet in comp.OutgoingChangeSetsAfterBasis)
                                {
                                    if (changeSet.Changes != null)
                                    {
                                        foreach (ChangeFolderSyncDTO cfs in changeSet.Changes)
                                        {
                                            if (cfs.Changes != null)
                                            {
                                                // Each change folder gets three structures: the
                                                // lookup requests, their changes in matching order,
                                                // and toBeFilledIn, which records the Ids of changes
                                                // queued because their item had no cached path.
                                                List<FilesystemClient.VersionableSearchTuple> versionals = new List<FilesystemClient.VersionableSearchTuple>();
                                                List<ChangeSyncDTO> changeList = new List<ChangeSyncDTO>();
                                                Dictionary<int, string> toBeFilledIn = new Dictionary<int, string>();
                                                foreach (ChangeSyncDTO change in cfs.Changes)
                                                {
                                                    String versionableId = change.VersionableItemId;
                                                    // With no cached path, the change queues a lookup
                                                    // and its Id is noted.
                                                    if (FullPathsByVersionableCache.ContainsKey(versionableId) == false)
                                                    {
                                                        FilesystemClient.VersionableSearchTuple tup = new FilesystemClient.VersionableSearchTuple(workspace.RepositoryUrl, workspace.WorkspaceItemId, comp.ComponentItemId, versionableId, change.VersionableItemType);
                                                        versionals.Add(tup);
                                                        changeList.Add(change);
                                                        toBeFilledIn.Add(change.Id, versionableId);
                                                    }
                                                    else if (change.AddType || change.DeleteType || change.MoveType)
                                                    {
                                                        if (toBeFilledIn.ContainsKey(change.Id) == false)
                                                        {
                                                            FilesystemClient.VersionableSearchTuple tup = new FilesystemClient.VersionableSearchTuple(workspace.RepositoryUrl, workspace.WorkspaceItemId, comp.ComponentItemId, versionableId, change.VersionableItemType);
                                                            versionals.Add(tup);
                                                            changeList.Add(change);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Plain modifications use the cached path,
                                                        // redirected through local moves. Added and Deleted
                                                        // are set only when the entry is new, while an
                                                        // existing entry just gains Outgoing.
                                                        // PotentialConflict is only ever raised here, never
                                                        // cleared.
                                                        String path = FullPathsByVersionableCache[versionableId];
                                                        if (updatedMovedItems.ContainsKey(path))
                                                        {
                                                            path = updatedMovedItems[path];
                                                        }
                                                        if (currentSyncInfos.ContainsKey(path))
                                                        {
                                                            currentSyncInfos[path].Outgoing = true;
                                                        }
                                                        else
                                                        {
                                                            SandboxItemSyncInfo info = new SandboxItemSyncInfo();
                                                            info.Outgoing = true;
                                                            info.Added = change.AddType;
                                                            info.Deleted = change.DeleteType;
                                                            currentSyncInfos.Add(path, info);
                                                        }
                                                        if (change.PotentialConflict)
                                                        {
                                                            currentSyncInfos[path].PotentialConflict = true;
                                                        }
                                                        FullPathsByVersionableCache[versionableId] = path;
                                                    }
                                                }

                                                // As with conflicts, a failed lookup is logged and
                                                // the whole batch is skipped for this view.
                                                FilesystemClient.VersionableFullPath[] vfp;
                                                try
                                                {
                                                    vfp = FilesystemClient.DefaultInstance.FindShareablesInSandbox(cfa, versionals.ToArray(), new NullProgressMonitor());
                                                }
                                                catch (Exception e2)
                                                {
                                                    vfp = null;
                                                    RTCTrace.Msg(TraceLevel.Warning, "Unable to fetch data for versionables " + e2);
                                                }
                                                if ((vfp != null) && (vfp.Length > 0))
                                                {
                                                    // Position c of vfp pairs with changeList[c].
                                                    for (int c = 0; c < changeList.Count; c++)
                                                    {
                                                        string versionableId = changeList[c].VersionableItemId;
                                                        string path = null;
                                                        // When no sandbox path was found, a deleted item
                                                        // with a recorded move target has that recorded name
                                                        // marked as a move victim. No sync info entry is
                                                        // made for it.
                                                        if (vfp[c] == null)
                                                        {
                                                            if (changeList[c].DeleteType && MovedItemsCache.ContainsKey(versionableId))
                                                            {
                                                                path = MovedItemsCache[versionableId];
                                                                path = ResilientPath.GetResilientPath(path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
                                                                MoveVictims.Add(path);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            path = ResilientPath.GetResilientPath(vfp[c].FullPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));

                                                            // For a move, the name recorded by
                                                            // AddProspectiveMoveVictims is marked as a move
                                                            // victim, in addition to flagging the found path.
                                                            if (changeList[c].MoveType && MovedItemsCache.ContainsKey(versionableId))
                                                            {
                                                                String moveMightEye = MovedItemsCache[versionableId];
                                                                moveMightEye = ResilientPath.GetResilientPath(moveMightEye.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
                                                                MoveVictims.Add(moveMightEye);
                                                            }
                                                 
                                                            // The entry at the redirected path gains Outgoing.
                                                            // Added, Deleted and Moved are copied only when the
                                                            // entry is new, and the resolved path is written
                                                            // back to FullPathsByVersionableCache.
                                                            if (path != null)
                                                            {
                                                                if (updatedMovedItems.ContainsKey(path))
                                                                {
                                                                    path = updatedMovedItems[path];
                                                                }
                                                                if (currentSyncInfos.ContainsKey(path))
                                                                {
                                                                    currentSyncInfos[path].Outgoing = true;
                                                                }
                                                                else
                                                                {
                                                                    SandboxItemSyncInfo info = new SandboxItemSyncInfo();
                                                                    info.Outgoing = true;
                                                                    info.Added = changeList[c].AddType;
                                                                    info.Deleted = changeList[c].DeleteType;
                                                                    info.Moved = changeList[c].MoveType;
                                                                    currentSyncInfos.Add(path, info);
                                                                }
                                                                if (changeList[c].PotentialConflict)
                                                                {
                                                                    currentSyncInfos[path].PotentialConflict = true;
                                                                }
                                                                if (FullPathsByVersionableCache.ContainsKey(versionableId) == false)
                                                                {
                                                                    FullPathsByVersionableCache.Add(versionableId, path);
                                                                }
                                                                else
                                                                {
                                                                    FullPathsByVersionableCache[versionableId] = path;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }

                            // gather the incoming change
                            if (comp.IncomingChangeSetsAfterBasis != null)
                            {
                                foreach (ChangeSetSyncDTO changeSet in comp.IncomingChangeSetsAfterBasis)
                                {
                                    if (changeSet.Changes != null)
                                    {
                                        foreach (ChangeFolderSyncDTO cfs in changeSet.Changes)
                                        {
                                            if (cfs.Changes != null)
                                            {
                                                // Uses the same batching as outgoing changes, but
                                                // adds, deletes and moves are not resolved again: a
                                                // cached path is used whenever one exists.
                                                List<FilesystemClient.VersionableSearchTuple> versionals = new List<FilesystemClient.VersionableSearchTuple>();
                                                List<ChangeSyncDTO> changeList = new List<ChangeSyncDTO>();
                                                foreach (ChangeSyncDTO change in cfs.Changes)
                                                {
                                                    String versionableId = change.VersionableItemId;

                                                    // found a potential accepted folder
                                                    if (FilesystemClient.IsFolder(change) && change.AddType && PotentialAcceptedFolders.ContainsKey(versionableId) == false)
                                                    {
                                                        FilesystemClient.VersionableSearchTuple tup = new FilesystemClient.VersionableSearchTuple(workspace.RepositoryUrl, workspace.WorkspaceItemId, comp.ComponentItemId, versionableId, change.VersionableItemType);
                                                        PotentialAcceptedFolders.Add(versionableId, tup);
                                                    }

                                                    if (FullPathsByVersionableCache.ContainsKey(versionableId) == false)
                                                    {
                                                        // create versional for item full name lookup
                                                        FilesystemClient.VersionableSearchTuple tup = new FilesystemClient.VersionableSearchTuple(workspace.RepositoryUrl, workspace.WorkspaceItemId, comp.ComponentItemId, versionableId, change.VersionableItemType);
                                                        versionals.Add(tup);
                                                        changeList.Add(change);
                                                    }
                                                    else
                                                    {
                                                        // Unlike the outgoing phase, Added and Deleted are
                                                        // overwritten on every incoming change. An incoming
                                                        // add or delete therefore replaces values set by
                                                        // earlier phases for the same path.
                                                        String path = FullPathsByVersionableCache[versionableId];
                                                        bool added = change.AddType;
                                                        bool deleted = change.DeleteType;
                                                        if (updatedMovedItems.ContainsKey(path))
                                                        {
                                                            path = updatedMovedItems[path];
                                                        }
                                                        if (currentSyncInfos.ContainsKey(path))
                                                        {
                                                            currentSyncInfos[path].Incoming = true;
                                                        }
                                                        else
                                                        {
                                                            SandboxItemSyncInfo info = new SandboxItemSyncInfo();
                                                            info.Incoming = true;
                                                            currentSyncInfos.Add(path, info);
                                                        }
                                                        currentSyncInfos[path].Added = added;
                                                        currentSyncInfos[path].Deleted = deleted;

                                                        FullPathsByVersionableCache[versionableId] = path;
                                                    }

                                                }

                                                // A failed lookup is logged and leaves this batch
                                                // unresolved for the view.
                                                FilesystemClient.VersionableFullPath[] vfp;
                                                try
                                                {
                                                    vfp = FilesystemClient.DefaultInstance.FindShareablesInSandbox(cfa, versionals.ToArray(), new NullProgressMonitor());
                                                }
                                                catch (Exception e2)
                                                {
                                                    vfp = null;
                                                    RTCTrace.Msg(TraceLevel.Warning, "Unable to fetch data for versionables " + e2);
                                                }
                                                if ((vfp != null) && (vfp.Length > 0))
                                                {
                                                    for (int c = 0; c < changeList.Count; c++)
                                                    {
                                                        // Null results are skipped. Each resolved one flags
                                                        // its redirected path as incoming and is cached.
                                                        if (vfp[c] != null)
                                                        {
                                                            String path = ResilientPath.GetResilientPath(vfp[c].FullPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
                                                            if (path != null)
                                                            {
                                                                String versionableId = changeList[c].VersionableItemId;
                                                                bool added = changeList[c].AddType;
                                                                bool deleted = changeList[c].DeleteType;
                                                                if (updatedMovedItems.ContainsKey(path))
                                                                {
                                                                    path = updatedMovedItems[path];
                                                                }
                                                                if (currentSyncInfos.ContainsKey(path))
                                                                {
                                                                    currentSyncInfos[path].Incoming = true;
                                                                }
                                                                else
                                                                {
                                                                    SandboxItemSyncInfo info = new SandboxItemSyncInfo();
                                                                    info.Incoming = true;
                                                                    currentSyncInfos.Add(path, info);
                                                                }
                                                                currentSyncInfos[path].Added = added;
                                                                currentSyncInfos[path].Deleted = deleted;
                                                                if (FullPathsByVersionableCache.ContainsKey(versionableId) == false)
                                                                {
                                                                    FullPathsByVersionableCache.Add(versionableId, path);
                                                                }
                                                                else
                                                                {
                                                                    FullPathsByVersionableCache[versionableId] = path;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                // Runs once per view, after all components, so AcceptedFoldersCache is rebuilt
                // before listeners hear of the update.
                ProcessAddedFoldersIfNeeded();
                SandboxItemSyncInfo tempSyncInfo;
                // Diffs the new map against the old one: a path counts as updated when it is new,
                // gone, or its info fails Match. Example: old {A: Incoming} and new {A: Incoming,
                // B: Outgoing} adds only B. If A then vanished in the next view, the second loop
                // would add A. A path present in both maps whose info fails Match in both loops is
                // listed twice.
                foreach (KeyValuePair<string, SandboxItemSyncInfo> kvp in currentSyncInfos)
                {
                    if (!syncInfos.TryGetValue(kvp.Key, out tempSyncInfo) || !SandboxItemSyncInfo.Match(kvp.Value, tempSyncInfo))
                    {
                        CacheUpdates.Add(kvp.Key);
                    }
                }

                foreach (KeyValuePair<string, SandboxItemSyncInfo> kvp in syncInfos)
                {
                    if (!currentSyncInfos.TryGetValue(kvp.Key, out tempSyncInfo) || !SandboxItemSyncInfo.Match(kvp.Value, tempSyncInfo))
                    {
                        CacheUpdates.Add(kvp.Key);
                    }
                }
                // The old dictionary is emptied and dropped, and the new one becomes current
                // before listeners are notified, so Get calls made from handlers see this view.
                syncInfos.Clear();
                syncInfos = currentSyncInfos;

                // false marks a full rebuild rather than a status-only notice.
                OnSandboxCacheUpdated(false);
            }
        }

        /// <summary>
        /// Looks up every pending incoming folder addition in the sandbox. Each folder found moves
        /// from PotentialAcceptedFolders to AcceptedFoldersCache, while missing ones stay pending
        /// for later views.
        /// </summary>
        private void ProcessAddedFoldersIfNeeded()
        {
            try
            {
                // With nothing pending, no lookup call is made.
                if (PotentialAcceptedFolders.Count == 0)
                {
                    return;
                }

                List<FilesystemClient.VersionableSearchTuple> tuples = new List<FilesystemClient.VersionableSearchTuple>();
                System.Collections.IEnumerator enumerator = PotentialAcceptedFolders.Values.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    tuples.Add(enumerator.Current as FilesystemClient.VersionableSearchTuple);
                }

                // Uses the DisplayName of the current SyncCache sandbox as the base for the
                // lookup.
                FilesystemClient.VersionableFullPath[] vfp = FilesystemClient.DefaultInstance.FindShareablesInSandbox(SyncCache.Instance.CurrentSandbox.DisplayName, tuples.ToArray(), new NullProgressMonitor());
                if ((vfp == null) || (vfp.Length == 0))
                {
                    return;
                }

                // Removal goes by the VersionableId carried in each result, so it does not rely on
                // result order. Null results are left pending.
                for (int i = 0; i < vfp.Length; ++i)
                {
                    if (vfp[i] == null)
                    {
                        continue;
                    }

                    String path = ResilientPath.GetResilientPath(vfp[i].FullPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
                    PotentialAcceptedFolders.Remove(vfp[i].VersionableId);
                    AcceptedFoldersCache.Add(path);
                }
            }
            catch (Exception e2)
            {
                // Any failure is logged and swallowed. Folders moved before the failure stay
                // moved, and the rest remain pending.
                RTCTrace.Msg(TraceLevel.Warning, "Unable to fetch data for versionables " + e2);
            }
        }

        /// <summary>
        /// Returns the stored entry for an exact key match, or null when the path has no sync
        /// state. The key must be in the same full, normalized form that SyncViewEventHandler
        /// built.
        /// </summary>
        public SandboxItemSyncInfo GetSandboxItemSyncInfo(String path)
        {
            if (syncInfos.ContainsKey(path))
            {
                return syncInfos[path];
            }   
            return null;
        }

        /// <summary>
        /// Always returns a new object, never null, built from the folder's own entry plus every
        /// entry at or below the folder. It scans all keys, so the cost grows with the size of the
        /// map. Example: for C:\sb\a with entries C:\sb\a\x.cs Incoming and C:\sb\a\d\y.cs
        /// Outgoing, both Incoming and Outgoing are assigned true on the result.
        /// </summary>
        public SandboxItemSyncInfo GetSandboxItemSyncInfoForFolder(String path)
        {
            // get the sync info for the folder specified
            SandboxItemSyncInfo sinfo = new SandboxItemSyncInfo();
            if (syncInfos.ContainsKey(path))
            {
                // A copy of the folder's own entry: the aggregation below must not raise the stored
                // flags. Conflict and Unresolved go first, as their setters clear the directions.
                SandboxItemSyncInfo own = syncInfos[path];
                sinfo = new SandboxItemSyncInfo { Conflict = own.Conflict, Unresolved = own.Unresolved, Outgoing = own.Outgoing, Incoming = own.Incoming,
                    Ignored = own.Ignored, Locked = own.Locked, Shared = own.Shared, Solution = own.Solution, PotentialConflict = own.PotentialConflict,
                    Added = own.Added, Deleted = own.Deleted, Moved = own.Moved };
            }

            // walk the info for all children and include the sync info that is appropriate for the overlay.
            Dictionary<string, SandboxItemSyncInfo>.KeyCollection keys = syncInfos.Keys;
            foreach (String key in keys)
            {
                // The folder itself and the keys below it count; a sibling such as "C:\sb\ab" does
                // not count for "C:\sb\a".
                if (ResilientPath.IsSameOrChildOf(key, path))
                {
                    // Children can only cause assignments of true, and only for these six flags.
                    // Added, Deleted, Moved, Ignored, Shared and Solution come only from the
                    // folder's own entry.
                    SandboxItemSyncInfo info = syncInfos[key];
                    if (info.Incoming)
                    {
                        sinfo.Incoming = true;
                    }
                    if (info.Outgoing)
                    {
                        sinfo.Outgoing = true;
                    }
                    if (info.Locked)
                    {
                        sinfo.Locked = true;
                    }
                    if (info.Conflict)
                    {
                        sinfo.Conflict = true;
                    }
                    if (info.PotentialConflict)
                    {
                        sinfo.PotentialConflict = true;
                    }
                    if (info.Unresolved)
                    {
                        sinfo.Unresolved = true;
                    
                    }
                }
            }
            return sinfo;
        }

        /// <summary>
        /// Records or overwrites the full name for a versionable ID in MovedItemsCache, so the last
        /// call for an ID wins. The outgoing phase of the next sync view reads it for deletes and
        /// moves of that item.
        /// </summary>
        internal void AddProspectiveMoveVictims(String versionableId, String fileOrFolderFullName)
        {
            if (MovedItemsCache.ContainsKey(versionableId))
            {
                MovedItemsCache[versionableId] = fileOrFolderFullName;
            }
            else
            {
                MovedItemsCache.Add(versionableId, fileOrFolderFullName);
            }
        }

        /// private lock class
        public static object lockClass = new object();

        /// <summary>
        /// The single instance handed out by DefaultInstance, null until it is first requested.
        /// </summary>
        private static SandboxInformatonCache instance = null;
    }
}
