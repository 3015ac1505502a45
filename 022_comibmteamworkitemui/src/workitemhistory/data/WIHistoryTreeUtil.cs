/*
 * Builds and maintains the work item history tree that groups recently used work items by how many
 * days ago they were used. The day map from the history manager (keys 0 to 5, days back) drives
 * both the full rebuild from the root and the refill of a single folder. Item nodes carry a
 * history wrapper as their handle, while folder nodes carry text labels and, for refill, a list of
 * day keys. This code also supplies node icons, builds the context menus attached to the
 * TreeViewItem stored in the TreeView's Tag, and opens a selected item in the editor. Its
 * remaining methods refresh cached wrapper data from server summary DTOs and merge old and new
 * wrapper fields.
 */
namespace com.ibm.team.workitem.ui.workitemhistory.data
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Diagnostics;
    using com.ibm.team.repository.common;
    using com.ibm.team.process;
    using com.ibm.team.process.client;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui;
    using com.ibm.team.workitem.ui.bindings;
    using com.ibm.team.workitem.ui.commands;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.wrappers;
    using com.ibm.team.foundation.core.wrappers;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.registry;
    using com.ibm.team.foundation.ui.util;
    using com.ibm.team.RTC.NET.diagnostic;

	/// <summary>
	/// Util for the Work Item history tree.
	/// </summary>
    public class WIHistoryTreeUtil
    {
        /// <summary>
        /// Picks an icon for a tree node by its type: an item node uses the icon URL of its
        /// wrapper's work item type, and a folder node uses a fixed image resolved against this
        /// assembly's name. Any other node type leaves the result null.
        /// </summary>
        public Uri GetIconUri(WIHistoryTreeItemType type, Object handle)
        {
            //Build the appropriate icon and return.
            String imageUri = String.Empty;
            Uri uri = null;

            switch (type)
            {
                case WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM:
                    {
                        // The handle must be a WorkItemHistoryWrapper with a non-null Type.
                        // Otherwise, or if that type has no icon URL, the generic work item image
                        // below is used.
                        if (handle != null && handle is WorkItemHistoryWrapper)
                        {
                            WorkItemHistoryWrapper wrapper = handle as WorkItemHistoryWrapper;
                            if (wrapper != null && wrapper.Type != null)
                            {
                                uri = wrapper.Type.IconURL;
                            }
                        }

                        if (uri == null)
                        {
                            //Get the Default Item
                            imageUri = "wi_general.gif";
                            // Unlike the folder case, no assembly name is passed here, so the
                            // image pool resolves this image in its own default location.
                            uri = WorkItemImagePool.GetImageUri(imageUri, "EnabledIcons/");
                        }
                        break;
                    }

                case WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER:
                    {
                        imageUri = "historycollectn_obj.gif";
                        String assemblyName = this.GetType().Assembly.GetName().Name;
                        uri = WorkItemImagePool.GetImageUri(imageUri, "Navigator/", assemblyName);
                        break;
                    }
            }

            return uri;

        }

        /// <summary>
        /// Opens the selected history item in the work item editor, but only when its repository
        /// connection validates and is in the logged-in state. A null tree item, or a handle that
        /// is not a history wrapper, makes this do nothing.
        /// </summary>
        public static void ActOnSelectedTreeItem(WIHistoryTreeItem workItemTreeItem, System.Windows.DependencyObject sender)
        {

            if (workItemTreeItem == null)
            {
                return;
            }
            WorkItemHistoryWrapper wrapper = workItemTreeItem.Handle as WorkItemHistoryWrapper;

            if (wrapper == null)
            {
                return;
            }
            // The validation works from the sender and the repository URL stored on the wrapper. A
            // null result or any state other than logged in skips the open.
            ITeamRepository repository = com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.ValidateRepositoryConnection(sender, wrapper.RepositoryURL);

            if (repository != null && (repository.State == TeamRepositoryState.STATE_LOGGED_IN))
            {
                OpenWorkItemInEditorBinding.OpenWorkIteminEditor(sender, wrapper);
            }

        }
        /// <summary>
        /// Method to add a context menu to the work item tree item.
        /// </summary>
        /// <param name="workItemTreeItem"></param>
        /// <param name="selectedTreeView"></param>
        public void AddContextMenu(WIHistoryTreeItem workItemTreeItem, TreeView selectedTreeView)
        {
            // A fresh menu is built for every request and replaces whatever menu the TreeViewItem
            // had before.
            ContextMenu contextMenu = new ContextMenu();
            bool showContextMenu = false;

            // Only item nodes get a menu here. For a folder node showContextMenu stays false, so
            // nothing is attached or opened.
            switch (workItemTreeItem.Type)
            {
                case WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM: //Work Item
                    {
                        // The fixed entries are added first, so items contributed for the
                        // single-wrapper selection are appended after the trailing separator.
                        AddMenusForHistoryItem(contextMenu, selectedTreeView);
                        WorkItemHistoryWrapper workItem = workItemTreeItem.Handle as WorkItemHistoryWrapper;
                        ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(selectedTreeView, workItem), contextMenu);
                        showContextMenu = true;
                        break;
                    }
                case WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER:
                    {
                        break;
                    }
            }

            if (showContextMenu)
            {
                // The TreeView's Tag must hold the TreeViewItem that was clicked. The cast throws
                // if Tag holds something else, and a null Tag fails on the next line.
                TreeViewItem sourceTreeViewItem = (TreeViewItem)selectedTreeView.Tag;
                sourceTreeViewItem.ContextMenu = contextMenu;
                sourceTreeViewItem.ContextMenu.IsOpen = true;
            }

        }

        /// <summary>
        /// Attaches and opens a menu holding only the folder refresh entry, using the TreeViewItem
        /// kept in the TreeView's Tag.
        /// </summary>
        public void WIHistoryTreeContextMenu(System.Windows.Controls.ContextMenuEventArgs e, TreeView selectedTreeView)
        {
            ContextMenu contextMenu = new ContextMenu();

            AddMenusForHistoryFolder(contextMenu, selectedTreeView);
            TreeViewItem sourceTreeViewItem = (TreeViewItem)selectedTreeView.Tag;
            sourceTreeViewItem.ContextMenu = contextMenu;
            sourceTreeViewItem.ContextMenu.IsOpen = true;
            // Marking the routed event handled stops further ContextMenuOpening processing of this
            // event.
            e.Handled = true;
        }

        

        #region Refresh Tree Items

        /// <summary>
        /// Refills one folder node in place. The folder's handle must be a List&lt;int&gt; of day
        /// keys, and the items for each listed key from 1 to 5 are appended directly under the
        /// folder in list order. Key 0 and keys above 5 are ignored.
        /// </summary>
        public static void RefreshItemsInTree(TreeItem currentRoot, Dispatcher dispatcher)
        {
            int numberYesterday = 0;
            Dictionary<int, List<WorkItemHistoryWrapper>> dayMap = WIHistoryManager.DefaultInstance.GetMapOnDays();

            // Non-history nodes and item nodes leave the tree untouched, and the method returns
            // before any clearing happens.
            if (!(currentRoot is WIHistoryTreeItem))
                return;
            WIHistoryTreeItem currentItem = currentRoot as WIHistoryTreeItem;
            if (currentItem.Type != WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER)
                return;
            PendingChildrenComputer pendingChildrenComputer = new PendingChildrenComputer(dispatcher);

            try
            {
                // If the handle is not a List<int>, folderCategory is null and the foreach throws.
                // The catch below then logs a warning, and the folder is left already cleared.
                List<int> folderCategory = currentItem.Handle as List<int>;

                // Children are cleared before re-adding so a refresh does not duplicate entries.
                // Example: handle [4, 5] with two day-4 items and one day-5 item gives three
                // children, the day-4 ones first.
                currentItem.Clear();

                foreach (int folderCategoryName in folderCategory)
                {
                    switch (folderCategoryName)
                    {
                        // Keys 1 to 5 all follow the same pattern: look up that day's list in the
                        // map and add one item node per wrapper, with the folder as parent. A key
                        // missing from the map adds nothing.
                        case 1: //Yesterday
                            {
                                if (dayMap.ContainsKey(1))
                                {
                                    List<WorkItemHistoryWrapper> wiList = dayMap[1];                                   
                                    numberYesterday++;
                                    foreach (WorkItemHistoryWrapper wi in wiList)
                                    {
                                        String label = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                        WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, currentItem, wi);
                                        currentItem.Add(yesterdayItems);
                                    }

                                }

                                break;
                            }
                        case 2: //2 Days Ago
                            {
                                if (dayMap.ContainsKey(2))
                                {
                                    List<WorkItemHistoryWrapper> wiList = dayMap[2];                               


                                    foreach (WorkItemHistoryWrapper wi in wiList)
                                    {
                                        String label = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                        WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, currentItem, wi);
                                        currentItem.Add(yesterdayItems);
                                    }
                                }

                                break;
                            }
                        case 3: //3 Days ago
                            {
                                if (dayMap.ContainsKey(3))
                                {
                                    List<WorkItemHistoryWrapper> wiList = dayMap[3];
                                   

                                    foreach (WorkItemHistoryWrapper wi in wiList)
                                    {
                                        String label = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                        WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, currentItem, wi);
                                        currentItem.Add(yesterdayItems);
                                    }
                                }
                                break;
                            }
                        case 4: //4 Days ago
                            {
                                if (dayMap.ContainsKey(4))
                                {
                                    List<WorkItemHistoryWrapper> wiList = dayMap[4];
                                    

                                    foreach (WorkItemHistoryWrapper wi in wiList)
                                    {
                                        String label = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                        WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, currentItem, wi);
                                        currentItem.Add(yesterdayItems);
                                    }
                                }

                                break;
                            }
                        case 5: //5 days ago
                            {
                                if (dayMap.ContainsKey(5))
                                {
                                    List<WorkItemHistoryWrapper> wiList = dayMap[5];
                                   

                                    foreach (WorkItemHistoryWrapper wi in wiList)
                                    {
                                        String label = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                        WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, currentItem, wi);
                                        currentItem.Add(yesterdayItems);
                                    }
                                }
                                break;
                            }
                            

                    }
                }
               
            }
            catch (Exception ex)
            {
                // Any failure while rebuilding is logged as a warning and swallowed, so the folder
                // keeps whatever children were added before the failure.
                RTCTrace.Msg(TraceLevel.Warning, "Error in refresh History Entries" + ex.Message);
            }

        }

        /// <summary>
        /// Method to refresh the Work Item History tree.
        /// </summary>
        public static void RefreshWIHistoryTree(TreeItem rootItem, Dispatcher dispatcher)
        {

            // Rebuilds the whole tree under the root: clear it, build the top-level nodes, attach
            // them in order, then start pending child computation on the root.
            List<TreeItem> listItems = new List<TreeItem>();
            PendingChildrenComputer pendingChildrenComputer = new PendingChildrenComputer(dispatcher);
            try
            {
                rootItem.Clear();
                listItems = RefreshHistoryTree(rootItem);

                foreach (TreeItem item in listItems)
                {
                    rootItem.Add(item);
                }

                // This is started only after every top-level node has been attached. If building
                // throws, the catch logs a warning and this step is skipped.
                pendingChildrenComputer.StartPendingChildrenComputation(rootItem);
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error in refresh History Entries" + ex.Message);
            }
        }


        /// <summary>
        /// Turns a possibly HTML summary into plain text and then decodes HTML entities. The result
        /// is formatted with the id as argument 0 and the text as argument 1 of the resource
        /// format.
        /// </summary>
        public static String GetTreeItemDisplayName(String summary, int id)
        {
            String summaryData = System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(summary));
            return String.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT, id, summaryData);
        }

        #region Context Menus
        /// <summary>
        /// Adds the fixed item entries in this order: open in editor, open in web UI, separator,
        /// copy web URL, copy id and summary, separator, set current, remove current, and a final
        /// separator. Each entry gets its own command binding and the TreeView as its command
        /// parameter, so the bound handler finds the selection through the view.
        /// </summary>
        private static void AddMenusForHistoryItem(ContextMenu contextMenu, System.Windows.Controls.TreeView selectedTreeView)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Header = WorkItemUIResources.OpenWorkItem_Menu;
            menuItem.Command = WorkItemCommands.OpenWorkIteminEditor;
            menuItem.CommandParameter = selectedTreeView;
            menuItem.CommandBindings.Add(new OpenWorkItemInEditorBinding());
            menuItem.SnapsToDevicePixels = true;
            menuItem.IsEnabled = true;
            contextMenu.Items.Add(menuItem);

            MenuItem menuItem1 = new MenuItem();
            menuItem1.Header = WorkItemUIResources.Open_in_Web_UI_Menu;
            menuItem1.Command = WorkItemCommands.OpenWorkItem;
            menuItem1.CommandParameter = selectedTreeView;
            menuItem1.CommandBindings.Add(new OpenWorkItemBinding());
            menuItem1.SnapsToDevicePixels = true;
            menuItem1.IsEnabled = true;
            contextMenu.Items.Add(menuItem1);

            Separator seperator = new Separator();
            contextMenu.Items.Add(seperator);

            MenuItem copyWebURLMenu = new MenuItem();
            copyWebURLMenu.Header = WorkItemUIResources.WorkItemExplorer_COPY_WEBURL_WORKITEM_MENUU;
            copyWebURLMenu.Command = WorkItemCommands.CopyWebURL;
            copyWebURLMenu.CommandParameter = selectedTreeView;
            copyWebURLMenu.CommandBindings.Add(new CopyWebURBinding());
            contextMenu.Items.Add(copyWebURLMenu);

            MenuItem copyIDSummary = new MenuItem();
            copyIDSummary.Command = WorkItemCommands.CopyIDSummary;
            copyIDSummary.CommandParameter = selectedTreeView;
            copyIDSummary.Header = WorkItemUIResources.WorkItemExplorer_COPY_ID_SUMMARY_WORKITEM_MENUTMENU;
            copyIDSummary.SnapsToDevicePixels = true;
            copyIDSummary.CommandBindings.Add(new CopyIDSummaryBinding());
            copyIDSummary.IsEnabled = true;
            contextMenu.Items.Add(copyIDSummary);

            seperator = new Separator();
            contextMenu.Items.Add(seperator);

            MenuItem SetCurrent = new MenuItem();
            SetCurrent.Command = WorkItemCommands.StartCurrentWork;
            SetCurrent.CommandParameter = selectedTreeView;
            SetCurrent.Header = WorkItemUIResources.CurrentWorkItem_SetCurrent_Menu;
            SetCurrent.SnapsToDevicePixels = true;
            SetCurrent.CommandBindings.Add(new StartCurrentWorkItemBinding());
            SetCurrent.IsEnabled = true;

            contextMenu.Items.Add(SetCurrent);

            MenuItem RemoveCurrent = new MenuItem();
            RemoveCurrent.Command = WorkItemCommands.StopCurrentWork;
            RemoveCurrent.CommandParameter = selectedTreeView;
            RemoveCurrent.Header = WorkItemUIResources.CurrentWorkItem_RemoveCurrent_Menu;
            RemoveCurrent.SnapsToDevicePixels = true;
            RemoveCurrent.CommandBindings.Add(new StopCurrentWorkItemBinding());
            RemoveCurrent.IsEnabled = true;

            contextMenu.Items.Add(RemoveCurrent);

            seperator = new Separator();
            // The trailing separator divides these fixed entries from the items that
            // ContextMenuHelper appends afterwards.
            contextMenu.Items.Add(seperator);
        }

        /// <summary>
        /// The only folder entry is a refresh command bound to the history refresh binding. Like
        /// the item entries, it passes the TreeView as its parameter.
        /// </summary>
        private void AddMenusForHistoryFolder(ContextMenu contextMenu, TreeView selectedTreeView)
        {
            MenuItem refreshQuery = new MenuItem()
           {
               Command = WorkItemCommands.RefreshWorkItemTreeItem,
               CommandParameter = selectedTreeView,
               Icon = WorkItemImagePool.GetImage("refreshquery.gif", "EnabledIcons/"),
               Header = WorkItemUIResources.WorkItemFolder_REFRESH_CONTEXTMENU
           };

            refreshQuery.CommandBindings.Add(new RefreshWorkItemHistoryBinding());
            contextMenu.Items.Add(refreshQuery);
        }

        #endregion

        #endregion


        #region Refresh History Tree 

        /// <summary>
        /// Builds the top-level nodes from the day map without touching rootItem's children.
        /// Today's items go straight under the root, and later days go into folders.
        /// numberYesterday counts which of the days 0 to 3 have entries, and it decides whether day
        /// 3 stays separate or is merged with days 4 and 5.
        /// </summary>
        internal static List<TreeItem> RefreshHistoryTree(TreeItem rootItem)
        {

            List<TreeItem> listItems = new List<TreeItem>();
            int numberYesterday = 0;
            Dictionary<int, List<WorkItemHistoryWrapper>> dayMap = WIHistoryManager.DefaultInstance.GetMapOnDays();

            try
            {
                // Key 0 (today) gets no folder. Its items are returned as top-level nodes whose
                // parent is the root.
                if (dayMap.ContainsKey(0)) //TODAY
                {
                    List<WorkItemHistoryWrapper> wiList = dayMap[0];
                   
                    numberYesterday++;
                    foreach (WorkItemHistoryWrapper wi in wiList)
                    {
                        String label = GetTreeItemDisplayName(wi.Summary, wi.Id);
                        WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,rootItem, wi);
                        listItems.Add(yesterdayItems);
                    }
                   
                }

                if (dayMap.ContainsKey(1)) //Yesterday
                {
                    List<WorkItemHistoryWrapper> wiList = dayMap[1];                    
                    numberYesterday++;
                    WIHistoryTreeItem yesterday = new WIHistoryTreeItem(WorkItemUIResources.WI_HISTORY_YESTERDAY, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER,rootItem);
                    foreach (WorkItemHistoryWrapper wi in wiList)
                    {
                        String label = GetTreeItemDisplayName(wi.Summary, wi.Id);
                        WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, yesterday, wi);
                        yesterday.Add(yesterdayItems);
                    }
                    listItems.Add(yesterday);
                }

                if (dayMap.ContainsKey(2))  //2 days back
                {
                    List<WorkItemHistoryWrapper> wiList = dayMap[2];
                    numberYesterday++;
                    // The label comes from a resource format with the day count as argument 0.
                    String label = String.Format(WorkItemUIResources.WI_HISTORY_DAYS_AGO, 2);
                    WIHistoryTreeItem treeFolder = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER, rootItem);
                    

                    foreach (WorkItemHistoryWrapper wi in wiList)
                    {
                        String toolTip = GetTreeItemDisplayName(wi.Summary, wi.Id);
                        WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(toolTip, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, treeFolder, wi);
                        treeFolder.Add(yesterdayItems);
                    }
                    listItems.Add(treeFolder);
                }

                // numberYesterday now counts the days from 0 to 3 that have entries. Example: days
                // 0, 2 and 3 present gives 3, so the else branch builds the merged folder. Days 1
                // and 3 present gives 2, so day 3 gets its own folder.
                if (dayMap.ContainsKey(3)) //3 days back
                {
                    List<WorkItemHistoryWrapper> wiList = dayMap[3];
                    numberYesterday++;
                    // With fewer than three of the days 0 to 3 present, day 3 keeps its own
                    // folder. Days 4 and 5 are then handled by the block that follows.
                    if (numberYesterday < 3)
                    {
                        String label = String.Format(WorkItemUIResources.WI_HISTORY_DAYS_AGO, 3);
                        WIHistoryTreeItem treeFolder = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER,rootItem);
                        

                        foreach (WorkItemHistoryWrapper wi in wiList)
                        {

                            String toolTip = GetTreeItemDisplayName(wi.Summary, wi.Id);
                            WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(toolTip, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, treeFolder, wi);
                            treeFolder.Add(yesterdayItems);
                        }
                        listItems.Add(treeFolder);
                    }
                    else
                    {
                        // The merged folder is labelled with 2 as the format argument and collects
                        // the items from days 3, 4 and 5, in that order.
                        String label = String.Format(WorkItemUIResources.WI_HISTORY_OLDER_THAN, 2);
                        WIHistoryTreeItem treeFolder = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER, rootItem);
                       

                        foreach (WorkItemHistoryWrapper wi in wiList)
                        {
                            String toolTip = GetTreeItemDisplayName(wi.Summary, wi.Id);
                            WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(toolTip, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, treeFolder, wi);
                            treeFolder.Add(yesterdayItems);
                        }

                        if (dayMap.ContainsKey(4))  //4 days back
                        {
                            wiList = dayMap[4];
                            

                            foreach (WorkItemHistoryWrapper wi in wiList)
                            {
                                String toolTip = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(toolTip, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, treeFolder, wi);
                                treeFolder.Add(yesterdayItems);
                            }
                        }

                        if (dayMap.ContainsKey(5)) //5 days back
                        {
                            wiList = dayMap[5];
                            

                            foreach (WorkItemHistoryWrapper wi in wiList)
                            {
                                String toolTip = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(toolTip, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, treeFolder, wi);
                                treeFolder.Add(yesterdayItems);
                            }
                        }
                        listItems.Add(treeFolder);
                    }
                }

                // Example: only days 1 and 5 present. Day 3 is absent, so this block builds a
                // folder labelled with 3 that holds the day-5 items.
                if (dayMap.ContainsKey(4) || dayMap.ContainsKey(5))  //4 and 5 days back
                {
                    // A separate "older than 3" folder is built only while the count is below 3
                    // or day 3 has no entries. Once the merged "older than 2" folder exists, the
                    // count is at least 3, so days 4 and 5 are not added a second time.
                    if (numberYesterday < 3 || !dayMap.ContainsKey(3)) //Create a Folder
                    {
                        String label = String.Format(WorkItemUIResources.WI_HISTORY_OLDER_THAN, 3);
                        WIHistoryTreeItem treeFolder = new WIHistoryTreeItem(label, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER, rootItem);
                        if (dayMap.ContainsKey(4))
                        {
                            List<WorkItemHistoryWrapper> wiList = dayMap[4];
                          

                            foreach (WorkItemHistoryWrapper wi in wiList)
                            {
                                String toolTip = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(toolTip, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,treeFolder, wi);
                                treeFolder.Add(yesterdayItems);
                            }
                        }
                        if (dayMap.ContainsKey(5))
                        {
                            List<WorkItemHistoryWrapper> wiList = dayMap[5];
                           
                            foreach (WorkItemHistoryWrapper wi in wiList)
                            {
                                String toolTip = GetTreeItemDisplayName(wi.Summary, wi.Id);
                                WIHistoryTreeItem yesterdayItems = new WIHistoryTreeItem(toolTip, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM, treeFolder, wi);
                                treeFolder.Add(yesterdayItems);
                            }
                        }
                        // After the outer check this condition is always true, so the folder is
                        // added whenever this branch runs.
                        if (dayMap.ContainsKey(4) ||dayMap.ContainsKey(5)) //If either of them has entries then add this folder to tree root.
                            listItems.Add(treeFolder);
                    }

                }
            }
            catch (Exception ex)
            {
                // A failure is logged as an error and the partly built list is still returned, so
                // the caller attaches whatever nodes were completed.
                RTCTrace.Msg(TraceLevel.Error, "Error while refreshing History Tree : WIHistoryTreeDataProvider:RefreshHistoryTree" + ex.Message);
            }
            return listItems;
        }

        #endregion
        #region Update History Entries
        /// <summary>
        /// This method returns Id's present in history list for the given repositoryURL
        /// </summary>
        /// <param name="repositoryURL"> EWM Repository URL</param>
        /// <returns>Work item ids present in history list for the given repository URL</returns>
        internal static int?[] GetHistoryIdListforRepository(String repositoryURL)
        {
            // Collects the ids of history entries whose repository URL is non-empty and equals the
            // given URL exactly, using String.Equals ordinal, case-sensitive comparison. Ids keep
            // history order and duplicates are kept.
            List<WorkItemHistoryWrapper> historyList = WIHistoryManager.DefaultInstance.GetHistoryEntries();
            List<int> idList = new List<int>();

           //Pick the Work Items and Ids whose repository URL match the repository in refresh
            foreach (WorkItemHistoryWrapper history in historyList)
            {
                if (!String.IsNullOrEmpty(history.RepositoryURL) && history.RepositoryURL.Equals(repositoryURL))
                {
                    idList.Add(history.Id);
                }
            }

            // The ids are copied into a nullable int array. When nothing matches, the result is an
            // empty array rather than null.
            int?[] idQueryArray = new int?[idList.Count];
                for (int i = 0; i < idList.Count; i++)
                {
                    idQueryArray[i] = idList[i];
                }

            return idQueryArray;

        }

        /// <summary>
        /// This method updates the list of work items
        /// </summary>
        /// <param name="workItemSummaryPage"> The Work Item Summary Page</param>
        /// <param name="repository"> The repository for which the query is run. </param>
        internal static void UpdateHistoryEntries(WorkItemSummaryPage workItemSummaryPage, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Copies server summary data into the cached history wrappers. Each DTO is matched by
            // Id alone to the first wrapper with that Id, and wrappers without a project area item
            // id are skipped. The matched wrapper objects are changed in place.
            if (workItemSummaryPage == null || workItemSummaryPage.WorkItemSummaryDTOs == null) return;

            WorkItemSummaryDTO[] dtos = workItemSummaryPage.WorkItemSummaryDTOs;

            List<WorkItemHistoryWrapper> fetchedList = WIHistoryManager.DefaultInstance.GetHistoryEntries();
            IProcessClient processClient = ProcessFactory.GetProcessClient();

            if (dtos != null && dtos.Length > 0)
            {
                // Integer share of 100 progress ticks per DTO. Example: 3 DTOs give 33 each, while
                // more than 100 DTOs give 0.
                int workIndex = 100 / (dtos.Length);

                for (int i = 0; i < dtos.Length; i++)
                {
                    //Get the index of the Work Item
                    int indexOfWorkItem = -1;
                    // The match ignores the repository URL, so the same Id under another
                    // repository would also match. DTOs with no match are skipped.
                    indexOfWorkItem = fetchedList.FindIndex(wiListItem => wiListItem.Id == dtos[i].Id);                    

                    if (indexOfWorkItem != -1)
                    {
                        String projectAreaItemId = fetchedList[indexOfWorkItem].ProjectAreaItemId;
                        if (!String.IsNullOrEmpty(projectAreaItemId))
                        {

                            // Each matched entry with a project area id resolves its project area
                            // through the process client. Each lookup is given a three-tick
                            // sub-monitor.
                            com.ibm.team.process.common.ProjectAreaWorkingCopy projectAreaWorkingCopy = processClient.GetProjectAreaByUUID(repository, projectAreaItemId,
                                                                                                                            new SubProgressMonitor(monitor, 3)); 

                            // A null project area returns from the whole method, so the remaining
                            // DTOs in the page are not applied.
                            if (projectAreaWorkingCopy == null) return; //No project area with the specific ID is using the process repository

                            // Summary and owner are copied before the icon lookups, so an
                            // exception from a later lookup leaves this wrapper only partly
                            // updated.
                            fetchedList[indexOfWorkItem].Summary = dtos[i].Summary;
                            fetchedList[indexOfWorkItem].ProjectArea = projectAreaWorkingCopy;
                            fetchedList[indexOfWorkItem].OwnerItemId = dtos[i].OwnerItemId;

                            //Fetch the Workitem Type
                            Uri iconUri = ImageLocationFetcher.GetImageLocation(dtos[i].TypeIconURL, repository, new SubProgressMonitor(monitor, workIndex));
                            fetchedList[indexOfWorkItem].Type = new WorkItemType(dtos[i].Type2, dtos[i].TypeName, iconUri, projectAreaWorkingCopy);

                            //Fetch State

                            Uri stateiconUri = ImageLocationFetcher.GetImageLocation(dtos[i].StateIconURL, repository, new SubProgressMonitor(monitor, workIndex));
                            fetchedList[indexOfWorkItem].State = new State(dtos[i].State, dtos[i].StateName, stateiconUri, projectAreaWorkingCopy);

                            //Fetch Resolution

                            Uri resolutioniconUri = ImageLocationFetcher.GetImageLocation(dtos[i].ResolutionIconURL, repository, new SubProgressMonitor(monitor, workIndex));
                            fetchedList[indexOfWorkItem].Resolution = new Resolution(dtos[i].Resolution, dtos[i].ResolutionName, resolutioniconUri, projectAreaWorkingCopy);


                        }
                    }
                }
            }
        }
        #endregion

        #region Update Wrapper Contents

        /// <summary>
        /// Merges two wrappers into updatedWrapper, preferring the old wrapper's value for each
        /// listed field when that value is non-null. If either argument is null, updatedWrapper is
        /// returned unchanged, and that may be null.
        /// </summary>
        internal static WorkItemHistoryWrapper UpdateHistoryWrapperContents(WorkItemHistoryWrapper oldWrapper, WorkItemHistoryWrapper updatedWrapper)
        {
            if (oldWrapper == null || updatedWrapper == null)
                return updatedWrapper;

            // Example: old State set and new State null leaves the old State. Both set also keeps
            // the old one. Summary, Id and repository URL are not touched.
            updatedWrapper.OwnerItemId = (oldWrapper.OwnerItemId != null) ? oldWrapper.OwnerItemId : updatedWrapper.OwnerItemId;
            updatedWrapper.ProjectArea = (oldWrapper.ProjectArea != null) ? oldWrapper.ProjectArea : updatedWrapper.ProjectArea;

            updatedWrapper.ProjectAreaItemId = (oldWrapper.ProjectAreaItemId != null) ? oldWrapper.ProjectAreaItemId : updatedWrapper.ProjectAreaItemId;
            updatedWrapper.Resolution = (oldWrapper.Resolution != null) ? oldWrapper.Resolution : updatedWrapper.Resolution;
            updatedWrapper.State = (oldWrapper.State != null) ? oldWrapper.State : updatedWrapper.State;
            updatedWrapper.Type = (oldWrapper.Type != null) ? oldWrapper.Type : updatedWrapper.Type;

            return updatedWrapper;
        }

        /// <summary>
        /// Does the reverse merge: updatedWrapper keeps its own non-null values, and only its null
        /// fields are filled from existingWrapper. The null handling matches
        /// UpdateHistoryWrapperContents.
        /// </summary>
        internal static WorkItemHistoryWrapper UpdateDisplayWrapperContents(WorkItemHistoryWrapper existingWrapper, WorkItemHistoryWrapper updatedWrapper)
        {
            if (existingWrapper == null || updatedWrapper == null)
                return updatedWrapper;

            // Example: updated Type null and existing Type set takes the existing Type. Both set
            // keeps the updated one.
            updatedWrapper.OwnerItemId = (updatedWrapper.OwnerItemId != null) ? updatedWrapper.OwnerItemId : existingWrapper.OwnerItemId;
            updatedWrapper.ProjectArea = (updatedWrapper.ProjectArea != null) ? updatedWrapper.ProjectArea : existingWrapper.ProjectArea;

            updatedWrapper.ProjectAreaItemId = (updatedWrapper.ProjectAreaItemId != null) ? updatedWrapper.ProjectAreaItemId : existingWrapper.ProjectAreaItemId;
            updatedWrapper.Resolution = (updatedWrapper.Resolution != null) ? updatedWrapper.Resolution : existingWrapper.Resolution;
            updatedWrapper.State = (updatedWrapper.State != null) ? updatedWrapper.State : existingWrapper.State;
            updatedWrapper.Type = (updatedWrapper.Type != null) ? updatedWrapper.Type : existingWrapper.Type;

            return updatedWrapper;
        }
        #endregion
    }

}
