/*
 * Builds and maintains the data behind the sandbox explorer tree: one SandboxTreeItem root for the
 * sandbox directory, whose children are read from disk and decorated with source-control overlays.
 * The constructor connects the provider to the explorer, SCM and filesystem event mediators and to
 * the sandbox information cache. Exploring a sandbox sets the sandbox path and builds the root's
 * first level, and PopulateInBackground is registered to compute the children of expanded nodes.
 * Change events lead to two operations: RefreshNode reconciles a node's children with the disk by
 * path, and UpdateSyncInfo recomputes properties and glyphs down the loaded tree. The path lookups
 * translate absolute paths into a walk from root, using the sandbox field as prefix, so root and
 * sandbox must be set by an explore before those lookups can succeed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.foundation.core.operationrunner;
using System.Windows.Controls;
using System.Windows;
using com.ibm.team.foundation.core.io;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common.events;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.events;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.resource;


namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    /// <summary>
    /// The constructor's subscriptions are what make an instance react, so creating one is enough
    /// for it to start receiving explorer, cache and filesystem events.
    /// </summary>
    class SandboxToolwindowDataProvider
    {

        /// <summary>
        /// Top-level collection returned by GetItems. After an explore it holds the root item. It
        /// is emptied when the current sandbox is removed and before each new explore.
        /// </summary>
        private TreeItems items;
        /// <summary>
        /// Tree node for the sandbox directory itself. It is null until a sandbox is explored and
        /// again after OnCurrentSandboxRemoved, and several handlers check for null before walking
        /// from it.
        /// </summary>
        private SandboxTreeItem root;
        /// <summary>
        /// Sandbox directory path. The lookup helpers cut it off the front of full paths, and it is
        /// the first argument to every GetResourceProperties call.
        /// </summary>
        private string sandbox = null;
        
        public TreeItems GetItems()
        {
            return this.items;
        }

        /// <summary>
        /// Subscribes to the shared DefaultInstance mediators and cache, so each handler below runs
        /// whenever and on whichever thread those instances raise their events.
        /// </summary>
        public SandboxToolwindowDataProvider()
        {
            this.items = new TreeItems();
            items.Clear();
            SandboxExplorerEventMediator.DefaultInstance.RemoveCurrentSandbox += new EventHandler<EventArgs>(OnCurrentSandboxRemoved);
            SandboxExplorerEventMediator.DefaultInstance.ExploreSandbox += new EventHandler<SandboxExploredEventArgs>(this.SandboxExplored);
            SandboxExplorerEventMediator.DefaultInstance.SandboxPopulated += new EventHandler<SandboxEventArgs>(this.OnSandboxPopulated);
            SandboxExplorerEventMediator.DefaultInstance.RefreshFolders += new EventHandler<RefreshFolderEventArgs>(OnFoldersRefreshed);
            // PopulateInBackground is registered as the child computer for expanded nodes. It only
            // reads the node and the disk and returns a new list, leaving the node itself
            // untouched.
            SandboxExplorerEventMediator.DefaultInstance.SandboxExplorerNodeExpanded += new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);
            SandboxExplorerEventMediator.DefaultInstance.CollapseAllNodes += new EventHandler(CollapseAllNodes);
            SandboxExplorerEventMediator.DefaultInstance.JazzProperties += new EventHandler<JazzPropertiesEventArgs>(OnJazzProperties);
            SandboxInformatonCache.DefaultInstance.SandboxCacheUpdated += new EventHandler<SandboxCacheEventArgs>(SandboxCacheUpdated);
            ScmEventMediator.DefaultInstance.FoldersDisconnected += new EventHandler<ShareDisconnectFolderEventArgs>(FoldersDisconnected);
            ScmEventMediator.DefaultInstance.FoldersShared += new EventHandler<ShareDisconnectFolderEventArgs>(FoldersShared);
            FilesystemEventMediator.DefaultInstance.LoadedUnloadedElements += new EventHandler<SandboxEventArgs>(ElementsLoadedUnloaded);
        }

        private void OnJazzProperties(object sender, JazzPropertiesEventArgs e)
        {
            // Opens one properties dialog per path, in the order the event lists them.
            foreach (string path in e.pathList)
            {
                ResourcePropertyData.ShowJazzPropertiesDialog(path, true);
            }
        }

        private void ElementsLoadedUnloaded(object sender, SandboxEventArgs e)
        {
            // Loading or unloading can change any part of the tree, so the whole tree is
            // reconciled from root, and then sync info is forced down every loaded node.
            if (root != null)
            {
                RefreshNode(root.FullName);
                UpdateSyncInfo(root, true);
            }
        }

        private void OnCurrentSandboxRemoved(object sender, EventArgs e)
        {
            // With root dropped, the share, disconnect and load handlers return early until the
            // next explore.
            items.Clear();
            root = null;
        }

        private void OnFoldersRefreshed(object sender, RefreshFolderEventArgs e)
        {
            // Only paths that FindSandboxItem can reach in the loaded tree are refreshed; any
            // other path is skipped.
            if (e.refreshedFolders.Count > 0)
            {
                foreach (String refreshedPath in e.refreshedFolders)
                {
                    SandboxTreeItem sandboxItem = FindSandboxItem(refreshedPath);
                    if (sandboxItem != null)
                    {
                        string foldersPath = sandboxItem.FullName;
                        // The refresh runs only when the found item's path matches the requested
                        // one under ResilientPath's comparison.
                        if (ResilientPath.Equals(foldersPath, refreshedPath))
                        {
                            // Children are reconciled first, so the forced sync pass that follows
                            // also covers any items just added.
                            RefreshNode(sandboxItem.FullName);
                            UpdateSyncInfo(sandboxItem, true);
                        }
                    }
                }
            }
        }

        private void FoldersDisconnected(object sender, ShareDisconnectFolderEventArgs e)
        {
            // Share and disconnect both change only sharing state, so they take the same refresh
            // path.
            RefreshFoldersAffectedByShareOrDisconnect(e.affectedFolders);
        }

        private void FoldersShared(object sender, ShareDisconnectFolderEventArgs e)
        {
            RefreshFoldersAffectedByShareOrDisconnect(e.affectedFolders);
        }

        private void RefreshFoldersAffectedByShareOrDisconnect(List<string> affectedFolders)
        {
            // Nothing to do before a sandbox is explored or when the event names no folders.
            if (affectedFolders.Count == 0 || root == null)
            {
                return;
            }
            // you don't get events for the top-level folders,
            // so refresh all immediate sub-items
            IList<TreeItem> subItems = root.SubItems;

            // Only immediate children of root are matched, so an affected path deeper in the tree
            // finds no match and is ignored. Example: with root C:\sb, C:\sb\proj matches a
            // top-level folder, while C:\sb\proj\src does not.
            foreach (string parentPath in affectedFolders)
            {
                foreach (TreeItem item in subItems)
                {
                    if (item is SandboxTreeItem)
                    {
                        SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                        if (ResilientPath.Equals(sandboxItem.FullName, parentPath))
                        {
                            // it's a root folder, so we can refresh it
                            RefreshNode(sandboxItem.FullName);
                            // Forced, so properties and glyphs are recomputed for the folder and
                            // every loaded descendant, whether or not the cache has pending
                            // updates for them.
                            UpdateSyncInfo(sandboxItem, true);
                        }
                    }
                }
            }
        }

        private void OnSandboxPopulated(object sender, SandboxEventArgs e)
        {
            // The sender is expected to be the tree view, since ExpandRoot looks up the root's
            // container in it.
            CustomTreeView tree = sender as CustomTreeView;

            ExpandRoot(tree);
        }


        private void ExpandRoot(TreeView treeView)
        {
            // ContainerFromItem returns null while WPF has not generated a container for root; in
            // that case the tree is left as it is.
            TreeViewItem rootTreeViewItem = treeView.ItemContainerGenerator.ContainerFromItem(root) as TreeViewItem;

            if (rootTreeViewItem != null)
            {
                rootTreeViewItem.IsSelected = true;
                rootTreeViewItem.IsExpanded = true;
            }
        }

        private void CollapseAllNodes(object sender, EventArgs e)
        {
            // Any sender other than a TreeView is ignored.
            if(sender is TreeView)
            {
                TreeView tree = sender as TreeView;
                foreach(TreeItem treeItem in items) 
                 {
                    TreeViewItem rootTreeViewItem = tree.ItemContainerGenerator.ContainerFromItem(treeItem) as TreeViewItem;
                    if (rootTreeViewItem != null)
                    {
                        // Top-level items are expanded rather than collapsed, so after this pass
                        // the sandbox node stays open and only its direct children are folded.
                        rootTreeViewItem.IsExpanded = true;
                        ItemCollection collection = rootTreeViewItem.Items;
                        foreach(TreeItem childTreeItem in collection)
                        {
                            // Child containers are found through CustomTreeView.ContainerFromItem
                            // with the tree; a child with no generated container is skipped.
                            TreeViewItem childTreeViewItem = CustomTreeView.ContainerFromItem(tree, childTreeItem);
                            if (childTreeViewItem != null)
                            {
                                childTreeViewItem.IsExpanded = false;
                            }

                        }
                    }
                 }
            }
        }

        internal void ShowExpandedSandbox(TreeView treeView)
        {
            // Does the same as the SandboxPopulated handler, but takes the tree view directly
            // instead of an event sender.
            ExpandRoot(treeView);
        }

        private void SandboxExplored(object sender, SandboxExploredEventArgs e)
        {
            // The sandbox's display name is used as its directory path from here on. It feeds the
            // DirectoryInfo for root and every path lookup.
            this.Sandbox = e.sandbox.DisplayName;
            CustomTreeView tree = sender as CustomTreeView;
            
            // Runs synchronously on the event's thread and reports to the monitor the event
            // carries.
            PopulateTopLevelFolders(tree, e.monitor);
        }

        private void PopulateTopLevelFolders(TreeView tree, IProgressMonitor monitor)
        {
            // Progress is split into 100 units: 10 once root exists, 80 for reading its children,
            // and 10 in the finally block, which runs even if population throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SandboxExplorerResources.EXPLORING_SANDBOX, Sandbox), 100);
            try
            {
                // Any previous tree is discarded, so exploring again rebuilds from scratch rather
                // than reconciling.
                items.Clear();
                
                DirectoryInfo directory = new DirectoryInfo(sandbox);
                SandboxItemWrapper rootWrapper = new SandboxItemWrapper(directory);
                // Root is named by the full sandbox path, while the nodes below it are named by
                // their own file or folder names.
                root = new SandboxTreeItem(sandbox, SandboxTreeItemType.SANDBOX, null, rootWrapper);
                items.Add(root);
                monitor.Worked(10);
                // A placeholder child is attached before population and removed afterwards. The
                // final children come only from the list PopulateInBackground returns.
                root.Add(new UnresolvedChildrenPlaceholderItem(root));

                 List<TreeItem> result =PopulateInBackground(root, new SubProgressMonitor(monitor, 80));

                // clear out the hack, always add it on click.
                root.Clear();

                foreach (TreeItem item in result)
                {
                    // Each returned child is re-added through TreeItem.InsertByName into the now
                    // empty root.
                    TreeItem.InsertByName(root, item);
                }
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Setting this does not rebuild the tree or reset root. SandboxExplored sets it and then
        /// repopulates.
        /// </summary>
        public string Sandbox
        {
            get { return sandbox; }
            set { this.sandbox = value; }
        }

        /// <summary>
        /// Reads one directory level from disk for parent and returns new, unattached
        /// SandboxTreeItems with share details and overlays filled in, without modifying parent. A
        /// parent whose handle is not a wrapper around an existing DirectoryInfo, such as a file
        /// node or a folder deleted since, yields an empty list.
        /// </summary>
        private List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> result = new List<TreeItem>();

            try
            {
                object systemInfoObj = parent.Handle;
                object fileSystemInfo = null;
                if(systemInfoObj is SandboxItemWrapper)
                {
                    fileSystemInfo = (systemInfoObj as SandboxItemWrapper).Handle;
                }
               
                DirectoryInfo directory = fileSystemInfo != null ? fileSystemInfo as DirectoryInfo : null;
                if (directory != null)
                {
                    // Refresh drops the cached file system state, so Exists reflects a deletion
                    // made after the node was built.
                    directory.Refresh();
                }
                
                if (directory != null && directory.Exists)
                {
                    try
                    {
                        // Both listings are taken before progress begins, so the work total can
                        // count every entry.
                        DirectoryInfo[] subDirectories = directory.GetDirectories();
                        FileInfo[] subFiles = directory.GetFiles();

                        // The total is 10 fixed units plus one per entry: 2 now, 3 after folders,
                        // 3 after files and 2 in the finally block. Example: 4 folders and 6 files
                        // give 20 units. Entries skipped below never use their unit.
                        monitor = ProgressMonitorUtil.BeginWork(monitor, SandboxExplorerResources.FETCHING_SANDBOX_DETAILS, 10 + subDirectories.Length + subFiles.Length);
                        monitor.Worked(2);

                        if (subDirectories != null && subDirectories.Length > 0)
                        {
                            foreach (DirectoryInfo subDirectory in subDirectories)
                            {
                                // Names starting with .jazz are hidden only when SandboxUtil
                                // reports them as top-level folders.
                                if (subDirectory.Name.StartsWith(".jazz") && SandboxUtil.IsTopLevelFolder(subDirectory))
                                {
                                    continue;
                                }

                                // Hidden at every depth, by an exact, case-sensitive name match.
                                if (subDirectory.Name.Equals(".metadata"))
                                {
                                    continue;
                                }
                                
                                // One synchronous GetResourceProperties call is made per listed
                                // entry, each given one progress unit.
                                ResourcePropertiesDTO resourceProps = FilesystemClient.DefaultInstance.GetResourceProperties(
                                                                                    sandbox, subDirectory.FullName, false,
                                                                                    new SubProgressMonitor(monitor, 1));

                                SandboxItemWrapper wrapper = new SandboxItemWrapper(subDirectory);
                                
                                SandboxTreeItem newItem = new SandboxTreeItem(subDirectory.Name,
                                                                                SandboxTreeItemType.FOLDER, parent, wrapper);

                                SandboxUtil.FillInShareDetails(wrapper, resourceProps);
                                
                                // Ignored takes precedence over Shared, and the dirty underlay is
                                // considered only for shared items.
                                if (resourceProps.Ignored)
                                {
                                    newItem.Overlay1 = SCMImageCollection.GetImageUri("ignored_ovr.gif");

                                }
                                else if (resourceProps.Shared)
                                {
                                    newItem.Overlay1 = SCMImageCollection.GetImageUri("version_controlled.gif");
                                    if (resourceProps.Dirty)
                                    {
                                        newItem.Underlay = SCMImageCollection.GetImageUri("pending_under.gif");
                                    }
                                }

                                // UpdateGlyphs then clears Underlay and resets Overlay1 from the
                                // wrapper filled above and from cached sync info. The final icons
                                // therefore follow the wrapper and the cache, not only the lines
                                // above.
                                this.UpdateGlyphs(newItem);

                                // Each folder gets a placeholder child; its real children are
                                // computed later, not here.
                                newItem.Add(new UnresolvedChildrenPlaceholderItem(newItem));
                                TreeItem.InsertByName(result, newItem);
                            }
                        }

                        monitor.Worked(3);

                        if (subFiles != null && subFiles.Length > 0)
                        {
                            foreach (FileInfo subFile in subFiles)
                            {
                                // The equality test skips only files whose attributes are exactly
                                // System. A file that also carries another flag, such as Hidden,
                                // is still listed.
                                if (subFile.Attributes == FileAttributes.System)
                                {
                                    continue;
                                }

                                // clientdb.xml is hidden only at the sandbox's top level; the same
                                // name deeper down is shown.
                                if (subFile.Name.Equals("clientdb.xml") && SandboxUtil.IsTopLevelFile(subFile.FullName))
                                {
                                    continue;
                                }
                                
                                ResourcePropertiesDTO resourceProps = FilesystemClient.DefaultInstance.GetResourceProperties(
                                                                                    sandbox, subFile.FullName, false, 
                                                                                    new SubProgressMonitor(monitor,1));
                                SandboxItemWrapper wrapper = new SandboxItemWrapper(subFile);
                                SandboxUtil.FillInShareDetails(wrapper, resourceProps);

                                SandboxTreeItem newItem = new SandboxTreeItem(subFile.Name,
                                                                                SandboxTreeItemType.FILE, parent, wrapper);

                                if (resourceProps.Ignored)
                                {
                                    newItem.Overlay1 = SCMImageCollection.GetImageUri("ignored_ovr.gif");

                                }
                                else if (resourceProps.Shared)
                                {
                                    newItem.Overlay1 = SCMImageCollection.GetImageUri("version_controlled.gif");
                                    if (resourceProps.Dirty)
                                    {
                                        newItem.Underlay = SCMImageCollection.GetImageUri("pending_under.gif");
                                    }
                                }
                                
                                this.UpdateGlyphs(newItem);
                                // Files get no placeholder child, unlike folders.
                                TreeItem.InsertByName(result, newItem);
                            }
                        }

                        monitor.Worked(3);

                    }

                    catch (System.IO.IOException)
                    {
                        // On an I/O failure the entries gathered so far are returned, and the
                        // finally block below still completes the monitor.
                        return result;
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early return, using whichever monitor the
                // variable holds at that point.
                monitor.Worked(2);
                monitor.Done();
            }
            return result;
        }


        /// <summary>
        /// Handles cache updates in two stages. Unless the event is status-only, paths that were
        /// added, deleted or moved, or that have no cached info, cause their parents to be
        /// reconciled with disk. Then, in every case, top-level items get a non-forced sync update
        /// that descends only into branches containing updated paths.
        /// </summary>
        private void SandboxCacheUpdated(object sender, SandboxCacheEventArgs e)
        {
            // The pending update list is read from the cache itself, not from the event.
            List<string> updatedPaths = SandboxInformatonCache.DefaultInstance.CacheUpdates;
            if (!e.statusOnly)
            {
                List<string> parentsToBeUpdated = new List<string>();
                List<string> childrenToBeUpdated = new List<string>();
                foreach (string updatedPath in updatedPaths)
                {
                    SandboxItemSyncInfo syncInfo = SandboxInformatonCache.DefaultInstance.GetSandboxItemSyncInfo(updatedPath);
                    if (syncInfo != null)
                    {
                        // Content-only changes are skipped here; the glyph pass at the end picks
                        // them up.
                        if (syncInfo.Added || syncInfo.Deleted || syncInfo.Moved)
                        {
                            this.AddParentsThatNeedRefresh(updatedPath, parentsToBeUpdated, childrenToBeUpdated);
                        }
                    }
                    else
                    {
                        RTCTrace.Msg(TraceLevel.Verbose, "Null info in sandbox information cache for " + updatedPath);
                        this.AddParentsThatNeedRefresh(updatedPath, parentsToBeUpdated, childrenToBeUpdated);
                    }

                }
                // Move victims and accepted folders are treated the same as structural changes and
                // go through the same de-duplication.
                foreach (string victimPath in SandboxInformatonCache.DefaultInstance.MoveVictims)
                {
                    this.AddParentsThatNeedRefresh(victimPath, parentsToBeUpdated, childrenToBeUpdated);
                }
                foreach (string acceptedFolder in SandboxInformatonCache.DefaultInstance.AcceptedFoldersCache)
                {
                    this.AddParentsThatNeedRefresh(acceptedFolder, parentsToBeUpdated, childrenToBeUpdated);
                }
                
                // RefreshParent maps each recorded child path back to its parent; the parent list
                // only served as a filter. Two children under the same parent both pass the
                // filter, so that parent is reconciled once for each of them.
                foreach (string parentToBeUpdated in childrenToBeUpdated)
                {
                    this.RefreshParent(parentToBeUpdated);
                }
            }

            if (root != null)
            {
                // you don't get events for the top-level folders,
                // so recalculate syncinfo for all of them
                IList<TreeItem> subItems = root.SubItems;

                foreach (TreeItem item in subItems)
                {
                    if (item is SandboxTreeItem)
                    {
                        SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                        // Not forced, so each top-level item is updated only if some cached update
                        // path equals it or lies under it.
                        this.UpdateSyncInfoForItem(sandboxItem, false);
                    }
                }
            }
        }

        /// <summary>
        /// Records child only when its parent in the tree is not below an already recorded parent.
        /// Example: with C:\sb\a recorded, a change at C:\sb\a\b\f.txt has parent C:\sb\a\b, a
        /// strict child of C:\sb\a, so it is skipped, because reconciling C:\sb\a also reconciles
        /// its loaded subtree. Only earlier entries are checked, so an ancestor recorded later does
        /// not remove its descendants.
        /// </summary>
        private void AddParentsThatNeedRefresh(string child, List<string> parentsToBeUpdated, List<string> childrenWhoseParentsNeedUpdate)
        {
            SandboxTreeItem parent = FindParentItem(child);
            // if it's a moved folder, it's parent might not exist, because the parent was moved as well
            if (parent == null)
            {
                parent = FindLastValidParentInPath(child); // empty element in the tree
            }
            // When neither lookup finds a node, the path is not recorded at all.
            if (parent != null)
            {
                string parentPath = parent.FullName;

                bool alreadyThere = false;
                // check that none of the parents is already in the list
                // (if so, the child will be refreshed when the parent is refreshed)
                foreach (string alreadyMarked in parentsToBeUpdated)
                {
                    if (!ResilientPath.Equals(parentPath, alreadyMarked) && ResilientPath.IsChildOf(parentPath, alreadyMarked))
                    {
                        alreadyThere = true;
                        break;
                    }
                }
                if (!alreadyThere)
                {
                    parentsToBeUpdated.Add(parentPath);
                    childrenWhoseParentsNeedUpdate.Add(child);
                }
            }
        }

        /// <summary>
        /// Forced calls always update. Otherwise the item is updated only when a cached update path
        /// equals itemPath or lies under it, which prunes untouched branches during the recursive
        /// walk from UpdateSyncInfo.
        /// </summary>
        private void UpdateSyncInfoForItem(SandboxTreeItem sandboxItem, bool forceUpdate)
        {
             
            bool needToUpdate = false;
            string itemPath = sandboxItem.FullName;
            if (!forceUpdate)
            {
                // first test: does anything within this folder need updating that may change
                // visual attributes of this folder
             
                foreach (string updatedPath in SandboxInformatonCache.DefaultInstance.CacheUpdates)
                {
                    if (ResilientPath.IsChildOf(updatedPath, itemPath) || ResilientPath.Equals(updatedPath, itemPath))
                    {
                        needToUpdate = true;
                        break;
                    }
                }
            }
            else
            {
                needToUpdate = true;
            }
            if (needToUpdate)
            {
                this.UpdateSyncInfo(sandboxItem, forceUpdate);
            }
        }

        /// <summary>
        /// Refreshes one item's share details and glyphs. For folders it then recurses into the
        /// loaded children through UpdateSyncInfoForItem with the same forceUpdate, so a forced
        /// call covers the whole loaded subtree. Children that are not SandboxTreeItem are skipped.
        /// </summary>
        private void UpdateSyncInfo(SandboxTreeItem item, bool forceUpdate)
        {
            object sandboxItem = item.Handle;
            // Properties come first because UpdateGlyphs reads the wrapper flags they refill.
            this.UpdateProperties(item);
            this.UpdateGlyphs(item);

            if ((sandboxItem is SandboxItemWrapper) && ((sandboxItem as SandboxItemWrapper).Handle  is DirectoryInfo))
            {
                IList<TreeItem> subItems = item.SubItems;
                foreach (TreeItem subItem in subItems)
                {
                    if (subItem is SandboxTreeItem)
                    {
                        UpdateSyncInfoForItem(subItem as SandboxTreeItem, forceUpdate);
                    }
                }                
            }
        }

        private void UpdateProperties(SandboxTreeItem item)
        {
            SandboxItemWrapper wrapper = item.Handle as SandboxItemWrapper;
                
            if (wrapper != null)
            {
                // Fetched synchronously with no progress reporting, once per item visited, so a
                // forced update over a large loaded tree makes one call per node.
                ResourcePropertiesDTO resourceProps = FilesystemClient.DefaultInstance.GetResourceProperties(
                                                        sandbox, wrapper.Handle.FullName, false,
                                                        new NullProgressMonitor());

                SandboxUtil.FillInShareDetails(wrapper, resourceProps);
            }

        }

        /// <summary>
        /// Files look up their own sync info in the cache and folders use the folder variant. A
        /// handle that is not a wrapper leaves the item's glyphs untouched.
        /// </summary>
        private void UpdateGlyphs(SandboxTreeItem item)
        {
            object sandboxItem = item.Handle;
            SandboxItemSyncInfo info = null;

            FileSystemInfo fileSystemInfo = null;
            if (sandboxItem is SandboxItemWrapper)
            {
                fileSystemInfo = (sandboxItem as SandboxItemWrapper).Handle;
                if (fileSystemInfo is FileInfo)
                {
                    FileInfo fileInfo = fileSystemInfo as FileInfo;
                    info = SandboxInformatonCache.DefaultInstance.GetSandboxItemSyncInfo(fileInfo.FullName);
                }
                else if (fileSystemInfo is DirectoryInfo)
                {
                    DirectoryInfo directoryInfo = fileSystemInfo as DirectoryInfo;
                    info = SandboxInformatonCache.DefaultInstance.GetSandboxItemSyncInfoForFolder(directoryInfo.FullName);
                }
                UpdateGlyphsForFileOrFolder(item, info);
            }
        }

        /// <summary>
        /// Rebuilds the decorations in two layers. The first comes from the wrapper's lock, ignored
        /// and shared flags. The second comes from cached sync info when there is any; it can
        /// override Overlay1 and add the pending, change and conflict glyphs. Overlay1 is not
        /// cleared up front but is reassigned from the wrapper flags whenever the handle is a
        /// wrapper.
        /// </summary>
        private void UpdateGlyphsForFileOrFolder(SandboxTreeItem item, SandboxItemSyncInfo info)
        {
            // clear what's there
            item.Underlay = null;
            item.Overlay2 = null;
            item.Overlay3 = null;
            item.Overlay4 = null;
            
            bool isShared = false;

            object sandboxItem = item.Handle;
            FileSystemInfo fileSystemInfo = null;
            if (sandboxItem is SandboxItemWrapper)
            {
                SandboxItemWrapper sandboxItemWrapper = sandboxItem as SandboxItemWrapper;
                fileSystemInfo = sandboxItemWrapper.Handle;
                if (fileSystemInfo is FileInfo)
                {
                    // Lock state is queried again for files on every update, and LockedItemsCache
                    // is kept matching it: the path is added once when locked and removed
                    // otherwise.
                    sandboxItemWrapper.IsLocked = SandboxUtil.IsLocked(fileSystemInfo.FullName);
                    if (sandboxItemWrapper.IsLocked)
                    {
                        item.Overlay4 = SCMImageCollection.GetImageUri("lock_blue_ovr.gif");
                        if (!SandboxInformatonCache.DefaultInstance.LockedItemsCache.Contains(fileSystemInfo.FullName))
                        {
                            SandboxInformatonCache.DefaultInstance.LockedItemsCache.Add(fileSystemInfo.FullName);
                        }
                    }
                    else 
                    {
                        SandboxInformatonCache.DefaultInstance.LockedItemsCache.Remove(fileSystemInfo.FullName);
                    }
                }

                // IgnoredItemsCache is kept in step the same way, and ignored wins over shared for
                // Overlay1.
                if (sandboxItemWrapper.IsIgnored) 
                {
                    item.Overlay1 = SCMImageCollection.GetImageUri("ignored_ovr.gif");
                    if (!SandboxInformatonCache.DefaultInstance.IgnoredItemsCache.Contains(fileSystemInfo.FullName))
                    {
                        SandboxInformatonCache.DefaultInstance.IgnoredItemsCache.Add(fileSystemInfo.FullName);
                    }
                    
                }
                else 
                {
                    SandboxInformatonCache.DefaultInstance.IgnoredItemsCache.Remove(fileSystemInfo.FullName);
                    if (sandboxItemWrapper.IsShared)
                    {
                        item.Overlay1 = SCMImageCollection.GetImageUri("version_controlled.gif");
                        isShared = true;
                    }
                    else
                    {
                        item.Overlay1 = null;
                    }
                }
            }

            // unchanged wrt disk, but state unknown
            if (info == null)
            {
              // we have everything we need 
                return;
            }
            // Cached info overrides the wrapper for Overlay1, and a shared flag from either source
            // enables the change and conflict glyphs below.
            if (info.Ignored)
            {
                item.Overlay1 = SCMImageCollection.GetImageUri("ignored_ovr.gif");
            }
            else if (info.Shared)
            {
                item.Overlay1 = SCMImageCollection.GetImageUri("version_controlled.gif");
                isShared = true;
            }

            // override under vcd
            if (info.Unresolved)
            {
                item.Underlay = SCMImageCollection.GetImageUri("pending_under.gif");
            }

            // overlay2 is incoming/outgoing

            if (info.Incoming && info.Outgoing && isShared != false)
            {
                // Incoming and outgoing together give the combined glyph, and either alone gives
                // its own. All three require the item to be shared, so an unshared item with
                // pending changes shows no Overlay2.
                item.Overlay2 = SCMImageCollection.GetImageUri("inout_ovr.gif");
            }
            else if (info.Incoming && isShared != false)
            {
                item.Overlay2 = SCMImageCollection.GetImageUri("in_ovr.gif");
            }
            else if (info.Outgoing)
            {
                if (isShared)
                {
                    item.Overlay2 = SCMImageCollection.GetImageUri("out_ovr.gif");
                }
            }

            // overlay3 is conflict
            if (info.Conflict)
            {
                if (isShared)
                {
                    // Conflicts are shown only on shared items.
                    item.Overlay3 = SCMImageCollection.GetImageUri("merconflic_ovr.gif");
                }
            }
        }


        private void RefreshParent(String fullPath)
        {
            // Reconciles the node that contains fullPath; for a top-level item that node is root
            // itself.
            string parentPath = GetParentPath(fullPath);
            RefreshNode(parentPath);
        }

        /// <summary>
        /// Reconciles a loaded node's children with the disk by path and leaves existing child
        /// objects in place. Nodes not in the tree, and nodes whose children
        /// PendingChildrenComputer reports as unresolved, are left alone, so their directories are
        /// not read.
        /// </summary>
        private void RefreshNode(string fullPath)
        {

            SandboxTreeItem item = FindSandboxItem(fullPath);
            if (item != null)
            {
                if (!PendingChildrenComputer.HasUnresolvedChildren(item))
                {

                    // Fresh children are built with no progress reporting. Those matching existing
                    // paths are used only for comparison and then discarded; only those with new
                    // paths are inserted.
                    List<TreeItem> newChildren = PopulateInBackground(item, new NullProgressMonitor());

                    // this will force child nodes, if they are expanded to refresh
                    IEnumerator<TreeItem> existingChildren = item.GetEnumerator();
                    existingChildren.Reset();
                    while (existingChildren.MoveNext())
                    {
                        SandboxTreeItem existingChild = existingChildren.Current as SandboxTreeItem;
                        string existingChildPath = existingChild.FullName;
                        // Existing children are reconciled first, depth-first, so every loaded
                        // level below is brought up to date before this level's adds and removes.
                        // Each recursion reads its own directory again.
                        RefreshNode(existingChildPath);
                    }

                    // Comparison is by full path with ResilientPath.Equals in both directions,
                    // which takes time quadratic in the child count. Example: existing {a, b} and
                    // disk {b, c} remove a and insert c, while b keeps its node and its own
                    // children.
                    List<TreeItem> itemsToBeDeleted = new List<TreeItem>();
                    List<TreeItem> itemsToBeAdded = new List<TreeItem>();
                    // search deleted items
                    existingChildren.Reset();
                    while (existingChildren.MoveNext())
                    {
                        SandboxTreeItem existingChild = existingChildren.Current as SandboxTreeItem;
                        string existingChildPath = existingChild.FullName;
                        bool existsInNewChildren = false;
                        foreach (TreeItem newChild in newChildren)
                        {
                            SandboxTreeItem sandboxItem = newChild as SandboxTreeItem;
                            if (sandboxItem != null)
                            {
                                string sandboxItemPath = sandboxItem.FullName;
                                if (ResilientPath.Equals(existingChildPath, sandboxItemPath))
                                {
                                    existsInNewChildren = true;
                                    break;
                                }
                            }
                        }
                        if (!existsInNewChildren)
                        {
                            itemsToBeDeleted.Add(existingChild);
                        }
                    }
                    // find new items
                    foreach (TreeItem newChild in newChildren)
                    {
                        SandboxTreeItem sandboxItem = newChild as SandboxTreeItem;
                        // The flag stays true, meaning add, unless some existing child has the
                        // same path.
                        bool existsInNewChildren = true;
                        if (sandboxItem != null)
                        {
                            string sandboxItemPath = sandboxItem.FullName;
                            existingChildren.Reset();
                            while (existingChildren.MoveNext())
                            {
                                SandboxTreeItem existingChild = existingChildren.Current as SandboxTreeItem;
                                string existingChildPath = existingChild.FullName;
                                if (ResilientPath.Equals(existingChildPath, sandboxItemPath))
                                {
                                    existsInNewChildren = false;
                                }
                            }
                        }
                        if (existsInNewChildren)
                        {
                            itemsToBeAdded.Add(newChild);
                        }
                    }

                    foreach (TreeItem itemToBeDeleted in itemsToBeDeleted)
                    {
                        // Removals happen before insertions, and only after both lists are
                        // complete, so the enumerator over item is no longer in use while the
                        // collection changes.
                        item.Remove(itemToBeDeleted);
                    }

                    foreach (TreeItem itemToBeAdded in itemsToBeAdded)
                    {
                        TreeItem.InsertByName(item, itemToBeAdded);
                    }
                }
            }
        }

        /// <summary>
        /// Strips everything up to and including the sandbox prefix, splits the rest on
        /// backslashes, and joins all but the last segment onto sandbox. Example: with sandbox
        /// C:\sb, C:\sb\a\b\c.txt gives segments a, b and c.txt and parent C:\sb\a\b, while C:\sb\a
        /// gives C:\sb itself.
        /// </summary>
        private string GetParentPath(string fullPath)
        {
            int sandboxInPath = fullPath.IndexOf(sandbox, StringComparison.OrdinalIgnoreCase);
            string truncatedFullPath = fullPath.Substring(sandboxInPath + sandbox.Length);

            String[] splitPath = truncatedFullPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            string parentPath = sandbox;
            for (int i = 0; i < splitPath.Length - 1; i++)
            {
                parentPath = string.Join(@"\", new string[] { parentPath, splitPath[i] });
            }
            return parentPath;
        }

        private SandboxTreeItem FindParentItem(string fullPath)
        {
            // Looks up the node of the containing folder, which is null when that folder is not in
            // the loaded tree.
            String parentPath = GetParentPath(fullPath);
            return FindSandboxItem(parentPath);
        }

        /// <summary>
        /// Walks down from root one segment at a time and returns the deepest node found. Example:
        /// with C:\sb\a loaded but no child b under it, C:\sb\a\b\c returns the node for C:\sb\a.
        /// If the first segment is missing, root is returned, and if every segment matches, the
        /// result is the node for fullPath itself.
        /// </summary>
        private SandboxTreeItem FindLastValidParentInPath(string fullPath)
        {
            string parentPath = GetParentPath(fullPath);

            // Containment is tested case-insensitively, matching the OrdinalIgnoreCase search
            // below, and a path outside the sandbox yields null.
            if (!fullPath.ToLower().Contains(sandbox.ToLower()))
            {
                return null;
            }

            int sandboxInPath = fullPath.IndexOf(sandbox, StringComparison.OrdinalIgnoreCase);
            string truncatedFullPath = fullPath.Substring(sandboxInPath + sandbox.Length);

            String[] splitPath = truncatedFullPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            string folderPath = sandbox;
            SandboxTreeItem item = root;
            SandboxTreeItem lastGoodParent = root;
            // skip the root
            for (int i = 0; i < splitPath.Length; i++)
            {
                
                bool found = false;
                folderPath =  string.Join(@"\", new string[] { folderPath, splitPath[i] });
                foreach (TreeItem child in item.SubItems)
                {
                    if (child is SandboxTreeItem)
                    {
                        object sandboxItem = child.Handle;
                        FileSystemInfo fileSystemInfo = null;
                        if (sandboxItem is SandboxItemWrapper)
                        {
                            fileSystemInfo = (sandboxItem as SandboxItemWrapper).Handle;
                        }
                        string childPath = fileSystemInfo.FullName;
                        if (ResilientPath.Equals(childPath, folderPath))
                        {
                            item = (child as SandboxTreeItem);
                            lastGoodParent = item;
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    return lastGoodParent;
                }
                     
            }
            return item;
        }

        /// <summary>
        /// Resolves an absolute path to its node by matching each accumulated prefix against the
        /// children's wrapped FullName. It returns root for the sandbox path itself and returns
        /// null as soon as a segment has no matching child, so only loaded parts of the tree can be
        /// found.
        /// </summary>
        private SandboxTreeItem FindSandboxItem(string fullPath)
        {
            if (!fullPath.ToLower().Contains(sandbox.ToLower()))
            {
                return null;
            }

            int sandboxInPath = fullPath.IndexOf(sandbox, StringComparison.OrdinalIgnoreCase);
            string truncatedFullPath = fullPath.Substring(sandboxInPath + sandbox.Length);

            String[] splitPath = truncatedFullPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            string folderPath = sandbox;
            SandboxTreeItem item = this.root;
            // skip the root
            for (int i = 0; i < splitPath.Length; i++)
            {
                bool found = false;
                // The prefix grows by one segment per level, from C:\sb to C:\sb\a to C:\sb\a\b,
                // and at each level it must equal a child's path under ResilientPath's comparison.
                folderPath = string.Join(@"\", new string[] { folderPath, splitPath[i] });
                foreach (TreeItem child in item.SubItems)
                {
                    if (child is SandboxTreeItem)
                    {
                        object sandboxItem = child.Handle;
                        FileSystemInfo fileSystemInfo = null;
                        if (sandboxItem is SandboxItemWrapper)
                        {
                            fileSystemInfo = (sandboxItem as SandboxItemWrapper).Handle;
                        }
                        string childPath = fileSystemInfo.FullName;
                        if (ResilientPath.Equals(childPath, folderPath))
                        {
                            item = (child as SandboxTreeItem);
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    return null;
                }
            }
            return item;
        }
    }
}
