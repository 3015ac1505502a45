/*
 * Modal WPF dialog that lists the baselines of one component and returns the one the user picks.
 * ShowBaselines stores the query in searchData, starts a fetch and shows the dialog.
 * FetchBaselines disables the controls and runs WorkerRun through an OperationRunner tied to the
 * progress bar; WorkerCompleted fills the bound list and re-enables the controls. Filter narrows
 * the query to a workspace chosen in a picker and Clear Filter widens it to the repository, both
 * refetching with the same searchData. OK or a double-click sets SelectedBaseline and
 * DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.ObjectModel;
using com.ibm.team.repository.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.client.rest;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.common;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for BaselineListDialog.xaml
    /// </summary>
    public partial class BaselineListDialog : Window
    {
        /// <summary>
        /// Kept so OnFilter can parent the workspace picker dialog.
        /// </summary>
        private readonly DependencyObject parentControl;
        /// <summary>
        /// Bound as the list view's DataContext, so Add and Clear show in the view.
        /// </summary>
        private readonly ObservableCollection<BaselineListDialogData> baselineList;
        /// <summary>
        /// Set in ShowBaselines and changed by the filter handlers. Those buttons stay disabled
        /// until a fetch completes, so the handlers only run after it exists.
        /// </summary>
        private SearchData searchData;

        /// <summary>
        /// A null WorkspaceID means repository-wide baselines; a set one means that workspace's
        /// baseline history.
        /// </summary>
        public class SearchData
        {
            public string RepositoryURL { get; set; }
            public string ComponentID { get; set; }
            public string WorkspaceID { get; set; }
            public string WorkspaceName { get; set; }
        }

        public BaselineListDialog(DependencyObject parent, string operationHeadline)
        {
            InitializeComponent();

            this.parentControl = parent;

            WPFUtil.ParentToWin32Window(parent, this);

            this.baselineList = new ObservableCollection<BaselineListDialogData>();
            this.ListView_Baselines.DataContext = this.baselineList;

            // A placeholder row with no baseline shows until results arrive; AddBaselineInfo
            // clears it, and a cancelled, failed or null result leaves it.
            BaselineListDialogData noneItem = new BaselineListDialogData(null);

            this.baselineList.Add(noneItem);

            this.SelectedBaseline = null;

            this.SelectLabel.Content = operationHeadline;
            // OK stays disabled until OnSelectionChanged sees a selected row.
            this.Button_OK.IsEnabled = false;

            this.Button_ClearFilter.IsEnabled = false;
            this.Button_Filter.IsEnabled = false;

            this.ProgressBar.Visibility = Visibility.Hidden;
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            GridView gridView = this.ListView_Baselines.View as GridView;
            if (gridView != null && gridView.Columns.Count >= 2)
            {
                // Auto size column id, but only if desired width is greater than
                // Column width. Id needs to wrap as text box is in column with custom template.

                TextBlock t = (TextBlock)sender;
                // Measuring with unbounded space gives the text's natural single-line width.
                t.Measure(new Size(Double.MaxValue, Double.MaxValue));
                double width = t.DesiredSize.Width;

                GridViewColumnCollection columns = gridView.Columns;
                // Column 1 only grows: at width 80 a 120-wide text makes it 120, and a later
                // 60-wide text leaves it at 120. NaN means auto width and is replaced by the
                // measured value.
                if (width > columns[1].Width || Double.IsNaN(columns[1].Width))
                {
                    columns[1].Width = width;
                }

                // Reset margin. Look of right padding on its own is better than border type when wrapping.
                ContentPresenter cp = VisualTreeHelper.GetParent(t) as ContentPresenter;
                if (cp != null)
                {
                    cp.Margin = new Thickness(0);
                }
            }
        }

        public BaselineListDialogData SelectedBaseline { get; private set; }

        public void ShowBaselines(String repositoryURL, String componentID, 
                                  String workspaceID, String workspaceName)
        {
            this.searchData = new SearchData();
            this.searchData.ComponentID = componentID;
            this.searchData.RepositoryURL = repositoryURL;
            this.searchData.WorkspaceID = workspaceID;
            this.searchData.WorkspaceName = workspaceName;

            this.FetchBaselines(this.searchData);
            WPFUtil.ShowModalDialog(this);
        }

        public void FetchBaselines(SearchData data)
        {
            OperationRunner<SearchData, GetBaselinesDTO> opRunner = 
                new OperationRunner<SearchData, GetBaselinesDTO>(this.ProgressBar);

            // Every input is disabled while fetching. WorkerCompleted's finally re-enables the
            // list and both filter buttons but not OK, which follows the selection.
            this.ListView_Baselines.IsEnabled = false;
            this.Button_ClearFilter.IsEnabled = false;
            this.Button_Filter.IsEnabled = false;
            this.Button_OK.IsEnabled = false;
            this.ProgressBar.Visibility = Visibility.Visible;
            if (string.IsNullOrEmpty(data.WorkspaceName) || string.IsNullOrEmpty(data.WorkspaceID)) 
            {
                this.operationHintLabel.Text =
                    FilesystemUIResources.ShowingAllBaselines;
            }
            else
            {
                this.operationHintLabel.Text =
                    String.Format(FilesystemUIResources.ShowingWorksapceBaselines, data.WorkspaceName);
            }

            // Passes this.searchData rather than data; every caller passes this.searchData, so the
            // two are the same object.
            opRunner.Run(WorkerRun, this.searchData, WorkerCompleted);
        }

        private GetBaselinesDTO WorkerRun(SearchData data, IProgressMonitor monitor)
        {
            // Allots 10 units: 1 now, 2 after building the parameters, 5 to the sub-monitor for
            // the server call, and 1 in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingBaselines, 10);
            monitor.Worked(1);

            try
            {
                ParmsGetBaselines parms = new ParmsGetBaselines();
                parms.repositoryUrl = data.RepositoryURL;
                parms.componentItemId = data.ComponentID;
                parms.workspaceItemId = data.WorkspaceID;

                // Only a workspace query sets max to 500; a repository-wide query leaves parms.max
                // at its default.
                if (parms.workspaceItemId != null)
                {
                    parms.max = 500;  // Large number, just in case its only required for workspace.
                }

                monitor.Worked(2);
                // Checking for cancel before the server call lets a cancel skip the request.
                ProgressMonitorUtil.CheckCancel(monitor);

                GetBaselinesDTO dto = FilesystemClient.DefaultInstance.GetBaselines(parms, new SubProgressMonitor(monitor, 5) );

                return dto;
            }
            finally
            {
                // Runs on success and on exception, so the monitor is always marked done.
                monitor.Worked(1);
                monitor.Done();
            }
        }

        private void WorkerCompleted(SearchData input, GetBaselinesDTO result, bool isCancelled, System.Exception error)
        {
            try
            {
                // A cancel or error leaves the list as it was, but the finally block still
                // restores the controls.
                if (isCancelled)
                {
                    return;
                }
                if (error != null)
                {
                    ExceptionHandler.Handle(FilesystemUIResources.FetchingBaselinesTitle, FilesystemUIResources.ProblemFetchingBaselines, error);
                    return;
                }
                // CheckAccess is true only on the list view's dispatcher thread; otherwise the
                // results are dropped rather than changing the bound collection from another
                // thread.
                if (result != null && this.ListView_Baselines.CheckAccess())
                {
                    this.AddBaselineInfo(input, result);
                }
            }
            finally 
            {
                this.ListView_Baselines.IsEnabled = true;
                this.Button_ClearFilter.IsEnabled = true;
                this.Button_Filter.IsEnabled = true;

                this.ProgressBar.Visibility = Visibility.Hidden;
            }
        }

        private void AddBaselineInfo(SearchData input, GetBaselinesDTO result)
        {
            if (input != null && result != null)
            {
                this.baselineList.Clear();

                // The branch is chosen by WorkspaceID, matching WorkerRun. If that branch's
                // collection is null, the list stays empty after Clear.
                if (input.WorkspaceID == null && result.BaselinesInRepository != null)
                {
                    foreach (BaselineDTO baseline in result.BaselinesInRepository)
                    {
                        this.baselineList.Add(new BaselineListDialogData(baseline));
                    }
                }
                else if (input.WorkspaceID != null && result.BaselineHistoryEntriesInWorkspace != null)
                {
                    // A workspace history can repeat a baseline, so entries are kept by first
                    // ItemId: history X, Y, X gives rows X, Y.
                    HashSet<string> checkDups = new HashSet<string>();
                    foreach (BaselineHistoryEntryDTO baseline in result.BaselineHistoryEntriesInWorkspace)
                    {
                        if (!checkDups.Contains(baseline.Baseline.ItemId))
                        {
                            this.baselineList.Add(new BaselineListDialogData(baseline.Baseline));
                            checkDups.Add(baseline.Baseline.ItemId);
                        }
                    }
                }
            }
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // With no row selected, DialogResult false closes the modal dialog and leaves
            // SelectedBaseline null.
            SelectedBaseline = ListView_Baselines.SelectedItem as BaselineListDialogData;
            if (SelectedBaseline == null)
            {
                DialogResult = false;
                return;
            }

            DialogResult = true;
        }

        /// <summary>
        /// Same outcome as OnOK, so a double-click on a row accepts it directly.
        /// </summary>
        private void ListView_Baselines_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectedBaseline = ListView_Baselines.SelectedItem as BaselineListDialogData;
            if (SelectedBaseline == null)
            {
                DialogResult = false;
                return;
            }

            DialogResult = true;           
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        { 
            Button_OK.IsEnabled = (ListView_Baselines.SelectedItem != null);
        }

        private void OnClearFilter(object sender, RoutedEventArgs e)
        {
            // With WorkspaceID null, WorkerRun leaves max unset and AddBaselineInfo takes the
            // repository branch.
            this.searchData.WorkspaceID = null;
            this.searchData.WorkspaceName = null;
            this.FetchBaselines(this.searchData);
        }

        private void OnFilter(object sender, RoutedEventArgs e)
        {
            // If the repository URL has no client repository, a warning is traced and the current
            // filter is kept.
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(this.searchData.RepositoryURL);
            if (repository == null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Cound not get ITeamRepository instance for " + this.searchData.RepositoryURL);
                return;
            }

            WorkspaceStreamPickerDataContext context = new WorkspaceStreamPickerDataContext(repository);

            WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(this.parentControl, context);

            WPFUtil.ShowModalDialog(dialog);

            // DialogResult is a nullable bool, so == true rejects both false and null; a cancelled
            // picker leaves the query unchanged.
            if (dialog.DialogResult == true && dialog.SelectedWorkspace != null)
            {
                BasicWorkspaceDetails workspace = dialog.SelectedWorkspace;

                this.searchData.WorkspaceID = workspace.ItemId;
                this.searchData.WorkspaceName = workspace.Name;
                
                this.FetchBaselines(this.searchData);
            }
        }
    }
}
