/*
 * Shows the process areas of a set of repositories in a tree and reports which project or team
 * area the user picks. SetRepositories loads the data provider in a blocking background run with
 * an embedded progress display. RefreshCompleted then either enables the tree or, when the
 * provider's items list is empty, disables it and raises NoProcessAreaFetched. Tree expansions are
 * passed to a pending-children helper, which is given ComputeChildrenForPendingNodes to load team
 * areas under a node. Selecting a node sets one of SelectedTeamArea or SelectedProjectArea, clears
 * the other and raises ProcessAreaSelected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;


using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.resources;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.ui.usercontrols.processareapicker
{
    // Interaction logic for ProcessAreaPicker.xaml
    public partial class ProcessAreaPicker : UserControl
    {
        #region Member variables
        //List item used to base process-areas from
        private ProcessAreaDataProvider dataProvider = null;
        /// <summary>
        /// Resource keys: PROCESS_DATA is where the constructor registers its provider, while
        /// PROCESS_DATA_PROVIDER is the separate key that ComputeChildrenForPendingNodes looks up
        /// on PickerGrid.
        /// </summary>
        private static String PROCESS_DATA_PROVIDER = "processdataprovider";
        private static String PROCESS_DATA = "processdata";
        private PendingChildrenComputer pendingChildrenComputer;
        #endregion

        #region Public events
        //Event is fired when process-area is selected
        public event EventHandler<ProcessAreaSelectedEventArgs> ProcessAreaSelected;
        //Event is fired when there are no process-areas
        public event EventHandler<EventArgs> NoProcessAreaFetched;
        #endregion
        #region Public method

        /// <summary>
        ///		Constructor
        ///</summary>
        public ProcessAreaPicker()
        {
            // The provider is put into Resources before InitializeComponent, so it already exists
            // when the markup is loaded.
            this.dataProvider = new ProcessAreaDataProvider();
            this.Resources.Add(PROCESS_DATA, dataProvider);

            //Initialize the component
            this.InitializeComponent();
            pendingChildrenComputer = new PendingChildrenComputer(Dispatcher);
            pendingChildrenComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(ComputeChildrenForPendingNodes);
            // The Expanded handler sits on the TreeView itself, so the routed expansion of any
            // nested TreeViewItem reaches it.
            TreeView_ProcessAreas.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(pendingChildrenComputer.OnNodeExpanded));
        }

        /// <summary>
        ///		Fetches the process-areas of the given repositories in the background.
        ///</summary>
        /// <param name="repositories">
        ///		List of repositories to fetch the processareas
        ///</param>
        public void SetRepositories(List<ITeamRepository> repositories, bool showTeamAreas, bool showUsers)
        {
            // The run is blocking and reports through Block_Progress. Of 100 units, 10 go before
            // loading, 80 to the provider's load and 10 in finally, so the monitor is finished
            // even when loading throws.
            EmbeddedProgressViewer view = new EmbeddedProgressViewer(
                                                    this.Block_Progress, true, null);

            OperationRunner<List<ITeamRepository>, object> refreshRunner =
                    new OperationRunner<List<ITeamRepository>, object>(view);
            refreshRunner.IsBlocking = true;

            refreshRunner.Run(
                (List<ITeamRepository> repos, IProgressMonitor monitor) =>
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, 
                                ProcessUIResources.FETCHING_PROJECT_AREA_INFORMATION, 
                                100);

                    try
                    {
                        monitor.Worked(10);
                        // The display options are set inside the background work, before the
                        // provider's SetRepositories, so that load already uses them.
                        dataProvider.ShowTeamAreas = showTeamAreas;
                        dataProvider.ShowUsers = showUsers;
                        dataProvider.SetRepositories(repos, new SubProgressMonitor(monitor, 80));
                        // No result of its own; the loaded data stays in dataProvider, which
                        // RefreshCompleted inspects.
                        return null;
                    }
                    finally
                    {
                        monitor.Worked(10);
                        monitor.Done();
                    }
                },
                repositories,
                this.RefreshCompleted
            );

        }

        /// <summary>
        ///		Handles the end of fetching the process-areas.
        ///</summary>
        /// <param name="repositories">
        ///		List of repositories to fetch the processareas
        ///</param>
        /// <param name="isCancelled">
        ///		If user canceled the fetching.
        ///</param>
        private void RefreshCompleted(List<ITeamRepository> repositories, object result, bool isCancelled, Exception error)
        {
            // Cancellation leaves the tree untouched, and an error goes to the exception handler.
            if (isCancelled)
            {
                return;	//Simply return if cancelled
            }

            if (error != null)	//If exception occured while fetching
            {
                ExceptionHandler.Handle(ProcessUIResources.ERROR_TITLE,
                     ProcessUIResources.ERROR_FETCHING_PROCESS_AREAS_MESSAGE, error);
                return;
            }
            else if (dataProvider.items != null && dataProvider.items.Count <= 0)	//If no process-areas were found
            {
                this.NoProcessAreaFetchedRaiseEvent();
                return;
            }
            else
            {
                TreeView_ProcessAreas.IsEnabled = true;
                return;
            }
        }

        /// <summary>
        /// Overload whose showUsers is false.
        /// </summary>
        public void SetRepositories(List<ITeamRepository> repositories, bool showTeamAreas)
        {
            this.SetRepositories(repositories, showTeamAreas, false);
        }

        /// <summary>
        ///		Sets the repositories.
        ///</summary>
        /// <param name="repositories">
        ///		The list of repositories from where to list process-areas
        ///</param>
        public void SetRepositories(List<ITeamRepository> repositories)
        {
            // Defaults to showing team areas and, through the two-argument overload, hiding users.
            this.SetRepositories(repositories, true);
        }

        /// <summary>
        /// Set only by ProcessArea_Selected; after a recognized selection exactly one of this and
        /// SelectedProjectArea is non-null.
        /// </summary>
        public TeamAreaWorkingCopy SelectedTeamArea { get; private set; }

        public ProjectAreaWorkingCopy SelectedProjectArea { get; private set; }

        #endregion

        #region Private methods

        /// <summary>
        ///		Evetn handler for process-area selection
        ///</summary>
        private void ProcessArea_Selected(object sender, RoutedEventArgs e)
        {
            // Team area handles are tested first; a project area handle sets the other property
            // and clears this one. Null items, null handles or other handle types leave both
            // properties unchanged and raise nothing.
            ProcessAreaTreeItem treeItem = this.TreeView_ProcessAreas.SelectedItem as ProcessAreaTreeItem;
            if (treeItem != null && treeItem.Handle != null && treeItem.Handle is TeamAreaWorkingCopy)
            {
                this.SelectedTeamArea = treeItem.Handle as TeamAreaWorkingCopy;
                this.SelectedProjectArea = null;
                this.OnProcessAreaSelected();
            }
            else if (treeItem != null && treeItem.Handle != null && treeItem.Handle is ProjectAreaWorkingCopy)
            {
                this.SelectedProjectArea = treeItem.Handle as ProjectAreaWorkingCopy;
                this.SelectedTeamArea = null;
                this.OnProcessAreaSelected();
            }
        }

        /// <summary>
        ///		Fires ProcessAreaSelected event
        ///</summary>
        private void OnProcessAreaSelected()
        {
            if (this.ProcessAreaSelected != null)
            {
                ProcessAreaSelectedEventArgs args;

                // The team area wins when set, which agrees with ProcessArea_Selected always
                // nulling the other property.
                if (this.SelectedTeamArea != null)
                    args = new ProcessAreaSelectedEventArgs(this.SelectedTeamArea);
                else
                    args = new ProcessAreaSelectedEventArgs(this.SelectedProjectArea);

                this.ProcessAreaSelected(this, args);
            }
        }

        /// <summary>
        /// Loads children for a node whose children are pending. The resource lookup goes through
        /// Dispatcher.Invoke because WPF elements must be reached on their owning thread. This also
        /// replaces the dataProvider field with the instance held by the PROCESS_DATA_PROVIDER
        /// resource. Parents that are not ProcessAreaTreeItem, or a missing provider, yield an
        /// empty list. Progress: 10 units first, 80 for team-area population, 10 in finally.
        /// </summary>
        private List<TreeItem> ComputeChildrenForPendingNodes(TreeItem parent, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_TEAM_AREAS_MESSAGE, 100);

            try
            {
                monitor.Worked(10);
                ObjectDataProvider objectDataProvider = this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Func<object>(() => this.PickerGrid.TryFindResource(PROCESS_DATA_PROVIDER))) as ObjectDataProvider;
                dataProvider = objectDataProvider.ObjectInstance as ProcessAreaDataProvider;
                if (parent is ProcessAreaTreeItem)
                {
                    ProcessAreaTreeItem processAreaTreeItem = (ProcessAreaTreeItem)parent;
                    if (dataProvider != null)
                    {
                        return dataProvider.PopulateChildrenTeamAreas(processAreaTreeItem, new SubProgressMonitor(monitor, 80));
                    }
                }
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

            return new List<TreeItem> ();
        }

        private void NoProcessAreaFetchedRaiseEvent()
        {
            // The tree is disabled before the event fires, so handlers already see it disabled.
            this.TreeView_ProcessAreas.IsEnabled = false;
            if (this.NoProcessAreaFetched != null)
            {
                this.NoProcessAreaFetched(this, new EventArgs());
            }
        }

        #endregion
    }

    #region Class ProcessAreaSelectedEventArgs
    /// <summary>
    ///		The event class for ProcessAreaSelected event.
    ///</summary>
    public class ProcessAreaSelectedEventArgs : EventArgs
    {
        //The team area selected in the event
        public TeamAreaWorkingCopy TeamArea { get; private set; }

        //The project area selected in the event
        public ProjectAreaWorkingCopy ProjectArea { get; private set; }

        /// <summary>
        /// Each constructor sets one area and nulls the other, so exactly one property names the
        /// selection.
        /// </summary>
        internal ProcessAreaSelectedEventArgs(TeamAreaWorkingCopy teamArea)
        {
            this.TeamArea = teamArea;
            this.ProjectArea = null;
        }

        internal ProcessAreaSelectedEventArgs(ProjectAreaWorkingCopy projectArea)
        {
            this.ProjectArea = projectArea;
            this.TeamArea = null;
        }
    }
    #endregion
}
