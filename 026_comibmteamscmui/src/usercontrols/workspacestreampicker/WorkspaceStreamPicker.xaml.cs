/*
 * Hosts a searchable list of streams and workspaces in one repository, which the user picks from a
 * combo box of known connections. InitPicker binds the caller's data context and starts the first
 * search. Later searches come from debounced typing, the radio buttons or a change of repository:
 * each of these cancels the running search, and PerformSearch then starts a new OperationRunner
 * and keeps it for CancelSearch. The worker runs the search on the shared SearchStreamWorkspace,
 * and the completion callback copies its results into the data context and raises the selected or
 * unselected event. A shared separator item among the results is kept out of double-click and
 * selection events, and InitPicker must run before the other public methods touch the data
 * context.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.client;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using com.ibm.team.foundation.common;


namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
    public partial class WorkspaceStreamPicker : System.Windows.Controls.UserControl
    {
        
        /// <summary>
        /// Raised for a double-click on any result except the separator item.
        /// </summary>
        public event EventHandler WorkspaceStreamDoubleClicked;
        /// <summary>
        /// Raised when the list has a selected entry after a selection change or after a search
        /// finishes.
        /// </summary>
        public event EventHandler WorkspaceStreamSelected;
        /// <summary>
        /// Raised when the list is empty or has no selection; on a selection change, choosing the
        /// separator also counts as unselected.
        /// </summary>
        public event EventHandler WorkspaceStreamUnselected;
        /// <summary>
        /// Debounce timer for typing: each text change restarts its 700 ms interval, and its tick
        /// runs one search with the text as it is then.
        /// </summary>
        private DispatcherTimer delayTimer;
        /// <summary>
        /// Search type passed to every PerformSearch call; InitPicker seeds it and RecomputeResults
        /// refreshes it from the radio buttons.
        /// </summary>
        private SelectionType currentRadioSelection = SelectionType.COMMON;
        /// <summary>
        /// Holds the search operation and its results: the worker executes its Search and the
        /// completion callback reads its SearchResult, so both must use this one instance, created
        /// in InitPicker.
        /// </summary>
        private SearchStreamWorkspace searchStreamWorkspace;
        /// <summary>
        /// Caller's data context, set by InitPicker and null until then.
        /// </summary>
        private WorkspaceStreamPickerDataContext data;

        /// <summary>
        /// The shared separator instance; entries are compared to it by reference.
        /// </summary>
        private WorkspaceStreamItem DummyWorkspace = WorkspaceStreamPickerConstants.DUMMY_WORKSPACE;

        /// <summary>
        /// Runner of the latest search only; CancelSearch acts on this one.
        /// </summary>
        private OperationRunner<ParmsSearchCriteria, object> runner;

        // Constructor
        public WorkspaceStreamPicker()
        {
            // The timer is built before InitializeComponent, so it is ready whenever OnTextChange
            // runs.
            delayTimer = new DispatcherTimer();
            delayTimer.Interval = TimeSpan.FromMilliseconds(700);
            delayTimer.Tick += new EventHandler(delayTimer_Tick);
            InitializeComponent();
            TextBox_SearchString.Focus();
            // Login stays disabled until PerformSearch finds the chosen repository missing or not
            // logged in.
            LoginButton.IsEnabled = false;
        }

        /// <summary>
        /// Call once with the data context before searching: sets filters and labels from
        /// SearchInput, builds the repository combo, runs the first search with any earlier search
        /// string, then sets the selection mode.
        /// </summary>
        public void InitPicker(WorkspaceStreamPickerDataContext dataContext)
        {
            TextBox_SearchString.Focus();
            this.DataContext = dataContext;
            data = dataContext;

            // get rid of the filtering fields if we know the search scope
            if (data.SearchInput.StreamsOnly || data.SearchInput.WorkspacesOnly)
            {
                FilterGrid.Visibility = Visibility.Collapsed;
            }
            
            // verify and set the search scope description, if any
            if (data.SearchInput.StreamsOnly)
            {
                this.TextBlock_SearchInput.Text = SCMUILibraryResources.Streams_Search_Input;
            }
            else
            {
                if (data.SearchInput.WorkspacesOnly)
                {
                    this.TextBlock_SearchInput.Text = SCMUILibraryResources.Workspaces_Search_Input;
                }
            }

            // verify what type of search shoudl we do
            if (data.SearchInput.SelectionType == SelectionType.WORKSPACE)
            {
                // Only WORKSPACE is carried over from the input; any other value keeps the COMMON
                // default, so the radio buttons and the search type agree.
                this.Radio_Workspace.IsChecked = true;
                this.currentRadioSelection = SelectionType.WORKSPACE;
            }

            // Created before PerformSearch, because the worker executes this object's Search.
            searchStreamWorkspace = new SearchStreamWorkspace(data.SearchInput);
            // Reuses the string of an earlier search if the context carries one; null becomes an
            // empty search in PerformSearch.
            string searchCriteria = null;
            if (data.SearchCriteria != null)
            {
                searchCriteria = data.SearchCriteria.SearchString;
            }

            // set the repository URI in the combo at the top 
            if (data.SearchInput.Repository != null)
            {
                // The combo is built before the search so it shows this repository.
                InitRepositoryCombo(data.SearchInput.Repository.ConnectionInfo.RepositoryURI);

                // perform the search
                PerformSearch(searchCriteria, data.SearchInput.Repository, this.currentRadioSelection);
            }

            // set the selection mode as requested by caller
            if (dataContext.AllowMultipleSelection)
            {
                // Extended lets GetSelectedWorkspacesAndStreams return several items.
                ListBox_SearchResult.SelectionMode = SelectionMode.Extended;
            }
            else
            {
                ListBox_SearchResult.SelectionMode = SelectionMode.Single;
            }
        }

        /// <summary>
        /// Fills the combo box with the known repository connections, selects the given repository uri
        /// and adds the entry for creating a new connection.
        /// </summary>
        /// <param name="url"></param>
        private void InitRepositoryCombo(String url)
        {
            // Rebuilt from scratch on each call, so the new-connection entry appears exactly once,
            // at the end.
            this.SearchRepository.Items.Clear();
            ITeamRepository[] repos = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
            if (repos != null)
            {
                ComboBoxItem itemToAdd;
                foreach (ITeamRepository repository in repos)
                {
                    itemToAdd = new ComboBoxItem();
                    itemToAdd.Content = repository.ConnectionInfo.RepositoryURI;
                    this.SearchRepository.Items.Add(itemToAdd);
                    // Matches by exact URI string; if several entries match, the last one stays
                    // selected.
                    if (url == itemToAdd.Content as string)
                    {
                        this.SearchRepository.SelectedItem = itemToAdd;
                    }
                }
            }
            if (this.SearchRepository.SelectedItem == null)
            {
                // Falls back to the first repository when url matches none; the new-connection
                // entry is added afterwards, so it never becomes the default.
                this.SearchRepository.SelectedItem = this.SearchRepository.Items[0];
            }
            {
                ComboBoxItem itemToAdd = new ComboBoxItem();
                itemToAdd.Content = SCMUILibraryResources.NEW_DROPDOWN;
                this.SearchRepository.Items.Add(itemToAdd);

                // The repository row is filled either way and only hidden when the caller turns
                // the picker off.
                if (!data.showRepositoryPicker)
                {
                    this.RepositoryList.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Once the text changes start a timer, while timer is still ticking perform search again. 
        /// Only perform search when timer is not ticking.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextChange(object sender, TextChangedEventArgs e)
        {
            // don't process the query immediately... wait for a boredom to kick in.
            if (!delayTimer.IsEnabled)
            {
                delayTimer.Start();
            }
            else // reset the timer
            {
                // Restart: with keys at 0, 300 and 500 ms, one search runs at about 1200 ms, with
                // the full text.
                delayTimer.Stop();
                delayTimer.Start();
            }
        }

        /// <summary>
        /// informs subscribers of a stream/workspace being double clicked, ignoring the separator item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // The separator is not a real result, so its double-click is dropped.
            if (data.SelectedWorkspace == DummyWorkspace)
            {
                return;
            }
            OnWorkspaceStreamDoubleClicked(sender, e);
        }

        /// <summary>
        /// timer tick event handler using to do auto search after user finishes typing.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void delayTimer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes the timer one-shot: one search for each pause in typing.
            delayTimer.Stop();
            // The previous search is cancelled first; its completion, if reported as cancelled,
            // leaves the list alone.
            this.CancelSearch();
            
            // do the search 
            if (SearchRepository.SelectedItem == null)
            {
                return; // nothing to do!
            }
            // The combo holds URI strings; the client maps the URI back to a repository, which
            // PerformSearch checks for null and login state.
            string repositoryURI = (SearchRepository.SelectedItem as ComboBoxItem).Content as string;
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURI);
            PerformSearch(TextBox_SearchString.Text, repository, currentRadioSelection);
        }

        public void CancelSearch()
        {
            if (runner != null)
            {
                try
                {
                    runner.Cancel();
                }
                catch { }
            }
        }

        /// <summary>
        /// Recompute selection results
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        public void RecomputeResults(Object sender, RoutedEventArgs e)
        {
            // Reads the radio buttons first so the new search uses the type just chosen.
            this.GetCurrentRadioSelection();
            this.CancelSearch();
            
            // do the search 
            if (SearchRepository.SelectedItem == null)
            {
                return; // nothing to do!
            }
            string repositoryURI = (SearchRepository.SelectedItem as ComboBoxItem).Content as string;
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURI);
            PerformSearch(TextBox_SearchString.Text, repository, currentRadioSelection);
        }

        /// <summary>
        /// informs subscribers of the selection change; the separator item counts as unselected
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnSelectWorkspace(object sender, RoutedEventArgs e)
        {
            // On a selection change the separator counts as no selection.
            if (this.ListBox_SearchResult.HasItems && data.SelectedWorkspace == DummyWorkspace)
            {
                OnWorkspaceStreamUnselected(sender, e);
                return;
            }
            this.SendSelectUnselectEvents(sender, e);
        }

        public BasicWorkspaceDetails GetSelectedWorkspaceStream()
        {
            // Returns null before InitPicker or when nothing is selected.
            if (data != null && data.SelectedWorkspace != null)
            {
                return data.SelectedWorkspace.Workspace;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds data.SelectedWorkspaces from the list box selection, in selection order, and
        /// returns the matching details; with no selection it returns null and leaves
        /// SelectedWorkspaces as an empty list. Relies on InitPicker having set data.
        /// </summary>
        public List<BasicWorkspaceDetails> GetSelectedWorkspacesAndStreams()
        {
            List<BasicWorkspaceDetails> result = new List < BasicWorkspaceDetails >();
           
            if (this.data.SelectedWorkspaces != null)
            {
                this.data.SelectedWorkspaces.Clear();
            }
            this.data.SelectedWorkspaces = new List<WorkspaceStreamItem>();
            
            if (this.ListBox_SearchResult.HasItems && this.ListBox_SearchResult.SelectedItems.Count > 0)
            {
                for (int n = 0; n < this.ListBox_SearchResult.SelectedItems.Count; ++n)
                {
                    WorkspaceStreamItem item = (WorkspaceStreamItem)this.ListBox_SearchResult.SelectedItems[n];
                    this.data.SelectedWorkspaces.Add(item);
                    result.Add(item.Workspace);
                }
                return result;
            }
            return null;
        }

        private void GetCurrentRadioSelection()
        {
            // IsChecked is a nullable bool, so == true treats null as unchecked; with neither
            // radio checked the type is COMMON.
            if (this.Radio_Stream.IsChecked == true)
            {
                this.currentRadioSelection = SelectionType.STREAM;
            }
            else if (this.Radio_Workspace.IsChecked == true)
            {
                this.currentRadioSelection = SelectionType.WORKSPACE;
            }
            else
            {
                this.currentRadioSelection = SelectionType.COMMON;
            }
        }

        private void SendSelectUnselectEvents(object sender, EventArgs e)
        {
            // SelectedIndex -1 means nothing is selected.
            if (!this.ListBox_SearchResult.HasItems || this.ListBox_SearchResult.SelectedIndex == -1)
            {
                OnWorkspaceStreamUnselected(sender, e);
                return;
            }
            OnWorkspaceStreamSelected(sender, e);
        }

        private void PerformSearch(String searchCriteria, ITeamRepository repository, SelectionType type)
        {
            // Only repositories that are logged in or in the first login phase are searched;
            // otherwise the login button is enabled and the old results are cleared, so the list
            // never shows another repository's matches.
            if (repository == null || (repository.State != TeamRepositoryState.STATE_LOGGED_IN && repository.State != TeamRepositoryState.STATE_LOGIN_PHASE_1))
            {
                this.LoginButton.IsEnabled = true;
                data.ItemsToDisplay.Clear();
                return;
            }

            if (searchCriteria == null)
            {
                searchCriteria = ""; // empty string searches for everything
            }

            if (data != null)
            {
                // The criteria are stored on the context before the run, where InitPicker can
                // reuse their search string.
                data.SearchCriteria = new ParmsSearchCriteria(searchCriteria, type, repository, null);
                // Progress appears in Block_Progress.
                EmbeddedProgressViewer viewer = new EmbeddedProgressViewer(Block_Progress, true);
                // A new runner for each search; the field keeps the latest one for CancelSearch.
                runner = new OperationRunner<ParmsSearchCriteria, object>(viewer);
                runner.IsBlocking = false;
                // WorkerRunSearch does the work and WorkerCompletedSearch receives the outcome,
                // cancellation or error.
                runner.Run(new OperationRunner<ParmsSearchCriteria, object>.RunWithProgress(WorkerRunSearch), data.SearchCriteria, new OperationRunner<ParmsSearchCriteria, object>.RunCompleted(WorkerCompletedSearch));
            }
        }

        private object WorkerRunSearch(ParmsSearchCriteria input, IProgressMonitor monitor)
        {
            try
            {
                monitor.BeginWork(SCMUILibraryResources.SearchingProgressMsg, 100);
                // The monitor travels inside the criteria so Search.Execute can report progress
                // and see a cancel.
                input.Monitor = monitor;
                this.searchStreamWorkspace.Search.Execute(input);
                // A cancel seen by the monitor becomes OperationCanceledException instead of a
                // normal return.
                if (monitor.Canceled)
                {
                    throw new OperationCanceledException();
                }
            }
            finally
            {
                // Done runs even when Execute throws.
                monitor.Done();
            }
            // Results stay in searchStreamWorkspace; the return value carries nothing.
            return null;
        }
        private void WorkerCompletedSearch(ParmsSearchCriteria input, object result, bool isCancelled, Exception error)
        {
            // A cancelled search leaves the displayed list as it was.
            if (isCancelled)
            {
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(CommonMessages.ERROR_TITLE, SCMUILibraryResources.GenericErrorSearchingStreams, error);
                return;
            }

            try
            {
                // Failures while filling the list or inside event handlers are only traced as
                // warnings, not shown to the user.
                data.PopulateItems(searchStreamWorkspace.SearchResult);

                // handle the selection-event... starting with WJB3 defect 130215
                SendSelectUnselectEvents(this, new EventArgs());
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "WorkspaceStreamPicker::WorkerCompletedSearch: error " + e);
            }
        }

        /// <summary>
        /// Informs registed subscribers of stream/workspace being selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkspaceStreamSelected(object sender, EventArgs e)
        {
            // An event with no subscribers is null, hence the check in this and the next two
            // raisers.
            if (WorkspaceStreamSelected != null)
            {
                WorkspaceStreamSelected(sender, e);
            }
        }

        /// <summary>
        /// Informs registed subscribers of stream/workspace being unselected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkspaceStreamUnselected(object sender, EventArgs e)
        {
            if (WorkspaceStreamUnselected != null)
            {
                WorkspaceStreamUnselected(sender, e);
            }
        }

        /// <summary>
        /// Informs registed subscribers of stream/workspace being double clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkspaceStreamDoubleClicked(object sender, EventArgs e)
        {
            if (WorkspaceStreamDoubleClicked != null)
            {
                WorkspaceStreamDoubleClicked(sender, e);
            }
        }

        /// <summary>
        /// on repository change in combo box. Update search list and text field.
        /// Another repository connection is added. The last item in the repository combobox.
        /// New connection is created and updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">SelectionChangedEventArgs</param>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting the last entry opens the new-connection flow; any other entry starts a
            // search.
            if (SearchRepository.SelectedItem == null) return;
            string result = (SearchRepository.SelectedItem as ComboBoxItem).Content as string;
            ITeamRepository repository;

            // new repository dropdown item selected
            if (result.Equals(SCMUILibraryResources.NEW_DROPDOWN))
            {
                repository = com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.CreateNewRepositoryConnection(this.Parent);
                // A logged-in new connection rebuilds the combo with it selected; anything else,
                // such as a cancelled dialog, rebuilds it around the URI that was selected before,
                // taken from RemovedItems.
                if ((repository != null) && (repository.ConnectionInfo.RepositoryURI != null) && (repository.State == TeamRepositoryState.STATE_LOGGED_IN))
                {
                    InitRepositoryCombo(repository.ConnectionInfo.RepositoryURI);
                }
                else
                {
                    // restart focus on the stored url.
                    InitRepositoryCombo((e.RemovedItems[0] as ComboBoxItem).Content as string);
                }
            }
            else
            {
                // Cancel first, then search the chosen repository with the current text and type.
                this.CancelSearch();
                repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(result);
                PerformSearch(TextBox_SearchString.Text, repository, currentRadioSelection);
            }
        }

        /// <summary>
        /// force login on the repository.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            if (SearchRepository.SelectedItem == null) return;

            string result = (SearchRepository.SelectedItem as ComboBoxItem).Content as string;
            // The status viewer shows the logging-in message while the connection is validated.
            IProgressViewer viewer = ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(this, SCMUILibraryResources.LOGGING_IN);
            ITeamRepository repository = com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.ValidateRepositoryConnection(this, result, viewer);
            // On success the button is disabled again and focus goes back to the search box; no
            // search is started here.
            if ((repository != null) && (repository.State == TeamRepositoryState.STATE_LOGGED_IN))
            {
                this.LoginButton.IsEnabled = false;
                this.TextBox_SearchString.Focus();
            }
        }
    }
}
