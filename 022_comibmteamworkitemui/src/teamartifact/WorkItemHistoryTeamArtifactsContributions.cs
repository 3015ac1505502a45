/*
 * Adds a Work Item History branch to the Team Artifacts tree and drives it through event handlers
 * that the constructor subscribes to the process UI and core event mediators. When the tree loads,
 * a root node with a placeholder child is appended, and one shared history data provider is
 * created and pointed at that root. Expanding the root asks the provider, under a lock, for the
 * child entries. Context menu, double-click, Enter and drag handlers route history entries to the
 * node updater, save them through the provider, or package history and query items as drag data.
 * Clearing history wipes the persisted preferences and refreshes the provider.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.core.events;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dragdrop;
using com.ibm.team.foundation.ui.events;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.events;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.workitemhistory;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.workitem.ui.workitemhistory.data;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.explorer;

namespace com.ibm.team.workitem.ui.teamartifact
{
    public class WorkItemHistoryTeamArtifactsContributions
    {
        /// <summary>
        /// Created once by InitializeWIHistoryTreeDataProvider and then kept for the life of this
        /// object; it stays null until the tree loads or the root is first expanded, which is why
        /// the handlers check it for null.
        /// </summary>
        private WIHistoryTreeDataProvider dataProvider = null;
        /// <summary>
        /// Serializes provider creation and population when a node is expanded, so two expansions
        /// cannot build two providers or fill the children at the same time.
        /// </summary>
        private Object dataLock = new Object();

        /// <summary>
        /// The history node currently shown in the Team Artifacts tree; null means none has been
        /// appended to the current items collection.
        /// </summary>
        private TreeItem WorkItemHistoryRoot = null;

        /// <summary>
        /// Subscribes to the events
        /// </summary>
        public WorkItemHistoryTeamArtifactsContributions()
        {
            // Team Artifacts events
            ProcessUIEventMediator.DefaultInstance.WorkItemHistoryNodeExpanded += teamArtifacts_WorkItemHistoryNodeExpanded;
            ProcessUIEventMediator.DefaultInstance.ContextMenuOpening += teamArtifacts_ContextMenuOpening;
            ProcessUIEventMediator.DefaultInstance.OnDragTreeViewItem += teamArtifacts_OnDragTreeViewItem;
            // Double-click and the Enter key (subscribed below) share one handler, so both open
            // the selected history entry the same way.
            ProcessUIEventMediator.DefaultInstance.TeamArtifactsNodeDoubleClicked += teamArtifacts_TreeViewItemEnterOrDoubleClicked;
            ProcessUIEventMediator.DefaultInstance.TeamArtifactsLoaded += TeamArtifacts_Loaded;
            ProcessUIEventMediator.DefaultInstance.TeamArtifactsNodeEnterKeyClicked += teamArtifacts_TreeViewItemEnterOrDoubleClicked;

            // Comes from the core mediator, not the process UI one, so history can be cleared even
            // when no tree is shown.
            CoreEventsMediator.DefaultInstance.ClearHistory += coreEvents_ClearHistory;
        }

        /// <summary>
        /// Returns the children for the expanded node; any parent that is not a TATreeItem gets an
        /// empty list, and so does a provider that is still null after initialization.
        /// </summary>
        private List<TreeItem> teamArtifacts_WorkItemHistoryNodeExpanded(TreeItem parent, IProgressMonitor monitor)
        {
            // The 120 units add up as 10 at the start, 50 after the provider is ready, 50 through
            // the sub-monitor for population, and 10 in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.ComputingChildren, 120);

            List<TreeItem> childrenList = new List<TreeItem>();
            try
            {
                monitor.Worked(10);

                // Check we have an item of correct type for this branch of the tree
                if (parent is TATreeItem)
                {
                    // Local copy for clarity
                    TATreeItem tree = (TATreeItem)parent;
                    lock (dataLock)
                    {
                        // Always false on this path, so populating on expansion asks the provider
                        // not to save its configuration.
                        bool isSaveConfigurationNeeded = false;                        
                        // Creates the provider with the expanded node as its root only if no
                        // provider exists yet; otherwise the existing one is reused.
                        InitializeWIHistoryTreeDataProvider(tree);
                        monitor.Worked(50);
                        if (dataProvider != null)
                        {
                            childrenList = dataProvider.PopulateHistoryEntries(isSaveConfigurationNeeded, new SubProgressMonitor(monitor, 50));
                        }
                    }
                }
            }
            finally
            {
                // Runs even if population throws, so the monitor is always finished; the exception
                // still propagates to the caller.
                monitor.Worked(10);
                ProgressMonitorUtil.Done(monitor);
            }

            return childrenList;
        }

        private void teamArtifacts_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // A direct cast, so a source of any other type throws InvalidCastException instead of
            // being skipped.
            CustomTreeView treeView = (CustomTreeView)e.Source;

            // This type of context menu does not support multi select
            List<object> selectedTreeCollection = treeView.GetSelectedItems();
            // Zero or several selected items leave the event unhandled, so the default menu
            // behaviour is not suppressed.
            if (selectedTreeCollection.Count != 1)
            {
                return ;
            }

            // Extract the selected item
            TreeItem selectedTreeItem = (TreeItem)treeView.SelectedItem;


            // A history entry gets the entry menu and the history root gets the root menu; other
            // TATreeItem types get no menu, but the event is still marked handled below.
            if (selectedTreeItem is WIHistoryTreeItem)
            {
                WIHistoryTreeItem treeItem = (WIHistoryTreeItem)selectedTreeItem;
                VisualStudioWorkItemHistoryNodeUpdater.DefaultInstance.AddContextMenu(treeItem, treeView);                
            }
            else if (selectedTreeItem is TATreeItem)
            {
                TATreeItem treeItem = (TATreeItem)selectedTreeItem;
                TATreeItemType type = treeItem.Type;
                if (type == TATreeItemType.WORKITEM_HISTORY_ROOT)
                {
                    VisualStudioWorkItemHistoryNodeUpdater.DefaultInstance.WIHistoryTreeContextMenu(e, treeView);                    
                }
            }

            // Set for every single selection, including items this class does not handle, which
            // stops the event from being processed further.
            e.Handled = true;
        }
        
        /// <summary>
        /// Callback triggered when an item is dragged from the Team Artifact Tree View.
        /// An appropriate Drag Object is prepared based on the item being dragged.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void teamArtifacts_OnDragTreeViewItem(object sender, MouseEventArgs e)
        {
            // Any failure while building or starting the drag is logged as a warning and
            // swallowed, so the drag simply does not start.
            try
            {
                CustomTreeView selectedTreeView = e.Source as CustomTreeView;
                // An 'as' cast, so drags from any other source are ignored without error.
                if (selectedTreeView == null)
                {
                    return ;
                }

                List<object> selectedItemList = selectedTreeView.GetSelectedItems();
                CreateDragObjects(selectedTreeView, selectedItemList, e);
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error responding to DropEvent :DefaultInstance_OnDragTreeViewItem " + exception.Message);
            }
        }

        /// <summary>
        /// Creates drag objects from each of the drag items
        /// </summary>
        /// <param name="selectedTreeView"/>
        /// <param name="selectedItemList"/>
        /// <param name="e"/>
        private void CreateDragObjects(CustomTreeView selectedTreeView, List<object> selectedItemList, MouseEventArgs e)
        {
            // A selection that mixes item types is not dragged at all, and neither is a null list.
            if (selectedItemList == null || !DragDropUtils.AreAllOfSameType(selectedItemList.ToArray()))
            {
                return;
            }

            // One line per item is collected in each format; HTML and RTF come only from history
            // entries, while plain text comes from both history entries and queries.
            StringBuilder htmlString = new StringBuilder();
            StringBuilder rtfString = new StringBuilder();
            StringBuilder plainString = new StringBuilder();

            List<RTCDragObject> dragObjectList = new List<RTCDragObject>(selectedItemList.Count);
            foreach (object draggedItem in selectedItemList)
            {
                if (draggedItem is WIHistoryTreeItem)
                {
                    WIHistoryTreeItem wiHistoryTreeItem = draggedItem as WIHistoryTreeItem;
                    WorkItemHistoryWrapper wrapper =
                        wiHistoryTreeItem.Handle as WorkItemHistoryWrapper;
                    if (null != wrapper)
                    {
                        // The Uri constructor throws on a malformed location; the caller's catch
                        // then logs it and the whole drag is abandoned, not just this item.
                        Uri uri = new Uri(wrapper.WorkItemLocation);
                        string content = string.Format(WorkItemUIResources.WI_HISTORY_DAY_DISPLAY_FORMAT,
                            wrapper.Summary, wrapper.Id);

                        WorkItemDragObject dragObject = new WorkItemDragObject(wrapper.ItemId,
                                                                               wrapper.RepositoryURL,
                                                                               wrapper.Summary, wrapper.Id);
                        // The project area id is not a constructor argument, so it is copied onto
                        // the drag object separately.
                        dragObject.ProjectAreaItemId = wrapper.ProjectAreaItemId;

                        dragObjectList.Add(dragObject);
                        htmlString.AppendLine(ClipboardUtils.StringToHtmlObjectConverter(content,
                                                                                         uri.ToString()));
                        rtfString.AppendLine(ClipboardUtils.StringToRtfObjectConverter(content,
                                                                                       uri.ToString()));
                        // For history entries the plain text is the work item URL; for queries it
                        // is the query name.
                        plainString.AppendLine(uri.ToString());
                    }
                }
                else if (draggedItem is QueryTreeViewItem)
                {
                    QueryTreeViewItem queryTreeViewItem = draggedItem as QueryTreeViewItem;
                    QueryDTO queryDto = queryTreeViewItem.Handle as QueryDTO;;
                    if (null != queryDto)
                    {
                        // A query whose project area cannot be resolved is left out, since its
                        // repository URI comes from that project area.
                        ProjectAreaWorkingCopy teamAreaHandle = WorkItemTeamArtifactsMenuManager.GetProjectArea(queryTreeViewItem);
                        if (null != teamAreaHandle)
                        {
                            WorkItemQueryDragObject queryDragObject = new WorkItemQueryDragObject(queryDto.ItemId,
                                                                                                  teamAreaHandle.Parent.ConnectionInfo.RepositoryURI,
                                                                                                  queryDto.Name);
                            dragObjectList.Add(queryDragObject);
                            plainString.AppendLine(queryDto.Name);
                        }
                    }
                }
            }

            // If no selected item yielded a drag object (for example, every wrapper was null), no
            // drag starts and the event stays unhandled.
            if (dragObjectList.Count > 0)
            {
                DataObject dragData = new DataObject();
                // One object is stored directly and several as an array, so drop targets must
                // handle both shapes under "RTCDragDataFormat".
                if (dragObjectList.Count == 1)
                {
                    dragData.SetData("RTCDragDataFormat", dragObjectList[0]);
                }
                else
                {
                    dragData.SetData("RTCDragDataFormat", dragObjectList.ToArray());
                }

                // Formats are added only when they have content; for example, a drag of only
                // queries offers the custom format and Text, but no HTML or RTF.
                if (!string.IsNullOrEmpty(htmlString.ToString()))
                {
                    dragData.SetData(DataFormats.Html, htmlString.ToString());
                }

                if (!string.IsNullOrEmpty(plainString.ToString()))
                {
                    dragData.SetData(DataFormats.Text, plainString.ToString());
                }

                if (!string.IsNullOrEmpty(rtfString.ToString()))
                {
                    dragData.SetData(DataFormats.Rtf, rtfString.ToString());
                }
                e.Handled = true;
                // Offers only a copy effect; the call does not return until the drag operation
                // ends.
                DragDrop.DoDragDrop(selectedTreeView, dragData, DragDropEffects.Copy);
            }
        }

        private void teamArtifacts_TreeViewItemEnterOrDoubleClicked(object sender, RoutedEventArgs e)
        {
            // A direct cast: the source must be a TreeView, and the cast happens outside the try,
            // so a failure here is not logged.
            TreeView treeView = (TreeView)e.Source;

            TreeItem selectedTreeItem = (TreeItem)treeView.SelectedItem;
            try
            {
                // Only history entries react; other node types are ignored.
                if (selectedTreeItem is WIHistoryTreeItem)
                {
                    WIHistoryTreeItem treeItem = (WIHistoryTreeItem)selectedTreeItem;
                    VisualStudioWorkItemHistoryNodeUpdater.DefaultInstance.ActOnSelectedTreeItem(treeItem, treeView);
                    if (dataProvider != null)
                    {
                        // After acting on the entry, the provider saves it so the modified item is
                        // kept.
                        dataProvider.SaveModifiedTreeItem(treeItem);
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors from opening or saving are logged, not shown, so the user sees no
                // message.
                RTCTrace.Msg(TraceLevel.Error, " Error on Opening work item : teamArtifacts_TreeViewItemEnterOrDoubleClicked " + exp);
            }            
        }

        // Update The Workitem History Node in TAN Tree based on the initial activation state
        private void TeamArtifacts_Loaded(object sender, TreeLoadedEventArgs e)
        {
            //If Team Artifact is loaded second time set the WorkItemHistory node as null
            //So that the workitem history tree item is appended properly into Team Artifact tree
            TreeItems items = e.items;
            // Each load supplies a new items collection, so clearing the root makes
            // UpdateWorkItemHistoryNodeInTAN take its creation branch and append a fresh node.
            WorkItemHistoryRoot = null;
            UpdateWorkItemHistoryNodeInTAN(true, items);
            UpdateCurrentWorkItemManager(true);
        }

        private void UpdateCurrentWorkItemManager(bool isActive)
        {
            if (isActive)
            {
                //Get the Current Work Item meta-data so that the Current Work Item wizard is brought up before the current work item items are displayed                
                CurrentWorkItemManager itemManager = CurrentWorkItemManager.DefaultInstance;
                object currentWorkItem = itemManager.CurrentWorkItem;
            }
        }
        /// <summary>
        /// Update/Initialize the Workitem History Node in the TAN Tree
        /// </summary>
        /// <param name="isActive">based on whether it is active or not update/initialize</param>
        private void UpdateWorkItemHistoryNodeInTAN(bool isActive, TreeItems items)
        {
            VisualStudioWorkItemHistoryNodeUpdater updater;

            // Locks the tree's items collection itself while the root is added or removed.
            lock (items)
            {
                if (isActive)
                {
                    // Prevents a second history node from being appended to the same collection
                    // when no reset has happened.
                    if (WorkItemHistoryRoot == null)
                    {
                        WorkItemHistoryRoot = new TATreeItem(WorkItemUIResources.WORK_ITEM_HISTORY, TATreeItemType.WORKITEM_HISTORY_ROOT, null);
                        // The placeholder gives the node an expander before any entries are known;
                        // expanding it then calls the expansion handler, which computes the real
                        // children.
                        WorkItemHistoryRoot.Add(new UnresolvedChildrenPlaceholderItem(WorkItemHistoryRoot));
                        items.Add(WorkItemHistoryRoot);

                        // The provider is only made once, so after a reload it is handed the new
                        // root that is shown.
                        InitializeWIHistoryTreeDataProvider(WorkItemHistoryRoot);
                        dataProvider.RootItem = WorkItemHistoryRoot;

                        updater = VisualStudioWorkItemHistoryNodeUpdater.DefaultInstance;
                        updater.SetWorkItemHistoryTreeRoot(WorkItemHistoryRoot);
                    }
                }
                else
                {
                    if (WorkItemHistoryRoot != null)
                    {
                        // Removes the node from the tree and forgets it, so a later active call
                        // will build a new root.
                        items.Remove(WorkItemHistoryRoot);
                        WorkItemHistoryRoot = null;
                    }
                }
            }
        }

        private void coreEvents_ClearHistory(object sender, EventArgs e)
        {
            // Persisted history preferences are cleared first, then the live provider, if one
            // exists, refreshes its entries; without a provider only the stored data is cleared.
            WIHistoryPersistenceManager preferenceManager = new WIHistoryPersistenceManager();
            preferenceManager.ClearPreferences();

            if (dataProvider != null)
            {
                dataProvider.RefreshHistoryEntries(true);
            }
        }

        /// <summary>
        /// Creates the history data provider for the given root node if it does not exist yet
        /// </summary>
        /// <param name="rootNode"></param>
        private void InitializeWIHistoryTreeDataProvider(TreeItem rootNode)
        {
            // Calls made while a provider already exists do nothing.
            if (dataProvider == null)
            {
                // The provider is bound to the first root it is given; later roots reach it
                // through its RootItem property.
                dataProvider = new WIHistoryTreeDataProvider(rootNode);
            }
        }
    }
}
