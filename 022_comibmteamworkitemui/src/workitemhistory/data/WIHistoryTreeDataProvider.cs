/*
 * Keeps a work item history tree in step with the history store and with repository events. The
 * constructor subscribes to repository login and removal events and to work item history events,
 * then starts one background operation for each connected repository. Each event handler changes
 * the shared WIHistoryManager store first and then calls RefreshWorkItemHistoryTree, which clears
 * the root node and adds the top-level nodes returned by WIHistoryTreeUtil.RefreshHistoryTree.
 * Background fetches use OperationRunner with a hidden progress viewer; their completion callbacks
 * do the history update and the tree refresh.
 */
namespace com.ibm.team.workitem.ui.workitemhistory.data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.workitem.client.internalimpl;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.utils;
    using com.ibm.team.workitem.ui.wrappers;
    using com.ibm.team.workitem.ui.workitemhistory.events;

    /// <summary>
    /// Populates WIHistoryTree.
    /// </summary>
    public class WIHistoryTreeDataProvider
    {
        /// <summary>
        /// Top-level nodes last placed under the root. RefreshWorkItemHistoryTree clears this list
        /// and then replaces it with the list returned by WIHistoryTreeUtil.RefreshHistoryTree.
        /// </summary>
        private List<TreeItem> items;

        /// <summary>
        /// Node that every refresh clears and refills. It is also the parent given to top-level
        /// folders and to today's items in PopulateItemsInHistoryTree.
        /// </summary>
        private TreeItem rootItem;

        /// <summary>The history root the tree is built under; a reload of the tree hands in its new root.</summary>
        internal TreeItem RootItem
        {
            // Only stores the reference and does not rebuild anything, so the new root stays empty
            // until the next refresh.
            set { this.rootItem = value; }
        }

        /// <summary>
        /// A field initializer, so it runs before the constructor body and the subscriptions below
        /// have an instance to attach to.
        /// </summary>
        private ITeamRepositoryEventMediator repositoryEventMediator = TeamPlatform.GetTeamRepositoryEventMediator();

        public WIHistoryTreeDataProvider(TreeItem wiHistoryTreeItem)
        {
            // The list and root must be set before the handlers are attached and the background
            // updates start, because any of them can call RefreshWorkItemHistoryTree, which uses
            // both fields.
            this.items = new List<TreeItem>();
            this.rootItem = wiHistoryTreeItem;
            this.repositoryEventMediator.RepositoryRemoved += new EventHandler<RepositoryOperationEventArgs>(this.repositoryEventMediator_RepositoryRemoved);
            this.repositoryEventMediator.RepositoryLoggedIn += new EventHandler<RepositoryOperationEventArgs>(this.repositoryEventMediator_RepositoryLoggedIn);
            // The update-history event adds the sender to the store directly, with no server
            // fetch.
            WorkItemEventMediator.DefaultInstance.OnUpdateWorkItemHistory += new EventHandler(this.WIHistoryDataProvider_AddWorkItemsToHistory);
            // The add-to-history event first fetches the work item from its repository in the
            // background and adds it only after that fetch succeeds.
            WorkItemEventMediator.DefaultInstance.OnAddtoWorkItemHistory += new EventHandler(this.WIHistoryDataProvider_AddUpdatedWorkItemsToHistory);
            WorkItemEventMediator.DefaultInstance.OnWorkItemModified += new EventHandler(this.WIHistoryDataProvider_UpdateWorkIteminHistory);
            // Runs last so that every handler is already attached when the first background
            // fetches complete.
            this.UpdateHistoryForConnectedRepositories(wiHistoryTreeItem);
        }

        private void repositoryEventMediator_RepositoryLoggedIn(object sender, RepositoryOperationEventArgs e)
        {
            try
            {
                // Resolves the repository again through the repository client from its URI,
                // instead of using the event's object, and then starts the same background history
                // update used at construction.
                string repositoryURL = e.repository.ConnectionInfo.RepositoryURI;

                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
                this.UpdateWorkItemHistoryOperation(repository);
            }
            catch (Exception ex)
            {
                // Failures here, such as a missing ConnectionInfo, are only traced; the login
                // event itself is not affected.
                RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeDataProvider:repositoryEventMediator_RepositoryLoggedIn " + ex.Message);
            }
        }

        private void repositoryEventMediator_RepositoryRemoved(object sender, RepositoryOperationEventArgs e)
        {
            // The store entry is removed only when the event carries a repository. The tree below
            // is redrawn in every case.
            if (e.repository != null)
            {
                try
                {
                    string repositoryUrl = e.repository.ConnectionInfo.RepositoryURI;

                    // remove entry for this repository from the settings
                    WIHistoryManager.DefaultInstance.RemoveHistoryEntry(repositoryUrl);
                }
                catch (Exception ex)
                {
                    // Traced failures still fall through to the refresh.
                    RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeDataProvider:repositoryEventMediator_RepositoryRemoved " + ex.Message);
                }
            }

            // Passes false, so the store is not asked to reload before the tree is rebuilt from
            // the current entries.
            this.RefreshWorkItemHistoryTree(false);
        }

        private void WIHistoryDataProvider_AddWorkItemsToHistory(object sender, EventArgs e)
        {
            if (sender != null)
            {
                // Only a single WorkItemHistoryWrapper sender is accepted; any other sender type
                // is ignored without a refresh.
                WorkItemHistoryWrapper wiWrapper = sender as WorkItemHistoryWrapper;
                if (wiWrapper == null)
                {
                    return;
                }

                try
                {
                    WIHistoryManager.DefaultInstance.AddHistoryEntry(wiWrapper);
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeDataProvider:WIHistoryDataProvider_AddWorkItemsToHistory " + ex.Message);
                }

                // Runs even when AddHistoryEntry threw, and passes true so the store reloads its
                // entries before the tree is rebuilt.
                this.RefreshWorkItemHistoryTree(true);
            }
        }

        private void WIHistoryDataProvider_AddUpdatedWorkItemsToHistory(object sender, EventArgs e)
        {
            if (sender != null)
            {
                WorkItemHistoryWrapper wiWrapper = sender as WorkItemHistoryWrapper;
                if (wiWrapper == null)
                {
                    return;
                }

                try
                {
                    // Catches only errors thrown while starting the operation. Errors inside the
                    // background work reach AddWrapperToHistory as its error argument.
                    this.FetchWorkItemAndUpdateHistory(wiWrapper);
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeDataProvider:WIHistoryDataProvider_AddUpdatedWorkItemsToHistory " + ex.Message);
                }
            }
        }

        private void FetchWorkItemAndUpdateHistory(WorkItemHistoryWrapper wiWrapper)
        {
            // The hidden viewer runs the fetch without visible progress.
            // FetchWorkItemAndUpdateWrapper is the worker and AddWrapperToHistory receives its
            // result.
            IProgressViewer progressViewer = new HiddenProgressViewer();
            OperationRunner<WorkItemHistoryWrapper, bool> runner = new OperationRunner<WorkItemHistoryWrapper, bool>(progressViewer);

            runner.Run(
                this.FetchWorkItemAndUpdateWrapper,
                wiWrapper,
                this.AddWrapperToHistory);      
        }

        private bool FetchWorkItemAndUpdateWrapper(WorkItemHistoryWrapper wiWrapper, IProgressMonitor monitor)
        {
            // The 100 units of work are split into two sub-monitors of 50, one for fetching the
            // work item and one for building the wrapper.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);
            try
            {
                // Looks up the repository by the URL stored in the wrapper.
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wiWrapper.RepositoryURL);

                // If Repository is not logged in avoid fetching Wrapper
                if (repository != null)
                {
                    if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        // Runs only when the repository is found and logged in; otherwise the
                        // method returns false and the completion callback adds nothing.
                        WorkItemDTO workItemDTO = WorkItemClient.DefaultInstance.GetWorkItem(wiWrapper.ItemId, repository, true, false, false, false, new SubProgressMonitor(monitor, 50));
                        // Builds the refreshed wrapper from the fetched DTO, with the existing
                        // wrapper as the base.
                        wiWrapper = WorkItemWrapperUtil.GetWorkItemWrapper(workItemDTO, wiWrapper, repository, new SubProgressMonitor(monitor, 50));
                        return true;
                    }
                }
            }
            finally
            {
                // Closes the monitor on every path, including when GetWorkItem or
                // GetWorkItemWrapper throws.
                ProgressMonitorUtil.Done(monitor);
            }

            return false;
        }

        private void AddWrapperToHistory(WorkItemHistoryWrapper wiWrapper, bool returnValue, bool isCanceled, Exception error)
        {
            // A cancelled fetch adds nothing and leaves the tree as it is.
            if (isCanceled)
            {
                return;
            }

            // If error, then log the error.
            if (error != null)
            {
                // Failures are logged as warnings and not shown to the user, unlike the
                // repository-wide fetch in WorkerCompleted.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "WIHistoryTreeDataProvider:AddWrapperToHistory:: Cannot add Work item to history" + error.Message);
                return;
            }

            // False means the repository was missing or not logged in, so the history entry is not
            // written.
            if (returnValue)
            {
                // Adds to the store and then redraws with a reload, so the new entry appears in
                // its day group.
                WIHistoryManager.DefaultInstance.AddHistoryEntry(wiWrapper);
                this.RefreshWorkItemHistoryTree(true);
            }
        }

        private void WIHistoryDataProvider_UpdateWorkIteminHistory(object sender, EventArgs e)
        {
            if (sender != null)
            {
                // This handler expects an array of wrappers as the sender. A single wrapper, null,
                // or an empty array returns without a refresh.
                WorkItemHistoryWrapper[] wiItems = sender as WorkItemHistoryWrapper[];
                if (wiItems == null || wiItems.Length == 0)
                {
                    return;
                }

                try
                {
                    // The try covers the whole loop, so an exception on one entry skips the
                    // entries after it, but the tree is still refreshed below.
                    foreach (WorkItemHistoryWrapper item in wiItems)
                    {
                        WIHistoryManager.DefaultInstance.UpdateHistoryEntry(item);
                    }
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeDataProvider:WIHistoryDataProvider_UpdateWorkIteminHistory " + ex.Message);
                }

                // Rebuilds once for the whole batch instead of once for each entry.
                this.RefreshWorkItemHistoryTree(true);
            }
        }

        /// <summary>
        /// helper method to update work item history for each alrwady connected repository
        /// </summary>
        /// <param name="item">work item history tree</param>
        private void UpdateHistoryForConnectedRepositories(TreeItem item)
        {
            try
            {
                // A null or empty list starts no operations. Each repository in a non-empty list
                // gets its own background operation.
                ITeamRepository[] repositoryList = TeamPlatform.GetTeamRepositoryClient().GetConnectedTeamRepositories();
                if (repositoryList != null && repositoryList.Length > 0)
                {
                    foreach (ITeamRepository repository in repositoryList)
                    {
                        this.UpdateWorkItemHistoryOperation(repository);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only errors from getting the list or from starting an operation land here;
                // errors inside the operations reach WorkerCompleted.
                RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeDataProvider:UpdateHistoryForConnectedRepositories " + ex.Message);
            }
        }


        /// <summary>
        /// Updates the history view after fetching the item id list from the repository
        /// </summary>
        /// <param name="repository">repository</param> 
        private void UpdateWorkItemHistoryOperation(ITeamRepository repository)
        {
            // WorkerRun runs with the repository as its argument, and WorkerCompleted gets its
            // return value and any cancel or error status.
            IProgressViewer progressViewer = new HiddenProgressViewer();
            OperationRunner<ITeamRepository, object> runner = new OperationRunner<ITeamRepository, object>(progressViewer);

            runner.Run(
                this.WorkerRun,
                repository,
                this.WorkerCompleted);
        }

        private object WorkerRun(ITeamRepository repository, IProgressMonitor monitor)
        {
            // The stored history ids for this repository's URI are the input. When there are none,
            // the method returns null and only the tree refresh in WorkerCompleted follows.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 10);
            try
            {
                QueryClient workItemQueryClient = QueryClient.DefaultInstance;
                int?[] workItemArray = WIHistoryTreeUtil.GetHistoryIdListforRepository(repository.ConnectionInfo.RepositoryURI);
                if (workItemArray != null && workItemArray.Length > 0)
                {
                    // Queries the server for summaries of the stored ids, passing 0 and 50 as the
                    // first two arguments of GetResults.
                    WorkItemSummaryPage results = workItemQueryClient.GetResults(0, 50, workItemArray, repository, new SubProgressMonitor(monitor, 1));
                    monitor.Worked(50);
                    // A cancel requested during the query stops the work here, before the history
                    // store is changed.
                    ProgressMonitorUtil.CheckCancel(monitor);

                    // Cleanup entries from History Settings that are not present in results
                    WIHistoryTreeUtil.UpdateHistoryEntries(results, repository, new SubProgressMonitor(monitor, 3));
                    // The page is returned, but WorkerCompleted does not read it; only the store
                    // changes made above affect the tree.
                    return results;
                }
            }
            finally
            {
                // Closes the monitor on every path, including exceptions, which OperationRunner
                // then reports to WorkerCompleted.
                ProgressMonitorUtil.Done(monitor);
            }
            return null;
        }

        private void WorkerCompleted(ITeamRepository repositoryUrl, object returnValue, bool isCanceled, Exception error)
        {
            // A cancelled operation leaves the tree as it is.
            if (isCanceled)
            {
                return;
            }

            // If error, then log the error.
            if (error != null)
            {
                // Shows the inner exception's message when there is one and the generic
                // fetch-failed text otherwise, then returns without redrawing the tree.
                ExceptionHandler.Handle(WorkItemUIResources.WorkItem_FETCHING_WORKITEMS, error.InnerException != null ? error.InnerException.Message : WorkItemUIResources.FETCH_WORKITEMS_FAILED, error);
                return;
            }

            // Passes false, so the tree is rebuilt from the store without asking the store to
            // reload first.
            this.RefreshWorkItemHistoryTree(false);
        }

        /// <summary>
        /// Populates History Entries from Work Item Manager while saving to Tree entries
        /// </summary>
        /// <param name="refreshFlag">Refresh Flag</param>
        internal List<TreeItem> PopulateHistoryEntries(bool refreshFlag, IProgressMonitor monitor)
        {
            // A 120-unit budget is used; the chunks worked below add up to less than that before
            // Done is called.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItem_FETCHING_WORKITEMS, 120);
            // This local list hides the field of the same name. The field is not changed here
            // unless the refresh path runs.
            List<TreeItem> items = new List<TreeItem>();

            try
            {
                monitor.Worked(10);
                // True rebuilds the root node directly and returns an empty list. False leaves the
                // root alone and returns freshly built nodes for the caller to place.
                if (refreshFlag)
                {
                    this.RefreshWorkItemHistoryTree(true);
                }
                else
                {
                    items = this.PopulateItemsInHistoryTree(new SubProgressMonitor(monitor, 50));
                }

                monitor.Worked(50);
            }
            catch (Exception ex)
            {
                // Errors from the tree build are logged as warnings and an empty list is returned,
                // since items is only assigned after PopulateItemsInHistoryTree returns.
                RTCTrace.Msg(TraceLevel.Warning, "Error while Populating History Entries" + ex.Message);
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

            return items;
        }

        /// <summary>
        /// Populates the Tree view History Entries from History Settings
        /// </summary>
        private List<TreeItem> PopulateItemsInHistoryTree(IProgressMonitor monitor)
        {
            // Builds the top-level nodes from the store's day map, in this order: today's items, a
            // Yesterday folder, a two-days-ago folder, then folders for earlier days depending on
            // how many groups exist. Nothing is caught here, so exceptions propagate to the caller
            // after the monitor is closed.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItem_FETCHING_WORKITEMS, 120);
            List<TreeItem> items = new List<TreeItem>();

            // Variable to add values to Handle of each Treeitem
            List<int> intList = new List<int>();

            // Track number of nodes which has work items
            int nodeCount = 0;

            // Fetch Work Items clasified based on day
            Dictionary<int, List<WorkItemHistoryWrapper>> mapOnDays = WIHistoryManager.DefaultInstance.GetMapOnDays();
            try
            {
                // Today's items are placed directly at the top level with the root as their
                // parent, not inside a folder.
                if (mapOnDays.ContainsKey((int)Day.Today))
                {
                    // Display Work Items Updated Today
                    List<WorkItemHistoryWrapper> todayHistoryWrapper = mapOnDays[(int)Day.Today];
                    // Each group that is present among Today, Yesterday, DayBeforeYesterday and
                    // DaysEarlier adds one to nodeCount, which later chooses the folder layout.
                    nodeCount = nodeCount + 1;
                    foreach (WorkItemHistoryWrapper item in todayHistoryWrapper)
                    {
                        string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);

                        WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                        label,
                                                                        WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                        this.rootItem,
                                                                        item);

                        items.Add(wiTreeItem);
                    }
                }

                monitor.Worked(10);

                if (mapOnDays.ContainsKey((int)Day.Yesterday))
                {
                    // Display Work Items Updated Yesterday
                    List<WorkItemHistoryWrapper> yesterdayWorkItemList = mapOnDays[(int)Day.Yesterday];
                    nodeCount = nodeCount + 1;

                    WIHistoryTreeItem yesterdayTreeItem = new WIHistoryTreeItem(
                                                            WorkItemUIResources.WI_HISTORY_YESTERDAY,
                                                            WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER,
                                                            this.rootItem);

                    // A folder's Handle is the list of day keys it holds. At this point intList is
                    // still the list created at the start of the method.
                    intList.Add((int)Day.Yesterday);
                    yesterdayTreeItem.Handle = intList;

                    foreach (WorkItemHistoryWrapper item in yesterdayWorkItemList)
                    {
                        string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);
                        WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                        label,
                                                                        WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                        yesterdayTreeItem,
                                                                        item);

                        yesterdayTreeItem.Add(wiTreeItem);
                    }

                    items.Add(yesterdayTreeItem);
                }

                monitor.Worked(10);

                if (mapOnDays.ContainsKey((int)Day.DayBeforeYesterday))
                {
                    // Display Work Items Updated Day Before Yesterday
                    List<WorkItemHistoryWrapper> dayBeforeYesterdayWorkItemList = mapOnDays[(int)Day.DayBeforeYesterday];
                    nodeCount = nodeCount + 1;

                    // The two-days-ago label is built by formatting the days-ago resource with 2.
                    string dayBeforeYesterday = string.Format(WorkItemUIResources.WI_HISTORY_DAYS_AGO, 2);
                    WIHistoryTreeItem dayBeforeYesterdayTreeItem = new WIHistoryTreeItem(dayBeforeYesterday, WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER, this.rootItem);

                    // A new list is needed here. Adding to the old one would also change the
                    // Handle already given to the Yesterday folder.
                    intList = new List<int>();
                    intList.Add((int)Day.DayBeforeYesterday);

                    dayBeforeYesterdayTreeItem.Handle = intList;

                    foreach (WorkItemHistoryWrapper item in dayBeforeYesterdayWorkItemList)
                    {
                        string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);

                        WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                    label,
                                                                    WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                    dayBeforeYesterdayTreeItem,
                                                                    item);

                        dayBeforeYesterdayTreeItem.Add(wiTreeItem);
                    }

                    items.Add(dayBeforeYesterdayTreeItem);
                }

                monitor.Worked(10);

                // Two Folder Structure   
                // A) Days Earlier than the 3rd day from TODAY
                // B) Older ( 2- weeks )
                if (mapOnDays.ContainsKey((int)Day.DaysEarlier))
                {
                    List<WorkItemHistoryWrapper> olderWorkItems = mapOnDays[(int)Day.DaysEarlier];
                    nodeCount = nodeCount + 1;

                    // Example: if only Today and DaysEarlier exist, nodeCount is 2 and the earlier
                    // items get their own folder labelled with 3 days ago. If Today, Yesterday and
                    // DaysEarlier exist, nodeCount is 3 and the else branch merges them with the
                    // week-old groups.
                    if (nodeCount < 3)
                    {
                        string earlierDays = string.Format(WorkItemUIResources.WI_HISTORY_DAYS_AGO, 3);
                        WIHistoryTreeItem earlierTreeItem = new WIHistoryTreeItem(
                                                                earlierDays,
                                                                WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER,
                                                                this.rootItem);
                        intList = new List<int>();
                        intList.Add((int)Day.DaysEarlier);

                        earlierTreeItem.Handle = intList;

                        foreach (WorkItemHistoryWrapper item in olderWorkItems)
                        {
                            string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);

                            WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                        label,
                                                                        WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                        earlierTreeItem,
                                                                        item);

                            earlierTreeItem.Add(wiTreeItem);
                        }

                        items.Add(earlierTreeItem);
                    }
                    else
                    {
                        // The merged folder is labelled with the older-than format and 2, and it
                        // collects DaysEarlier, WeekAgo and TwoWeeksAgo items in that order.
                        string olderItems = string.Format(WorkItemUIResources.WI_HISTORY_OLDER_THAN, 2);
                        WIHistoryTreeItem olderTreeItem = new WIHistoryTreeItem(
                                                                olderItems,
                                                                WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER,
                                                                this.rootItem);
                        // Starts with DaysEarlier. The week-old keys are added only when those
                        // groups exist, so the Handle lists exactly the groups inside the folder.
                        intList = new List<int>();
                        intList.Add((int)Day.DaysEarlier);

                        foreach (WorkItemHistoryWrapper item in olderWorkItems)
                        {
                            string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);

                            WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                        label,
                                                                        WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                        olderTreeItem,
                                                                        item);

                            olderTreeItem.Add(wiTreeItem);
                        }

                        if (mapOnDays.ContainsKey((int)Day.WeekAgo))
                        {
                            olderWorkItems = mapOnDays[(int)Day.WeekAgo];
                            intList.Add((int)Day.WeekAgo);

                            foreach (WorkItemHistoryWrapper item in olderWorkItems)
                            {
                                string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);

                                WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                            label,
                                                                            WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                            olderTreeItem,
                                                                            item);

                                olderTreeItem.Add(wiTreeItem);
                            }
                        }

                        if (mapOnDays.ContainsKey((int)Day.TwoWeeksAgo))
                        {
                            olderWorkItems = mapOnDays[(int)Day.TwoWeeksAgo];
                            intList.Add((int)Day.TwoWeeksAgo);

                            foreach (WorkItemHistoryWrapper item in olderWorkItems)
                            {
                                string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);

                                WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                            label,
                                                                            WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                            olderTreeItem,
                                                                            item);

                                olderTreeItem.Add(wiTreeItem);
                            }
                        }

                        // The Handle is set only after both optional groups are checked, so it
                        // holds every key that was added.
                        olderTreeItem.Handle = intList;
                        items.Add(olderTreeItem);
                    }
                }

                monitor.Worked(10);

                // A separate "older than 3" folder is built whenever the merged folder above was
                // not built, that is when fewer than 3 groups were counted or there is no
                // earlier-days group.
                if (nodeCount < 3 || !mapOnDays.ContainsKey((int)Day.DaysEarlier))
                {
                    List<WorkItemHistoryWrapper> olderList;
                    // The folder is created before its contents are known and is dropped below if
                    // it ends up empty.
                    string olderItems = string.Format(WorkItemUIResources.WI_HISTORY_OLDER_THAN, 3);
                    WIHistoryTreeItem olderTreeItem = new WIHistoryTreeItem(
                                                             olderItems,
                                                             WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_FOLDER,
                                                             this.rootItem);

                    // A new list, so the Handles of the earlier folders are not changed.
                    intList = new List<int>();

                    if (mapOnDays.ContainsKey((int)Day.WeekAgo))
                    {
                        olderList = mapOnDays[(int)Day.WeekAgo];
                        intList.Add((int)Day.WeekAgo);

                        foreach (WorkItemHistoryWrapper item in olderList)
                        {
                            string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);

                            WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                        label,
                                                                        WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                        olderTreeItem,
                                                                        item);

                            olderTreeItem.Add(wiTreeItem);
                        }
                    }

                    if (mapOnDays.ContainsKey((int)Day.TwoWeeksAgo))
                    {
                        olderList = mapOnDays[(int)Day.TwoWeeksAgo];
                        intList.Add((int)Day.TwoWeeksAgo);

                        foreach (WorkItemHistoryWrapper item in olderList)
                        {
                            string label = WIHistoryTreeUtil.GetTreeItemDisplayName(item.Summary, item.Id);

                            WIHistoryTreeItem wiTreeItem = new WIHistoryTreeItem(
                                                                        label,
                                                                        WIHistoryTreeItemType.WORK_ITEM_HISTORY_OBJECT_ITEM,
                                                                        olderTreeItem,
                                                                        item);

                            olderTreeItem.Add(wiTreeItem);
                        }
                    }

                    monitor.Worked(10);
                    // The folder is added only when at least one week-old group exists; otherwise
                    // the empty folder is discarded.
                    if (mapOnDays.ContainsKey((int)Day.WeekAgo) || mapOnDays.ContainsKey((int)Day.TwoWeeksAgo))
                    {
                        olderTreeItem.Handle = intList;
                        items.Add(olderTreeItem);
                    }
                }
            }
            finally
            {
                // Runs even when building a node throws, so the monitor is always closed before
                // the exception leaves the method.
                monitor.Worked(10);
                monitor.Done();
            }

            return items;
        }

        /// <summary>
        /// Populates TreeItem with values from History Entries
        /// </summary>
        /// <param name="isrefresh">refresh flag</param>
        private void RefreshWorkItemHistoryTree(bool isrefresh)
        {
            // The old list is cleared before the rebuild, so if the rebuild throws, the field is
            // left empty.
            this.items.Clear();

            if (isrefresh)
            {
                // Only when asked does the store reload its entries; event handlers pass true
                // after changing the store, and the redraw-only paths pass false.
                WIHistoryManager.DefaultInstance.RefreshHistoryEntries();
            }

            try
            {
                // Clearing the root first keeps nodes from a previous build from staying next to
                // the new ones.
                this.rootItem.Clear();
                // The field takes the returned list, and the loop below attaches each node to the
                // root.
                this.items = WIHistoryTreeUtil.RefreshHistoryTree(this.rootItem);
                foreach (TreeItem treeItem in this.items)
                {
                    this.rootItem.Add(treeItem);
                }
            }
            catch (Exception ex)
            {
                // A failure here, including a null root, is logged as a warning, and the root may
                // be left cleared or only partly filled.
                RTCTrace.Msg(TraceLevel.Warning, "Error in refresh History Entries" + ex.Message);
            }
        }

        internal void SaveModifiedTreeItem(WIHistoryTreeItem wiItem)
        {
            if (wiItem != null)
            {
                // Item nodes carry their WorkItemHistoryWrapper as Handle. Folder nodes carry a
                // list of day keys, so the cast gives null and they are ignored.
                WorkItemHistoryWrapper item = wiItem.Handle as WorkItemHistoryWrapper;
                if (item == null)
                {
                    return;
                }

                try
                {
                    // Builds a new wrapper from the item's repository URL, item id, summary,
                    // location and id. UpdateHistoryWrapperContents then fills it from the item
                    // before it is saved through AddHistoryEntry.
                    WorkItemHistoryWrapper oldHistoryWrapper = new WorkItemHistoryWrapper(item.RepositoryURL, item.ItemId, item.Summary, item.WorkItemLocation, item.Id);
                    oldHistoryWrapper = WIHistoryTreeUtil.UpdateHistoryWrapperContents(item, oldHistoryWrapper);
                    WIHistoryManager.DefaultInstance.AddHistoryEntry(oldHistoryWrapper);
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeDataProvider:WIHistoryDataProvider_AddWorkItemsToHistory " + ex.Message);
                }

                // Redraws from the store without asking it to reload.
                this.RefreshWorkItemHistoryTree(false);
            }
        }

        internal void RefreshHistoryEntries(bool refreshFlag)
        {
            // A null root makes this a no-op, so callers can refresh before a root has been
            // assigned.
            if (this.rootItem != null)
            {
                this.RefreshWorkItemHistoryTree(refreshFlag);
            }
        }

        private WorkItemHistoryWrapper UpdateWorkItemWrapper(WorkItemHistoryWrapper item, ITeamRepository repository)
        {
            // A synchronous form of the fetch in FetchWorkItemAndUpdateWrapper. It takes no
            // progress monitor and does not check the repository's login state or handle a null
            // repository itself.
            WorkItemDTO workItemDTO = WorkItemClient.DefaultInstance.GetWorkItem(item.ItemId, repository, true, false, false, false, null);
            return WorkItemWrapperUtil.GetWorkItemWrapper(workItemDTO, item, repository, null);
        }
    }
}
