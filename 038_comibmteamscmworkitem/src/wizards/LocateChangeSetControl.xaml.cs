/*
 * Provides a WPF control that finds which streams, repository workspaces and snapshots contain
 * chosen change sets. Background OperationRunner jobs fill the source tree from work items or
 * change sets, and their completion callbacks add work item roots with change set children. The
 * ticked change sets form the search input. Each change to ticks, roots or targets calls
 * GetResultsForTargetAndDisplay, which groups targets by repository URL, asks each repository for
 * change set locations, caches details of extra change sets and rebuilds the result list. Shared
 * lists of shown roots, targets and denied item ids keep out duplicates and drive one retry
 * without denied workspaces.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.dto;
using com.ibm.team.filesystem.rest.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.workitems;
using com.ibm.team.filesystem.workitems.hierarchy;
using com.ibm.team.filesystem.workitems.rest;
using com.ibm.team.scm.common.rest;
using System.Collections.ObjectModel;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.filesystem.ui.uiutil;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dragdrop;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.search;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.ui.dialogs.processareapicker;
using com.ibm.team.repository;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.common.query;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.common.service;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.service.rest;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.workitem;
using com.ibm.team.scm.workitem.locatechangeset;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.ui;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.utils;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace com.ibm.team.scm.workitem.wizards
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
   

    /// <summary>
    /// Interaction logic for LocateChangeSetControl.xaml
    /// </summary>
    public partial class LocateChangeSetControl : UserControl
    {
        /// <summary>
        /// Item ids named in permission-denied errors from the location query. ShowErrorsinResult
        /// uses them to label targets as inaccessible, and OnSelectionChanged uses them to disable
        /// the details button. TargetRemoveButton_Click drops an id when its target is removed.
        /// </summary>
        private readonly List<string> inaccessibleTargetIdsList;
        /// <summary>
        /// Item ids left out of workspaceItemIds in later location queries. An id is added only
        /// once, on its first permission-denied error, so each denied workspace triggers at most
        /// one automatic retry.
        /// </summary>
        private readonly List<string> ongoingInaccessibleItemIdList;
        private ITeamRepository defaultRepository;
        /// <summary>
        /// ItemIds of the root work items now in the source tree. Every path that adds work items
        /// checks this list so a work item never gets two roots, and RemoveWorkItemButtonClick
        /// removes the id so the work item can be added again. The change-set-only group root has
        /// no work item and is never recorded here.
        /// </summary>
        private readonly List<string> currentRootWorkItemsDisplayed;
        /// <summary>
        /// The target list passed to every location query. Each add path skips a target whose
        /// ItemId is already present, and the result list is rebuilt from it after each query.
        /// </summary>
        private readonly List<TargetInputDetails> currentTargetsDisplayed;
        /// <summary>
        /// The ticked change sets used by the most recent query. ShowResultDetails_Click passes it
        /// to the result view, so it must match what the result list was computed from.
        /// </summary>
        private List<ChangeSetDTO> currentCheckedChangeSets;

        /// <summary>
        /// Root items of the source tree, bound as the tree view's DataContext, so adding or
        /// removing a root updates the view at once.
        /// </summary>
        private ObservableCollection<SourceWorkItemTreeItem> SearchSourceDataContext = null;
        /// <summary>
        /// Rows of the result list, bound as the list box's DataContext. It is cleared and refilled
        /// by each query completion.
        /// </summary>
        private ObservableCollection<TargetListViewItem> TargetResultDataContext = null;

        /// <summary>
        /// Creates a locate changeset control without any data currently associated with it
        /// Needs the defaultrepository to create data for the project area editor
        /// </summary>
        /// <param name="repo"></param>
        private LocateChangeSetControl(ITeamRepository repo)
        {
            // InitializeComponent must run first: it creates the named elements
            // (SourceDisplayTreeView, TargetDisplayListBox and the labels) that the bindings below
            // and SetHeaders assign to.
            this.InitializeComponent();
            this.defaultRepository = repo;
            this.currentRootWorkItemsDisplayed = new List<string>();
            this.currentTargetsDisplayed = new List<TargetInputDetails>();
            this.SearchSourceDataContext = new ObservableCollection<SourceWorkItemTreeItem>();
            this.TargetResultDataContext = new ObservableCollection<TargetListViewItem>();
            this.currentCheckedChangeSets = new List<ChangeSetDTO>();
            // The views are bound to the collections once here. Later code only mutates these same
            // collection instances and never replaces them, so the bindings stay valid.
            this.SourceDisplayTreeView.DataContext = this.SearchSourceDataContext;
            this.TargetDisplayListBox.DataContext = this.TargetResultDataContext;
            this.inaccessibleTargetIdsList = new List<String>();
            this.ongoingInaccessibleItemIdList = new List<String>();
            this.SetHeaders();

        }

        /// <summary>
        /// Starts the asynchronous lookup of change sets for the given work items. The constructor
        /// returns before any data arrives; the source tree fills in when the completion callback
        /// runs.
        /// </summary>
        public LocateChangeSetControl(ITeamRepository repo, List<WorkItemWrapper> workItemIds)
            : this (repo)
        {
            // Work item roots built from this call start fully ticked, so all of their change sets
            // are searched.
            this.GetChangeSetsForWorkItemsAndDisplay(workItemIds);
        }

        /// <summary>
        /// Starts the asynchronous lookup of work items for the given change sets. Only the passed
        /// change sets start ticked in the tree that results.
        /// </summary>
        public LocateChangeSetControl(ITeamRepository repo, List<ChangeSetData> changeSetWrappers)
            : this(repo)
        {
            // Each change set is looked up per repository URL. Change sets with no work item end
            // up in one synthetic group root.
            this.GetWorkItemsForChangesetAndDisplay(changeSetWrappers);
        }

        /// <summary>
        /// Set headers and labels for the source and result areas
        /// </summary>
        private void SetHeaders()
        {
            // Fills every caption and button text from resource classes, so the XAML needs no
            // literal strings for these elements.
            this.SourceDisplayTitle.Content = FilesystemClientResourceUtil.LocateChangesetEditorSourceLabel;
            this.SourceDisplayLabel.Content = FilesystemClientResourceUtil.LocateChangesetEditorSourceMessage;
            this.ResultAreaTitle.Content = FilesystemClientResourceUtil.LocateChangesetEditorTargetLabel;
            this.ResultArealabel.Content = FilesystemClientResourceUtil.LocateChangesetEditorTargetMessage;
            this.AddWorkItemButton.Content = LCSMessages.LocateChangesetEditorButtonAddWorkItem;
            this.RemoveWorkItemButton.Content = WorkItemUIResourceUtil.LocateChangesetEditorButtonRemove;
            this.AddStreamButton.Content = FilesystemClientResourceUtil.LocateChangesetEditorButtonAddStream;
            this.AddRepositoryWorkspaceButton.Content = FilesystemClientResourceUtil.LocateChangesetEditorButtonAddWorkspace;
            this.AddSnapshotButton.Content = FilesystemUIResourceUtil.AddSnapshots;
            this.TargetRemoveButton.Content = WorkItemUIResourceUtil.LocateChangesetEditorButtonRemove;
            this.TargetRefreshButton.Content = WorkItemUIResourceUtil.LocateChangesetEditorButtonRefresh;
            this.SourceShowChildCheckBox.Content = LCSMessages.LocateChangesetEditorShowChildWorkItems;

            this.ShowResultDetails.Content = FilesystemClientResourceUtil.LocateChangesetEditorShowResultView;
            this.TargetColumn.Header = LCSMessages.TargetColumnHeader;
            this.ResultColumn.Header = LCSMessages.ResultColumnHeader;
        }
        #region Button Methods

        /// <summary>
        /// Adds one workspace or stream target unless a target with the same ItemId is already
        /// listed. It then queries all targets again, even when the target was a duplicate, so a
        /// repeated add acts as a refresh.
        /// </summary>
        private void AddToTargetListView(BasicWorkspaceDetails basicWorkspaceDetails)
        {
            TargetInputDetails targetItem = new TargetInputDetails(basicWorkspaceDetails);
            if (!this.currentTargetsDisplayed.Exists(matchItem => matchItem.ItemId == targetItem.ItemId))
            {
                this.currentTargetsDisplayed.Add(targetItem);
            }
            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
        }

        /// <summary>
        /// Adds a batch of targets, such as a picker selection, skipping ItemIds already present,
        /// then runs a single query for the whole list instead of one per added target.
        /// </summary>
        private void AddToTargetListView(List<BasicWorkspaceDetails> basicWorkspaceDetails)
        {
            foreach (BasicWorkspaceDetails details in basicWorkspaceDetails)
            {
                TargetInputDetails targetItem = new TargetInputDetails(details);
                if (!this.currentTargetsDisplayed.Exists(matchItem => matchItem.ItemId == targetItem.ItemId))
                {
                    this.currentTargetsDisplayed.Add(targetItem);
                }
            }

            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
        }

        /// <summary>
        /// Adds a snapshot picked in the snapshot wizard as a target. It uses the same ItemId
        /// duplicate check and the same full query as the other overloads.
        /// </summary>
        private void AddToTargetListView(SnapshotListDialogData basicWorkspaceDetails)
        {
            TargetInputDetails targetItem = new TargetInputDetails(basicWorkspaceDetails);
            if (!this.currentTargetsDisplayed.Exists(matchItem => matchItem.ItemId == targetItem.ItemId))
            {
                this.currentTargetsDisplayed.Add(targetItem);
            }
            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
        }

        /// <summary>
        /// Gathers the ticked change sets from the whole source tree into one list without
        /// duplicates. Roots are always walked, whatever their own tick state; only the ticks of
        /// the descendants decide what is collected. An empty tree returns an empty list, and the
        /// location query then makes no service calls.
        /// </summary>
        private List<ChangeSetDTO> GetCheckChangeSets()
        {
            var allWorkItemTreeItems = this.SearchSourceDataContext.ToList();
            var checkedChangeSets = new List<ChangeSetDTO>();
            if (allWorkItemTreeItems.Count <= 0) return checkedChangeSets;
            foreach (var workItemTreeItem in allWorkItemTreeItems)
            {
                // The same list is passed through every recursive call, so a change set that
                // appears under several work items is kept only once, matched by ItemId.
                this.GetChangeSetsinTreeItem(workItemTreeItem, checkedChangeSets);
            }
            return checkedChangeSets;
        }

        /// <summary>
        /// Walks the direct children of one work item node. A change set child is taken only when
        /// its tick is exactly true. A child work item is searched when it is ticked or
        /// indeterminate (null), while an unticked child work item skips its whole subtree.
        /// Example: a root with ticked change set A and an unticked child work item holding ticked
        /// change set B gives [A]. The list passed in is filled in place and also returned.
        /// </summary>
        private List<ChangeSetDTO> GetChangeSetsinTreeItem(SourceWorkItemTreeItem treeItem, List<ChangeSetDTO> changesetList)
        {
            if (treeItem == null) return changesetList;
            var subItemList = treeItem.SubItems;
            if (subItemList != null && subItemList.Count > 0)
            {
                foreach (var item in subItemList)
                {
                    if (item is SourceChangesetTreeItem)
                    {
                        // An indeterminate tick on a change set counts as not selected; only true
                        // adds it.
                        if((item.IsTicked != null) && (item.IsTicked == true))
                        {
                            var changeset = item.Handle as ChangeSetDTO;
                            // The Handle of a change set row is the ChangeSetDTO set up in
                            // InsertChangeSetsForNode. A row whose Handle is not a ChangeSetDTO is
                            // skipped.
                            if (changeset != null && !changesetList.Exists(matchItem => matchItem.ItemId == changeset.ItemId))
                            {
                                changesetList.Add(changeset); 
                            }
                        }

                    }
                   
                    else if(item is SourceWorkItemTreeItem)
                    {
                        // Null means some descendants are ticked, so the subtree must still be
                        // searched; only an explicit false prunes it.
                        if((item.IsTicked == null) || (item.IsTicked==true))
                        {
                        GetChangeSetsinTreeItem(item as SourceWorkItemTreeItem, changesetList);
                        }
                    }
                    

                }

            }
            return changesetList;
        }

        /// <summary>
        /// Adds one change set row under rootItem for each change set of the hierarchy node. Each
        /// row starts with the root's tick, and an indeterminate root gives unticked rows. It
        /// returns rootItem unchanged when either argument is null or there are no change sets, so
        /// callers can chain it.
        /// </summary>
        private static SourceWorkItemTreeItem InsertChangeSetsForNode(SourceWorkItemTreeItem rootItem, WorkItemHierarchyNodeDTO nodeDto)
        {
            if ((nodeDto == null) || (rootItem == null)) return rootItem;
            var changeSets = nodeDto.ChangeSets;
            if ((changeSets == null) || (changeSets.Length == 0)) return rootItem;

            if (changeSets.Length > 0)
            {
                foreach (ChangeSetDTO changeSetDto in changeSets)
                {
                    // The row text is built from the component name, the author's full name, the
                    // comment and a date label, in the order given by the ChangesetsFormat
                    // resource.
                    string changeTime = DateLabelProvider.GetDateLabelFromTimeStamp(changeSetDto.LastChangeDate);
                    string content = String.Format(FilesystemUIResourceUtil.ChangesetsFormat, changeSetDto.Component.Name, changeSetDto.Author.FullName, changeSetDto.Comment, changeTime);
                    // The row's Handle is the ChangeSetDTO itself, which GetChangeSetsinTreeItem
                    // reads back when collecting ticked change sets.
                    rootItem.Add(new SourceChangesetTreeItem(content, FilesystemImageCollection.GetImageUri("images\\compchange.gif"), rootItem, (rootItem.IsTicked != null) && (bool)rootItem.IsTicked, changeSetDto));
                }
            }
            return rootItem;

        }

        /// <summary>
        /// Same as the overload above, except a row starts ticked only when its ItemId is among the
        /// requested change sets. Example: a work item with change sets X and Y, opened from change
        /// set X, gives X ticked and Y unticked. The caller then recomputes the root's tick, which
        /// becomes indeterminate.
        /// </summary>
        private static SourceWorkItemTreeItem InsertChangeSetsForNode(SourceWorkItemTreeItem rootItem, WorkItemHierarchyNodeDTO nodeDto, List<ChangeSetData> changeSetDatas)
        {
            if ((nodeDto == null) || (rootItem == null)) return rootItem;
            var changeSets = nodeDto.ChangeSets;
            if ((changeSets == null) || (changeSets.Length == 0)) return rootItem;

            if (changeSets.Length > 0)
            {
                foreach (ChangeSetDTO changeSetDto in changeSets)
                {
                    string changeTime = DateLabelProvider.GetDateLabelFromTimeStamp(changeSetDto.LastChangeDate);
                    string content = String.Format(FilesystemUIResourceUtil.ChangesetsFormat, changeSetDto.Component.Name, changeSetDto.Author.FullName, changeSetDto.Comment, changeTime);
                    // Requested change sets are matched by ChangeSetItemID alone; the repository
                    // URL of the ChangeSetData is not compared here.
                    rootItem.Add(new SourceChangesetTreeItem(content, FilesystemImageCollection.GetImageUri("images\\compchange.gif"), rootItem, changeSetDatas.Exists(matchItem => matchItem.ChangeSetItemID == changeSetDto.ItemId), changeSetDto));
                }
            }
            return rootItem;

        }

        /// <summary>
        /// Recursively builds child work item rows under rootItem from the hierarchy node's
        /// children. Only children that are WorkItemHierarchyNodeDTO are turned into rows; other
        /// child types are skipped. New rows take the parent's tick (indeterminate becomes false),
        /// so a ticked root yields ticked descendants.
        /// </summary>
        private static SourceWorkItemTreeItem InsertWorkItemsForNode(SourceWorkItemTreeItem rootItem, string repo, WorkItemHierarchyNodeDTO nodeDto)
        {
            if ((nodeDto == null) || (rootItem == null)) return rootItem;
            var children = nodeDto.Children;
            if ((children == null) || (children.Length == 0)) return rootItem;

            WorkItemHierarchyNodeData data;
            SourceWorkItemTreeItem childWiItem;

            foreach (WorkItemHierarchyDTO childDto in children)
            {
                if (childDto is WorkItemHierarchyNodeDTO)
                {
                    // Each child row keeps its own change sets, work item and children together
                    // with the repository URL, so its subtree can be rebuilt and passed to the
                    // result view later.
                    data = new WorkItemHierarchyNodeData
                               {
                                   ChangeSets = childDto.ChangeSets,
                                   WorkItem = ((WorkItemHierarchyNodeDTO) childDto).WorkItem,
                                   Children = childDto.Children,
                                   RepositoryUrl = repo
                               };

                    string content = String.Format(WorkItemUIResourceUtil.WorkItemDisplayFormat,
                                                   ((WorkItemHierarchyNodeDTO) childDto).WorkItem.Id,
                                                   ((WorkItemHierarchyNodeDTO) childDto).WorkItem.Summary);
                    childWiItem = new SourceWorkItemTreeItem(content,
                                                              WorkItemImagePool.GetImageUri("wi_general.gif", "EnabledIcons/"),
                                                              rootItem, (rootItem.IsTicked != null) && (bool)rootItem.IsTicked, data);
                    // Change sets are added before the grandchildren, so within each work item the
                    // change set rows come before its child work item rows.
                    childWiItem = InsertChangeSetsForNode(childWiItem, (WorkItemHierarchyNodeDTO) childDto);
                    
                    // The recursion is driven by the child's own Children array and ends at nodes
                    // that have none.
                    childWiItem = InsertWorkItemsForNode(childWiItem, repo, (WorkItemHierarchyNodeDTO) childDto);

                    // The child is attached only after its whole subtree is built, so the parent's
                    // collection changes once per child.
                    rootItem.Add(childWiItem);
                }
            }

            return rootItem;

        }

        #endregion Button Methods

        #region Data Association
        //return collection of WorkItemHierarchyNodeData
        private List<WorkItemHierarchyNodeData> GetChangeSetHierarchyfromTreeItems()
        {
            var allWorkItemTreeItems = this.SearchSourceDataContext.ToList();
            var allChangeSetHierarchyNodeDatas = new List<WorkItemHierarchyNodeData>();
            if (allWorkItemTreeItems.Count <= 0) return allChangeSetHierarchyNodeDatas;
            foreach (var workItemTreeItem in allWorkItemTreeItems)
            {
                WorkItemHierarchyNodeData nodeData = workItemTreeItem.Handle as WorkItemHierarchyNodeData;
                if (nodeData != null)
                {
                    allChangeSetHierarchyNodeDatas.Add(nodeData);
                }
            }
            return allChangeSetHierarchyNodeDatas;
        }
        #endregion Data Association

        #region Get Changesets

        /// <summary>
        /// Retrieve associated change sets for a work item
        /// once this change sets are been obtained we instantiate a hierarchy node for each workitem and insert those
        /// "hierarchynode" as tree items in the source and display it
        /// </summary>
        /// <param name="workItemIds"></param>
        private void GetChangeSetsForWorkItemsAndDisplay(List<WorkItemWrapper> workItemIds)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetChangeSetsForWorkItemsAndDisplay");

            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, 
                FilesystemClientResourceUtil.OperationIsInProgress);
            OperationRunner<List<WorkItemWrapper>, Dictionary<string, WorkItemHierarchyRootDTO>> operation =
                        new OperationRunner<List<WorkItemWrapper>, Dictionary<string, WorkItemHierarchyRootDTO>>(progressViewer);
            // Non-blocking: the caller, such as a button handler or the constructor, returns at
            // once, and several lookups can be in flight together.
            operation.IsBlocking = false;
            operation.Run(GetChangeSetsForWorkItemsOperation, workItemIds, GetChangeSetsForWorkItemsAndDisplayCompleted);

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetChangeSetsForWorkItemsAndDisplay");
        }

        /// <summary>
        /// Groups the work item ids by repository URL and makes one change set hierarchy request
        /// per repository. Example: two work items on repository A and one on B give two requests
        /// and a result map with keys A and B. Work item ids go in the second argument and null in
        /// the change set position.
        /// </summary>
        private Dictionary<string, WorkItemHierarchyRootDTO> GetChangeSetsForWorkItemsOperation(List<WorkItemWrapper> handleMap, IProgressMonitor monitor)
        {

            // The monitor is wrapped for ten units of work. Done in the finally block ends it even
            // when a request throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemClientResourceUtil.AssociateWorkItems_process, 10);
            try
            {
                var repohandlemap = new Dictionary<string, List<string>>();
                foreach (var wrapper in handleMap)
                {
                    // The first work item for a repository creates its id list; later ones for the
                    // same URL append to it.
                    if (repohandlemap.ContainsKey(wrapper.RepositoryURL))
                    {
                        repohandlemap[wrapper.RepositoryURL].Add(wrapper.WorkItemItemID);
                    }
                    else
                    {
                        repohandlemap.Add(wrapper.RepositoryURL, new List<string> { wrapper.WorkItemItemID });
                    }
                }
                var jobresultMap = new Dictionary<string, WorkItemHierarchyRootDTO>();
                foreach (var repoUrl in repohandlemap.Keys)
                {
                    var changesetsDto = FilesystemWorkItemClient.DefaultInstance.ChangesetsforWorkItem(repoUrl, repohandlemap[repoUrl], null, monitor);
                    jobresultMap.Add(repoUrl, changesetsDto);
                }

                return jobresultMap;
            }
            finally
            {
                monitor.Done();
            }


        }

        /// <summary>
        /// Turns the hierarchy results into root rows in the source tree. Cancellation, an error
        /// (only traced) and an empty map all return without touching the tree. Each new root and
        /// its change sets start ticked. Child work items are not added here; they are added only
        /// when SourceShowChildCheckBox is checked.
        /// </summary>
        private void GetChangeSetsForWorkItemsAndDisplayCompleted(List<WorkItemWrapper> handleMap, Dictionary<string, WorkItemHierarchyRootDTO> resultMap, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetChangeSetsForWorkItemsAndDisplayCompleted");
            if (isCancelled) 
                return;

            if (error != null)
            {
                RTCTrace.Msg(TraceLevel.Error, error.Message);
                return;
            }
            if ((resultMap == null) || ((resultMap.Keys == null) || (resultMap.Keys.Count < 1)))
            {
                return;
            }

            try
            {
                foreach (string repoUrl in resultMap.Keys)
                {
                    WorkItemHierarchyRootDTO resultCollection = resultMap[repoUrl];

                    // A repository with no children in its result adds nothing and triggers no
                    // query.
                    if ((resultCollection == null) || (resultCollection.Children == null) || (resultCollection.Children.Length <= 0))
                    {
                        continue;
                    }

                    var listofworkitems = resultCollection.Children.ToList();
                    foreach (WorkItemHierarchyDTO hierarchyDTo in listofworkitems)
                    {
                        if (hierarchyDTo is WorkItemHierarchyNodeDTO)
                        {
                            var nodeDto = hierarchyDTo as WorkItemHierarchyNodeDTO;
                            // Nodes without a work item are skipped, and so are work items already
                            // shown as roots.
                            if ((nodeDto.WorkItem != null) && (!this.currentRootWorkItemsDisplayed.Contains(nodeDto.WorkItem.ItemId)))
                            {
                                // The id is recorded before the row is added, so a later result in
                                // this same loop with the same work item is skipped.
                                currentRootWorkItemsDisplayed.Add(nodeDto.WorkItem.ItemId);

                                var data = new WorkItemHierarchyNodeData
                                               {
                                                   ChangeSets = nodeDto.ChangeSets,
                                                   WorkItem = nodeDto.WorkItem,
                                                   Children = nodeDto.Children,
                                                   RepositoryUrl = repoUrl
                                               };

                                // A null parent marks the row as a root, which
                                // RemoveWorkItemButtonClick relies on when deciding what can be
                                // removed.
                                var workItemTreeItem = new SourceWorkItemTreeItem(String.Format(WorkItemUIResourceUtil.WorkItemDisplayFormat, nodeDto.WorkItem.Id, nodeDto.WorkItem.Summary),
                                WorkItemImagePool.GetImageUri("wi_general.gif", "EnabledIcons/"), null, true, data);
                                InsertChangeSetsForNode(workItemTreeItem, nodeDto);
                              

                                this.SearchSourceDataContext.Add(workItemTreeItem);
                            }
                        }
                    }

                    // This runs inside the repository loop, so each repository with children
                    // starts its own query over all targets, each one using the ticked change sets
                    // at that moment.
                    this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building rows is only traced; rows already added stay in the
                // tree.
                RTCTrace.Msg(TraceLevel.Error, "Error in LocateChangeSetControl: GetChangeSetsForWorkItemsAndDisplayCompleted" + ex.Message);
            }

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetChangeSetsForWorkItemsAndDisplayCompleted");

        }

        /// <summary>
        /// Change-set-driven counterpart of GetChangeSetsForWorkItemsAndDisplay, using the same
        /// non-blocking runner and status bar progress.
        /// </summary>
        private void GetWorkItemsForChangesetAndDisplay(List<ChangeSetData> changeSetWrappers)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetWorkItemsForChangesetAndDisplay");

            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher,
                FilesystemClientResourceUtil.OperationIsInProgress);
            OperationRunner<List<ChangeSetData>, Dictionary<string, WorkItemHierarchyRootDTO>> operation =
                        new OperationRunner<List<ChangeSetData>, Dictionary<string, WorkItemHierarchyRootDTO>>(progressViewer);
            operation.IsBlocking = false;
            operation.Run(GetWorkItemsForChangesetOperation, changeSetWrappers, GetWorkItemsForChangesetOperationCompleted);

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetWorkItemsForChangesetAndDisplay");
        }

        /// <summary>
        /// Groups the change set ids by repository URL and sends one hierarchy request per
        /// repository. Here the change set ids go in the third argument and null in the work item
        /// position.
        /// </summary>
        private Dictionary<string, WorkItemHierarchyRootDTO> GetWorkItemsForChangesetOperation(List<ChangeSetData> handleMap, IProgressMonitor monitor)
        {

            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemClientResourceUtil.AssociateWorkItems_process, 10);
            try
            {
                var repohandlemap = new Dictionary<string, List<string>>();
                foreach (var wrapper in handleMap)
                {
                    if (repohandlemap.ContainsKey(wrapper.RepositoryURL))
                    {
                        repohandlemap[wrapper.RepositoryURL].Add(wrapper.ChangeSetItemID);
                    }
                    else
                    {
                        repohandlemap.Add(wrapper.RepositoryURL, new List<string> { wrapper.ChangeSetItemID });
                    }
                }

                var jobresultMap = new Dictionary<string, WorkItemHierarchyRootDTO>();
                foreach (var repoUrl in repohandlemap.Keys)
                {
                    // The same client call serves both directions; the argument position tells it
                    // whether the ids are work items or change sets.
                    var changesetsDto = FilesystemWorkItemClient.DefaultInstance.ChangesetsforWorkItem(repoUrl, null, repohandlemap[repoUrl], monitor);
                    jobresultMap.Add(repoUrl, changesetsDto);
                }

                return jobresultMap;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Builds the source tree from a change-set-driven result. Work items linked to the change
        /// sets become roots whose change set rows are ticked only when requested. Change sets with
        /// no work item are gathered into one synthetic root per repository. Cancellation, errors
        /// and empty maps return without changes.
        /// </summary>
        private void GetWorkItemsForChangesetOperationCompleted(List<ChangeSetData> handleMap, Dictionary<string, WorkItemHierarchyRootDTO> resultMap, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetWorkItemsForChangesetOperationCompleted");

            if (isCancelled) 
                return;

            if (error != null)
            {
                RTCTrace.Msg(TraceLevel.Error, error.Message);
                return;
            }
            if ((resultMap == null) || (resultMap.Keys == null) || (resultMap.Keys.Count < 1))
            {
                return;
            }
            try
            {
                foreach (var repoUrl in resultMap.Keys)
                {
                    WorkItemHierarchyRootDTO resultCollection = resultMap[repoUrl];
                    // Both the work item children and the loose change sets of the same repository
                    // result are handled below.
                    var childrenDtos = resultCollection.Children;

                    #region BasicCode
                    //check only if the list returned  is not null
                    if ((childrenDtos != null) && (childrenDtos.Length > 0))
                    {
                        var listofworkitems = childrenDtos.ToList();
                        foreach (var hierarchyDTo in listofworkitems)
                        {
                            if (hierarchyDTo is WorkItemHierarchyNodeDTO)
                            {

                                var nodeDto = hierarchyDTo as WorkItemHierarchyNodeDTO;
                                if ((nodeDto.WorkItem != null) && (!this.currentRootWorkItemsDisplayed.Contains(nodeDto.WorkItem.ItemId)))
                                {
                                    currentRootWorkItemsDisplayed.Add(nodeDto.WorkItem.ItemId);

                                    var data = new WorkItemHierarchyNodeData
                                                   {
                                                       ChangeSets = nodeDto.ChangeSets,
                                                       WorkItem = nodeDto.WorkItem,
                                                       Children = nodeDto.Children,
                                                       RepositoryUrl = repoUrl
                                                   };

                                    var workItemTreeItem = new SourceWorkItemTreeItem(String.Format(WorkItemUIResourceUtil.WorkItemDisplayFormat, nodeDto.WorkItem.Id, nodeDto.WorkItem.Summary),
                                    WorkItemImagePool.GetImageUri("wi_general.gif", "EnabledIcons/"), null, null, data);
                                    InsertChangeSetsForNode(workItemTreeItem, nodeDto, handleMap);
                                    // GetThreeState derives the root tick from its change set
                                    // rows. Example: one of two rows requested gives null; all
                                    // rows requested gives true; no change sets gives null.
                                    workItemTreeItem.IsTicked = this.GetThreeState(workItemTreeItem);

                                    this.SearchSourceDataContext.Add(workItemTreeItem);
                                }
                            }
                        }
                    }
                    #endregion BasicCode

                    #region ModifiedCode
                    // Change sets at the top level of the result have no linked work item. They
                    // are shown under one group root that carries a WorkItem of null.
                    if (resultCollection.ChangeSets != null)
                    {

                        var cslist = resultCollection.ChangeSets.ToList();
                        if (cslist != null && cslist.Count > 0)
                        {
                            var repodata = new WorkItemHierarchyNodeData
                            {
                                ChangeSets = resultCollection.ChangeSets,
                                WorkItem = null,
                                Children = null,
                                RepositoryUrl = repoUrl
                            };
                            // The label uses the singular resource with the number 1 for a single
                            // change set, and the plural resource with the count otherwise, for
                            // example 3 change sets.
                            var workItemTreeItem = new SourceWorkItemTreeItem(cslist.Count == 1 ? String.Format(LCSMessages.LocateChangesetEditorNoWorkItemsforChangeset, 1) :
                                String.Format(LCSMessages.LocateChangesetEditorNoWorkItemsforChangesets, cslist.Count),
                                   WorkItemImagePool.GetImageUri("wi_general.gif", "EnabledIcons/"), null, true, repodata);

                            foreach (ChangeSetDTO changeSetDto in cslist)
                            {
                                string changeTime = DateLabelProvider.GetDateLabelFromTimeStamp(changeSetDto.LastChangeDate);
                                string content = String.Format(FilesystemUIResourceUtil.ChangesetsFormat, changeSetDto.Component.Name, changeSetDto.Author.FullName, changeSetDto.Comment, changeTime);
                                // Every row in the group starts ticked, because these change sets
                                // are exactly the ones that were requested.
                                workItemTreeItem.Add(new SourceChangesetTreeItem(content, FilesystemImageCollection.GetImageUri("images\\compchange.gif"), workItemTreeItem, true, changeSetDto));
                            }
                            // This group root is not added to currentRootWorkItemsDisplayed,
                            // because it has no work item id.
                            this.SearchSourceDataContext.Add(workItemTreeItem);
                        }
                    }
                    #endregion ModifiedCode

                    // A query is started when either part of the result exists, even if empty, and
                    // runs once per such repository.
                    if ((childrenDtos != null) || (resultCollection.ChangeSets != null))
                        this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error in LocateChangeSetControl: GetWorkItemsForChangesetOperationCompleted" + ex.Message);
            }


            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetWorkItemsForChangesetOperationCompleted");
        }
        #endregion Get Changesets

        #region Event Handlers

        /// <summary>
        /// Opens the work item selection dialog owned by this control and adds the chosen work
        /// items that are not yet roots. Nothing runs when the dialog returns null, an empty list,
        /// or only work items already shown.
        /// </summary>
        private void AddWorkItemButtonClick(object sender, RoutedEventArgs ev)
        {
            List<WorkItemSummary> result = WorkItemSelectionDialog.GetWorkItems(this);
            if ((result != null) && (result.Count > 0)) {
                List<WorkItemWrapper> resultList = new List<WorkItemWrapper>();
                foreach (WorkItemSummary wiSummary in result)
                {
                    if (!this.currentRootWorkItemsDisplayed.Contains(wiSummary.ItemId))
                    {

                        // The repository URL comes from the connection of the project area's
                        // parent, so work items from different repositories are grouped correctly
                        // by GetChangeSetsForWorkItemsOperation.
                        resultList.Add(new WorkItemWrapper(
                                           wiSummary.ProjectArea.Parent.ConnectionInfo.RepositoryURI,
                                           wiSummary.ItemId, wiSummary.Id));

                    }
                }
                if (resultList.Count > 0)
                {
                    this.GetChangeSetsForWorkItemsAndDisplay(resultList);
                }
            }
            return;
        }

        /// <summary>
        /// Removes the selected root rows from the source tree and then queries the targets again.
        /// Selected child work items and change set rows are ignored, because only rows with no
        /// parent are removed.
        /// </summary>
        private void RemoveWorkItemButtonClick(object sender, RoutedEventArgs e)
        {
            IList selectedItems = this.SourceDisplayTreeView.GetSelectedItems();

            if ((selectedItems == null) || (selectedItems.Count <= 0))
            {
                return;
            }

            foreach (Object selectedItem in selectedItems)
            {
                if ((selectedItem is SourceWorkItemTreeItem) && ((((SourceWorkItemTreeItem)selectedItem).Parent == null)))
                {
                    // Removing the root also drops its change sets from the selection used by the
                    // next query.
                    this.SearchSourceDataContext.Remove(selectedItem as SourceWorkItemTreeItem);
                    var data = (((SourceWorkItemTreeItem)selectedItem).Handle as WorkItemHierarchyNodeData);
                    // The change-set-only group has no work item, so no id needs to be released
                    // for it.
                    if(data != null && data.WorkItem != null)
                    {
                     string workitemId =data.WorkItem.ItemId;
                       if (!string.IsNullOrEmpty(workitemId))
                       {
                          if (this.currentRootWorkItemsDisplayed.Contains(workitemId))
                         {
                            // Releasing the id lets the same work item be added again later.
                            this.currentRootWorkItemsDisplayed.Remove(workitemId);
                         }
                     }
                  }
                }

            }
            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
        }


        /// <summary>
        /// Ticking a row ticks every descendant, recomputes the tri-state of every ancestor and
        /// then queries the targets with the new selection.
        /// </summary>
        private void ThreeStateCheckBox_Checked(Object sender, RoutedEventArgs e)
        {
            var checkBox = sender as System.Windows.Controls.CheckBox;
            if (checkBox != null)
            {
                var t = checkBox.DataContext as TreeItem;
                if (t != null)
                {
                    this.UpdateChildren(t, true);
                    this.UpdateParent(t);
                }
                this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
            }
        }

        /// <summary>
        /// Unticking a row unticks every descendant, recomputes the ancestors and queries again, so
        /// the untick removes those change sets from the search.
        /// </summary>
        private void ThreeStateCheckBox_Unchecked(Object sender, RoutedEventArgs e)
        {   
            var checkBox = sender as System.Windows.Controls.CheckBox;
            if (checkBox != null)
            {
                var t = checkBox.DataContext as TreeItem;
                if (t != null)
                {
                    this.UpdateChildren(t, false);
                    this.UpdateParent(t);
                }
                this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
            }
        }

        /// <summary>
        /// An indeterminate tick only updates the ancestors. Descendants keep their own ticks and
        /// no query is started, because the ticked change sets do not change.
        /// </summary>
        private void ThreeStateCheckBox_Indeterminate(Object sender, RoutedEventArgs e)
        {
            var checkBox = sender as System.Windows.Controls.CheckBox;
            if (checkBox != null)
            {
                var t = checkBox.DataContext as TreeItem;
                if (t != null)
                {
                    this.UpdateParent(t);
                }
            }
        }

        /// <summary>
        /// Sets every descendant to the given tick state. The recursion goes only into children
        /// whose tick differs, so subtrees that already match are left as they are.
        /// </summary>
        private void UpdateChildren(TreeItem node, bool isChecked)
        {
            foreach (TreeItem childNode in node)
            {
                if (childNode.IsTicked != isChecked)
                {
                    childNode.IsTicked = isChecked;
                    this.UpdateChildren(childNode, isChecked);
                }
            }
        }

        /// <summary>
        /// Recomputes each ancestor's tri-state from its children, walking up until a node has no
        /// parent.
        /// </summary>
        private void UpdateParent(TreeItem node)
        {
            if (node.Parent != null)
            {
                var parent = (TreeItem)node.Parent;
                parent.IsTicked = this.GetThreeState(parent);
                this.UpdateParent(parent);
            }
        }
        /// <summary>
        /// Computes a tri-state tick from the direct children. It returns true when every child is
        /// true, false when every child is false, and null when they are mixed or any child is
        /// null. A node with no children also gives null, because both flags stay true. Examples:
        /// [true, true] gives true, [false, false] gives false, [true, false] gives null.
        /// </summary>
        private bool? GetThreeState(TreeItem parent)
        {
            // 	by default - assume 'true'
            bool isChecked = true;

            // 	a flag to check if none are ticked
            bool indeterminateState = true;

            // 	loop through all of the children
            foreach (TreeItem childNode in parent)
            {
                // a ticked child means not all of them are unticked
                if (childNode.IsTicked == true)
                {
                    // no longer all unticked
                    if (indeterminateState)
                        indeterminateState = false;
                }
                    // an unticked child means not all of them are ticked
                else if (childNode.IsTicked == false)
                {
                    if (isChecked)
                        isChecked = false;
                }
                else
                {
                    // an indeterminate child makes the parent indeterminate
                    if (indeterminateState)
                        indeterminateState = false;

                    if (isChecked)
                        isChecked = false;
                }
            }

            // Both flags still true can only mean there were no children, which maps to null
            // rather than to true.
            if (isChecked && indeterminateState)
                return null;
            else if (isChecked)
                return true;
            else if (indeterminateState)
                return false;
            else
                return null;
        }


        /// <summary>
        /// Adds child work item subtrees under each root that has hierarchy children, then queries
        /// again. The change-set-only group has no children and is skipped. New child rows take
        /// their root's tick, so the ticks under them may widen the selection.
        /// </summary>
        private void SourceShowChildCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var allWorkItemTreeItems = this.SearchSourceDataContext.ToList();
            if (allWorkItemTreeItems.Count <= 0) return;
            foreach (SourceWorkItemTreeItem List in allWorkItemTreeItems)
            {
                var data = List.Handle as WorkItemHierarchyNodeData;
                if (data != null)
                {
                    var children = data.Children;
                    if (children != null && children.Length > 0)
                    {
                        // InsertWorkItemsForNode changes the root's own child collection, so the
                        // root objects stay the same and only their contents grow.
                        InsertWorkItemsForNode(List, data.RepositoryUrl, data);
                    }
                }

            }
            // Clearing the collection and adding the same roots again makes it raise reset and add
            // notifications, so the bound tree view reads the roots again together with their new
            // child rows.
            this.SearchSourceDataContext.Clear();
            foreach (SourceWorkItemTreeItem tree in allWorkItemTreeItems)
            {
                
                    this.SearchSourceDataContext.Add(tree);
            }

            // The change set rows under the new child work items can change the ticked selection,
            // so a new query follows.
            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
        }

        /// <summary>
        /// Removes the child work item rows directly under each root, which removes their whole
        /// subtrees. The change set rows stay. Then the roots are re-added to refresh the view, and
        /// the targets are queried again.
        /// </summary>
        private void SourceShowChildCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var allWorkItemTreeItems = this.SearchSourceDataContext.ToList();
            if (allWorkItemTreeItems.Count <= 0) return;
            foreach (SourceWorkItemTreeItem List in allWorkItemTreeItems)
            {
                var rootlist = List.SubItems;
                if (rootlist != null && rootlist.Count > 0)
                {
                    // A copy of the children is enumerated, because removing from the root's
                    // collection while iterating it directly would invalidate the enumerator.
                    foreach (TreeItem item in rootlist.Cast<TreeItem>().ToList())
                    {
                        if (item is SourceWorkItemTreeItem)
                        {
                            List.Remove(item);
                        }
                    }
                }
            }
            // As in the Checked handler, clearing and re-adding the roots forces the tree view to
            // refresh.
            this.SearchSourceDataContext.Clear();
            foreach (SourceWorkItemTreeItem tree in allWorkItemTreeItems)
            {
                this.SearchSourceDataContext.Add(tree);
            }
            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);

        }

        /// <summary>
        /// Opens the workspace and stream picker modally for the default repository and adds the
        /// selection as targets. The stream and workspace buttons differ only in the second and
        /// third flags passed to WorkspaceStreamPickerDataContext.
        /// </summary>
        private void AddStreamButton_Click (object sender, RoutedEventArgs e)
        {
            WorkspaceStreamPickerDataContext dialogData = new WorkspaceStreamPickerDataContext(this.defaultRepository, false, true, false, true);
            WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(this, dialogData);

            WPFUtil.ShowModalDialog(dialog);

            // Targets are added only when the dialog was accepted and returned a selection.
            if(dialog.DialogResult == true && dialog.SelectedWorkspaces != null)
            {
                AddToTargetListView(dialog.SelectedWorkspaces);
            }
        }

        /// <summary>
        /// Repository workspace variant of the picker. It follows the same flow, with the other two
        /// flags set differently.
        /// </summary>
        private void AddRepositoryWorkspaceButton_Click(object sender, RoutedEventArgs e)
        {
            WorkspaceStreamPickerDataContext dialogData = new WorkspaceStreamPickerDataContext(this.defaultRepository, false, false, true, true);
            WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(this, dialogData);

            WPFUtil.ShowModalDialog(dialog);

            if (dialog.DialogResult == true && dialog.SelectedWorkspaces != null)
            {
                AddToTargetListView(dialog.SelectedWorkspaces);
            }

        }

        /// <summary>
        /// Shows the snapshot selection wizard for the default repository. A snapshot is added only
        /// when the wizard returns its data with IsFinished set to true.
        /// </summary>
        private void AddSnapshotButton_Click (object sender, RoutedEventArgs e)
        {
            SnapshotSelectionWizardController controller = new SnapshotSelectionWizardController(null,
                   FilesystemUIResourceUtil.SearchSnapshotsCaption, FilesystemUIResourceUtil.SearchSnapshotsCaption,
                   null, this.defaultRepository.ConnectionInfo.RepositoryURI);

            // Show returns before WizardData is read. The finished check on the result decides
            // whether anything is added.
            controller.Show();
            SnapshotSelectionWizardData result = controller.WizardData as SnapshotSelectionWizardData;
            if ((result != null) && (result.IsFinished == true))
            {
                AddToTargetListView(result.SelectedSnapshot);
            }

        }

        /// <summary>
        /// Lets the user choose one project area, then adds all of its streams as targets through
        /// the background stream lookup.
        /// </summary>
        private void AddStreamsinProjectAreaButton_Click (object sender, RoutedEventArgs e)
        {
            ProcessAreaPickerDialog dialog = new ProcessAreaPickerDialog(this, false);
            WPFUtil.ShowModalDialog(dialog);

            if (dialog.DialogResult == true)
            {
                com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea = dialog.SelectedProjectArea;
                GetStreamsandAddToTargetListView(new List<com.ibm.team.process.common.ProjectAreaWorkingCopy> { projectArea });
            }
        }

        /// <summary>
        /// Removes the selected result rows and their targets, then queries again. The selected
        /// items are copied first, because removing rows from the bound collection changes
        /// SelectedItems while it is being read.
        /// </summary>
        private void TargetRemoveButton_Click (object sender, RoutedEventArgs e)
        {
            if (this.TargetDisplayListBox.SelectedItems != null && this.TargetDisplayListBox.SelectedItems.Count > 0)
            {
                List<TargetListViewItem> selectedItems = new List<TargetListViewItem>();

                foreach (object item in this.TargetDisplayListBox.SelectedItems)
                {
                    if (item is TargetListViewItem)
                    {
                        selectedItems.Add(item as TargetListViewItem);
                    }
                }

                foreach (TargetListViewItem item in selectedItems)
                {
                    // Clearing the denied-id bookkeeping for a removed target means that, if it is
                    // added again, it is queried normally and can trigger a new retry.
                    if (inaccessibleTargetIdsList.Contains(item.WorkspaceObject.ItemId)) {
                        inaccessibleTargetIdsList.Remove(item.WorkspaceObject.ItemId);
                        if(ongoingInaccessibleItemIdList.Contains(item.WorkspaceObject.ItemId)) {
                            ongoingInaccessibleItemIdList.Remove(item.WorkspaceObject.ItemId);
                        }
                    }
                    // Removal from the input list is by object, so the TargetInputDetails instance
                    // held by the row must be the same one stored in currentTargetsDisplayed.
                    this.currentTargetsDisplayed.Remove(item.WorkspaceObject);
                    this.TargetResultDataContext.Remove(item);
                }
                this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
            }
        }

        /// <summary>
        /// Repeats the location query for the current targets and the current ticked change sets.
        /// </summary>
        private void TargetRefreshButton_Click (object sender, RoutedEventArgs e)
        {
            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
        }

        #endregion Event Handlers

        #region Helper methods
        /// <summary>
        /// Starts the background location query. It first takes the ticked change sets as a
        /// snapshot into currentCheckedChangeSets, then packs the snapshot, the targets and an
        /// empty expired-repository list into the input holder. The completion rebuilds the result
        /// list from the same holder.
        /// </summary>
        private void GetResultsForTargetAndDisplay(List<TargetInputDetails> targets)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetResultsForTargetAndDisplay");
            ResultsInputHolder holder = new ResultsInputHolder();

            //Get Selected Changesets
            currentCheckedChangeSets = this.GetCheckChangeSets();
            holder.SelectedChangesetsList = this.currentCheckedChangeSets;
            holder.TargetList = targets;
            // Ports are always included, so GetMatchItemsForLocationEntry can report change sets
            // that reached a target through a port.
            holder.IncludePortsInSearch = true;

            // The background operation fills this list with repositories that required
            // authentication. The completion shows their targets with -1 as the count.
            holder.ExpiredRepositories = new List<string>();

            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, FilesystemClientResourceUtil.OperationIsInProgress);
            OperationRunner<ResultsInputHolder, ResultOutputHolder> operation =
                         new OperationRunner<ResultsInputHolder, ResultOutputHolder>(progressViewer);
            operation.IsBlocking = false;
            operation.Run(this.GetResultsForTargetOperation, holder, this.GetResultsForTargetAndDisplayCompleted);

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetResultsForTargetAndDisplay");
        }

        /// <summary>
        /// Groups the targets by repository URL and asks each repository for the locations of the
        /// selected change sets. Snapshot (BASELINE) targets go in snapshotItemIds and all other
        /// targets in workspaceItemIds. It returns null when there are no targets. Repositories are
        /// called only when change sets are selected, so with nothing ticked the result map stays
        /// empty.
        /// </summary>
        private ResultOutputHolder GetResultsForTargetOperation(
            ResultsInputHolder resultsInput, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemClientResourceUtil.OperationIsInProgress, 10);

            try
            {
                List<TargetInputDetails> targetList = resultsInput.TargetList;
                List<ChangeSetDTO> selectedChangesetsList = resultsInput.SelectedChangesetsList;

                Dictionary<string, List<TargetInputDetails>> slicedTargets = new Dictionary<string, List<TargetInputDetails>>();
                Dictionary<string, ScmChangeSetLocationsResult> resultMap = new Dictionary<string, ScmChangeSetLocationsResult>();

                if ((targetList != null) && (targetList.Count > 0))
                {
                    // create item id slices per repository URI
                    foreach (TargetInputDetails targetItem in targetList)
                    {
                        // Example: W1 and S1 on repository A and W2 on repository B give the
                        // slices A → [W1, S1] and B → [W2].
                        if (slicedTargets.ContainsKey(targetItem.RepositoryUrl))
                        {
                            slicedTargets[targetItem.RepositoryUrl].Add(targetItem);
                        }
                        else
                        {
                            slicedTargets.Add(targetItem.RepositoryUrl, new List<TargetInputDetails>() {targetItem});
                        }
                    }
                    foreach (string repoUrl in slicedTargets.Keys)
                    {
                        ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(repoUrl);
                        // Each repository gets its own service proxy, because the query runs
                        // against that repository's server.
                        ServiceInterfaceManager scmRichRestManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repo);

                        IScmRichClientRestService scmRichservice = scmRichRestManager.GetModeledRestServiceInterface<IScmRichClientRestService>();
                        ParmsGetChangeSetLocations parms = new ParmsGetChangeSetLocations();

                        List<String> snapshotRefs = new List<String>(), workspaceItemIds = new List<String>();
                        List<TargetInputDetails> allTargetSpecInSlice = slicedTargets[repoUrl];
                        foreach (TargetInputDetails targetItem in allTargetSpecInSlice)
                        {
                            // Only BASELINE targets are sent as snapshots; every other target type
                            // is treated as a workspace or stream.
                            if (targetItem.TargetInputType == ResultTreeItemType.BASELINE)
                            {
                                snapshotRefs.Add(targetItem.ItemId);
                            }
                            else
                            {
                                workspaceItemIds.Add(targetItem.ItemId);
                            }
                        }
                        if (snapshotRefs.Count > 0)
                        {
                            parms.snapshotItemIds = snapshotRefs.ToArray();
                        }
                        if (workspaceItemIds.Count > 0)
                        {
                            // Workspaces that already failed with permission denied are left out,
                            // so the retry started from the completion can succeed for the other
                            // targets. Snapshot ids are not filtered.
                            var workspacesItemIdsExcludingInaccessibleOnes = new List<string>();
                            foreach (var _itemId in workspaceItemIds)
                            {
                                if (!ongoingInaccessibleItemIdList.Contains(_itemId))
                                {
                                    workspacesItemIdsExcludingInaccessibleOnes.Add(_itemId);
                                }
                            }
                            // If every workspace in the slice is excluded, an empty array is still
                            // sent rather than null.
                            parms.workspaceItemIds = workspacesItemIdsExcludingInaccessibleOnes.ToArray();
                        }
                        parms.includePorts = resultsInput.IncludePortsInSearch;
                        if ((selectedChangesetsList != null) && (selectedChangesetsList.Count > 0))
                        {
                            // The whole selection is sent to every repository, regardless of which
                            // repository each change set was found in.
                            parms.changeSetItemIds = selectedChangesetsList.Select(changesetDto => changesetDto.ItemId).ToArray();
                            try
                            {
                                //the result contains all the source and target changesets that match the criteria
                                ScmChangeSetLocationsResult locationsResult = scmRichservice.getChangeSetLocations(parms,
                                                                                                           new SubProgressMonitor
                                                                                                               (monitor,
                                                                                                                75));
                                // Each repository adds its result once, because slicedTargets has
                                // unique keys.
                                resultMap.Add(repoUrl, locationsResult);
                            }
                            catch (AuthenticationRequiredException e)
                            {
                                // Writing into the input holder is how the background operation
                                // tells the completion that this repository needs authentication.
                                // The null map value marks that no result exists for it.
                                resultsInput.ExpiredRepositories.Add(repoUrl);
                                resultMap.Add(repoUrl, null);
                                RTCTrace.Msg(TraceLevel.Error, e.Message);
                                continue;
                            }
                            
                        }
                    }

                    // The result map gets three quarters of the progress; the detail caching below
                    // gets the last quarter.
                    ResultOutputHolder result = new ResultOutputHolder() {Result = resultMap};
                    // Fetches the details of change sets found in the results but absent from the
                    // selection, so the completion can show them without further server calls.
                    CacheChangeDetails(resultsInput, result, new SubProgressMonitor(monitor, 25));

                    return result;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Rebuilds the result list when the query ends. A permission-denied error with an itemId
        /// records that id, retries once without it and marks the inaccessible targets. Other
        /// errors are reported to the user. Both cases continue to the result handling below. Each
        /// target of a repository with results gets one row with its matches.
        /// </summary>
        private void GetResultsForTargetAndDisplayCompleted(
            ResultsInputHolder resultsInput, ResultOutputHolder resultOutput, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetResultsForTargetAndDisplay");

            if (isCancelled) 
                return;

            if (error != null)
            {
                RTCTrace.Msg(TraceLevel.Error, error.Message);
                // The base exception is examined, because the runner's error may wrap the
                // repository exception.
                TeamRepositoryException e = error.GetBaseException() as TeamRepositoryException;
                if(e!=null) {
                   string id = null;
                   string remoteExceptionType = e.RemoteExceptionType;
                   if("com.ibm.team.repository.common.PermissionDeniedException".Equals(remoteExceptionType)) {
                      com.ibm.team.foundation.json.JSONObject errdata = e.ErrorData as com.ibm.team.foundation.json.JSONObject;
                      if(errdata != null) {
                          // The denied item id is read from the exception's JSON error data.
                          // Without an itemId no target can be marked and no retry is made.
                          id = errdata.Get("itemId") as string;
                          if(id != null) {
                              inaccessibleTargetIdsList.Add(id);
                          }
                        }
                      }
                   // The retry happens only the first time an id is denied. Adding the id to
                   // ongoingInaccessibleItemIdList excludes it from the next request's workspace
                   // ids, so a second denial for the same id starts no further query.
                   if((id!= null) && (!ongoingInaccessibleItemIdList.Contains(id))) {
                      ongoingInaccessibleItemIdList.Add(id);
                      // The retry uses the same target list, so it produces a full result list
                      // once the denied workspace is excluded.
                      this.GetResultsForTargetAndDisplay(resultsInput.TargetList);
                   }
                   if((inaccessibleTargetIdsList!= null) && (inaccessibleTargetIdsList.Count > 0)) {
                        // The labels are changed on the TargetInputDetails objects of the target
                        // list, so the inaccessible marking stays for later queries.
                        ShowErrorsinResult(resultsInput);
                   }
                }
                else
                {
                    //Found non team repository exception
                    ExceptionHandler.HandleException(FilesystemClientResourceUtil.LocateChangesetEditorTitle, error.Message, error);
                }
            }

            // This path covers a null output, as with no targets, and an empty map, as with no
            // ticked change sets. Every target is listed with no matches. Its count is -1 for an
            // expired repository, otherwise the number of selected change sets; for example 0 when
            // nothing is ticked.
            if ((resultOutput == null) || (resultOutput.Result == null) || (resultOutput.Result.Count < 1))
            {
                this.TargetResultDataContext.Clear();
                List<ChangeSetDTO> selectedChangesetsList = resultsInput.SelectedChangesetsList;
                List<TargetInputDetails> targetList = resultsInput.TargetList;
                List<string> expiredRepositories = resultsInput.ExpiredRepositories;

                if (targetList != null)
                {
                    foreach (TargetInputDetails targetItem in targetList)
                    {
                        TargetListViewItem resultListItem;
                        if (expiredRepositories != null && expiredRepositories.Contains(targetItem.RepositoryUrl))
                        {
                            resultListItem = new TargetListViewItem(targetItem, new List<LocateChangeSetControl.ChangeSetMatch>(), -1);
                        }
                        else
                        {
                            resultListItem = new TargetListViewItem(targetItem, new List<LocateChangeSetControl.ChangeSetMatch>(),
                                                            (selectedChangesetsList != null) ? selectedChangesetsList.Count : 0);
                        }
                        this.TargetResultDataContext.Add(resultListItem);
                    }
                }
                return;
            }

            Dictionary<string, ScmChangeSetLocationsResult> resultMap = resultOutput.Result;
            // The list is refilled from scratch, so targets removed since the last query
            // disappear.
            this.TargetResultDataContext.Clear();

            List<ChangeSetDTO> inputChangeSets = resultsInput.SelectedChangesetsList;
            List<TargetInputDetails> inputTargets = resultsInput.TargetList;
            List<string> expiredRepos = resultsInput.ExpiredRepositories;

            try
            {
                foreach (string repoUrl in resultMap.Keys)
                {
                    ScmChangeSetLocationsResult resultCollection = resultMap[repoUrl];

                    // Maps a target ItemId to its change set matches, without duplicates by
                    // ChangeSetId, for this repository only.
                    Dictionary<string, List<ChangeSetMatch>> resultsForItemId = new Dictionary<string, List<ChangeSetMatch>>();

                    // if there are no results, there were no components passed as targets by the user
                    if ((resultCollection== null) || (resultCollection.Entries == null))
                    {
                        // A repository that needed authentication has a null result here, so its
                        // targets are listed with -1 and no matches.
                        if (inputTargets != null)
                        {
                            foreach (TargetInputDetails targetItem in inputTargets)
                            {
                                if (targetItem.RepositoryUrl.Equals(repoUrl))
                                {
                                    TargetListViewItem resultListItem;
                                    if (expiredRepos != null && expiredRepos.Contains(targetItem.RepositoryUrl))
                                    {
                                        resultListItem = new TargetListViewItem(targetItem, new List<LocateChangeSetControl.ChangeSetMatch>(), -1);
                                    }
                                    else
                                    {
                                        resultListItem = new TargetListViewItem(targetItem, new List<LocateChangeSetControl.ChangeSetMatch>(),
                                                                                (inputChangeSets != null) ? inputChangeSets.Count : 0);
                                    }
                                    this.TargetResultDataContext.Add(resultListItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each entry names one change set and the workspaces and snapshots holding
                        // it. The loop turns this into matches per target. Example: entry C1 in
                        // [W1, W2] and entry C2 in [W1] give W1 → [C1, C2] and W2 → [C1].
                        foreach (ScmChangeSetLocationsEntry resultItem in resultCollection.Entries)
                        {
                            if (resultItem.WorkspaceItemIds != null && resultItem.WorkspaceItemIds.Length > 0)
                            {
                                foreach (string refItemId in resultItem.WorkspaceItemIds)
                                {
                                    List<ChangeSetMatch> matches = GetMatchItemsForLocationEntry(repoUrl, refItemId, resultItem, resultCollection.Entries, inputChangeSets, resultOutput);
                                    // The first entry naming a target stores its list; later
                                    // entries merge into it, skipping ChangeSetIds already
                                    // present.
                                    if (!resultsForItemId.ContainsKey(refItemId))
                                    {
                                        resultsForItemId.Add(refItemId, matches);
                                    }
                                    else
                                    {
                                        List<ChangeSetMatch> existingMatches = resultsForItemId[refItemId];
                                        foreach (ChangeSetMatch match in matches)
                                        {
                                            if (!Contains(existingMatches, match.ChangeSetId))
                                            {
                                                existingMatches.Add(match);
                                            }
                                        }
                                    }
                                }
                            }
                            // Snapshot containment is merged into the same map, because snapshot
                            // and workspace item ids share one key space here.
                            if (resultItem.SnapshotItemIds != null && resultItem.SnapshotItemIds.Length > 0)
                            {
                                foreach (string refItemId in resultItem.SnapshotItemIds)
                                {
                                    List<ChangeSetMatch> matches = GetMatchItemsForLocationEntry(repoUrl, refItemId, resultItem, resultCollection.Entries, inputChangeSets, resultOutput);
                                    if (!resultsForItemId.ContainsKey(refItemId))
                                    {
                                        resultsForItemId.Add(refItemId, matches);
                                    }
                                    else
                                    {
                                        List<ChangeSetMatch> existingMatches = resultsForItemId[refItemId];
                                        foreach (ChangeSetMatch match in matches)
                                        {
                                            if (!Contains(existingMatches, match.ChangeSetId))
                                            {
                                                existingMatches.Add(match);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // now fill the result table
                        if (inputTargets != null)
                        {
                            // Only targets of this repository are filled in, so each target gets
                            // exactly one row across the repository loop.
                            foreach (TargetInputDetails targetItem in inputTargets)
                            {
                                if (targetItem.RepositoryUrl.Equals(repoUrl))
                                {
                                    List<ChangeSetDTO> directMatches = new List<ChangeSetDTO>();
                                    List<ChangeSetMatch> matches = new List<ChangeSetMatch>();
                                    if (resultsForItemId.ContainsKey(targetItem.ItemId))
                                    {
                                        List<ChangeSetMatch> resultsForItem = resultsForItemId[targetItem.ItemId];
                                        // Without selected change sets no match can be shown, so
                                        // the target gets an empty list.
                                        if (resultsForItem != null && (resultsForItem.Count > 0) && (inputChangeSets != null))
                                        {
                                            foreach (ChangeSetMatch result in resultsForItem)
                                            {
                                                ChangeSetMatch match = result;
                                                // A match for a selected change set takes its
                                                // details from the selection's DTO.
                                                ChangeSetDTO foundDTO = inputChangeSets.Find(csdto => (csdto.ItemId == match.ChangeSetId));
                                                if (foundDTO != null)
                                                {
                                                    match.ChangeSetDetail = new ChangeSetDisplayItem(foundDTO);
                                                    matches.Add(match);
                                                    directMatches.Add(foundDTO);
                                                }
                                                else
                                                {
                                                    // A match for any other change set, such as a port
                                                    // source, takes its details from the cache built by
                                                    // CacheChangeDetails. A match found in neither place
                                                    // is dropped.
                                                    if (resultOutput.ChangeSetDtoCache.ContainsKey(repoUrl))
                                                    {
                                                        Dictionary<string, ChangeSetSyncDTO> cacheForRepo = resultOutput.ChangeSetDtoCache[repoUrl];
                                                        if ((cacheForRepo != null) && cacheForRepo.ContainsKey(match.ChangeSetId))
                                                        {
                                                            ChangeSetSyncDTO cacheItem = cacheForRepo[match.ChangeSetId];
                                                            if (cacheItem != null)
                                                            {
                                                                match.ChangeSetDetail = new ChangeSetDisplayItem(cacheItem.ChangeSetItemId,
                                                                                                                 cacheItem.AuthorContributorItemId,
                                                                                                                 cacheItem.AuthorContributorName,
                                                                                                                 cacheItem.ComponentItemId, cacheItem.ComponentName,
                                                                                                                 cacheItem.ChangeSetComment, cacheItem.LastChangeDate);
                                                                matches.Add(match);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    TargetListViewItem resultListItem;
                                    if (expiredRepos != null && expiredRepos.Contains(targetItem.RepositoryUrl))
                                    {
                                        // A repository that required authentication shows -1 even
                                        // when matches exist.
                                        resultListItem = new TargetListViewItem(targetItem, matches, -1);
                                    }
                                    else
                                    {
                                        resultListItem = new TargetListViewItem(targetItem, matches,
                                                                            (inputChangeSets != null) ? inputChangeSets.Count : 0);
                                    }

                                    this.TargetResultDataContext.Add(resultListItem);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while building rows is only traced, and the list keeps the rows added
                // before the failure.
                RTCTrace.Msg(TraceLevel.Error, "Error in LocateChangeSetControl: GetResultsForTargetAndDisplay" + ex.Message);
            }
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetResultsForTargetAndDisplay");
        }

        /// <summary>
        /// Builds the matches that one location entry gives for one target, at most two. An entry
        /// without port info gives one direct match for its own change set, whether or not that
        /// change set was selected; the caller later drops unknown ones. An entry with port info
        /// gives a direct match when its change set was selected, plus an indirect match when the
        /// entry for the port's source is in the results and was selected.
        /// </summary>
        private List<ChangeSetMatch> GetMatchItemsForLocationEntry(string repositoryUrl, string workspaceItemId, 
            ScmChangeSetLocationsEntry currentLocationEntry, ScmChangeSetLocationsEntry[] allLocationEntries, 
            List<ChangeSetDTO> inputChangeSets, ResultOutputHolder resultOutput)
        {
            ScmPortInfo portInfo = null;
            List<ChangeSetMatch> matches = new List<ChangeSetMatch>(2);
            // Only the ScmChangeSetLocationsEntry2 subtype carries port info; any other entry is
            // handled as a plain containment.
            if (currentLocationEntry is ScmChangeSetLocationsEntry2)
            {
                ScmChangeSetLocationsEntry2 locationEntry2 = currentLocationEntry as ScmChangeSetLocationsEntry2;
                if (locationEntry2.PortInfo != null)
                {
                    portInfo = locationEntry2.PortInfo;
                }
            }

            if (portInfo == null)
            {
                matches.Add(new ChangeSetMatch(currentLocationEntry.ChangeSetItemId, true, null));
                return matches;
            }

            // currentLocationEntry.ChangeSetItemId is ported change set URI = MEMBER in port -> the current change set URI is the direct match to the user input change set URI
            if (InputContainsChangeSetWithId(currentLocationEntry.ChangeSetItemId, inputChangeSets))
            {
                matches.Add(new ChangeSetMatch(currentLocationEntry.ChangeSetItemId, true, portInfo));
            }

            // the change set URI of the original port containing the current change set URI as ported change set  is the match to the user input change set URI (transitive relation)
            ScmChangeSetLocationsEntry linkedEntry = FindLinkedChangeSetInResult(portInfo, allLocationEntries);
            // Example: C1 is selected and the target holds C9 with SourcePortId C1. If the results
            // also have an entry for C1, the target gets an indirect match for C1 carrying the
            // port ids, with C9 as SourceChangeSetForPort.
            if ((linkedEntry != null) && (InputContainsChangeSetWithId(linkedEntry.ChangeSetItemId, inputChangeSets)))
            {
                ChangeSetMatch match = new ChangeSetMatch(linkedEntry.ChangeSetItemId, false, portInfo);
                // looks for the change set in the input list
                ChangeSetDTO portedChangeSetDto = inputChangeSets.Find(csdto => (csdto.ItemId == currentLocationEntry.ChangeSetItemId));
                if (portedChangeSetDto != null)
                {
                    match.SourceChangeSetForPort = new ChangeSetDisplayItem(portedChangeSetDto);
                }
                else
                {
                    // if not found, takes it from the cache if available
                    Dictionary<string, ChangeSetSyncDTO> cacheForRepo = resultOutput.ChangeSetDtoCache[repositoryUrl];
                    if ((cacheForRepo != null) && (cacheForRepo.ContainsKey(currentLocationEntry.ChangeSetItemId)))
                    {
                        ChangeSetSyncDTO cacheItem = cacheForRepo[currentLocationEntry.ChangeSetItemId];
                        if (cacheItem != null)
                        {
                            match.SourceChangeSetForPort = new ChangeSetDisplayItem(cacheItem.ChangeSetItemId,
                                                                cacheItem.AuthorContributorItemId,
                                                                cacheItem.AuthorContributorName,
                                                                cacheItem.ComponentItemId, cacheItem.ComponentName,
                                                                cacheItem.ChangeSetComment, cacheItem.LastChangeDate);
                        }
                    }
                }

                matches.Add(match);
            }
            return matches;
        }

        /// <summary>
        /// Linear search comparing each selected change set's ItemId with the given id by ordinal
        /// equality. A null or empty list returns false.
        /// </summary>
        private static bool InputContainsChangeSetWithId(String  changeSetId, List<ChangeSetDTO> changeSetsList)
        {
            if ((changeSetsList == null) || (changeSetsList.Count < 1)) return false;
            foreach (ChangeSetDTO changeSet in changeSetsList)
            {
                if (changeSet.ItemId.Equals(changeSetId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the first location entry whose ChangeSetItemId equals the given id and returns it
        /// through match. It returns false with match null when the array is null or empty or no
        /// entry matches.
        /// </summary>
        private static bool ResultContainsLinkedLocation(String changeSetId, ScmChangeSetLocationsEntry[] allLocationEntries, out ScmChangeSetLocationsEntry match)
        {
            match = null;
            if ((allLocationEntries == null) || (allLocationEntries.Length < 1)) return false;
            foreach (ScmChangeSetLocationsEntry changeSet in allLocationEntries)
            {
                if (changeSet.ChangeSetItemId.Equals(changeSetId))
                {
                    match = changeSet;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves a port to the location entry of its source change set, found through
        /// SourcePortId. It returns null when there is no port info, no entries, or no entry for
        /// that source.
        /// </summary>
        private static ScmChangeSetLocationsEntry FindLinkedChangeSetInResult(ScmPortInfo portInfo, ScmChangeSetLocationsEntry[] allLocationEntries)
        {
            if ((portInfo == null) || (allLocationEntries == null) || (allLocationEntries.Length < 1)) return null;
            String sourceId = portInfo.SourcePortId;
            ScmChangeSetLocationsEntry linkedItem;
            if (ResultContainsLinkedLocation(sourceId, allLocationEntries, out linkedItem))
            {
                return linkedItem;
            }
            return null;
        }

        /// <summary>
        /// Builds the per-repository cache of details for change sets that appear in the location
        /// results but are not selected. Example: selection {C1} and repository A entries C1, C9,
        /// C9 give one request for [C9]. Repositories with nothing unknown, or with a null result,
        /// get no cache entry, so readers must check ContainsKey. The new cache replaces the
        /// output's cache entirely.
        /// </summary>
        private void CacheChangeDetails(ResultsInputHolder input, ResultOutputHolder output, IProgressMonitor monitor)
        {
            Dictionary<string, ScmChangeSetLocationsResult> rawresult = output.Result;

            monitor.BeginWork(FilesystemClientResourceUtil.OperationIsInProgress, 10);

            try
            {
                // The outer capacity is the number of repositories in the raw result.
                Dictionary<string, Dictionary<string, ChangeSetSyncDTO>> newCache = new Dictionary<string, Dictionary<string, ChangeSetSyncDTO>>(rawresult.Count);
                List<ChangeSetDTO> selectedChangeSetIds = input.SelectedChangesetsList;
                HashSet<string> existingItemIds = new HashSet<string>();
                // The selected ids form the known set; only ids outside it need fetching.
                foreach (var dto in selectedChangeSetIds)
                {
                    if (!existingItemIds.Contains(dto.ItemId))
                    {
                        existingItemIds.Add(dto.ItemId);
                    }
                }
                foreach (string repoUrl in rawresult.Keys)
                {
                    List<string> unknownItemIds = new List<string>();
                    ScmChangeSetLocationsResult locationResult = rawresult[repoUrl];
                    ScmChangeSetLocationsEntry[] locationEntries = (locationResult != null) ? locationResult.Entries : null;
                    if (locationEntries != null)
                    {
                        foreach (ScmChangeSetLocationsEntry entry in locationEntries) {
                            string csId = entry.ChangeSetItemId;
                            // The check against unknownItemIds keeps each id out of the request
                            // more than once, even when several entries list the same change set.
                            if ((!existingItemIds.Contains(csId)) && (!unknownItemIds.Contains(csId)))
                            {
                                unknownItemIds.Add(csId);
                            }
                        }
                    }

                    if (unknownItemIds.Count > 0)
                    {
                        Dictionary<string, ChangeSetSyncDTO> newCacheForRepo = new Dictionary<string, ChangeSetSyncDTO>(unknownItemIds.Count);
                        // One request per repository, each given five of the ten units of the
                        // caching monitor.
                        ChangeSetSyncDTO[] changeSetSyncDtos = GetChangeSetDtos(repoUrl, unknownItemIds.ToArray(),
                                                                        new SubProgressMonitor(monitor, 5));
                        foreach (ChangeSetSyncDTO changeSetSyncDto in changeSetSyncDtos)
                        {
                            // The first DTO returned for an id is kept, and any repeat is ignored.
                            if (!newCacheForRepo.ContainsKey(changeSetSyncDto.ChangeSetItemId))
                            {
                                newCacheForRepo.Add(changeSetSyncDto.ChangeSetItemId, changeSetSyncDto);
                            }
                        }

                        newCache.Add(repoUrl, newCacheForRepo);
                    }
                }

                output.ChangeSetDtoCache = newCache;
            }
            finally
            {
                monitor.Done();
            }
         }

        /// <summary>
        /// Fetches change set summaries without their changes or folder listings, since only
        /// author, component, comment and date are shown. The monitor is always ended, even if the
        /// request throws.
        /// </summary>
        private ChangeSetSyncDTO[] GetChangeSetDtos(string repositoryUrl, string[] changeSetIds, IProgressMonitor monitor)
        {
            try
            {
                com.ibm.team.filesystem.client.rest.parameters.ParmsGetChangeSets parms =
                    new com.ibm.team.filesystem.client.rest.parameters.ParmsGetChangeSets();
                parms.changeSetItemIds = changeSetIds;
                parms.repositoryUrl = repositoryUrl;
                parms.settings = new com.ibm.team.filesystem.client.rest.parameters.ParmsResolveChangeSet()
                {
                    includeChanges = false,
                    includeFoldersInChangeLists = false
                };
                return com.ibm.team.filesystem.client.FilesystemClient.DefaultInstance.GetChangeSetDTOs(parms, monitor);
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Tests whether a match list already holds the change set id, by ordinal equality. Null
        /// and empty lists give false.
        /// </summary>
        private static bool Contains(List<ChangeSetMatch> collection, String changeSetId)
        {
            if ((collection == null) || (collection.Count == 0)) return false;
            foreach (ChangeSetMatch element in collection)
            {
                if (element.ChangeSetId.Equals(changeSetId)) return true;
            }
            return false;
        }

        /// <summary>
        /// Appends the inaccessible marker to the label of each denied target and flags it with
        /// ItemHasErrors. The Contains check on the label keeps the marker from being appended
        /// twice when errors repeat.
        /// </summary>
        private void ShowErrorsinResult(ResultsInputHolder resultsInput)
        {
            
            List<TargetInputDetails> inputTargets = resultsInput.TargetList;
            if (inputTargets != null)
            {
                foreach (TargetInputDetails targetItem in inputTargets)
                {
                     if (inaccessibleTargetIdsList.Contains(targetItem.ItemId) && !(targetItem.Label.Contains(FilesystemClientResourceUtil.Inaccessible)))
                     {
                            targetItem.Label = (string.Format("{0} {1}", targetItem.Label, FilesystemClientResourceUtil.Inaccessible));
                            targetItem.ItemHasErrors = true;
                     }
                        
                }
            }
        }

        #region StreamsforTarget
        /// <summary>
        /// Starts a background lookup of the streams owned by the given project areas.
        /// GetSreamsForTargetOperationDisplayCompleted adds them as targets.
        /// </summary>
        private void GetStreamsandAddToTargetListView(List<com.ibm.team.process.common.ProjectAreaWorkingCopy> projectAreas)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetStreamsandAddToTargetListView");
  
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, 
                FilesystemClientResourceUtil.OperationIsInProgress);
            OperationRunner<List<com.ibm.team.process.common.ProjectAreaWorkingCopy>, List<com.ibm.team.scm.common.StreamWorkingCopy>> operation =
                        new OperationRunner<List<com.ibm.team.process.common.ProjectAreaWorkingCopy>, List<StreamWorkingCopy>>(progressViewer);
            operation.IsBlocking = false;
            operation.Run(this.GetSreamsForTargetOperation, projectAreas, this.GetSreamsForTargetOperationDisplayCompleted);

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetStreamsandAddToTargetListView");

        }

        /// <summary>
        /// Collects the streams of every project area into one list, each area's request having its
        /// own sub-monitor. It returns null for a null or empty list of areas, which the completion
        /// treats as nothing to add.
        /// </summary>
        private List<com.ibm.team.scm.common.StreamWorkingCopy> GetSreamsForTargetOperation(
            List<com.ibm.team.process.common.ProjectAreaWorkingCopy> projectAreas, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemClientResourceUtil.OperationIsInProgress, 10);
            try
            {
                List<StreamWorkingCopy> allStreams = new List<StreamWorkingCopy>();
                if (projectAreas != null && projectAreas.Count > 0)
                {
                    foreach (var projectArea in projectAreas)
                    {
                        allStreams.AddRange(FilesystemClient.DefaultInstance.GetStreamsForProjectArea(projectArea, new SubProgressMonitor(monitor, 100)));
                    }
                    return allStreams;
                }
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Adds each returned stream as a target unless its ItemId is already listed, then queries
        /// all targets. Cancellation and errors are only traced and add nothing.
        /// </summary>
        private void GetSreamsForTargetOperationDisplayCompleted(List<com.ibm.team.process.common.ProjectAreaWorkingCopy> projectAreas, List<com.ibm.team.scm.common.StreamWorkingCopy> result, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetSreamsForTargetOperationDisplayCompleted");

            if (isCancelled)
                return;

            if (error != null)
            {
                RTCTrace.Msg(TraceLevel.Error, error.Message);
                return;
            }
            try
            {

                if (result == null)
                {
                    return;
                }

                foreach (StreamWorkingCopy workingStream in result)
                {
                    // The repository URL comes from the stream's own repository connection, so
                    // streams from several repositories are sliced correctly in the location
                    // query.
                    TargetInputDetails targetItem = new TargetInputDetails(new BasicWorkspaceDetails(workingStream.DTO.ItemId,
                     workingStream.Repository.ConnectionInfo.RepositoryURI,
                     workingStream.DTO.Name, workingStream.DTO.Stream, workingStream.DTO.Owner));
                    if (!this.currentTargetsDisplayed.Exists(matchItem => matchItem.ItemId == workingStream.DTO.ItemId))
                    {
                        this.currentTargetsDisplayed.Add(targetItem);
                    }

                }
                // No query runs when the target list is still empty.
                if (this.currentTargetsDisplayed.Count > 0)
                {
                    this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error in LocateChangeSetControl: GetSreamsForTargetOperationDisplayCompleted" + ex.Message);
            }

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetSreamsForTargetOperationDisplayCompleted");
        }
        #endregion StreamsforTarget

        #region StreamsforTA
        /// <summary>
        /// Starts a background lookup of the streams owned by a dragged team area. Those streams
        /// are then added as targets.
        /// </summary>
        private void GetStreamsOfTAandAddToTargetListView(TeamAreaDragObject teamAreaDragObject)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetStreamsOfTAandAddToTargetListView");

            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher,
                FilesystemClientResourceUtil.OperationIsInProgress);
            OperationRunner<TeamAreaDragObject, List<WorkspaceListItemDTO>> operation =
                        new OperationRunner<TeamAreaDragObject, List<WorkspaceListItemDTO>>(progressViewer);
            operation.IsBlocking = false;
            operation.Run(this.GetSreamsForTATargetOperation, teamAreaDragObject, this.GetSreamsForTATargetOperationDisplayCompleted);

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetStreamsOfTAandAddToTargetListView");

        }

        /// <summary>
        /// Searches streams, not workspaces, by the team area's name, then keeps only those whose
        /// owner ItemId equals the team area's ItemId. Example: the name search also returns
        /// streams of another area whose name matches the filter, and the owner check drops them.
        /// Items without a workspace or owner are skipped.
        /// </summary>
        private List<com.ibm.team.scm.rest.dto.WorkspaceListItemDTO> GetSreamsForTATargetOperation(
            TeamAreaDragObject teamAreaDragObject, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemClientResourceUtil.AssociateWorkItems_process, 100);
            try
            {
                com.ibm.team.repository.common.ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(teamAreaDragObject.RepositoryURL);
                ServiceInterfaceManager scmRestManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repo);
                IScmRestService service = scmRestManager.GetModeledRestServiceInterface<IScmRestService>();
                com.ibm.team.scm.service.rest.ParmsGetWorkspacesByName parms = new com.ibm.team.scm.service.rest.ParmsGetWorkspacesByName()
                {
                    matchStreams = true,
                    matchWorkspaces = false,
                    nameFilter = teamAreaDragObject.Name,
                    matchOwners = true
                };

                //returns list of all the streams with that TA name
                com.ibm.team.scm.rest.dto.WorkspaceListDTO result = service.getWorkspacesByName(parms, new SubProgressMonitor(monitor, 50));

                // The search used a sub-monitor of 50 units, and these 50 account for the
                // filtering that follows.
                monitor.Worked(50);

                string valueToMatch = teamAreaDragObject.ItemId;
                List<com.ibm.team.scm.rest.dto.WorkspaceListItemDTO> resultlist = new List<com.ibm.team.scm.rest.dto.WorkspaceListItemDTO>();
                if (result != null && result.Items != null)
                {
                    foreach (com.ibm.team.scm.rest.dto.WorkspaceListItemDTO item in result.Items)
                    {
                        if (item != null && item.Workspace != null && item.Workspace.Owner != null && item.Workspace.Owner.ItemId != null && item.Workspace.Owner.ItemId.Equals(valueToMatch))
                        {
                            resultlist.Add(item);
                        }
                    }
                }
                return resultlist;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Adds the team area's streams as targets, skipping ItemIds already present, and queries
        /// when any targets exist. All these streams take the repository URL of the dragged team
        /// area.
        /// </summary>
        private void GetSreamsForTATargetOperationDisplayCompleted(TeamAreaDragObject teamAreaDragObject, List<com.ibm.team.scm.rest.dto.WorkspaceListItemDTO> result, bool isCanceled, Exception exception)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetSreamsForTATargetOperationDisplayCompleted");

            if (isCanceled)
                return;

            if (exception != null)
            {
                RTCTrace.Msg(TraceLevel.Error, exception.Message);
                return;
            }
            try
            {

                if (result == null)
                {
                    return;
                }
                string url = teamAreaDragObject.RepositoryURL;
                foreach (WorkspaceListItemDTO itemDto in result)
                {
                    TargetInputDetails targetItem = new TargetInputDetails(new BasicWorkspaceDetails(itemDto.Workspace.ItemId,
                     url,
                     itemDto.Workspace.Name, itemDto.Workspace.Stream, itemDto.Workspace.Owner));
                    if (!this.currentTargetsDisplayed.Exists(matchItem => matchItem.ItemId == itemDto.Workspace.ItemId))
                    {
                        this.currentTargetsDisplayed.Add(targetItem);
                    }

                }
                if (this.currentTargetsDisplayed.Count > 0)
                {
                    this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error in LocateChangeSetControl: GetSreamsForTATargetOperationDisplayCompleted" + ex.Message);
            }

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetSreamsForTATargetOperationDisplayCompleted");
        }

        #endregion StreamsforTA

        #region BRSNAPSHOT

        /// <summary>
        /// Starts a background lookup of the snapshot produced by a dragged build result.
        /// GetSnapshotForBRTargetOperationDisplayCompleted adds it as a target.
        /// </summary>
        private void GetBuildSnapshotandAddToTargetView(BuildResultDragObject buildResultDragObject)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetBuildSnapshotandAddToTargetView");

            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher,
                FilesystemClientResourceUtil.OperationIsInProgress);
            OperationRunner<BuildResultDragObject, com.ibm.team.build.client.wrappers.BuildSnapshotWrapper> operation =
                        new OperationRunner<BuildResultDragObject, com.ibm.team.build.client.wrappers.BuildSnapshotWrapper>(progressViewer);
            operation.IsBlocking = false;
            operation.Run(this.GetSnapshotForBRTargetOperation, buildResultDragObject, this.GetSnapshotForBRTargetOperationDisplayCompleted);

            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Exiting GetBuildSnapshotandAddToTargetView");

        }

        /// <summary>
        /// Finds the build result by definition and item id. The snapshot id is read from the
        /// contributions of that result only when exactly one result is returned. The snapshot
        /// wrapper is fetched only when that id is non-empty; otherwise the method returns null.
        /// </summary>
        private com.ibm.team.build.client.wrappers.BuildSnapshotWrapper GetSnapshotForBRTargetOperation(
            BuildResultDragObject argument, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemClientResourceUtil.AssociateWorkItems_process, 100);
            try
            {
                com.ibm.team.repository.common.ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(argument.RepositoryURL);
                string snapshotItemId = null;
                List<com.ibm.team.build.client.wrappers.BuildResultWrapper> results = com.ibm.team.build.client.BuildClient.GetBuildResults(repo, argument.BuildDefinitonItemId, new String[]{argument.ItemId}, null);
                if ((results != null) && (results.Count == 1))
                {
                    snapshotItemId = results[0].BuildResultContributionsItemId;
                }

                monitor.Worked(50);

                if (!string.IsNullOrEmpty(snapshotItemId))
                {
                    return com.ibm.team.build.client.BuildClient.DefaultInstance.GetBuildSnapshotWrapper(repo, snapshotItemId);
                }
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Adds the build snapshot as a target labelled with the drag object's description, unless
        /// its ItemId is already listed, then queries all targets.
        /// </summary>
        private void GetSnapshotForBRTargetOperationDisplayCompleted(BuildResultDragObject argument, com.ibm.team.build.client.wrappers.BuildSnapshotWrapper result, bool isCanceled, Exception exception)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "LocateChangeSetControl: Entering GetSnapshotForBRTargetOperationDisplayCompleted");

            if (isCanceled)
                return;

            if (exception != null)
            {
                RTCTrace.Msg(TraceLevel.Error, exception.Message);
                // A missing snapshot gives a null result, and then no target is added.
                return;
            }

            if (result == null)
                return;

            TargetInputDetails targetItem = new TargetInputDetails(result, argument.Description);
            if (!this.currentTargetsDisplayed.Exists(matchItem => matchItem.ItemId == targetItem.ItemId))
            {
                this.currentTargetsDisplayed.Add(targetItem);
            }
            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
        }

        #endregion BRSNAPSHOT


        #endregion Helper methods

        /// <summary>
        /// Opens the result view for the selected targets. It does nothing when no target is
        /// selected or the search view service is unavailable. Rows whose repository is
        /// disconnected are left out, and the view receives the change sets from the last query
        /// together with the root hierarchy data.
        /// </summary>
        private void ShowResultDetails_Click(object sender, RoutedEventArgs e)
        {
            if (this.TargetDisplayListBox.SelectedItems != null && this.TargetDisplayListBox.SelectedItems.Count > 0)
            {
                var searchview = this.Searchview;

                 if (searchview != null)
                 {
                    LocateChangeSetResultView view = new LocateChangeSetResultView(searchview);
                    searchview.SetActivePage(view);

                    List<TargetListViewItem> selectedItems = new List<TargetListViewItem>();
                    foreach (object item in this.TargetDisplayListBox.SelectedItems)
                    {
                        TargetListViewItem targetItem = item as TargetListViewItem;
                        if (targetItem != null && targetItem.IsRepositoryConnected)
                        {
                            selectedItems.Add(item as TargetListViewItem);
                        }
                    }
                    // currentCheckedChangeSets is used instead of a fresh tree walk, so the
                    // details match the counts shown in the result list.
                    searchview.ShowResults(new LCSResultViewSearchData("LCS", selectedItems, this.currentCheckedChangeSets, this.GetChangeSetHierarchyfromTreeItems()));
                 }
             }
         }

        /// <summary>
        /// Disables the details button when the selected target is one that was denied access, and
        /// enables it for any other target. When nothing is selected, or the selection is not a
        /// result row, the button keeps its state.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object selectedItem = this.TargetDisplayListBox.SelectedItem;
            for (int i = 0; i < this.TargetDisplayListBox.Items.Count; i++)
            {
                TargetListViewItem target = this.TargetDisplayListBox.Items[i] as TargetListViewItem;
                if (target != null && (selectedItem == target) && (target.WorkspaceObject != null))
                {
                    String itemId = target.WorkspaceObject.ItemId;
                    if ((inaccessibleTargetIdsList != null) && (inaccessibleTargetIdsList.Contains(itemId)))
                    {
                        ShowResultDetails.IsEnabled = false;
                    }
                    else
                    {
                        ShowResultDetails.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the source control provider service on each access and returns its search view,
        /// or null when the service is not registered.
        /// </summary>
        private SearchView Searchview
        {
            get
            {// Creating the search view
                SccProviderService sccProvider = Package.GetGlobalService(typeof(SccProviderService)) as SccProviderService;
                if (sccProvider != null)
                {
                    return sccProvider.GetSearchView();
                }
                return null;
            }
        }
       
       
        /// <summary>
        /// Refuses drags that lack the RTC drag format or that come from this same element. In
        /// every other case the effects offered by the drag source are left as they are.
        /// </summary>
        private void TargetDisplayListBox_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("RTCDragDataFormat") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
        }

        /// <summary>
        /// Accepts either an array of drag objects or a single object of a type valid for targets,
        /// which is wrapped into an array. Array elements of other types are ignored. Project area
        /// and repository drops need the repository to be logged in. Workspace, stream and snapshot
        /// drops are added at once; project area, repository, team area and build drops go through
        /// background lookups.
        /// </summary>
        private void TargetDisplayListBox_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("RTCDragDataFormat"))
            {
                object[] dragDropData = null;

                if (e.Data.GetData("RTCDragDataFormat") is object[])
                {
                    dragDropData = e.Data.GetData("RTCDragDataFormat") as object[];
                }
                else if (IsValidDropObjectForTarget(e.Data.GetData("RTCDragDataFormat")))
                {
                    dragDropData = new object[1];
                    dragDropData[0] = e.Data.GetData("RTCDragDataFormat");
                }

                if (dragDropData != null)
                {
                    foreach (object dropItem in dragDropData)
                    {
                        if (dropItem is ProjectAreaDragObject)
                        {
                            ProjectAreaDragObject projectAreaObject = dropItem as ProjectAreaDragObject;
                            ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(projectAreaObject.RepositoryURL);
                            if (repo != null && repo.State == TeamRepositoryState.LOGGED_IN)
                            {
                                var projectAreas = ProcessClient.GetInstance().GetConnectedProjectAreas(repo, true);
                                if (projectAreas != null)
                                {
                                    foreach (var pa in projectAreas)
                                    {
                                        // The dragged project area is matched by ItemId among the
                                        // repository's connected areas, and only the first match
                                        // is used.
                                        if (pa.DTO != null && pa.DTO.ItemId != null && pa.DTO.ItemId.Equals(projectAreaObject.ItemId))
                                        {
                                            this.GetStreamsandAddToTargetListView(new List<com.ibm.team.process.common.ProjectAreaWorkingCopy> { pa });
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (dropItem is RepositoryDragObject)
                        {
                            RepositoryDragObject repoDrag = dropItem as RepositoryDragObject;
                            ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(repoDrag.RepositoryURL);
                            if (repo != null && repo.State == TeamRepositoryState.LOGGED_IN)
                            {
                                var projectAreas = ProcessClient.GetInstance().GetConnectedProjectAreas(repo, true);
                                if (projectAreas != null)
                                {
                                    // Dropping a repository adds the streams of all its connected
                                    // project areas in a single background operation.
                                    GetStreamsandAddToTargetListView(projectAreas);
                                }
                            }
                        }
                        else if (dropItem is TeamAreaDragObject)
                        {
                            GetStreamsOfTAandAddToTargetListView(dropItem as TeamAreaDragObject);
                        }
                        else if (dropItem is WorkspaceStreamDragObject)
                        {
                            WorkspaceStreamDragObject streamDrag = dropItem as WorkspaceStreamDragObject;
                            // A dropped workspace or stream goes through the single-target
                            // overload and passes null as its owner.
                            AddToTargetListView(new BasicWorkspaceDetails(streamDrag.ItemId, streamDrag.RepositoryURL, streamDrag.Description, streamDrag.IsStream, null));
                        }
                        else if (dropItem is BuildResultDragObject)
                        {
                            GetBuildSnapshotandAddToTargetView(dropItem as BuildResultDragObject);
                        }
                        else if (dropItem is SnapshotDragObject)
                        {
                            SnapshotDragObject snapshotDrag = dropItem as SnapshotDragObject;
                            // A dropped snapshot is added directly, with the same ItemId duplicate
                            // check and full query as the other add paths.
                            TargetInputDetails targetItem = new TargetInputDetails(snapshotDrag);
                            if (!this.currentTargetsDisplayed.Exists(matchItem => matchItem.ItemId == targetItem.ItemId))
                            {
                                this.currentTargetsDisplayed.Add(targetItem);
                            }
                            this.GetResultsForTargetAndDisplay(this.currentTargetsDisplayed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same drag filter to the source tree as TargetDisplayListBox_DragEnter
        /// applies to the target list.
        /// </summary>
        private void SourceDisplayTreeView_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("RTCDragDataFormat") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
        }

        /// <summary>
        /// Splits the dropped objects into work items and change sets and starts one lookup for
        /// each kind that is present. Work items already shown as roots are skipped; change sets
        /// are not checked for duplicates here. The two lookups run independently and can finish in
        /// either order.
        /// </summary>
        private void SourceDisplayTreeView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("RTCDragDataFormat"))
            {
                object[] dragDropData = null;

                if (e.Data.GetData("RTCDragDataFormat") is object[])
                {
                    dragDropData = e.Data.GetData("RTCDragDataFormat") as object[];
                }
                else if (IsValidDropObjectForSource(e.Data.GetData("RTCDragDataFormat")))
                {
                    dragDropData = new object[1];
                    dragDropData[0] = e.Data.GetData("RTCDragDataFormat");
                }

                if (dragDropData != null)
                {
                    var workItemwrappers = new List<WorkItemWrapper>();
                    var changeSetDatas = new List<ChangeSetData>();
                    foreach (object dropItem in dragDropData)
                    {
                        if (dropItem is WorkItemDragObject)
                        {
                            WorkItemDragObject workitemObject = dropItem as WorkItemDragObject;
                            if (!this.currentRootWorkItemsDisplayed.Contains(workitemObject.ItemId))
                            {
                                workItemwrappers.Add(new WorkItemWrapper(workitemObject.RepositoryURL, workitemObject.ItemId, workitemObject.Id));
                            }
                        }
                        else if (dropItem is ChangeSetDragObject)
                        {
                            ChangeSetDragObject changesetObject = dropItem as ChangeSetDragObject;
                            changeSetDatas.Add(new ChangeSetData(changesetObject.RepositoryURL, changesetObject.ItemId));
                        }
                    }

                    if (workItemwrappers.Count > 0)
                    {
                        this.GetChangeSetsForWorkItemsAndDisplay(workItemwrappers);
                    }

                    if (changeSetDatas.Count > 0)
                    {
                        this.GetWorkItemsForChangesetAndDisplay(changeSetDatas);
                    }
                    return;
                }

            }

        }
       
        /// <summary>
        /// Lists the drag object types the target list accepts when a single object is dropped.
        /// </summary>
        private static bool IsValidDropObjectForTarget(object dropObject)
        {
            return ((dropObject is ProjectAreaDragObject) || (dropObject is WorkspaceStreamDragObject) || (dropObject is SnapshotDragObject) ||
                    (dropObject is TeamAreaDragObject) || (dropObject is BuildResultDragObject));
        }

        /// <summary>
        /// Work items and change sets are the only single drag objects the source tree accepts.
        /// </summary>
        private static bool IsValidDropObjectForSource(object dropObject)
        {
            return ((dropObject is WorkItemDragObject) || (dropObject is ChangeSetDragObject));

        }

        /// <summary>
        /// Carries the query input to the background operation and back to its completion.
        /// ExpiredRepositories is filled in by the operation, so the completion can mark targets
        /// whose repository needed authentication.
        /// </summary>
        private class ResultsInputHolder
        {
            private bool includePorts = true;

            public List<ChangeSetDTO> SelectedChangesetsList { get; set; }

            public List<TargetInputDetails> TargetList { get; set; }

            public List<string> ExpiredRepositories { get; set; }

            public bool IncludePortsInSearch
            {
                get { return includePorts; }
                set { includePorts = value; }
            }
        }

        /// <summary>
        /// Query output. Result maps each repository URL to its location result, null for an
        /// expired repository. ChangeSetDtoCache maps repository URL and change set id to the
        /// fetched details, with no entry for repositories that needed no fetch.
        /// </summary>
        private class ResultOutputHolder
        {
            public Dictionary<string, ScmChangeSetLocationsResult> Result { get; set; }

            public Dictionary<string, Dictionary<string, ChangeSetSyncDTO>> ChangeSetDtoCache { get; set; }
        }

        /// <summary>
        /// One change set found in a target. IsDirect tells whether the selected change set itself
        /// is present or was reached through a port. ChangeSetDetail holds the display details, and
        /// SourceChangeSetForPort holds the change set that arrived through the port.
        /// </summary>
        internal class ChangeSetMatch
        {
            public ChangeSetMatch(string changeSetId, bool isDirect, ScmPortInfo portInfo)
            {
                this.ChangeSetId = changeSetId;
                this.IsDirect = isDirect;
                // Port ids are stored only for indirect matches. A direct match keeps them null
                // even when the entry had port info.
                if (!isDirect && portInfo != null)
                {
                    this.OriginalPortId = portInfo.OriginalPortId;
                    this.SourcePortId = portInfo.SourcePortId;
                    this.PortTypeId = portInfo.PortTypeId;
                }
            }

            public string ChangeSetId { get; private set; }

            public ChangeSetDisplayItem ChangeSetDetail { get; set; }

            public bool IsDirect { get; set; }

            public string OriginalPortId { get; private set; }

            public string SourcePortId { get; private set; }

            public string PortTypeId { get; private set; }

            public ChangeSetDisplayItem SourceChangeSetForPort { get; set; }
        }

    }
}
