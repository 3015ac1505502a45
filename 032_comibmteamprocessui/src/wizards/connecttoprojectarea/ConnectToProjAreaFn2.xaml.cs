using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.foundation.ui.operationrunner;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.wizards.connecttoprojectarea
{
    public partial class ConnectProjAreaPageFn2 : RTCPage
    {
        /// <summary>
        /// Wizard state shared with the other pages; Finish fills in the areas to connect and
        /// disconnect.
        /// </summary>
        private ConnectToProjectAreaWizardData data;

        /// <summary>
        /// Makes the special back navigation to the first page happen only once.
        /// </summary>
        private bool firstTimeBackClick = true;

        /// <summary>
        /// Every project area fetched from the repository, archived ones included; the list shown
        /// is filtered from this.
        /// </summary>
        private List<ProjectAreaWorkingCopy> allProjectAreas = new List<ProjectAreaWorkingCopy>();

        /// <summary>
        /// Bound as the list box's ItemsSource, so adding or removing here updates the visible
        /// list.
        /// </summary>
        private WorkerThreadObservableCollection<ProjectAreaWorkingCopy> sourceProjectAreas = new WorkerThreadObservableCollection<ProjectAreaWorkingCopy>();

        /// <summary>
        /// Count of areas currently listed, used as the denominator in the selection count text.
        /// </summary>
        private int totalNumOfProjectAreas = 0;

        /// <summary>
        /// Areas whose initial selection has already been set from the connection state.
        /// </summary>
        private HashSet<ProjectAreaWorkingCopy> initializedProjectAreas = new HashSet<ProjectAreaWorkingCopy>();

        public ConnectProjAreaPageFn2(WizardController controller) : base(controller)
        {
            this.data = controller.WizardData as ConnectToProjectAreaWizardData;

            InitializeComponent();

            this.ButtonPanel.SetNavigationHandler(this);

            // A connection name that is null or only whitespace falls back to the repository URI
            // for the heading.
            string repoName = string.Empty;
            if (data.SelectedRepository.Handle.ConnectionInfo.Name != null
                && data.SelectedRepository.Handle.ConnectionInfo.Name.Trim().Length != 0)
            {
                repoName = data.SelectedRepository.Handle.ConnectionInfo.Name;
            }
            else
            {
                repoName = data.SelectedRepository.Handle.ConnectionInfo.RepositoryURI;
            }
            TextBox_ConnectToPojAreas.Text = String.Format(ProcessUIResources.CONNECT_TO_PA, repoName);

            ProgressMonitorDialog monitorDialog = new ProgressMonitorDialog(this, ProcessUIResources.FETCHING_PROJECT_AREAS_MESSAGE);
            OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(monitorDialog);
            // Blocking run: the page waits for the fetch, and WorkerCompleted fills the list once
            // it finishes.
            operationRunner.IsBlocking = true;
            object noObj = new object();
            operationRunner.Run(delegate(object nullObj, IProgressMonitor monitor)
                {
                    // Work budget of 100: 10 at start, 80 for fetching all project areas, 10 in
                    // finally.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_PROJECT_AREAS_MESSAGE, 100);
                    try
                    {
                        monitor.Worked(10);
                        allProjectAreas = ProcessFactory.GetProcessClient().GetAllProjectAreas(data.SelectedRepository.Handle, false, new SubProgressMonitor(monitor, 80));
                        return null;
                    }
                    finally
                    {
                        monitor.Worked(10);
                        monitor.Done();
                    }
                },
                noObj,
                new OperationRunner<object, object>.RunCompleted(WorkerCompleted));


        }

        /// <summary>
        /// Fills the list from the fetched areas and sets Finish availability; cancelled or failed
        /// fetches leave the list empty and Finish disabled.
        /// </summary>
        private void WorkerCompleted(object input, object returnVal, bool isCancelled, Exception error)
        {
            if (isCancelled)
            {
                this.ButtonPanel.EnableFinishButton = false;
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(Controller.Parent, ProcessUIResources.CONNECT_TO_PROJECT_AREA_TITLE,
                                        ProcessUIResources.PROJECT_AREA_CONNECT_ERROR_REPO_NOT_LOGGED_IN, error);
                this.ButtonPanel.EnableFinishButton = false;
                return;
            }

            // Initial filtering follows the checkbox state at completion time; later toggles are
            // handled by the Checked and Unchecked handlers.
            if (CheckBox_IncludeArchived.IsChecked.Value)
            {
                foreach (ProjectAreaWorkingCopy pa in allProjectAreas)
                {
                    sourceProjectAreas.Add(pa);
                }
            }
            else
            {
                foreach (ProjectAreaWorkingCopy pa in allProjectAreas)
                {
                    if (!pa.DTO.Archived)
                    {
                        sourceProjectAreas.Add(pa);
                    }
                }
            }

            totalNumOfProjectAreas = sourceProjectAreas.Count;
            this.ListBox_ProjectAreas.ItemsSource = sourceProjectAreas;
                   

            // Finish is only enabled when at least one project area is listed.
            if (sourceProjectAreas.Count < 1)
            {
                this.ButtonPanel.EnableFinishButton = false;
            }
            else
            {
                this.ButtonPanel.EnableFinishButton = true;
            }

            // Selection is set on the items themselves, so no generated containers are needed.
            UpdateSelectionCheckBoxes();

        }
        /// <summary>
        /// Safe to run repeatedly: areas already recorded in initializedProjectAreas are skipped,
        /// so a later status change does not reselect areas the user has cleared.
        /// </summary>
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            UpdateSelectionCheckBoxes();
        }

        /// <summary>
        /// Marks areas already connected as selected so that deselecting one later means disconnect
        /// in Finish. Each area is marked only once, so later user choices are kept.
        /// </summary>
        void UpdateSelectionCheckBoxes()
        {
            foreach (Object projectArea in this.ListBox_ProjectAreas.Items)
            {
                // if this ProjectArea is added to our data object, select it in the UI.
                ProjectAreaWorkingCopy pa = projectArea as ProjectAreaWorkingCopy;
                // HashSet.Add returns false for an area already present, so each area gets its
                // connection-based selection only once.
                if (pa == null || !initializedProjectAreas.Add(pa))
                {
                    continue;
                }
                bool isAlreadyConnected = ProcessFactory.GetProcessClient().IsProjectAreaConnected(pa);
                // Only adds selections; an area that is not connected is never deselected here.
                if (isAlreadyConnected && !this.ListBox_ProjectAreas.SelectedItems.Contains(projectArea))
                {
                    this.ListBox_ProjectAreas.SelectedItems.Add(projectArea);
                }
            }
        }

        private void selectAll_Click(object sender, RoutedEventArgs e)
        {
            this.ListBox_ProjectAreas.SelectAll();
        }


        private void unselectAll_Click(object sender, RoutedEventArgs e)
        {
            this.ListBox_ProjectAreas.UnselectAll();
        }

        private void OnProjectAreaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectionInformation();
        }

        private void UpdateSelectionInformation()
        {
            // Shows the count as selected out of totalNumOfProjectAreas, for example 2 of 5, and
            // enables Deselect All only when something is selected.
            int numOfSelectedCheckBoxes = this.ListBox_ProjectAreas.SelectedItems.Count;
            this.TextBox_SelectionCount.Text = string.Format(ProcessUIResources.PROJECT_AREA_ITEM_SELECTION, numOfSelectedCheckBoxes, this.totalNumOfProjectAreas);

            if (numOfSelectedCheckBoxes > 0)
            {
                this.Button_DeSelectAll.IsEnabled = true;
            }
            else
            {
                this.Button_DeSelectAll.IsEnabled = false;
            }

        }

        private void OnListBoxProjectAreaLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Adds archived areas back without duplicating ones already listed, then gives newly
        /// listed areas their initial connected selection.
        /// </summary>
        private void CheckBox_IncludeArchived_Checked(object sender, RoutedEventArgs e)
        {
            foreach (ProjectAreaWorkingCopy pa in allProjectAreas)
            {
                if (pa.DTO.Archived && !sourceProjectAreas.Contains(pa))
                {
                    sourceProjectAreas.Add(pa);
                }
            }

            // Recomputed after the additions so the selection text reflects the larger list.
            totalNumOfProjectAreas = sourceProjectAreas.Count;

            if (sourceProjectAreas == null)
            {
                this.ButtonPanel.EnableFinishButton = false;
            }
            else if (sourceProjectAreas.Count < 1)
            {
                this.ButtonPanel.EnableFinishButton = false;
            }
            else
            {
                this.ButtonPanel.EnableFinishButton = true;
            }

            UpdateSelectionCheckBoxes();

            UpdateSelectionInformation();
        }

        /// <summary>
        /// Archived areas are removed from the list and from initializedProjectAreas, so checking
        /// the box again reapplies their connection-based selection.
        /// </summary>
        private void CheckBox_IncludeArchived_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (ProjectAreaWorkingCopy pa in allProjectAreas)
            {
                if (pa.DTO.Archived && sourceProjectAreas.Contains(pa))
                {
                    sourceProjectAreas.Remove(pa);
                    initializedProjectAreas.Remove(pa);

                }
            }

            // Recomputed after the removals; Finish is disabled if no non-archived area remains.
            totalNumOfProjectAreas = sourceProjectAreas.Count;

            if (sourceProjectAreas == null)
            {
                this.ButtonPanel.EnableFinishButton = false;
            }
            else if (sourceProjectAreas.Count < 1)
            {
                this.ButtonPanel.EnableFinishButton = false;
            }
            else
            {
                this.ButtonPanel.EnableFinishButton = true;
            }

            UpdateSelectionInformation();
        }

        public override void GoBack()
        {
            // When the repository was preselected, the first Back rebuilds the wizard's first page
            // instead of using the navigation history, and clears the preselection flag.
            if (data.IsPreSelectedRepository && firstTimeBackClick)
            {
                firstTimeBackClick = false;//we have to protect multiple clicks
                data.IsPreSelectedRepository = false;
                NavigationService.Navigate(Controller.CreateFirstPage());
                return;
            }
            // Every later Back, or any Back without a preselected repository, uses normal history
            // navigation.
            NavigationService.GoBack();
        }

        public override void Finish()
        {
            // if ListBoxItem is selected, then add the PA to the data object and then it will be connected when the UI wizard finishes.
            // if ListBoxItem was previously selected but is no longer selected, remove the PA from data object 
            // and then it will be disconnected when the UI wizard finishes.
            Cursor oldcursor = Mouse.OverrideCursor;
            // Shows the wait cursor while each area's connection state is checked; the finally
            // block restores the previous cursor.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                data.InitializeProjectAreas();
                // Only areas currently listed are compared, so archived areas hidden by the
                // checkbox are neither connected nor disconnected.
                foreach (Object projectArea in this.ListBox_ProjectAreas.Items)
                {

                    ProjectAreaWorkingCopy pa = projectArea as ProjectAreaWorkingCopy;
                    // Selection is read from the list box, so items without a generated container
                    // are included as well.
                    {
                        // A selected area is queued for connecting only if it is not already
                        // connected, and an unselected one is queued for disconnecting only if it
                        // is connected, so unchanged areas produce no action.
                        if (this.ListBox_ProjectAreas.SelectedItems.Contains(projectArea))
                        {
                            if (!ProcessFactory.GetProcessClient().IsProjectAreaConnected(pa))
                            {
                                data.AddProjectAreaToConnect(pa);
                            }
                        }
                        else
                        {
                            if (ProcessFactory.GetProcessClient().IsProjectAreaConnected(pa))
                            {
                                data.AddProjectAreaToDisconnect(pa);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs and rethrows, so OnReturn is skipped and the wizard does not report success
                // after a failure.
                RTCTrace.Msg(TraceLevel.Error,
                               "In ConnectToProjectAreaFn2::Finish: Error in connecting to project areas " + e);
                throw;
            }
            finally
            {
                Mouse.OverrideCursor = oldcursor;
            }
            // Reached only when the loop completes without an exception; hands the filled wizard
            // data back to the controller as a success.
            Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.Success, data));
        }

    }
}
