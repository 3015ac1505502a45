/*
 * Keeps the work item history tree in step with the current work item, and builds the tree's
 * context menus, opening actions and refreshes. One lazily created instance listens to
 * CurrentWorkItemManager. Once a root has been registered through SetWorkItemHistoryTreeRoot, it
 * marks the matching tree item as current and passes its wrapper on to WIHistoryManager. Refreshes
 * rebuild the root from WIHistoryManager.RefreshHistoryTree and fill folders from the bucket map
 * returned by GetMapOnDays. A folder's Handle is the list of bucket keys it shows, while a work
 * item node's Handle is its WorkItemHistoryWrapper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.workitem.ui.workitemhistory.data;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using System.Collections;
using com.ibm.team.workitem.ui.workitemhistory;
using System.ComponentModel;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.common.model;
using System.Windows.Documents;
using Microsoft.VisualStudio.PlatformUI;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;

namespace com.ibm.team.workitem.ui.workitemhistory
{
    internal class VisualStudioWorkItemHistoryNodeUpdater
    {
        /// <summary>
        /// Root searched when the current work item changes; while it is null, those changes are
        /// ignored.
        /// </summary>
        private TreeItem WorkItemHistoryTreeRoot = null;
        private static VisualStudioWorkItemHistoryNodeUpdater instance;
        /// <summary>
        /// Guards creation of the single instance so concurrent first accesses construct it only
        /// once.
        /// </summary>
        private static Object lockinstance = new Object();
        /// <summary>
        /// Private so that DefaultInstance is the only way in; subscribing here ties the
        /// singleton's life to CurrentWorkItemManager's event.
        /// </summary>
        private VisualStudioWorkItemHistoryNodeUpdater()
        {
            CurrentWorkItemManager.DefaultInstance.PropertyChanged += new PropertyChangedEventHandler(CurrentWorkPropertyChanged);
        }

        /// <summary>
        /// Created on first access under the lock. If the constructor throws, the error is traced
        /// and null is returned, and instance stays null, so the next access tries to create it
        /// again.
        /// </summary>
        public static VisualStudioWorkItemHistoryNodeUpdater DefaultInstance
        {
            get
            {
                lock (lockinstance)
                {
                    if (instance == null)
                    {
                        try
                        {
                            instance = new VisualStudioWorkItemHistoryNodeUpdater();
                        }
                        catch (Exception e)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "WIHistoryManager: Default instance could not be created. - " + e);
                            instance = null;
                        }
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Reacts to a change of the current work item by finding that item in the registered tree
        /// and updating both the node and WIHistoryManager.
        /// </summary>
        private void CurrentWorkPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property name, and a null name, is ignored.
            if (e.PropertyName != null && e.PropertyName.Equals("CurrentWorkItem"))  // We have a new current work item
            {
                WorkItemHistoryWrapper NewCurrentWorkItem = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;

                if (WorkItemHistoryTreeRoot != null)
                {
                    // The search runs over the root's SubItemsExpandFolders list, and the first
                    // match ends it.
                    IList<TreeItem> SubItemsExpandFolders1 = WorkItemHistoryTreeRoot.SubItemsExpandFolders;
                    TreeItem foundItem = null;
                    //Find the tree item for the CurrentWorkItem
                    if (NewCurrentWorkItem != null)
                    {
                        foreach (TreeItem woItem in SubItemsExpandFolders1)
                        {
                            if (woItem.Handle != null)
                            {
                                if (woItem.Handle is WorkItemHistoryWrapper)
                                {
                                    WorkItemHistoryWrapper wiWrap = woItem.Handle as WorkItemHistoryWrapper;
                                    // Both the item id and the repository URL must match, so the
                                    // same id coming from two repositories is not confused.
                                    if (wiWrap.ItemId.Equals(NewCurrentWorkItem.ItemId) && (wiWrap.RepositoryURL.Equals(NewCurrentWorkItem.RepositoryURL)))
                                    {
                                        foundItem = woItem;
                                        break;
                                    }
                                }
                            }
                        }

                        // If no node matches, or the matching node is not a WIHistoryTreeItem,
                        // neither the tree nor WIHistoryManager is changed.
                        if (foundItem != null)
                        {
                            if (foundItem is WIHistoryTreeItem)
                            {
                                WIHistoryTreeItem wiTreeItem = foundItem as WIHistoryTreeItem;

                                wiTreeItem.IsCurrent = true;

                                WIHistoryManager.DefaultInstance.CurrentWorkItem = wiTreeItem.Handle as WorkItemHistoryWrapper;
                            }
                        }
                    }
                    else
                    {
                        // A cleared current work item clears WIHistoryManager's current item,
                        // whether or not the tree contains anything.
                        WIHistoryManager.DefaultInstance.CurrentWorkItem = null;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selected history entry in the default work item editor. Null items return
        /// silently, and so do folders, whose Handle is a bucket list rather than a
        /// WorkItemHistoryWrapper.
        /// </summary>
        public void ActOnSelectedTreeItem(WIHistoryTreeItem workItemTreeItem, DependencyObject sender)
        {
            if (workItemTreeItem == null)
                return;
            WorkItemHistoryWrapper itemHistoryWrapper = workItemTreeItem.Handle as WorkItemHistoryWrapper;
            if (itemHistoryWrapper == null)
                return;

            // Checks the connection to the entry's repository, using sender as the UI context; the
            // check may return null.
            ITeamRepository teamRepository = RepositoryConnectionUtils.ValidateRepositoryConnection(sender, itemHistoryWrapper.RepositoryURL);

            // The item is opened only for a repository that is logged in; otherwise nothing
            // happens.
            if (teamRepository != null && (teamRepository.State == TeamRepositoryState.STATE_LOGGED_IN))
            {
                // open the item 
                WorkItemClientUIEnvironment.CurrentWorkItemEditorHelper.OpenWorkItemInDefaultEditor(sender, itemHistoryWrapper);
            }
        }
        /// <summary>
        /// Builds and immediately opens a context menu for a history node. Work item nodes get the
        /// fixed history menu items, followed by items contributed for a single-item selection of
        /// their wrapper. Folders get no menu at all.
        /// </summary>
        public void AddContextMenu(WIHistoryTreeItem workItemTreeItem, TreeView selectedTreeView)
        {
            ContextMenu contextMenu = new ContextMenu();
            bool contextMeunuAdded = false;
            switch (workItemTreeItem.Type)
            {
                case WIHistoryTreeItemType.WORK_ITEM:
                    // Work item items
                    AddMenusForHistoryItem(contextMenu, selectedTreeView);
                    WorkItemHistoryWrapper hwrapper = workItemTreeItem.Handle as WorkItemHistoryWrapper;
                    ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(selectedTreeView, hwrapper), contextMenu);
                    contextMeunuAdded = true;
                    break;
                case WIHistoryTreeItemType.FOLDER:
                    // No menus for folders
                    break;
            }

            if (contextMeunuAdded)
            {
                // The tree view's Tag must hold the TreeViewItem that owns the menu; the cast
                // throws if it holds anything else.
                TreeViewItem treeViewItem = (TreeViewItem)selectedTreeView.Tag;
                treeViewItem.ContextMenu = contextMenu;
                treeViewItem.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Shows the tree-level context menu, which holds only the refresh item, on the
        /// TreeViewItem stored in the tree view's Tag.
        /// </summary>
        public void WIHistoryTreeContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView)
        {
            ContextMenu contextMenu = new ContextMenu();
            AddMenusForHistoryFolder(contextMenu, selectedTreeView);
            TreeViewItem treeViewItem = (TreeViewItem)selectedTreeView.Tag;
            treeViewItem.ContextMenu = contextMenu;
            treeViewItem.ContextMenu.IsOpen = true;
            // Marks the event handled so that WPF does not go on to open any other context menu
            // for the same right click.
            e.Handled = true;

        }

        /// <summary>
        /// Refills one folder node from the bucket map. Nodes that are not WIHistoryTreeItem
        /// folders are left untouched. The folder is cleared, and then, for each bucket key in its
        /// Handle, one WORK_ITEM child is added per wrapper in that bucket's list, in list order.
        /// </summary>
        public void RefreshItemsInTree(TreeItem currentRoot, System.Windows.Threading.Dispatcher dispatcher)
        {
            int fodldersBuilt = 0;
            // The map is fetched before the type checks, so it is read even when the method
            // returns early.
            Dictionary<int, List<WorkItemHistoryWrapper>> mapOnDays = WIHistoryManager.DefaultInstance.GetMapOnDays();
            if (!(currentRoot is WIHistoryTreeItem))
                return;
            WIHistoryTreeItem wiItemForRendering = (WIHistoryTreeItem)currentRoot;

            if (wiItemForRendering.Type != WIHistoryTreeItemType.FOLDER)
                return;
            PendingChildrenComputer computer = new PendingChildrenComputer(dispatcher);
            try
            {
                // If the Handle is not a List<int>, buckets is null and the loop throws. The catch
                // below logs that, leaving the folder already cleared and empty.
                List<int> buckets = wiItemForRendering.Handle as List<int>;
                wiItemForRendering.Clear();
                foreach (int bucket in buckets)
                {
                    // Only keys 1 to 5 are handled, and any other key adds nothing. For example, a
                    // Handle of [1, 4] with a map {1: [a, b]} yields children a and b, and key 4
                    // adds nothing because the map lacks it.
                    switch (bucket)
                    {
                        case 1:
                            if (mapOnDays.ContainsKey(1))
                            {
                                List<WorkItemHistoryWrapper> workItems = mapOnDays[1];
                                fodldersBuilt++;
                                foreach (WorkItemHistoryWrapper wiItemWrapper in workItems)
                                {
                                    // The display text is built from the summary and id by
                                    // WIHistoryTreeUtil.
                                    string DisplayName = WIHistoryTreeUtil.GetTreeItemDisplayName(wiItemWrapper.Summary, wiItemWrapper.Id);
                                    WIHistoryTreeItem folder = new WIHistoryTreeItem(DisplayName, WIHistoryTreeItemType.WORK_ITEM, wiItemForRendering, wiItemWrapper);
                                    wiItemForRendering.Add(folder);
                                }
                            }
                            break;
                        case 2:
                            if (mapOnDays.ContainsKey(2))
                            {
                                List<WorkItemHistoryWrapper> workItems = mapOnDays[2];
                                foreach (WorkItemHistoryWrapper wiItemWrapper in workItems)
                                {
                                    string DisplayName = WIHistoryTreeUtil.GetTreeItemDisplayName(wiItemWrapper.Summary, wiItemWrapper.Id);
                                    WIHistoryTreeItem folder = new WIHistoryTreeItem(DisplayName, WIHistoryTreeItemType.WORK_ITEM, wiItemForRendering, wiItemWrapper);
                                    wiItemForRendering.Add(folder);
                                }
                            }
                            break;
                        case 3:
                            if (mapOnDays.ContainsKey(3))
                            {
                                List<WorkItemHistoryWrapper> workItems = mapOnDays[3];
                                foreach (WorkItemHistoryWrapper wiItemWrapper in workItems)
                                {
                                    string DisplayName = WIHistoryTreeUtil.GetTreeItemDisplayName(wiItemWrapper.Summary, wiItemWrapper.Id);
                                    WIHistoryTreeItem folder = new WIHistoryTreeItem(DisplayName, WIHistoryTreeItemType.WORK_ITEM, wiItemForRendering, wiItemWrapper);
                                    wiItemForRendering.Add(folder);
                                }
                            }
                            break;
                        case 4:
                            if (mapOnDays.ContainsKey(4))
                            {
                                List<WorkItemHistoryWrapper> workItems = mapOnDays[4];
                                foreach (WorkItemHistoryWrapper wiItemWrapper in workItems)
                                {
                                    string DisplayName = WIHistoryTreeUtil.GetTreeItemDisplayName(wiItemWrapper.Summary, wiItemWrapper.Id);
                                    WIHistoryTreeItem folder = new WIHistoryTreeItem(DisplayName, WIHistoryTreeItemType.WORK_ITEM, wiItemForRendering, wiItemWrapper);
                                    wiItemForRendering.Add(folder);
                                }
                            }
                            break;
                        case 5:
                            if (mapOnDays.ContainsKey(5))
                            {
                                List<WorkItemHistoryWrapper> workItems = mapOnDays[5];
                                foreach (WorkItemHistoryWrapper wiItemWrapper in workItems)
                                {
                                    string DisplayName = WIHistoryTreeUtil.GetTreeItemDisplayName(wiItemWrapper.Summary, wiItemWrapper.Id);
                                    WIHistoryTreeItem folder = new WIHistoryTreeItem(DisplayName, WIHistoryTreeItemType.WORK_ITEM, wiItemForRendering, wiItemWrapper);
                                    wiItemForRendering.Add(folder);
                                }
                            }
                            break;

                    }
                }

            }
            catch (Exception eX)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error in refresh History Entries" + eX.Message);
            }


        }

        /// <summary>
        /// Rebuilds the whole tree under rootItem. The root is cleared, then filled with the
        /// top-level items WIHistoryManager builds for it.
        /// </summary>
        public void RefreshWIHistoryTree(TreeItem rootItem, System.Windows.Threading.Dispatcher dispatcher)
        {
            List<TreeItem> treeItems = new List<TreeItem>();
            PendingChildrenComputer computer = new PendingChildrenComputer(dispatcher);


            try
            {
                rootItem.Clear();
                treeItems = WIHistoryManager.DefaultInstance.RefreshHistoryTree(rootItem);
                foreach (TreeItem item in treeItems)
                {
                    rootItem.Add(item);
                }

                // Runs after all top-level items have been added, so the pending-children
                // computation starts from the filled root.
                computer.StartPendingChildrenComputation(rootItem);

            }
            catch (Exception eX)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error in refresh History Entries" + eX.Message);
            }


        }

        /// <summary>
        /// Appends the work item entries in a fixed order, with separators between the groups: open
        /// in editor, open in web UI, copy web URL, copy id and summary, set current, remove
        /// current, then potential duplicates. Each item passes the tree view as its command
        /// parameter and carries its own command binding, so the command is handled on that menu
        /// item.
        /// </summary>
        private void AddMenusForHistoryItem(ContextMenu contextMenu, TreeView selectedTreeView)
        {
            MenuItem openItemMenu = new MenuItem();
            openItemMenu.Header = WorkItemUIResources.OpenWorkItem_Menu;
            openItemMenu.Command = WorkItemCommands.OpenWorkIteminEditor;
            openItemMenu.CommandParameter = selectedTreeView;
            openItemMenu.CommandBindings.Add(new OpenWorkItemInEditorBinding());
            openItemMenu.SnapsToDevicePixels = true;
            openItemMenu.IsEnabled = true;
            contextMenu.Items.Add(openItemMenu);

            MenuItem openInBrowserMenu = new MenuItem();
            openInBrowserMenu.Header = WorkItemUIResources.Open_in_Web_UI_Menu;
            openInBrowserMenu.Command = WorkItemCommands.OpenWorkItem;
            openInBrowserMenu.CommandParameter = selectedTreeView;
            openInBrowserMenu.CommandBindings.Add(new OpenWorkItemBinding());
            openInBrowserMenu.SnapsToDevicePixels = true;
            openInBrowserMenu.IsEnabled = true;
            contextMenu.Items.Add(openInBrowserMenu);
            Separator middleSeparator = new Separator();
            contextMenu.Items.Add(middleSeparator);

            MenuItem copyWebMenu = new MenuItem();
            copyWebMenu.Header = WorkItemUIResources.WorkItemExplorer_COPY_WEBURL_WORKITEM_MENUU;
            copyWebMenu.Command = WorkItemCommands.CopyWebURL;
            copyWebMenu.CommandParameter = selectedTreeView;
            copyWebMenu.CommandBindings.Add(new CopyWebURBinding());

            contextMenu.Items.Add(copyWebMenu);

            MenuItem copyIdandSummaryMenu = new MenuItem();
            copyIdandSummaryMenu.Command = WorkItemCommands.CopyIDSummary;
            copyIdandSummaryMenu.CommandParameter = selectedTreeView;
            copyIdandSummaryMenu.Header = WorkItemUIResources.WorkItemExplorer_COPY_ID_SUMMARY_WORKITEM_MENUTMENU;
            copyIdandSummaryMenu.SnapsToDevicePixels = true;
            copyIdandSummaryMenu.CommandBindings.Add(new CopyIDSummaryBinding());
            copyIdandSummaryMenu.IsEnabled = true;
            contextMenu.Items.Add(copyIdandSummaryMenu);

            middleSeparator = new Separator();
            contextMenu.Items.Add(middleSeparator);

            MenuItem startCurretnWork = new MenuItem();
            startCurretnWork.Command = WorkItemCommands.StartCurrentWork;
            startCurretnWork.CommandParameter = selectedTreeView;
            startCurretnWork.Header = WorkItemUIResources.CurrentWorkItem_SetCurrent_Menu;
            startCurretnWork.SnapsToDevicePixels = true;
            startCurretnWork.CommandBindings.Add(new StartCurrentWorkItemBinding());
            startCurretnWork.IsEnabled = true;
            contextMenu.Items.Add(startCurretnWork);

            MenuItem stopCurrentWork = new MenuItem();
            stopCurrentWork.Command = WorkItemCommands.StopCurrentWork;
            stopCurrentWork.CommandParameter = selectedTreeView;
            stopCurrentWork.Header = WorkItemUIResources.CurrentWorkItem_RemoveCurrent_Menu;
            stopCurrentWork.SnapsToDevicePixels = true;
            stopCurrentWork.CommandBindings.Add(new StopCurrentWorkItemBinding());
            stopCurrentWork.IsEnabled = true;
            contextMenu.Items.Add(stopCurrentWork);
            middleSeparator = new Separator();
            contextMenu.Items.Add(middleSeparator);
            MenuItem duplicatesMenu = new MenuItem();
            duplicatesMenu.Command = WorkItemCommands.FindPotentialDuplicates;
            duplicatesMenu.CommandParameter = selectedTreeView;
            duplicatesMenu.Header = WorkItemUIResources.Potential_Duplicates_Exception_Title;
            duplicatesMenu.SnapsToDevicePixels = true;
            duplicatesMenu.CommandBindings.Add(new PotentialDuplicateWorkItemBindings());
            duplicatesMenu.IsEnabled = true;
            contextMenu.Items.Add(duplicatesMenu);
            middleSeparator = new Separator();
            contextMenu.Items.Add(middleSeparator);
        }
        /// <summary>
        /// The folder menu holds a single refresh entry, with its icon loaded from the work item
        /// image pool and a binding attached to the item itself.
        /// </summary>
        private void AddMenusForHistoryFolder(ContextMenu contextMenu, TreeView selectedTreeView)
        {
            MenuItem refreshWIMenu = new MenuItem();
            refreshWIMenu.Command = WorkItemCommands.RefreshWorkItemTreeItem;
            refreshWIMenu.CommandParameter = selectedTreeView;
            refreshWIMenu.Icon = WorkItemImagePool.GetImage("refreshquery.gif", "EnabledIcons/");
            refreshWIMenu.Header = WorkItemUIResources.WorkItemFolder_REFRESH_CONTEXTMENU;
            refreshWIMenu.CommandBindings.Add(new RefreshWorkItemHistoryBinding());
            contextMenu.Items.Add(refreshWIMenu);
        }

        /// <summary>
        /// Registers the tree root that CurrentWorkPropertyChanged searches. Until this is called,
        /// changes to the current work item do not reach the tree or WIHistoryManager.
        /// </summary>
        public void SetWorkItemHistoryTreeRoot(TreeItem workItemHistoryRoot)
        {
            WorkItemHistoryTreeRoot = workItemHistoryRoot;
        }
    }
}
