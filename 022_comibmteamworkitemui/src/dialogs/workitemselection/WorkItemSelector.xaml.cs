/*
 * Provides a WPF list box where the user searches work items in one project area and picks one or
 * more of them. Search cancels any running query and schedules WorkerRun on an OperationRunner.
 * WorkerRun fetches up to MAX_RESULTS summaries from the query client, resolves their icons and
 * filters them by type. WorkerCompleted hands the results to GetMergedResults, which merges them
 * with a static selection history shared by every selector. It then sets the list's DataContext
 * and raises SearchCompleted. A sentinel separator item divides history matches from other hits,
 * and the selection and count methods leave it out.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.explorer.attributes;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.workitem.client;
using System.Windows.Input;
using com.ibm.team.workitem.common.workflow;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.utils;
using System.Collections.ObjectModel;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.workitemhistory.data;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;

// ReSharper disable once CheckNamespace
namespace com.ibm.team.workitem.ui.dialogs.workitemselection
{
    /// <summary>
    /// Interaction logic for WorkItemSelector.xaml
    /// </summary>
    public partial class WorkItemSelector : UserControl
    {
        public const int START_INDEX = 0;
        public const int MAX_RESULTS = 100;
        public const int MAX_HISTORY_ENTRIES = 20;

        /// <summary>
        /// Sentinel row that GetMergedResults inserts between history matches and other results.
        /// The selection and count methods find it through Equals/Contains and skip it, so callers
        /// never receive it as a work item.
        /// </summary>
        public static readonly WorkItemSummary RepositoryMatchSeparator = new WorkItemSummary { ItemId = "__SEPARATOR_IN_RESULT__" };

        /// <summary>
        /// Static, so every selector in the process reads and feeds the same history. It keeps at
        /// most MAX_HISTORY_ENTRIES entries after each public Add.
        /// </summary>
        private static readonly SelectionHistory selectionHistory = new SelectionHistory(MAX_HISTORY_ENTRIES);

        private ITeamRepository repository;
        private ProjectAreaWorkingCopy projectArea;

        public event EventHandler SearchCompleted;
        public event EventHandler SearchResultSelectionChanged;

        /// <summary>
        /// Holds the most recently scheduled run. Each Search cancels it and replaces it, so only
        /// the latest query's completion updates the list.
        /// </summary>
        private OperationRunner<SearchParameters, List<WorkItemSummary>> searchRunner;

        /// <summary>
        /// The project area may be null here, which leaves repository null; WorkerRun then returns
        /// no results and GetMergedResults skips the history.
        /// </summary>
        public WorkItemSelector(ProjectAreaWorkingCopy projectArea, bool multiSelection)
        {
            InitializeComponent();
            this.projectArea = projectArea;
            repository = projectArea?.Parent;
            listBox.SelectionMode = multiSelection ? SelectionMode.Extended : SelectionMode.Single;
            // Uses an empty search text, so the initial list is the history filtered for this
            // project area with the default options.
            listBox.DataContext = GetMergedResults(new SearchParameters(), null);
        }

        /// <summary>
        /// Compares the released WPF key with the Windows Forms Up and Down values, then moves
        /// SelectedIndex one step in that direction.
        /// </summary>
        private void listBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key.Equals(System.Windows.Forms.Keys.Up))
            {
                int selectedRow = listBox.SelectedIndex;

                if (listBox.HasItems && selectedRow != 0)
                {
                    listBox.SelectedIndex = selectedRow - 1;
                }
            }
            else if (e.Key.Equals(System.Windows.Forms.Keys.Down))
            {
                int selectedRow = listBox.SelectedIndex;

                if (listBox.HasItems && selectedRow != listBox.Items.Count)
                {
                    listBox.SelectedIndex = selectedRow + 1;
                }
            }
            return;
        }

        /// <summary>
        /// Replaces the list content as given, without merging or a separator.
        /// </summary>
        public void SetDataContext(List<WorkItemSummary> workItems)
        {
            listBox.DataContext = workItems;
        }

        /// <summary>
        /// Selects the first row only when nothing is selected yet, so the keyboard starts from a
        /// row without overriding an existing selection.
        /// </summary>
        public void SetFocus()
        {
            listBox.Focus();

            if (listBox.HasItems && listBox.SelectedItems.Count == 0)
                listBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Unlike the constructor, this reads Parent directly, so a null argument throws. The list
        /// is not refreshed until the next Search.
        /// </summary>
        public void SetProjectArea(ProjectAreaWorkingCopy selectedProjectArea)
        {
            projectArea = selectedProjectArea;
            repository = selectedProjectArea.Parent;
        }

        /// <summary>
        /// Returns a new list of the selected rows with the separator removed. The list is empty
        /// when nothing is selected.
        /// </summary>
        public List<WorkItemSummary> GetWorkItems()
        {
            List<WorkItemSummary> selectedItems = new List<WorkItemSummary>();

            if (listBox.HasItems && listBox.SelectedItems != null && listBox.SelectedItems.Count > 0)
            {
                foreach (WorkItemSummary o in listBox.SelectedItems)
                {
                    if (!o.Equals(RepositoryMatchSeparator))
                        selectedItems.Add(o);
                }
            }

            return selectedItems;
        }

        /// <summary>
        /// For example, 3 history matches, the separator and 5 other hits make 9 rows, and this
        /// returns 8.
        /// </summary>
        public int GetItemCount()
        {
            if (listBox.HasItems)
            {
                if (!listBox.Items.Contains(RepositoryMatchSeparator))
                    return listBox.Items.Count;

                // The separator is included, so not counting that
                return listBox.Items.Count - 1;
            }

            return 0;
        }

        /// <summary>
        /// Counts the same way for the selection: when the separator is among the selected rows, it
        /// is subtracted.
        /// </summary>
        public int GetSelectedItemsCount()
        {
            if (listBox.HasItems)
            {
                if (!listBox.SelectedItems.Contains(RepositoryMatchSeparator))
                    return listBox.SelectedItems.Count;

                // The separator is included, so not counting that
                return listBox.SelectedItems.Count - 1;
            }

            return 0;
        }

        /// <summary>
        /// Static, so the entry is visible to every selector. It is time-stamped now, then the
        /// history is sorted and pruned to its cap.
        /// </summary>
        public static void AddToHistory(WorkItemSummary workItem)
        {
            selectionHistory.Add(workItem);
        }

        public static void AddToHistory(List<WorkItemSummary> workItems)
        {
            selectionHistory.Add(workItems);
        }

        /// <summary>
        /// WorkItemType stays null, which WorkerRun and GetMergedResults treat the same as "Any".
        /// </summary>
        public void Search(string text)
        {
            Search(text, true, false);
        }

        /// <summary>
        /// Cancels the previous run first, so a slower earlier query cannot overwrite newer
        /// results. The progress viewer reports on the status bar for this control.
        /// </summary>
        public void Search(string text, bool currentUserOnly, bool includeResolved)
        {
            CancelSearch();
            SearchParameters p = new SearchParameters(text, currentUserOnly, includeResolved);
            IProgressViewer pv = new VsStatusbarProgressViewer(this, WorkItemUIResources.WorkItemSelectionDialog_SEARCH_WORK_ITEMS);
            searchRunner = new OperationRunner<SearchParameters, List<WorkItemSummary>>(pv);
            searchRunner.Schedule(500, WorkerRun, p, WorkerCompleted);
        }

        public void Search(string text, bool currentUserOnly, bool includeResolved, UIItemDTO selectedType)
        {
            CancelSearch();
            // A missing type becomes "Any", which turns off the type filter in WorkerRun and
            // GetMergedResults.
            var type = selectedType != null ? selectedType.Id : "Any";
            SearchParameters p = new SearchParameters(text, currentUserOnly, includeResolved, type);
            IProgressViewer pv = new VsStatusbarProgressViewer(this, WorkItemUIResources.WorkItemSelectionDialog_SEARCH_WORK_ITEMS);
            searchRunner = new OperationRunner<SearchParameters, List<WorkItemSummary>>(pv);
            searchRunner.Schedule(500, WorkerRun, p, WorkerCompleted);
        }

        /// <summary>
        /// An exception from cancelling is traced as a warning and swallowed, so Search still
        /// schedules the new run.
        /// </summary>
        public void CancelSearch()
        {
            if (searchRunner != null)
            {
                try
                {
                    searchRunner.Cancel();
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Cancelling search operation");
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, ex.Message);
                }
            }
        }

        /// <summary>
        /// Defaults are empty text, current user only and resolved items excluded. Only the
        /// four-argument constructor sets WorkItemType; otherwise it stays null.
        /// </summary>
        private class SearchParameters
        {
            public String Text { get; set; }

            public bool CurrentUserOnly { get; set; }

            public bool IncludeResolved { get; set; }

            public String WorkItemType { get; set; }

            public SearchParameters() : this(string.Empty){ }

            public SearchParameters(String text) : this(text, true, false){}

            public SearchParameters(String text, bool currentUserOnly, bool includeResolved)
            {
                Text = text;
                CurrentUserOnly = currentUserOnly;
                IncludeResolved = includeResolved;
            }

            public SearchParameters(String text, bool currentUserOnly, bool includeResolved, String workitemType)
            {
                Text = text;
                CurrentUserOnly = currentUserOnly;
                IncludeResolved = includeResolved;
                WorkItemType = workitemType;
            }
        }

        /// <summary>
        /// Runs through the OperationRunner and returns the summaries that WorkerCompleted
        /// receives. Empty text returns an empty list before the monitor is started or the server
        /// is queried.
        /// </summary>
        private List<WorkItemSummary> WorkerRun(SearchParameters searchParameters, IProgressMonitor monitor)
        {
            if (string.IsNullOrEmpty(searchParameters.Text))
            {
                return new List<WorkItemSummary>();
            }

            string workItemTypeParam;

            // Becomes false only when a specific type id is requested, which turns on the per-row
            // type check below.
            bool isAnyWorkItemTypeAllowed = true; /* default done for code readability */

            if (string.IsNullOrEmpty(searchParameters.WorkItemType))
            {
                workItemTypeParam = "Any";
            }
            else
            {
                workItemTypeParam = searchParameters.WorkItemType;
            }

            if (!workItemTypeParam.Equals("Any"))
            {
                isAnyWorkItemTypeAllowed = false;
            }

            // The monitor is sized at 1000 units: 500 for the query, and the rest is shared among
            // the icon lookups through sub-monitors.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemSelectionDialog_SEARCH_WORK_ITEMS, 1000);

            try
            {
                // Returns no results, rather than throwing, when there is no repository, it is not
                // logged in, or no project area is set. The finally block still calls Done.
                if (repository == null || repository.State != TeamRepositoryState.STATE_LOGGED_IN || projectArea == null)
                {
                    return new List<WorkItemSummary>();
                }

                IQueryClient queryClient = QueryClient.DefaultInstance;

                // The type is not passed to the query, so the server returns matches of every
                // type, from index 0 up to MAX_RESULTS.
                WorkItemSummaryPage page = queryClient.GetResults(START_INDEX, MAX_RESULTS, searchParameters.Text, projectArea, searchParameters.CurrentUserOnly, searchParameters.IncludeResolved, monitor);
                monitor.Worked(500);
                ProgressMonitorUtil.CheckCancel(monitor);

                WorkItemSummaryDTO[] summaryArr = page.WorkItemSummaryDTOs;

                List<WorkItemSummary> summaryList = new List<WorkItemSummary>();

                if (summaryArr != null && summaryArr.Length > 0)
                {
                    // Integer division spreads the remaining progress over the rows: 40 results
                    // give 2 units to each icon sub-monitor, and 100 results give 1.
                    int work_chunk_to_process_url = MAX_RESULTS / summaryArr.Length;

                    for (int i = 0; i < summaryArr.Length; i++)
                    {
                        WorkItemSummary idSummary = new WorkItemSummary();

                        idSummary.ItemId = summaryArr[i].WorkItemItemId;
                        idSummary.ProjectArea = projectArea;
                        idSummary.Id = summaryArr[i].Id;
                        idSummary.Summary = summaryArr[i].Summary;
                        idSummary.OwnerItemId = summaryArr[i].OwnerItemId;

                        // The type icon is fetched before the type filter, so rows that are
                        // dropped still cost one lookup.
                        Uri workItemTypeUri =
                            ImageLocationFetcher.GetImageLocation(summaryArr[i].TypeIconURL, repository,
                                                                  new SubProgressMonitor(monitor, work_chunk_to_process_url));
                        idSummary.Type = new WorkItemType(summaryArr[i].Type2, summaryArr[i].TypeName, workItemTypeUri, projectArea);
                        // Checking cancellation after each icon fetch lets a cancelled run stop
                        // between server calls, not only after the whole loop.
                        ProgressMonitorUtil.CheckCancel(monitor);

                        //We have to do this, because of how the query works (We can't specify a type and use wildcards in the summary):
                        if (!isAnyWorkItemTypeAllowed && !workItemTypeParam.Equals(summaryArr[i].Type2))
                        {
                            ProgressMonitorUtil.CheckCancel(monitor);
                            continue;
                        }

                        Uri stateUri = ImageLocationFetcher.GetImageLocation(summaryArr[i].StateIconURL, repository,
                                                                             new SubProgressMonitor(monitor, work_chunk_to_process_url));
                        idSummary.State = new State(summaryArr[i].State, summaryArr[i].StateName, stateUri, projectArea);
                        ProgressMonitorUtil.CheckCancel(monitor);

                        Uri resolutionUri = ImageLocationFetcher.GetImageLocation(summaryArr[i].ResolutionIconURL, repository,
                                                                                  new SubProgressMonitor(monitor, work_chunk_to_process_url));
                        idSummary.Resolution = new com.ibm.team.workitem.ui.explorer.attributes.Resolution(summaryArr[i].Resolution, summaryArr[i].ResolutionName, resolutionUri, projectArea);
                        ProgressMonitorUtil.CheckCancel(monitor);

                        // Only rows that passed the type filter get here, fully populated with
                        // type, state and resolution.
                        summaryList.Add(idSummary);
                    }

                }
                return summaryList;
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions thrown by
                // CheckCancel.
                monitor.Done();
            }
        }

        /// <summary>
        /// Receives the outcome of WorkerRun. With non-empty text, a cancelled or failed run leaves
        /// the list empty, because GetMergedResults then adds neither results nor history. With
        /// empty text, it shows the filtered history.
        /// </summary>
        private void WorkerCompleted(SearchParameters searchParameters, List<WorkItemSummary> returnVal, bool isCanceled, Exception error)
        {
            try
            {
                if (isCanceled)
                {
                    listBox.DataContext = GetMergedResults(searchParameters, null);
                    // SearchCompleted is raised on the cancelled, failed and successful paths, so
                    // listeners can always react once the list is updated.
                    RaiseSearchCompletedEvent();
                    return;

                }

                if (error != null)
                {
                    listBox.DataContext = GetMergedResults(searchParameters, null);
                    RaiseSearchCompletedEvent();
                    return;

                }

                listBox.DataContext = GetMergedResults(searchParameters, returnVal);
                RaiseSearchCompletedEvent();
            }
            catch (Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "WorkItemSelector::WorkerCompleted: error " + e);
            }
        }

        private void RaiseSearchCompletedEvent()
        {
            SearchCompleted?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Builds the list to display. With search results, it splits them into history matches and
        /// other hits. With empty text and no results, it lists the filtered history instead.
        /// Reading the history also pulls fresh entries from WIHistoryManager for the current
        /// repository.
        /// </summary>
        private ObservableCollection<WorkItemSummary> GetMergedResults(SearchParameters searchParameters, List<WorkItemSummary> searchResults)
        {
            bool includeRecentItems = false;
            List<WorkItemSummary> recentItems = new List<WorkItemSummary>();
            if (repository != null)
            {
                recentItems = selectionHistory.GetWorkItems(repository.ConnectionInfo.RepositoryURI);
            }
            // Empty text lists the history, so opening the selector shows recent picks before
            // anything is typed.
            if (string.IsNullOrEmpty(searchParameters.Text))
            {
                includeRecentItems = true;
            }

            List<WorkItemSummary> inSelectedRepo = new List<WorkItemSummary>();
            List<WorkItemSummary> notInSelectedRepo = new List<WorkItemSummary>();

            // When results exist, only the results are shown; history entries that were not
            // returned by the query are not added.
            if (searchResults != null && searchResults.Count > 0)
            {
                includeRecentItems = true;
                foreach (WorkItemSummary workItem in searchResults)
                {
                    // A result already in the history goes into the first group, and its stored
                    // copy is replaced with the freshly fetched summary.
                    if (recentItems.Contains(workItem))
                    {
                        selectionHistory.UpdateWorkItem(workItem);
                        inSelectedRepo.Add(workItem);
                    }
                    else
                    {
                        notInSelectedRepo.Add(workItem);
                    }
                }
            }
            else if (includeRecentItems)
            {
                // Lists history entries only. Each one must match the current project area, the
                // resolved setting, the type and, when CurrentUserOnly is set, the owner.
                foreach (WorkItemSummary workItem in recentItems)
                {
                    bool includeInList = true;
                    // The project area check applies only when both sides are known; entries
                    // without a project area are kept.
                    if (projectArea != null && workItem.ProjectArea != null)
                    {
                        var comparer = new ProjectAreaComparer();
                        if (!comparer.Equals(workItem.ProjectArea, projectArea))
                        {
                            includeInList = false;
                        }
                    }

                    if (!searchParameters.IncludeResolved)
                    {
                        if (includeInList)
                        {
                            // An entry in a closed state group, or with any resolution set, is
                            // hidden unless resolved items are requested.
                            if (workItem.State != null && workItem.State.StateGroup > 0 && workItem.State.StateGroup.Equals(WorkFlowInfo.CLOSED_STATES))
                            {
                                includeInList = false;
                            }
                            else if (workItem.Resolution != null && workItem.Resolution.Identifier != null)
                            {
                                includeInList = false;
                            }
                        }
                    }

                    // If reading the entry's type throws, the failure is traced and the inclusion
                    // already decided for the entry stands.
                    try
                    {
                        if (searchParameters.WorkItemType != null && !searchParameters.WorkItemType.Equals("Any") && !searchParameters.WorkItemType.Equals(workItem.Type.Identifier))
                        {
                            includeInList = false;
                        }
                    }
                    catch (Exception e)
                    {
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "WorkItemSelector::GetMergedResults" + e);
                    }

                    if (includeInList && repository != null)
                    {
                        // The current contributor is looked up for each entry that is still
                        // included.
                        Contributor currentContributor = TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(repository);

                        bool isCurrentUser = currentContributor.ItemId.Equals(workItem.OwnerItemId);

                        // Runs only for entries still included, so it can overwrite the flag: an
                        // entry owned by someone else is dropped only when CurrentUserOnly is set.
                        includeInList = !searchParameters.CurrentUserOnly || isCurrentUser;


                    }

                    if (includeInList)
                    {
                        inSelectedRepo.Add(workItem);
                    }
                }
            }

            // The merged order is the first group, then the separator, then the second group. For
            // example, 2 history matches and 3 other hits give 6 rows with the separator at index
            // 2. A single group gets no separator.
            ObservableCollection<WorkItemSummary> mergedList = new ObservableCollection<WorkItemSummary>();


            if (inSelectedRepo.Count > 0)
            {
                foreach (WorkItemSummary id in inSelectedRepo)
                {
                    mergedList.Add(id);
                }
            }

            if (notInSelectedRepo.Count > 0)
            {
                if (inSelectedRepo.Count > 0)
                {
                    mergedList.Add(RepositoryMatchSeparator);
                }

                foreach (WorkItemSummary id in notInSelectedRepo)
                {
                    mergedList.Add(id);
                }
            }

            return mergedList;
        }

        /// <summary>
        /// Forwards the list box's own sender and arguments to subscribers.
        /// </summary>
        private void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SearchResultSelectionChanged?.Invoke(sender, e);
        }


        #region Inner Classes
        /// <summary>
        /// Keeps recent picks as entries time-stamped when added, sorted ascending by that time, so
        /// the oldest entries sit at the start of the list.
        /// </summary>
        private class SelectionHistory
        {
            private readonly int maxEntriesToDisplay;
            private readonly List<Entry> history;

            public SelectionHistory(int maxEntriesToDisplay)
            {
                this.maxEntriesToDisplay = maxEntriesToDisplay;
                history = new List<Entry>();
            }

            #region Add Methods
            /// <summary>
            /// Entries are equal when their ItemIds match. A duplicate keeps its stored summary and
            /// takes the newer of the two timestamps. Sorting and pruning are left to the caller.
            /// </summary>
            private void Add(Entry addition)
            {

                if (history.Contains(addition))
                {
                    int index = history.IndexOf(addition);
                    Entry removed = history[index];

                    // Advances the stored time only when it is earlier than the new one, so
                    // re-adding never makes an entry older.
                    if (removed.TimeLastAccessed.CompareTo(addition.TimeLastAccessed) == -1)
                    {
                        removed.TimeLastAccessed = addition.TimeLastAccessed;
                    }
                }
                else
                {

                    history.Add(addition);
                }

            }

            private void Sort()
            {
                EntryComparer comparer = new EntryComparer();
                history.Sort(comparer);
            }

            private void Prune()
            {
                if (history.Count > maxEntriesToDisplay)
                {
                    int toRemove = history.Count - maxEntriesToDisplay;
                    // Removes the oldest entries past the limit from the start of the sorted list.
                    history.RemoveRange(0, toRemove);
                }
            }

            /// <summary>
            /// Copies WIHistoryManager entries for the given repository URI into the history as
            /// entries stamped now. At most maxEntriesToDisplay are added per call, and merged
            /// duplicates count toward that limit. No Sort or Prune follows here.
            /// </summary>
            private void GetWorkItemHistoryEntries(string repositoryUrl)
            {
                List<WorkItemHistoryWrapper> recentWorkItems = WIHistoryManager.DefaultInstance.GetHistoryEntries();
                int added = 0;
                string workItemRepositoryUrl;
                foreach (WorkItemHistoryWrapper item in recentWorkItems)
                {
                    WorkItemSummary summary = new WorkItemSummary();

                    summary.ItemId = item.ItemId;
                    summary.Id = item.Id;
                    summary.OwnerItemId = item.OwnerItemId;
                    summary.ProjectArea = item.ProjectArea;
                    summary.Resolution = item.Resolution;
                    summary.State = item.State;
                    summary.Summary = item.Summary;
                    summary.Type = item.Type;
                    summary.OwnerItemId = item.OwnerItemId;
                    workItemRepositoryUrl = null;
                    // Entries without a project area or repository get a null URI and are never
                    // added.
                    if (item.ProjectArea != null && item.ProjectArea.Parent != null)
                    {
                        workItemRepositoryUrl = item.ProjectArea.Parent.ConnectionInfo.RepositoryURI;
                    }

                    if (added < maxEntriesToDisplay && workItemRepositoryUrl != null && workItemRepositoryUrl.Equals(repositoryUrl))
                    {
                        Add(new Entry(summary));
                        added++;
                    }
                }
            }
            #endregion

            /// <summary>
            /// After the add, sorting puts the newest entry last. Pruning then trims from the
            /// front, so with a cap of 20, a 21st entry drops the oldest one.
            /// </summary>
            public void Add(WorkItemSummary workItem)
            {
                Add(new Entry(workItem));
                Sort();
                Prune();
            }

            /// <summary>
            /// Each entry gets its own DateTime.Now stamp in loop order. The list is sorted and
            /// pruned once, after the whole batch.
            /// </summary>
            public void Add(List<WorkItemSummary> workItems)
            {
                foreach (WorkItemSummary workItem in workItems)
                {
                    Add(new Entry(workItem));
                }

                Sort();
                Prune();
            }

            /// <summary>
            /// Swaps in the new summary for the first entry with the same ItemId and keeps that
            /// entry's timestamp. It does nothing when no entry matches.
            /// </summary>
            public void UpdateWorkItem(WorkItemSummary workItem)
            {
                foreach (Entry currEntry in history)
                {
                    if (currEntry.WorkItem.ItemId.Equals(workItem.ItemId))
                    {
                        currEntry.WorkItem = workItem;
                        break;

                    }
                }
            }

            /// <summary>
            /// Returns the summaries of all entries in the list's current order, whatever
            /// repository they came from.
            /// </summary>
            public List<WorkItemSummary> GetWorkItems()
            {
                List<WorkItemSummary> workItems = new List<WorkItemSummary>();

                foreach (Entry entry in history)
                {
                    workItems.Add(entry.WorkItem);
                }

                return workItems;
            }

            /// <summary>
            /// Returns null, not an empty list, for a null or empty URI. Otherwise it merges the
            /// repository's history-manager entries first, then returns every entry in the list,
            /// including entries added from other repositories.
            /// </summary>
            public List<WorkItemSummary> GetWorkItems(string repositoryURL)
            {
                List<WorkItemSummary> workItems = new List<WorkItemSummary>();

                if (string.IsNullOrEmpty(repositoryURL))
                {
                    return null;
                }
                GetWorkItemHistoryEntries(repositoryURL);

                foreach (Entry entry in history)
                {
                    workItems.Add(entry.WorkItem);
                }
                return workItems;
            }

            /// <summary>
            /// Pairs a summary with the time it was last added. Equality compares only the work
            /// item's ItemId, which is what Contains and IndexOf in Add rely on.
            /// </summary>
            private class Entry
            {
                public Entry(WorkItemSummary workItem) : this(workItem, DateTime.Now){}

                public Entry(WorkItemSummary workItem, DateTime timeLastAccessed)
                {
                    WorkItem = workItem;
                    TimeLastAccessed = timeLastAccessed;
                }

                public WorkItemSummary WorkItem { get; set; }

                //We use this parameter to sort the items
                public DateTime TimeLastAccessed { get; set; }

                public override bool Equals(Object obj)
                {
                    if (ReferenceEquals(null, obj))
                    {
                        return false;
                    }
                    else if (ReferenceEquals(this, obj))
                    {
                        return true;
                    }
                    else if (obj is Entry entry)
                    {
                        return WorkItem.ItemId.Equals(entry.WorkItem.ItemId);
                    }
                    return false;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            private class EntryComparer : IComparer<Entry>
            {
                #region IComparer Members

                /// <summary>
                /// Null entries sort first, then entries sort by ascending time, which is what lets
                /// Prune treat the front of the list as the oldest.
                /// </summary>
                public int Compare(Entry x, Entry y)
                {
                    if (x == null && y == null)
                    {
                        return 0;
                    }
                    if (x == null)
                    {
                        return -1;
                    }
                    if (y == null)
                    {
                        return 1;
                    }

                    return x.TimeLastAccessed.CompareTo(y.TimeLastAccessed);
                }

                #endregion
            }
        }
        #endregion
    }
}
