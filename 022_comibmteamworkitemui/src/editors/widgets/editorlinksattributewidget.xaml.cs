/*
 * Shows a work item's links as a tree of groups, one per link type id and link end, with the links
 * themselves as children. Every add or remove is recorded as a string map in a pending list, which
 * is turned into JSON strings and handed to the editor tab on save. SetWidgetDataContext builds
 * the tree from the editor data and applies the ignored and configured link types. Two mediator
 * events add links made elsewhere, and the remove button and context menus act on the selected
 * items. For links that are not work items, the picker description service is called, and an OAuth
 * sign-in can run through a browser dialog and the WinINet cookie cache before the call is
 * retried.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Threading;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.workitem.ui.editors.data;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.bindings;
using System.Windows.Threading;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.json;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.rest.internalrest;
using com.ibm.team.workitem.ui.editors.presentation;
using System.Net;
using System.Web;
using System.IO;
using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.process.ui.utils;
using com.ibm.team.process.ui.web;
using com.ibm.team.process.ui.richhover;
using System.Runtime.InteropServices;
using System.Text;
using com.ibm.team.workitem.ui.operationhandlers;
using com.ibm.team.repository;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Interaction logic for EditorLinksAttributeWidget.xaml
    /// </summary>
    public partial class EditorLinksAttributeWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Link type ids that never appear in the tree. UpdateIgnoredTypes resets this list to a
        /// fixed pair each time the data context is set.
        /// </summary>
        private List<string> ignoredTypes;
        /// <summary>
        /// Link type ids parsed from the control's "linkTypeFilter" property. When the list is
        /// empty, every type that is not ignored is shown. The list is also passed to the add-link
        /// menu builder so that its choices match the tree.
        /// </summary>
        private List<string> filteredTypes;
        /// <summary>
        /// Pending link changes, one map per add or remove, kept in the order they were made.
        /// GetSaveDataList serializes them, and setting the data context or the current value
        /// discards them.
        /// </summary>
        private List<Dictionary<string, string>> linkTreeModifiedValues;
        /// <summary>
        /// Collection bound to the tree view. Handlers rebuild it from a sorted copy rather than
        /// inserting into it, so the groups stay in EditorLinksGroupItemComparer order.
        /// </summary>
        private ObservableCollection<EditorLinksGroupItem> LinksTreeViewDataContext;

        /// <summary>
        /// WinINet call used by GetInternetCookie. It is called first with an empty buffer to learn
        /// the cookie length, then again with a buffer of that size.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetCookie", SetLastError = true)]
        static extern public bool InternetGetCookie(string url, string cookieName, StringBuilder cookieData, ref int size);
        
        public EditorLinksAttributeWidget()
        {
            InitializeComponent();

            // The collection must exist before it is assigned as the tree's DataContext below; the
            // handlers later only clear and refill it, never replace it.
            LinksTreeViewDataContext = new ObservableCollection<EditorLinksGroupItem>();
            // Attached weakly to the long-lived mediator, so a closed editor's widget can be collected.
            WeakEventManager<WorkItemEventMediator, EventArgs>.AddHandler(WorkItemEventMediator.DefaultInstance, "OnEditorLinksTabLinkAdded", LinksTab_OnNewLinkItemAdded);
            // Related (OSLC) links come on their own event, whose arguments carry return
            // parameters with a label and URL instead of work item summaries.
            WeakEventManager<WorkItemEventMediator, EventArgs>.AddHandler(WorkItemEventMediator.DefaultInstance, "OnEditorLinksTabCALMLinkAdded", LinksTabOnEditorLinksTabOslcLinkAddAdded);
            LinksTreeView.DataContext = LinksTreeViewDataContext;

            CommandBindings.Add(new CreateRemoveWorkItemLinkBinding()); 

            // These lists start empty and are filled only when SetWidgetDataContext or the
            // handlers run.
            this.ignoredTypes = new List<string>();
            this.filteredTypes = new List<string>();
            this.linkTreeModifiedValues = new List<Dictionary<string, string>>();
        }

        #region Context Menu Operations

        /// <summary>
        /// Builds the tree's context menu on demand in three cases: a single link selected, several
        /// links selected, or nothing selected. Work item links are passed to contributors as
        /// WorkItemDisplayWrapper selections. Other links are wrapped in LinkElementWrapper with
        /// the repository URI, group id, string id and link URI. If no contributor adds an item,
        /// the menu is set back to null so that no empty popup appears.
        /// </summary>
        private void LinksTreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "EditorLinksAttributeWidget : Entering LinksTreeView_ContextMenuOpening");

            CustomTreeView linksTreeView = e.Source as CustomTreeView;
            // A source other than the tree itself gets no menu; marking the event handled stops
            // WPF from opening a default one.
            if (linksTreeView == null)
            {
                e.Handled = true;
                return;
            }

            // This early return leaves e.Handled false, so the menu opening goes on without a menu
            // built here.
            if (this.EditorTab == null || this.EditorTab.GetEditorData() == null)
            {
                return;
            }

            OpenWorkItemEditorData editorData = this.EditorTab.GetEditorData();
            ContextMenu contextMenu = new ContextMenu();
            if (linksTreeView.GetSelectedItems().Count > 0)
            {
                if (linksTreeView.GetSelectedItems().Count == 1)
                {
                    object selectedItem = linksTreeView.SelectedItem;
                    // A group header selected on its own builds nothing and falls through to the
                    // handled flag at the end, so no menu opens.
                    if (selectedItem is EditorLinksTreeItem)
                    {
                        try
                        {
                            EditorLinksGroupItem selectedGroup = ((EditorLinksTreeItem)selectedItem).Parent as EditorLinksGroupItem;
                            // A link whose parent is not a group aborts the menu, again leaving
                            // e.Handled false.
                            if (selectedGroup == null)
                            {
                                return;
                            }

                            // The handle is a wrapper for work item links and a string id for
                            // other links; for any other handle type the id stays null.
                            string currentItemId1 = null;
                            object handler1 = ((EditorLinksTreeItem)selectedItem).Handle;
                            if (handler1 is WorkItemDisplayWrapper)
                            {
                                currentItemId1 = ((WorkItemDisplayWrapper)handler1).WorkItemItemID;
                            }
                            else if (handler1 is string)
                            {
                                currentItemId1 = handler1 as string;
                            }

                            // The menu is attached before contributors run because they add their
                            // items to linksTreeView.ContextMenu.
                            linksTreeView.ContextMenu = contextMenu;
                            if (handler1 is WorkItemDisplayWrapper)
                            {
                                ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(linksTreeView,
                                            (WorkItemDisplayWrapper)handler1), linksTreeView.ContextMenu);
                            }
                            else
                            {
                                // Non-work-item links get a wrapper built from the group id and
                                // the link URI, so contributors can act on the link without a work
                                // item.
                                LinkElementWrapper lew = new LinkElementWrapper(editorData.Repository.ConnectionInfo.RepositoryURI,
                                    selectedGroup.LinksGroupItemId, currentItemId1, ((EditorLinksTreeItem)selectedItem).LinkUri);
                                ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(linksTreeView,
                                            lew), linksTreeView.ContextMenu);
                            }

                            // The menu is opened by hand because the event is marked handled at
                            // the end.
                            if (linksTreeView.ContextMenu.Items.Count > 0)
                            {
                                linksTreeView.ContextMenu.IsOpen = true;
                            }
                            else
                            {
                                linksTreeView.ContextMenu = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.Editor_ContextMenu_Error, ex);
                        }
                    }
                }
                else
                {
                    try
                    {
                        List<object> selectedItems = linksTreeView.GetSelectedItems();
                        // A selection that mixes group headers with links gets no menu.
                        if (!AreAllElementsOfGivenType(selectedItems, typeof(EditorLinksTreeItem)))
                        {
                            return;
                        }

                        // Handles are collected in selection order; any link without a group
                        // parent aborts the whole menu.
                        List<object> handlers = new List<object>(selectedItems.Count);
                        foreach (object item in selectedItems)
                        {
                            EditorLinksGroupItem selectedGroup = ((EditorLinksTreeItem)item).Parent as EditorLinksGroupItem;
                            if (selectedGroup == null)
                            {
                                return;
                            }
                            handlers.Add(((EditorLinksTreeItem)item).Handle);
                        }

                        linksTreeView.ContextMenu = contextMenu;
                        // Items are contributed only when every handle is of one kind. A mix of
                        // work item and other links adds nothing, and the empty menu is then
                        // cleared below.
                        if (AreAllElementsOfGivenType(handlers, typeof(WorkItemDisplayWrapper)))
                        {
                            List<WorkItemDisplayWrapper> items = new List<WorkItemDisplayWrapper>(handlers.Count);
                            foreach (Object handler in handlers)
                            {
                                items.Add(handler as WorkItemDisplayWrapper);
                            }

                            ContextMenuHelper.ContributeItemsToContextMenu(Selection.Create<WorkItemDisplayWrapper>(linksTreeView, items),
                                        linksTreeView.ContextMenu);
                        }
                        else if (AreAllElementsOfGivenType(handlers, typeof(string)))
                        {
                            List<LinkElementWrapper> elements = new List<LinkElementWrapper>(handlers.Count);

                            // handlers and selectedItems share indexes because handlers was filled
                            // from selectedItems in the same order.
                            for (int i = 0; i < handlers.Count; i++)
                            {
                                object currentObject = handlers[i];
                                object selectedItem = selectedItems[i];

                                EditorLinksGroupItem selectedGroup = ((EditorLinksTreeItem)selectedItem).Parent as EditorLinksGroupItem;
                                if (selectedGroup == null)
                                {
                                    return;
                                }
                                string currentItemId = currentObject as string;
                                LinkElementWrapper lew = new LinkElementWrapper(editorData.Repository.ConnectionInfo.RepositoryURI,
                                   selectedGroup.LinksGroupItemId, currentItemId, ((EditorLinksTreeItem)selectedItem).LinkUri);
                                elements.Add(lew);
                            }
                            ContextMenuHelper.ContributeItemsToContextMenu(Selection.Create<LinkElementWrapper>(linksTreeView, elements),
                                        linksTreeView.ContextMenu);
                        }
                        if (linksTreeView.ContextMenu.Items.Count > 0)
                        {
                            linksTreeView.ContextMenu.IsOpen = true;
                        }
                        else
                        {
                            linksTreeView.ContextMenu = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.Editor_ContextMenu_Error, ex);
                    }
                }
            }
            else
            {
                try
                {
                    // With nothing selected, the same add-link menu as the Add button is shown,
                    // limited by filteredTypes.
                    EditorLinksTabContextMenuUtil.AddLinksTreeViewContextMenu(sender as DependencyObject, contextMenu, editorData, this.filteredTypes);
                    linksTreeView.ContextMenu = contextMenu;
                    linksTreeView.ContextMenu.IsOpen = true;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.Editor_ContextMenu_Error, ex);
                }
            }

            // Marked handled so WPF does not open its own menu over the one opened above.
            e.Handled = true;
            RTCTrace.Msg(TraceLevel.Verbose, "EditorLinksAttributeWidget : Exiting LinksTreeView_ContextMenuOpening");
        }

        /// <summary>
        /// Returns true for an empty list and false at the first null element. IsAssignableFrom
        /// lets subclasses count as the given type. For example, [wrapper, "id"] checked against
        /// typeof(string) fails on the wrapper and returns false.
        /// </summary>
        private static bool AreAllElementsOfGivenType(List<Object> items, System.Type type)
        {
            foreach (object item in items)
            {
                if (item == null || !type.IsAssignableFrom(item.GetType()))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Selects the tree item under the pointer, so the context menu that opens next acts on the
        /// clicked link rather than on the previous selection.
        /// </summary>
        private void LinksTreeView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem nearestParentTreeViewItem = CustomTreeView.FindParentTreeViewItem(e.OriginalSource as DependencyObject);
            if (nearestParentTreeViewItem != null)
            {
                nearestParentTreeViewItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Removes each selected link from its group and from the bound group with the same id and
        /// end, and drops that group from the tree once it is empty. It then records a remove map:
        /// CreateMapForLinksTree with the work item id for work item links, or
        /// CreateMapForCALMLinksOperation with the URI and name for other links. Each item is
        /// wrapped in its own try, so a failure is traced and the loop goes on.
        /// </summary>
        private void LinksRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            List<object> selectedItems = this.LinksTreeView.GetSelectedItems();
            if (selectedItems != null && selectedItems.Count > 0)
            {
                foreach (object selectedItem in selectedItems)
                {
                    // Group headers in the selection are skipped.
                    EditorLinksTreeItem itemToRemove = selectedItem as EditorLinksTreeItem;
                    if (itemToRemove == null)
                    {
                        continue;
                    }

                    WorkItemDisplayWrapper itemToRemoveHandle = itemToRemove.Handle as WorkItemDisplayWrapper;
                    if (itemToRemoveHandle != null)
                    {
                        EditorLinksGroupItem selectedGroup = itemToRemove.Parent as EditorLinksGroupItem;
                        if (selectedGroup == null)
                        {
                            continue;
                        }

                        try
                        {
                            // The page is marked dirty and the change recorded only if the group
                            // actually held the item.
                            if (selectedGroup.Remove(itemToRemove))
                            {
                                this.EditorTab.SetPageDirty(e);
                                // The bound group is found by id and end rather than by reference,
                                // matching how the add handlers look groups up.
                                int indexToUpdate = this.LinksTreeViewDataContext.ToList().FindIndex(match => match.LinksGroupItemId == selectedGroup.LinksGroupItemId && match.IsEndSource == selectedGroup.IsEndSource);
                                this.LinksTreeViewDataContext[indexToUpdate].Remove(itemToRemove);

                                // Once its last link is removed, the group disappears from the
                                // tree.
                                if (this.LinksTreeViewDataContext[indexToUpdate].SubItems.Count == 0)
                                {
                                    LinksTreeViewDataContext.RemoveAt(indexToUpdate);
                                }
                                Dictionary<string, string> modifiedfieldValues = EditorWorkItemUtils.CreateMapForLinksTree(selectedGroup.LinksGroupItemId, selectedGroup.Name, itemToRemoveHandle.WorkItemItemID, false, selectedGroup.IsEndSource);
                                AddToLinkTreeModifiedValues(modifiedfieldValues);
                            }
                        }
                        catch (Exception ex)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "Error during Links Remove Operation " + ex.Message);
                        }
                    }
                    else
                    {
                        EditorLinksGroupItem selectedGroup = itemToRemove.Parent as EditorLinksGroupItem;
                        if (selectedGroup == null)
                        {
                            continue;
                        }
                        try
                        {
                            if (selectedGroup.Remove(itemToRemove))
                            {
                                this.EditorTab.SetPageDirty(e);
                                int indexToUpdate = this.LinksTreeViewDataContext.ToList().FindIndex(match => match.LinksGroupItemId == selectedGroup.LinksGroupItemId && match.IsEndSource == selectedGroup.IsEndSource);
                                this.LinksTreeViewDataContext[indexToUpdate].Remove(itemToRemove);
                                if (this.LinksTreeViewDataContext[indexToUpdate].SubItems.Count == 0)
                                {
                                    LinksTreeViewDataContext.RemoveAt(indexToUpdate);
                                }

                                // A link without a URI records a null uri in the map.
                                string uri = itemToRemove.LinkUri != null ? itemToRemove.LinkUri.OriginalString : null;
                                Dictionary<string, string> modifiedfieldValues = CreateMapForCALMLinksOperation(selectedGroup.LinksGroupItemId, selectedGroup.Name, uri, itemToRemove.Name, false, selectedGroup.IsEndSource);
                                AddToLinkTreeModifiedValues(modifiedfieldValues);

                                // GetAuthinBrowser returns true once the picker service call
                                // succeeds, possibly after signing in. The save then carries the
                                // back-link update parameter, so the linked resource is updated as
                                // well.
                                if (GetAuthinBrowser(uri, selectedGroup.LinksGroupItemId))
                                {
                                    EditorTab.GetEditorData().AdditionalSaveParams = "com.ibm.team.workitem.common.internal.updateBacklinks";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "Error during Links Remove Operation " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the mediator event for links added through the links tab. It finds or creates
        /// the group with the same id and end and adds the new links to it. It then puts the group
        /// back into a copy of the bound list, sorts the copy, and refills the bound collection
        /// from it.
        /// </summary>
        void LinksTab_OnNewLinkItemAdded(Object sender, EventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "EditorLinksAttributeWidget : Entering LinksTab_OnNewLinkItemAdded");
            EditorLinksTabLinkAddedEventArgs args = e as EditorLinksTabLinkAddedEventArgs;
            if (args == null || this.EditorTab == null)
            {
                return;
            }

            OpenWorkItemEditorData editorData = this.EditorTab.GetEditorData();
            string commandId = args.LinkFields.Id;
            bool isEndSource = args.LinkFields.IsSource;
            string itemId = args.ParentItemId;
            // The mediator is shared by all open editors, so each widget acts only on events for
            // its own work item.
            if (editorData.ItemId != itemId)
            {
                return;
            }

            bool isItemUpdated = false;
            List<EditorLinksGroupItem> dataItemsList = this.LinksTreeViewDataContext.ToList();
            // An existing group is removed from the copy so that it is added back once and sorted;
            // the bound collection is not touched until the rebuild.
            EditorLinksGroupItem existingGroupItem = dataItemsList.Find(match => match.LinksGroupItemId == commandId && match.IsEndSource == isEndSource);
            if (existingGroupItem == null)
            {
                EditorLinksDataFields fields = args.LinkFields;
                if (fields != null)
                {
                    // A new group is built from the event's field data; if those fields are null,
                    // nothing happens.
                    existingGroupItem = new EditorLinksGroupItem(fields.DisplayName, fields.Id, fields.IsSource, fields.IconUrl, null, fields);
                }
            }
            else
            {
                dataItemsList.Remove(existingGroupItem);
                isItemUpdated = true;
            }

            if (existingGroupItem == null)
            {
                return;
            }

            try
            {

                // ItemType "WorkItem" means LinksData is a list of WorkItemSummary. A null
                // ItemType means a single map with "comment", "uri" and "type" keys. Any other
                // ItemType adds no links.
                if (args.LinkFields.ItemType == "WorkItem")
                {
                    List<WorkItemSummary> selectedData = args.LinksData as List<WorkItemSummary>;
                    if (selectedData == null)
                    {
                        return;
                    }

                    foreach (WorkItemSummary workItem in selectedData)
                    {
                        // A work item cannot be linked to itself here; its own entry is skipped.
                        if (workItem.ItemId != editorData.ItemId)
                        {
                            // The web URL becomes the tree item's hyperlink target, and the
                            // wrapper becomes its handle for menus and removal.
                            ResourceLocation resourceLocation = WorkItemWebUrl.GetViewWorkItemWebUrl(workItem.Id.ToString(), workItem.ProjectArea.Parent);
                            string displayComment = EditorWorkItemUtils.GetLinksTreeViewWorkItemDisplayComment(workItem.Summary, workItem.Id, workItem.Type.DisplayName);
                            WorkItemDisplayWrapper wrapper = EditorWorkItemUtils.GetWrapperObjectForEditorLinksTreeItem(workItem, editorData.Repository, null);

                            EditorLinksTreeItem linkTreeItem = new EditorLinksTreeItem(displayComment, workItem.Type.IconURL, resourceLocation.WebURL, existingGroupItem, wrapper);
                            existingGroupItem.Add(linkTreeItem);

                            // The change is recorded as an add (true) with the work item's item
                            // id.
                            Dictionary<string, string> modifiedfieldValues = EditorWorkItemUtils.CreateMapForLinksTree(existingGroupItem.LinksGroupItemId, existingGroupItem.Name, workItem.ItemId, true, isEndSource);
                            AddToLinkTreeModifiedValues(modifiedfieldValues);
                            isItemUpdated = true;
                        }
                    }
                }
                else if (args.LinkFields.ItemType == null)
                {
                    Dictionary<string, string> selectedData = args.LinksData as Dictionary<string, string>;
                    if (selectedData == null)
                    {
                        return;
                    }

                    this.EditorTab.SetPageDirty(e);
                    // A missing key or a malformed URI throws before the group is changed; the
                    // catch below traces it and leaves the tree as it was.
                    EditorLinksTreeItem linkTreeItem = new EditorLinksTreeItem(selectedData["comment"], null, new Uri(selectedData["uri"]), existingGroupItem, selectedData["type"]);
                    existingGroupItem.Add(linkTreeItem);
                    Dictionary<string, string> modifiedfieldValues = EditorWorkItemUtils.CreateMapForRelatedLinksTree(existingGroupItem.LinksGroupItemId, existingGroupItem.Name, selectedData["uri"],
                        selectedData["comment"], true, isEndSource);
                    AddToLinkTreeModifiedValues(modifiedfieldValues);
                    isItemUpdated = true;
                }

                // The bound collection is cleared and refilled from the sorted copy instead of
                // inserting, so the group order always follows the comparer.
                if (isItemUpdated)
                {
                    this.EditorTab.SetPageDirty(e);
                    dataItemsList.Add(existingGroupItem);
                    dataItemsList.Sort(new EditorLinksGroupItemComparer());
                    this.LinksTreeViewDataContext.Clear();
                    foreach (EditorLinksGroupItem item in dataItemsList)
                    {
                        this.LinksTreeViewDataContext.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, "Exception while adding item to Link Tree" + ex.Message);
                return;
            }
            RTCTrace.Msg(TraceLevel.Verbose, "EditorLinksAttributeWidget : Exiting LinksTab_OnNewLinkItemAdded");
        }

        /// <summary>
        /// Handles related (OSLC) links added through the links tab. If the group is not in the
        /// tree yet, its fields come from the project area's related-type information, and an
        /// unknown id ends the handler. Each return parameter becomes a tree item whose handle is
        /// the parameter itself, so removal treats it as a non-work-item link.
        /// </summary>
        void LinksTabOnEditorLinksTabOslcLinkAddAdded(Object sender, EventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "EditorLinksAttributeWidget : Entering LinksTabOnEditorLinksTabOslcLinkAddAdded");
            EditorLinksTabCALMLinkAddedEventArgs args = e as EditorLinksTabCALMLinkAddedEventArgs;
            if (args == null || this.EditorTab == null)
            {
                return;
            }

            OpenWorkItemEditorData editorData = this.EditorTab.GetEditorData();
            string commandId = args.LinkGroupId;
            List<OSLCLinkReturnParams> returnParams = args.WorkItemItemIds;
            bool isEndSource = args.IsEndSource;
            string itemId = args.ParentItemId;
            if (editorData.ItemId != itemId)
            {
                return;
            }

            List<EditorLinksGroupItem> dataItemsList = this.LinksTreeViewDataContext.ToList();
            EditorLinksGroupItem existingGroupItem = dataItemsList.Find(match => match.LinksGroupItemId == commandId && match.IsEndSource == isEndSource);
            if (existingGroupItem == null)
            {
                // The dictionary is keyed by link type id, so commandId selects the fields for the
                // new group.
                Dictionary<string, EditorLinksDataFields> dataNames = WorkItemEditorPresentation.DefaultInstance.GetAddRelatedTypesInformation(editorData.ProjectArea, true);
                if (dataNames.ContainsKey(commandId))
                {
                    EditorLinksDataFields fields = dataNames[commandId];
                    existingGroupItem = new EditorLinksGroupItem(fields.DisplayName, fields.Id, fields.IsSource, fields.IconUrl, null, fields);
                }
            }
            else
            {
                dataItemsList.Remove(existingGroupItem);
            }

            if (existingGroupItem == null)
            {
                return;
            }

            try
            {
                this.EditorTab.SetPageDirty(e);
                foreach (OSLCLinkReturnParams returnParam in returnParams)
                {
                    EditorLinksTreeItem linkTreeItem = new EditorLinksTreeItem(returnParam.Label, null, new Uri(returnParam.Url), existingGroupItem, returnParam);
                    existingGroupItem.Add(linkTreeItem);
                    Dictionary<string, string> modifiedfieldValues = CreateMapForCALMLinksOperation(existingGroupItem.LinksGroupItemId, existingGroupItem.Name, returnParam.Url, returnParam.Label, true, isEndSource);
                    AddToLinkTreeModifiedValues(modifiedfieldValues);
                    // The back-link update parameter is set for each link, always to the same
                    // value.
                    editorData.AdditionalSaveParams = "com.ibm.team.workitem.common.internal.updateBacklinks";
                }

                // Unlike the work item handler, the rebuild here runs even when returnParams is
                // empty.
                dataItemsList.Add(existingGroupItem);
                dataItemsList.Sort(new EditorLinksGroupItemComparer());
                this.LinksTreeViewDataContext.Clear();
                foreach (EditorLinksGroupItem item in dataItemsList)
                {
                    this.LinksTreeViewDataContext.Add(item);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, "Exception while adding item to Link Tree" + ex.Message);
                return;
            }
            RTCTrace.Msg(TraceLevel.Verbose, "EditorLinksAttributeWidget : Exiting LinksTabOnEditorLinksTabOslcLinkAddAdded");
        }

        #region Link Popup

        /// <summary>
        /// Builds a new add-link menu on each press and opens it to the left of the button, four
        /// button-widths wide. Errors are shown through the exception handler.
        /// </summary>
        private void LinkAddButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenu cm = new ContextMenu();
            OpenWorkItemEditorData editorData = this.EditorTab.GetEditorData();
            try
            {
                EditorLinksTabContextMenuUtil.AddLinksTreeViewContextMenu(sender as DependencyObject, cm, editorData, this.filteredTypes);
                this.LinkAddButton.ContextMenu = cm;
                this.LinkAddButton.ContextMenu.Width = 4 * this.LinkAddButton.ActualWidth;
                // The handler hooked here stops the keyboard menu key from opening the menu again.
                this.LinkAddButton.ContextMenuOpening += new ContextMenuEventHandler(LinkAddButton_ContextMenuOpening);
                this.LinkAddButton.ContextMenu.PlacementTarget = this.LinkAddButton;
                this.LinkAddButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                ContextMenuService.SetPlacement(this.LinkAddButton, System.Windows.Controls.Primitives.PlacementMode.Left);
                this.LinkAddButton.ContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.Editor_ContextMenu_Error, ex);
            }
        }

        void LinkAddButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // This is used to supress the default context menu triggered when user presses the context menu button on the keyboard.
            this.LinkAddButton.ContextMenu.IsOpen = false;
            e.Handled = true;
        }
        #endregion

        #region IWorkItemEditorWidget
        /// <summary>
        /// SetWidgetCurrentValue and SetWidgetModifiedValue wrap their work in UnSubscribeToEvents
        /// and SubscribeToEvents. Removing a newly built delegate works because delegates compare
        /// equal by target and method.
        /// </summary>
        public void SubscribeToEvents()
        {
            this.LinkAddButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(LinkAddButton_PreviewMouseLeftButtonDown);
        }

        public void UnSubscribeToEvents()
        {
            this.LinkAddButton.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(LinkAddButton_PreviewMouseLeftButtonDown);
        }
        
        #endregion

        #region IWorkItemEditorWidget members

        /// <summary>
        /// These are set by the editor tab. EditorTab must be set before SetWidgetDataContext runs,
        /// and ControlAttribute before UpdateFilteredTypes reads it.
        /// </summary>
        public IWorkItemEditorTab EditorTab  { get; set; }
        public string AttributeIdentifier { get; set; }
        public string WidgetIdentifier { get; set; }
        public bool IsModified { get; set; }
        public bool IsValueSet { get; set; }
        public TextBlock LabelContainer { get; set; }
        public DetailsAttribute ControlAttribute { get; set; }

        public virtual bool IsLabelOrientationHorizontal()
        {
            return false;
        }

        public bool HasIconDisplay()
        {
            return false;
        }

        /// <summary>
        /// Ignores its argument and rebuilds the tree from the editor data's link list, skipping
        /// ignored and filtered-out types. For each link, the handle is Target, or ItemId if Target
        /// is null. The URI is Weburi, or Url if Weburi is not a well-formed absolute URI. The icon
        /// falls back to the group's icon. Any pending changes are discarded first.
        /// </summary>
        public virtual void SetWidgetDataContext(object context)
        {
            this.LinksTreeViewDataContext.Clear();
            linkTreeModifiedValues.Clear();
            List<EditorLinksGroupItem> dataItems = new List<EditorLinksGroupItem>();
            UpdateIgnoredTypes();
            UpdateFilteredTypes();
            try
            {
                List<EditorLinksDataFields> linkDataList = this.EditorTab.GetEditorData().GetWorkItemLinkDataList();
                if (linkDataList != null) {

                    foreach (EditorLinksDataFields rowData in linkDataList)
                    {
                        if (rowData.Id != null && !ignoredTypes.Contains(rowData.Id) && IsApprovedByFilteredType(rowData.Id))
                        {
                            EditorLinksGroupItem groupItem = new EditorLinksGroupItem(rowData.DisplayName, rowData.Id, rowData.IsSource, rowData.IconUrl, null, rowData);
                            List<LinkData> linksData = rowData.LinkDataList;
                            if (linksData != null)
                            {
                                foreach (LinkData eachLink in linksData)
                                {
                                    Object handle = eachLink.Target == null ? eachLink.ItemId : eachLink.Target;
                                    // A relative or malformed Weburi such as "abc" fails
                                    // IsWellFormedUriString, so Url is tried next; if both fail,
                                    // the item has no hyperlink.
                                    Uri uri = eachLink.Weburi != null && Uri.IsWellFormedUriString(eachLink.Weburi, UriKind.Absolute) ? new Uri(eachLink.Weburi) : null;

                                    if (uri == null)
                                    {
                                        uri = eachLink.Url != null && Uri.IsWellFormedUriString(eachLink.Url, UriKind.Absolute) ? new Uri(eachLink.Url) : null;
                                    }

                                    // A link with no item id in a group with no ItemType, and an
                                    // empty comment, shows its URL as its text.
                                    string comment = rowData.ItemType == null && eachLink.ItemId == null && string.IsNullOrEmpty(eachLink.Comment) ? eachLink.Url : eachLink.Comment;

                                    EditorLinksTreeItem linkTreeItem = new EditorLinksTreeItem(comment,
                                        eachLink.IconUri == null ? rowData.IconUrl : eachLink.IconUri, uri, groupItem, handle);

                                    // Hover
                                    linkTreeItem.HoverData = eachLink.HoverData;

                                    groupItem.Add(linkTreeItem);

                                }
                            }
                            dataItems.Add(groupItem);
                        }
                    }
                }
                // Groups are sorted before binding and added only after the whole list is built.
                // If anything throws earlier, the tree stays empty, because the bound collection
                // was cleared at the start.
                if (dataItems.Count > 0)
                {
                    dataItems.Sort(new EditorLinksGroupItemComparer());
                    foreach (var item in dataItems)
                    {
                        this.LinksTreeViewDataContext.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, " Error while populating links data " + ex.Message);
            }
        }

        /// <summary>
        /// Ignores its argument, marks the value as set and discards pending changes, so the next
        /// save sends only the changes made after this call.
        /// </summary>
        public virtual void SetWidgetCurrentValue(object context)
        {
            UnSubscribeToEvents();
            IsValueSet = true;
            linkTreeModifiedValues.Clear();
            SubscribeToEvents();
        }

        /**
         * the result should be dictionary values. When this dictionary is all prepared upon a button click, the context of the widget
         * will be passed to this function.
         */
        public void SetWidgetModifiedValue(object context)
        {
            UnSubscribeToEvents();
            if (context != null && context is Dictionary<string, string>)
            {
                Dictionary<string, string> modifiedfieldValues = context as Dictionary<string, string>;
                if (modifiedfieldValues != null)
                {
                    // A context that is not a Dictionary<string, string> is ignored without error.
                    AddToLinkTreeModifiedValues(modifiedfieldValues);
                    this.EditorTab.SetPageDirty(new EventArgs());
                }
            }
            SubscribeToEvents();
        }
        /// <summary>
        /// Passes each pending change to the tab as its own JSON string, in the order recorded. The
        /// pending list is not cleared here.
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {
            string[] fieldValues = GetSaveDataList();

            if (fieldValues != null && fieldValues.Length > 0)
            {
                foreach (string saveText in fieldValues)
                {
                    EditorTab.UpdateSaveLinksData(saveText);
                }
            }
        }

        #endregion

        #region Category

        /// <summary>
        /// Builds the change map for non-work-item links with the keys cmd, type, end, name, uri
        /// and comment. For example, (id, "Name", uri, "Label", true, false) gives cmd=addLink and
        /// end=target; null uri or comment values are stored as null.
        /// </summary>
        private static Dictionary<string, string> CreateMapForCALMLinksOperation(string type, string name, string uri, string comment, bool isAddTrue, bool source)
        {
            Dictionary<string, string> modifiedfieldValues = new Dictionary<string, string>();
            if (isAddTrue)
            {
                modifiedfieldValues.Add("cmd", "addLink");
            }
            else
            {
                modifiedfieldValues.Add("cmd", "removeLink");
            }

            modifiedfieldValues.Add("type", type);
            if (source)
                modifiedfieldValues.Add("end", "source");
            else
                modifiedfieldValues.Add("end", "target");
            modifiedfieldValues.Add("name", name);
            modifiedfieldValues.Add("uri", uri);
            modifiedfieldValues.Add("comment", comment);

            return modifiedfieldValues;
        }

        /// <summary>
        /// Opens a link's target when its hyperlink is clicked. Only a Hyperlink as the original
        /// source is acted on, and failures are only traced.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = e.OriginalSource as Hyperlink;

            if (link == null) { return; }

            Uri linkNavigateUri = link.NavigateUri;
            try
            {
                if (linkNavigateUri != null)
                {
                    OpenArtifactUtil.OpenArtifact(sender as DependencyObject, linkNavigateUri.ToString());
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Always suppresses the default tooltip and shows a rich hover at the mouse's screen
        /// position instead. If the hover needs authentication, ShowHover is called with the
        /// repository and its result replaces the item's HoverData, so later hovers use that
        /// result. Items without hover data show nothing.
        /// </summary>
        private void LinksTreeView_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            e.Handled = true;
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            if (tvi != null && tvi.Header is EditorLinksTreeItem)
            {
                EditorLinksTreeItem item = (EditorLinksTreeItem)tvi.Header;
                System.Windows.Point loc = PointToScreen(Mouse.GetPosition(tvi));
                string icon = null;
                if (item.Icon != null)
                {
                    icon = item.Icon.ToString();
                }

                if (item.HoverData != null)
                {
                    if (item.HoverData.RequiresAuthentication)
                    {
                        item.HoverData = RichHoverUtil.ShowHover(EditorTab.GetEditorData().Repository, item.LinkUri.ToString(), icon, item.Name, loc);
                    }
                    else
                    {
                        RichHoverUtil.ShowHover(item.HoverData, loc);
                    }
                }
            }
        }

        /// <summary>
        /// Attachment and time-sheet-entry link types are always kept out of the tree.
        /// </summary>
        private void UpdateIgnoredTypes()
        {
            this.ignoredTypes.Clear();
            this.ignoredTypes.Add("com.ibm.team.workitem.linktype.attachment");
            this.ignoredTypes.Add("com.ibm.team.workitem.linktype.timeSheetEntry");
        }

        /**
         * This function parses the data in controlAttribute to separate out any filtered types 
         * that need to be considered. Otherwise all the types will be considered.
         */
        private void UpdateFilteredTypes()
        {
            // Parses the "linkTypeFilter" property as a bracketed, comma-separated list. For
            // example, "[a, b, a]" becomes "a, b, a" after the brackets are trimmed; splitting and
            // trimming gives a and b, with the duplicate dropped. A null or empty property leaves
            // the list empty, so every type passes.
            this.filteredTypes.Clear();
            string filterLinkTypes = ControlAttribute.GetProperty("linkTypeFilter");
            if (String.IsNullOrEmpty(filterLinkTypes))
            {
                return;
            }
            filterLinkTypes = filterLinkTypes.Trim(new char[] { '[', ']' });
            string[] allTypes = filterLinkTypes.Split(new char[] { ',' });
            foreach (string item in allTypes)
            {
                string t = item.Trim();
                if (!this.filteredTypes.Contains(t))
                {
                    this.filteredTypes.Add(t);
                }
            }
        }

        /// <summary>
        /// An empty filter approves every id; otherwise only ids listed in the filter pass.
        /// </summary>
        private bool IsApprovedByFilteredType(string id)
        {
            if (filteredTypes.Count > 0)
                return filteredTypes.Contains(id);
            else
                return true;
        }

        /// <summary>
        /// List.Contains compares dictionaries by reference, so only the same map instance is moved
        /// to the end. A new map with equal entries is added as a separate change.
        /// </summary>
        private void AddToLinkTreeModifiedValues(Dictionary<string, string> linkgroup)
        {
            if (linkTreeModifiedValues.Contains(linkgroup))
            {
                linkTreeModifiedValues.Remove(linkgroup);
            }
            linkTreeModifiedValues.Add(linkgroup);
        }

        /// <summary>
        /// Returns null when nothing is pending; otherwise each non-empty map becomes one JSON
        /// object string. The array keeps the full count, so null or empty maps leave their slots
        /// at the end unset.
        /// </summary>
        private string[] GetSaveDataList()
        {
            if (this.linkTreeModifiedValues != null)
            {
                if (this.linkTreeModifiedValues.Count > 0)
                {
                    string[] retVal = new string[linkTreeModifiedValues.Count];
                    int counter = 0;
                    foreach (Dictionary<string, string> eachDict in linkTreeModifiedValues)
                    {
                        if (eachDict != null)
                        {
                            if (eachDict.Count > 0)
                            {
                                Dictionary<string, string>.KeyCollection keys = eachDict.Keys;
                                JSONObject jsonObject = new JSONObject();
                                foreach (String key in keys)
                                {
                                    jsonObject.Put(key, eachDict[key]);
                                }
                                retVal[counter++] = jsonObject.ToString(false);
                            }
                        }
                    }
                    return retVal;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the picker description service with the project area, the link URI and the link
        /// type, and returns true on success. An OSLCTeamRepositoryException leads to
        /// HandleAuthentication, which signs in and retries. Other exceptions propagate to the
        /// caller's catch.
        /// </summary>
        private bool GetAuthinBrowser(string uriString, string type)
        {
            ICALMFoundationRestService workitemClient = WorkItemClient.GetCALMService(EditorTab.GetEditorData().Repository);
            ParmsGetCALMPickerDescription param = new ParmsGetCALMPickerDescription()
            {
                projectAreaItemId = EditorTab.GetEditorData().ProjectArea.DTO.ItemId,
                serviceDocumentUrl = uriString,
                itemLinkType = type
            };
            try
            {
                workitemClient.getAllPickerDescriptions(param);
                return true;
            }
            catch (OSLCTeamRepositoryException exp)
            {
                return HandleAuthentication(exp, workitemClient, param);
            }
        }

       
        /// <summary>
        /// Reads the OAuth URL header from the failed response, converts it from HTML, URL-decodes
        /// it, and splits it on '?'. It proceeds only when there are exactly three parts: a URL
        /// whose query holds a second URL with its own query. For example,
        /// "h/auth?t=h2/x?oauth_token=k&amp;oauth_provider=p" splits into "h/auth", "t=h2/x" and
        /// "oauth_token=k&amp;oauth_provider=p". The last part supplies the token, secret and
        /// provider.
        /// </summary>
        private bool HandleAuthentication(OSLCTeamRepositoryException exp, ICALMFoundationRestService workitemClient, ParmsGetCALMPickerDescription param)
        {
            if (exp == null)
            {
                return false;
            }

            WebResponse response = exp.httpResponse;

            string oauthUrl = response.Headers.Get("X-jazz-web-oauth-url");

            // Get the new RequestURI for the OAuth authentication with the params encoded.
            string result = HttpUtility.UrlDecode(HtmlToStringConverter.Convert(oauthUrl));
            string[] uriAndParams = result.Split(new char[] { '?' });

            // To determine whether the agentId and targetUrl params are encoded in the URI
            if (uriAndParams.Length == 3)
            {
                string paramString = uriAndParams[2];
                string[] allParams = paramString.Split(new char[] { '&' });

                Dictionary<string, string> paramMap = new Dictionary<string, string>();
                foreach (string eachParam in allParams)
                {
                    string[] keyValuePair = eachParam.Split(new char[] { '=' });
                    // Each pair is split on '=', and the key is mapped to the piece after the
                    // first '='.
                    paramMap.Add(keyValuePair[0], keyValuePair[1]);

                }

                if (paramMap.ContainsKey("oauth_token"))
                {
                    param.oauth_token = paramMap["oauth_token"];
                }

                if (paramMap.ContainsKey("request_token_secret"))
                {
                    param.request_token_secret = paramMap["request_token_secret"];
                }

                if (paramMap.ContainsKey("oauth_provider"))
                {
                    // The provider is decoded again because it is itself a URL carried inside the
                    // query string.
                    param.oauth_provider = HttpUtility.UrlDecode(paramMap["oauth_provider"]);
                }
                try
                {
                    // If WinINet already holds a session cookie for the provider, the dialog only
                    // completes the handshake on the base URL plus parameters. Otherwise
                    // GetAuthenticatedUri takes a cached cookie or asks the user.
                    string cookieValue = GetInternetCookie(param.oauth_provider);
                    if (!string.IsNullOrEmpty(cookieValue))
                    {
                        string webAuthUri = uriAndParams[0] + "?" + uriAndParams[2];
                        ShowandCloseAuthenticationDialog(this.Parent, webAuthUri);
                    }
                    else
                    {
                        GetAuthenticatedUri(this.Parent, oauthUrl, true, param.oauth_provider);
                    }                       
                    workitemClient.getAllPickerDescriptions(param);
                    return true;
                }
                catch (OSLCTeamRepositoryException)
                {
                    // After a failed retry, the cache is bypassed (false) so that the user signs
                    // in again; a failure on this last call propagates.
                    GetAuthenticatedUri(this.Parent, oauthUrl, false, param.oauth_provider);
                    workitemClient.getAllPickerDescriptions(param);
                    return true;
                }

            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns a cookie for the provider and stores it in RelatedChangeRequestCookieMap,
        /// replacing any older one. When isCachetrue is set, a cached cookie is used first. On a
        /// miss, or when isCachetrue is false, the browser dialog is shown. Returns null if no
        /// cookie is obtained.
        /// </summary>
        private string GetAuthenticatedUri(DependencyObject parent, string oauthUri, bool isCachetrue, string provider)
        {


            string authCookie = string.Empty;
            string cookie = string.Empty;
            if (isCachetrue)
            {
                // On a miss, TryGetValue leaves authCookie null; IsNullOrEmpty below covers both
                // that and the empty start value.
                RelatedChangeRequestCookieMap.map.TryGetValue(provider, out authCookie);
            }
            if (string.IsNullOrEmpty(authCookie))
            {
                // Invoke blocks until the dialog has returned, so cookie is set before the check
                // below reads it.
                parent.Dispatcher.Invoke(DispatcherPriority.Input,
              new ThreadStart(
                  delegate
                  {
                      cookie = ShowPickerInUIThread(oauthUri);
                  }
              ));
            }
            else
            {
                cookie = authCookie;
            }


            if (!String.IsNullOrEmpty(cookie))
            {
                if (RelatedChangeRequestCookieMap.map.ContainsKey(provider))
                {
                    RelatedChangeRequestCookieMap.map.Remove(provider);
                }
                RelatedChangeRequestCookieMap.map.Add(provider, cookie);
                return cookie;
            }

            return null;
        }

        /// <summary>
        /// Shows the browser dialog only so that the sign-in completes in the browser session; the
        /// cookie it returns is discarded.
        /// </summary>
        private void ShowandCloseAuthenticationDialog(DependencyObject parent, string oauthUri)
        {
            parent.Dispatcher.Invoke(DispatcherPriority.Input,
                          new ThreadStart(
                              delegate
                              {
                                  ShowPickerInUIThread(oauthUri);
                              }
                          ));
        }

        

        /// <summary>
        /// Must run on the UI thread, which is why both callers go through the Dispatcher. Returns
        /// the cookie the dialog reports once show has returned.
        /// </summary>
        private static string ShowPickerInUIThread(string oauthUri)
        {
            WebBrowserDialog dialog = new WebBrowserDialog();
            dialog.show(oauthUri);
            return dialog.ResultCookie;
        }

        private static string GetInternetCookie(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return string.Empty;
            }
            int datasize = 0;
            int currentSegment = 0;
            StringBuilder cookieData = new StringBuilder(datasize);
            Uri providerUri = new Uri(uri);
            string[] segments = uri.Split(new string[] { providerUri.AbsolutePath }, StringSplitOptions.RemoveEmptyEntries);
            string newUri = segments[0];
            do
            {
                try
                {
                    // Exceptions from the native call are ignored; datasize then stays 0 and the
                    // next, longer prefix is tried.
                    InternetGetCookie(newUri, null, cookieData, ref datasize);
                }
                catch (Exception)
                {
                }
                if (datasize == 0)
                {
                    newUri += providerUri.Segments[currentSegment++];
                }
            }
            while (datasize < 1 && currentSegment != providerUri.Segments.Length);

            if (datasize > 0)
            {
                // The second call fills a buffer sized to the length reported by the first.
                cookieData = new StringBuilder(datasize);
                InternetGetCookie(newUri, null, cookieData, ref datasize);
                string cookie = cookieData.ToString();
                if (!string.IsNullOrEmpty(cookie))
                {
                    if (cookie.Contains("JSESSION"))
                    {
                        return cookieData.ToString();
                    }
                }
            }
            return string.Empty;
        }

        #endregion
    }
}
