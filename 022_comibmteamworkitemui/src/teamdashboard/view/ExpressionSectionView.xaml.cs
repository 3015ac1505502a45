using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.wrappers;
using System.Windows.Input;

namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    using com.ibm.team.workitem.ui.editors.utils;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using resources;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.workitem.common.wrapper;
    using com.ibm.team.foundation.core.wrappers;
    using com.ibm.team.foundation.ui.usercontrols;
    using com.ibm.team.foundation.ui.registry;

    public partial class ExpressionSectionView : UserControl, IExpanderEmbeddedControl
    {
        #region Private attributes

        /// <summary>
        /// Null means neither page has been shown yet.
        /// </summary>
        private bool? showingInitialPage;
        private OperationRunner<List<ProjectAreaWorkingCopy>, List<ResultSetDTO>> runner;
        private ObservableCollection<WorkitemDisplayTreeItem> workitemsList;
        /// <summary>
        /// Null until the expander sets it. SetBusy is silent until then.
        /// </summary>
        private DynamicContentExpanderItem.SetEmbeddedControlStatus StatusChangeDelegate = null;
        /// <summary>
        /// While true, the next tree update or collapse starts groups collapsed instead of
        /// restoring remembered state.
        /// </summary>
        bool isCollapseAll = false;
        #endregion


        #region constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExpressionSectionView(ExpressionSectionDataModel dataModel, string subTitle, string sectionType)
        {
            // DataModel is set before InitializeEvents, which subscribes to its refresh event.
            DataModel = dataModel;
            // Needed because all of the stuff in the GUI expects this
            this.InitializeComponent();
            workitemsList = new ObservableCollection<WorkitemDisplayTreeItem>();
            this.PreferenceTitleId = sectionType;
            this.DataContext = workitemsList;
            tblock_projectArea.Text = subTitle;
            runner = new OperationRunner<List<ProjectAreaWorkingCopy>, List<ResultSetDTO>>(
                new VsStatusbarProgressViewer(this, WorkItemUIResources.TeamDashboard_RetrievingDataProgressMessage));

            // These handlers are attached to the shared mediator instance.
            InitializeEvents();
        }

        #endregion

        #region Subscription methods

        /// <summary>
        /// Subscribe to different events
        /// </summary>
        private void InitializeEvents()
        {
            // subscribe to projectarea selection events changed when not configured
            TeamDashboardEventMediator.Instance.ProjectAreaforUnconfiguredSectionChanged += OnProjectAreaforUnconfiguredSectionSelectionChange;
            TeamDashboardEventMediator.Instance.TeamDashboardProjectAreaStatusChanged += OnTeamDashboardProjectAreaStatusChanged;
            DataModel.InitiateViewRefreshEventNow += OnInitiateViewRefreshEventNow;
        }


        delegate void RefreshView();

        private void OnInitiateViewRefreshEventNow(object sender, EventArgs e)
        {
            RefreshView refreshview = () =>
                {
                    Refresh();
                };
            // Refresh touches controls, so it is queued on this view's dispatcher. The handler
            // returns without waiting for it.
            this.Dispatcher.BeginInvoke(refreshview, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Executed by Project area selection event to fetch new list of work items.
        /// </summary>
        private void OnProjectAreaforUnconfiguredSectionSelectionChange(object sender, TeamDashboardProjectAreaSelectionChangedEventArgs args)
        {
            // The shared project-area selection is adopted only by a section with no selection of
            // its own. Sections that are already configured ignore the event.
            if (0 >= DataModel.SelectedprojectAreas.Count)
            {
                DataModel.UpdateSelectedProjectAreas(args.ProjectAreas);
                // true rewrites the stored project-area children, so the adopted selection is
                // saved.
                UpdatePreference(true);
            }

        }

        /// <summary>
        /// Executed when prject area status changed event triggered.
        /// </summary>
        private void OnTeamDashboardProjectAreaStatusChanged(object sender, EventArgs e)
        {
            // if old preferences of teamdashboard is present then consider those selections otherwise get selections from sections own preferences
            if (TeamDashboardProjectAreaPreference.Instance.HasOldPreference && !DataModel.IsOldPreferenceConsidered)
            {
                // Selections from the older dashboard preferences are used only while the model
                // has not yet considered them. Otherwise the section reloads from its own
                // preferences.
                ProjectAreaWorkingCopy projectAreaInfo = TeamDashboardProjectAreaPreference.Instance.GetprojectAreasInfoFromDefaultPreferencecs();
                if (projectAreaInfo != null)
                {
                    DataModel.UpdateSelectedProjectAreas(new List<ProjectAreaWorkingCopy>() { projectAreaInfo });
                }

            }
            else
                DataModel.UpdateSelectedProjectAreasfromPreferences(true);
        }

        /// <summary>
        /// Executed when workitem in the treeview is double clicked.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks that do not land inside a tree item, such as on empty space, are
            // ignored.
            TreeViewItem currentTreeViewItem = CustomTreeView.FindParentTreeViewItem(e.OriginalSource as DependencyObject);
            if (currentTreeViewItem == null)
            {
                // Not on an item
                return;
            }
            if (sender is TreeView)
            {
                // The selection is used because the first click of a double-click has already
                // selected the item.
                object selectedItem = (sender as TreeView).SelectedItem;
                if (selectedItem is WorkitemDisplayTreeItem)
                {
                    WorkitemDisplayTreeItem node = selectedItem as WorkitemDisplayTreeItem;
                    WorkItemDisplayWrapper dataNode = node.Handle as WorkItemDisplayWrapper;
                    if (dataNode != null)
                    {
                        // The item is opened in the repository its wrapper came from, looked up by
                        // URL.
                        ITeamRepository repo = com.ibm.team.repository.client.internalimpl.TeamRepositoryClient.DefaultInstance.GetTeamRepository(dataNode.RepositoryURL);
                        WorkItemEditorProviderUtil.OpenWorkIteminEditor(null, repo, dataNode.WorkItemItemID);
                    }
                }
            }
        }

        /// <summary>
        /// Executes before context menu open in treeview.
        /// </summary>
        private void workitemtree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is TreeView)
            {
                object selectedItem = (sender as TreeView).SelectedItem;
                TreeViewItem currentTreeViewItem = GetTreeItem(e.OriginalSource as DependencyObject);
                if (selectedItem is WorkitemDisplayTreeItem && currentTreeViewItem != null)
                {
                    WorkitemDisplayTreeItem node = selectedItem as WorkitemDisplayTreeItem;
                    WorkItemDisplayWrapper dataNode = node.Handle as WorkItemDisplayWrapper;
                    if (dataNode != null)
                    {
                        // The menu is created once per tree item and then reused. It is opened,
                        // and items from the current selection are contributed to it each time.
                        if (currentTreeViewItem.ContextMenu == null)
                        {
                            currentTreeViewItem.ContextMenu = new ContextMenu();
                        }
                        currentTreeViewItem.ContextMenu.IsOpen = true;
                        Selection selection = Selection.CreateFromSingle(this, dataNode);
                        ContextMenuHelper.ContributeItemsToContextMenu(selection, currentTreeViewItem.ContextMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Selecting treeviewitem on right click.
        /// </summary>
        private void workitemtree_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem currentTreeViewItem = GetTreeItem(e.OriginalSource as DependencyObject);
            if (currentTreeViewItem != null)
            {
                // WPF does not select a tree item on right-click. Selecting it here makes
                // SelectedItem in ContextMenuOpening match the item under the mouse.
                currentTreeViewItem.IsSelected = true;
            }
        }

        #endregion

        #region Private methods


        /// <summary>
        /// Fetch ResultSetDTO for Query, data Fetching thread
        /// </summary>
        private void RefreshData()
        {
            // A pending or running fetch is cancelled first, so at most one fetch runs for the
            // section at a time.
            if (runner.CanCancel)
            {
                runner.Cancel();
            }
            runner.Run(
                new OperationRunner<List<ProjectAreaWorkingCopy>, List<ResultSetDTO>>.RunWithProgress(FetchResult),
                DataModel.SelectedprojectAreas,
                new OperationRunner<List<ProjectAreaWorkingCopy>, List<ResultSetDTO>>.RunCompleted(UpdateView)
            );
        }

        /// <summary>
        /// Reschedule the Fetch ResultSetDTO for Query, data Fetching thread
        /// </summary>
        private void ScheduleNextRefresh()
        {
            // Any pending run is replaced, so only one timer is armed per section.
            if (runner.CanCancel)
            {
                runner.Cancel();
            }
            // The interval is stored in minutes and the timer takes milliseconds. For example, 5
            // minutes gives 5 * 60 * 1000 = 300000. The product is an int, so intervals above
            // about 35791 minutes overflow.
            int nextRefreshTime = DataModel.RefreshInterval * 60 * 1000;
            runner.Schedule(nextRefreshTime,
                new OperationRunner<List<ProjectAreaWorkingCopy>, List<ResultSetDTO>>.RunWithProgress(FetchResult),
                DataModel.SelectedprojectAreas,
                new OperationRunner<List<ProjectAreaWorkingCopy>, List<ResultSetDTO>>.RunCompleted(UpdateView)
            );
        }

        /// <summary>
        /// Fetches the ResultSetDTO for Query. This call is penditwoed for a running thred..
        /// It also sets status as busy and restshe the status to NOT BUSY
        /// </summary>
        /// <param name="projectAreas">ProjectareaDTO and repo.</param>
        /// <param name="monitor">progrssmonitor.</param>
        /// <returns>list of resultsetDTO.</returns>
        private List<ResultSetDTO> FetchResult(List<ProjectAreaWorkingCopy> projectAreas, IProgressMonitor monitor)
        {
            // the monitor is exclusively for expander item. Hence giving work 10 only.
            monitor = new SubProgressMonitor(monitor, 10);
            // Busy is set inside the fetch callback and cleared in UpdateView on every path.
            SetBusy(true);
            List<ResultSetDTO> resultsForAllProjectAreas = new List<ResultSetDTO>();
            // One query runs per selected project area, and results are added in the same order.
            // An empty selection yields an empty list, which UpdateView shows as the no-results
            // page.
            foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
            {
                RTCTrace.Msg(TraceLevel.Verbose, "Fetching results of " + projectArea.DisplayName + " for " + PreferenceTitleId);
                ResultSetDTO result = DataModel.RunQuery(projectArea, monitor);
                resultsForAllProjectAreas.Add(result);
            }
            return resultsForAllProjectAreas;
        }

        /// <summary>
        /// Updates the View with ResultSetDTO for Query. This call is penditwoed for a running _uiThread
        /// </summary>
        /// <param name="input">ProjectAreaDTO and repo</param>
        /// <param name="results">fetched list of resultsetDTO</param>
        /// <param name="isCancelled">cancellation status</param>
        /// <param name="error">is error</param>
        private void UpdateView(List<ProjectAreaWorkingCopy> input, List<ResultSetDTO> results, bool isCancelled, Exception error)
        {
            // Every exit from this method clears the busy state and schedules the next refresh.
            // This keeps the timer going after a cancel, an empty result or a full update.
            if (isCancelled)
            {
                SetBusy(false);
                ScheduleNextRefresh();
                RTCTrace.Msg(TraceLevel.Verbose, "Update View cancelled for " + PreferenceTitleId);
                return;
            }
            if (results == null || 0 >= results.Count)
            {
                SetBusy(false);
                ShowNoResultsPage();
                ScheduleNextRefresh();
                RTCTrace.Msg(TraceLevel.Verbose, "Update View has no results for " + PreferenceTitleId);
                return;
            }
            // Collapsed group names must be read before the list is cleared. Clearing removes the
            // containers that hold the expansion state.
            List<string> collapsedNode = new List<string>();
            collapsedNode.AddRange(RememberCollapsedNodes());
            // Clear tree items
            workitemsList.Clear();
            List<WorkitemDisplayTreeItem> trees = DataModel.CreateTrees(results, input);
            if (trees == null || 0 >= trees.Count)
            {
                SetBusy(false);
                ShowNoResultsPage();
                ScheduleNextRefresh();
                RTCTrace.Msg(TraceLevel.Verbose, "Update View has no tree items for " + PreferenceTitleId);
                return;
            }
            foreach (WorkitemDisplayTreeItem item in trees)
            {
                workitemsList.Add(item);
            }
            foreach (WorkitemDisplayTreeItem item in trees)
            {
                // A container may not exist yet for an item that was just added. Such items are
                // skipped and keep their default expansion.
                TreeViewItem tvItem = workitemtree.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (null != tvItem)
                {
                    // isCollapseAll is reset after the first container it collapses. Only that
                    // first group starts collapsed, and the rest follow the remembered state.
                    if (isCollapseAll)
                    {
                        tvItem.IsExpanded = false;
                        isCollapseAll = false;
                    }
                    else
                        tvItem.IsExpanded = !collapsedNode.Contains(item.Name);
                }
            }
            SetBusy(false);
            ScheduleNextRefresh();
        }

        /// <summary>
        /// Sets the status to BUSY/NOT BUSY
        /// </summary>
        /// <param name="isBusy">status flag</param>
        private void SetBusy(bool isBusy)
        {
            if (null != StatusChangeDelegate)
            {
                StatusChangeDelegate(isBusy);
            }
        }

        /// <summary>
        /// Remembers the collapsed node on expander expansion
        /// </summary>
        private List<string> RememberCollapsedNodes()
        {
            ObservableCollection<WorkitemDisplayTreeItem> tnodes = workitemsList;
            List<string> collapsedNode = new List<string>();
            foreach (TreeItem tnode in tnodes)
            {
                if (null != tnode)
                {
                    WorkitemDisplayTreeItem item = tnode as WorkitemDisplayTreeItem;
                    TreeViewItem tvItem = workitemtree.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                    if (null != tvItem && !tvItem.IsExpanded)
                    {
                        collapsedNode.Add(item.Name);
                    }
                }
            }
            return collapsedNode;
        }
        /// <summary>
        /// Collapse all the nodes on label toggle.
        /// </summary>
        private void CollapsedNodes()
        {
            ObservableCollection<WorkitemDisplayTreeItem> tnodes = workitemsList;
            foreach (TreeItem tnode in tnodes)
            {
                if (null != tnode)
                {
                    WorkitemDisplayTreeItem item = tnode as WorkitemDisplayTreeItem;
                    TreeViewItem tvItem = workitemtree.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                    if (null != tvItem)
                    {
                        tvItem.IsExpanded = false;

                    }
                }
            }
        }

        /// <summary>
        /// Expand all the nodes on label toggle.
        /// </summary>
        private void ExpandNodes()
        {
            ObservableCollection<WorkitemDisplayTreeItem> tnodes = workitemsList;
            foreach (TreeItem tnode in tnodes)
            {
                if (null != tnode)
                {
                    WorkitemDisplayTreeItem item = tnode as WorkitemDisplayTreeItem;
                    TreeViewItem tvItem = workitemtree.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                    if (null != tvItem)
                    {
                        tvItem.IsExpanded = true;
                    }
                }
            }
        }
        /// <summary>
        /// To show initial page to configure project areas
        /// </summary>
        private void ShowInitialPage()
        {
            // A null state counts as not showing, so the first call always switches to the initial
            // page.
            if (!this.showingInitialPage ?? true)
            {
                this.Content = InitialPage;
                this.showingInitialPage = true;
            }
        }

        /// <summary>
        /// To decide whether to show result page or initial page.
        /// </summary>
        private bool CanShowResultPage()
        {
            if (!DataModel.HasProjectAreasSelected)
            {
                ChangeMessageOnInitialPage(true, false);
                ShowInitialPage();
                return false;
            }
            else if (!DataModel.HasprojectAreasInitialized)
            {
                ChangeMessageOnInitialPage(false, true);
                ShowInitialPage();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Show result page.
        /// </summary>
        private void ShowResultPage()
        {
            // A null state counts as showing the initial page, so the first call always installs
            // the result grid.
            if (this.showingInitialPage ?? true)
            {
                this.Content = ResultGrid;
                this.showingInitialPage = false;
            }
        }

        /// <summary>
        /// Shows no results message on initialpage
        /// </summary>
        private void ShowNoResultsPage()
        {
            // Both flags false selects the no-results message on the initial page.
            ChangeMessageOnInitialPage(false, false);
            ShowInitialPage();
        }

        /// <summary>
        /// Changes message on initial page.
        /// </summary>
        private void ChangeMessageOnInitialPage(bool noProjectAreas, bool repositoryNotLoggedIn)
        {
            InitialPageForMissingProjectArea initialPage = InitialPage as InitialPageForMissingProjectArea;
            if (initialPage != null)
            {
                initialPage.ChangeVisibility(noProjectAreas, repositoryNotLoggedIn);
            }
        }

        /// <summary>
        /// The DataModel is associated with this view.
        /// </summary>
        public ExpressionSectionDataModel DataModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets control/view to be shown when no project area is selected.
        /// </summary>
        public UserControl InitialPage
        {
            get;
            set;
        }


        /// <summary>
        /// The title of the master/detail view
        /// </summary>
        public string PreferenceTitleId
        {
            get;
            private set;
        }

        /// <summary>
        /// Whether it is showing initial page or result page.
        /// </summary>
        public bool IsShowingInitialPage
        {
            // Before either page has been shown, this reports false.
            get { return this.showingInitialPage ?? false; }
        }

        /// <summary>
        /// Get hold of expanderItem.
        /// </summary>
        public AbstractExpanderItem ParentExpanderItem { get; set; }

        /// <summary>
        /// Finds the tree view item that contains the given element.
        /// </summary>
        /// <returns></returns>
        private static TreeViewItem GetTreeItem(DependencyObject item)
        {
            // Walks up the visual parents from the clicked element. It returns null when no
            // enclosing TreeViewItem is found.
            while (item != null && !(item is TreeViewItem))
                item = VisualTreeHelper.GetParent(item);
            return item as TreeViewItem;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Fetches the data for showing.
        /// </summary>
        public void LoadData()
        {
            // The first group of the first load starts collapsed.
            isCollapseAll = true;
            DataModel.UpdateSelectedProjectAreasfromPreferences(false);
            Refresh();
            // If Refresh left the initial page showing and a shared selection exists, the model
            // adopts that selection. Refresh is not called again here.
            if (this.showingInitialPage == true && TeamDashboardProjectAreaPreference.Instance.IsCommonSelectionConfigured)
            {
                List<ProjectAreaWorkingCopy> _projectAreas = TeamDashboardProjectAreaPreference.Instance.GetSelectedProjectAreas();
                DataModel.UpdateSelectedProjectAreas(_projectAreas);
            }
        }

        /// <summary>
        /// Refreshes the data from the database.
        /// </summary>
        public void Refresh()
        {
            // The result page and fetch are used only when project areas are selected and
            // initialized. Otherwise the initial page shows the matching message.
            if (CanShowResultPage())
            {
                ShowResultPage();
                RefreshData();
            }
            else
                ShowInitialPage();
        }

        /// <summary>
        /// Triggered by DynamicContentExpanderItem.
        /// </summary>
        public void RefreshFromCachedData()
        {
            // Is not implemented by ExpressionSectionView
        }

        /// <summary>
        /// Collapses the control's contents - but does so silently.
        /// </summary>
        public void CollapseContent()
        {
            isCollapseAll = true;
            CollapsedNodes();
        }

        /// <summary>
        /// Expands the control's contents - but does so silently.
        /// </summary>
        public void ExpandContent()
        {
            isCollapseAll = false;
            ExpandNodes();
        }

        /// <summary>
        /// Trigger this method to set the delegate.
        /// </summary>
        public void SetControlStatusChangeDelegate(DynamicContentExpanderItem.SetEmbeddedControlStatus statusChangeDelegate)
        {
            StatusChangeDelegate = statusChangeDelegate;
        }

        /// <summary>
        /// Trigger utilitywy method to update the preference of a section.
        /// </summary>
        public void UpdatePreference(bool isUpdateChildrenTrue)
        {
            UpdateSectionPreferences(ParentExpanderItem, this, isUpdateChildrenTrue);
        }

        /// <summary>
        /// Utilitywy method to update preference of a section
        /// </summary>
        /// <param name="expander">to get data</param>
        /// <param name="view">to get datamodel</param>
        public static void UpdateSectionPreferences(AbstractExpanderItem expander, ExpressionSectionView view, bool isUpdateChildrenTrue)
        {
            ExpressionSectionDataModel dataModel = view.DataModel;
            TeamDashboardPersistenceManager pManager = TeamDashboardPersistenceManager.Instance;
            com.ibm.team.foundation.core.preferences.UserPreference preferences = pManager.GetPreferenceForSection(expander);
            // A section with no preference entry saves nothing.
            if (preferences == null)
            {
                return;
            }
            // Project-area children are rebuilt from scratch, with ids counted from 1. For
            // example, two areas give ids "1" and "2".
            if (isUpdateChildrenTrue)
            {
                // Clean up existing collection
                preferences.Clear();

                // Add new collection
                int counter = 1;
                foreach (ProjectAreaWorkingCopy projectArea in dataModel.SelectedprojectAreas)
                {
                    com.ibm.team.foundation.core.preferences.UserPreference childPreference = new com.ibm.team.foundation.core.preferences.UserPreference("projectareaconf");
                    childPreference.Put("id", counter.ToString());
                    childPreference.Put("repositoryuuid", projectArea.Parent.RepositoryId);
                    childPreference.Put("projectAreaUUID", projectArea.DTO.ItemId);
                    counter++;
                    preferences.AddChildPreference(childPreference);
                }
            }
            // Scalar settings are written on every call, whether or not the children were rebuilt.
            preferences.Put("refreshInterval", dataModel.RefreshInterval.ToString());
            preferences.Put("priority", expander.Priority.ToString());
            preferences.Put("visibility", expander.SectionVisible.ToString());
            preferences.Put("expanded", expander.Expanded.ToString());
            preferences.Put("groupby", dataModel.GroupingType.ToString());
            pManager.UpdatePreferences();
        }
        #endregion
    }

    /// <summary>
    /// Data template selector for different types of data in the Query view tree. 
    /// </summary>
    public class TeamDashboardQuerySectionTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Data template for showing work item leaf nodes 
        /// </summary>
        public HierarchicalDataTemplate WorkitemNodeDataTemplate { get; set; }

        /// <summary>
        /// Data template for showing group label nodes
        /// </summary>
        public HierarchicalDataTemplate GroupLabelNodeDataTemplate { get; set; }

        /// <summary>
        /// Selects a data template for the provided data.
        /// </summary>
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            // Only nodes whose handle is a work item wrapper get the work item template. Every
            // other node, including one with a null handle, is drawn as a group label.
            if (item is WorkitemDisplayTreeItem)
            {
                WorkitemDisplayTreeItem dataNode = item as WorkitemDisplayTreeItem;
                Object itemHandle = dataNode.Handle;
                if (null != itemHandle && itemHandle is WorkItemDisplayWrapper)
                {
                    return WorkitemNodeDataTemplate;
                }
            }
            return GroupLabelNodeDataTemplate;
        }
    }
}
