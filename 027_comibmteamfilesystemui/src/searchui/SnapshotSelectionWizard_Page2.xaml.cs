/*
 * Second page of the snapshot wizard, which lists the snapshots of the workspace chosen on page 1.
 * Its constructor binds the list control to the collection in the shared wizard data and starts a
 * background fetch at once. During the fetch the list is disabled and a wait cursor shown;
 * WorkerCompleted fills the collection, reports errors, and restores the list and cursor.
 * Selecting a snapshot enables Finish. Double-click and Finish both call PerformAction, which
 * returns OK to the controller when a snapshot is selected and CANCEL otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.ui.searchui
{
    public partial class SnapshotSelectionWizard_Page2 : RTCPage
    {
        /// <summary>
        /// This is the same object the controller holds as WizardData, so selections made here are
        /// visible to the controller.
        /// </summary>
        private searchdata.SnapshotSelectionWizardData data;
        private Cursor oldCursor;

        public SnapshotSelectionWizard_Page2(string windowTitle, WizardController wizardController, String panelSummary)
            : base(windowTitle, wizardController)
        {
            InitializeComponent();

            TopStackPanel.PanelSummary = panelSummary;

            data = Controller.WizardData as searchdata.SnapshotSelectionWizardData;
            this.DataContext = data;

            ButtonPanel.SetNavigationHandler(this);
            oldCursor = null;

            // This binds to the collection that CreateNextPage created just before this page;
            // AddSnapshotInfo fills that same instance, so no rebinding is needed.
            this.SnapshotListControl.DataContext = data.SnapshotListForSelectedWorkspace;
            this.SnapshotListControl.OnSelectionChanged_SnapshotList += SnapshotListControl_OnSelectionChanged_SnapshotList;
            this.SnapshotListControl.OnMouseDoubleClick_SnapshotList += SnapshotListControl_OnMouseDoubleClick_SnapshotList;

            // The fetch starts as soon as the page is built, using the SelectedWorkspace from page
            // 1.
            ShowSnaphots();
        }

        public void ShowSnaphots()
        {
            this.SnapshotListControl.IsEnabled = false;
            // The previous override cursor is saved here and put back in WorkerCompleted's finally
            // block.
            oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            // The hidden viewer shows no progress, so the wait cursor and the disabled list are
            // the only feedback.
            IProgressViewer viewer = new HiddenProgressViewer();
            OperationRunner<searchdata.SnapshotSelectionWizardData, com.ibm.team.filesystem.rest.client.sync.GetBaselineSetsDTO> op = new OperationRunner<searchdata.SnapshotSelectionWizardData,
                com.ibm.team.filesystem.rest.client.sync.GetBaselineSetsDTO>(viewer);
            op.Run(WorkerRun, data, WorkerCompleted);
        }

        private com.ibm.team.filesystem.rest.client.sync.GetBaselineSetsDTO WorkerRun(searchdata.SnapshotSelectionWizardData data, IProgressMonitor monitor)
        {
            // Two of the 10 units are marked done at once, and the remaining 8 go to the snapshot
            // request.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingSnapshots, 10);   
            monitor.Worked(2);
            try
            {
                var parms = new com.ibm.team.filesystem.client.rest.parameters.ParmsWorkspace();
                parms.repositoryUrl = data.RepositoryURL;
                // SelectedWorkspace must have been set on page 1, because its ItemId identifies
                // the workspace to query.
                parms.workspaceItemId = data.SelectedWorkspace.ItemId;
                return FilesystemClient.DefaultInstance.GetSnapshots(parms, new SubProgressMonitor(monitor, 8));
            }
            finally
            {
                monitor.Done();
            }
        }
        
        private void WorkerCompleted(searchdata.SnapshotSelectionWizardData input, com.ibm.team.filesystem.rest.client.sync.GetBaselineSetsDTO result, bool isCancelled, Exception error)
        {
            try
            {
                // Returning early still runs the finally block, so the list and cursor are
                // restored even on cancel or error.
                if (isCancelled)
                {
                    return;
                }

                if (error != null)
                {
                    com.ibm.team.foundation.ui.ExceptionHandler.Handle(FilesystemUIResources.FetchingSnapshotsTitle, FilesystemUIResources.ProblemFetchingSnapshots, error);
                    return;
                }

                // CheckAccess is true only on the control's dispatcher thread; on any other thread
                // the result is dropped.
                if (result != null && this.SnapshotListControl.CheckAccess())
                {
                    AddSnapshotInfo(input, result);
                }
            }
            finally
            {
                // re-enabled the list and remove the wait cursor
                this.SnapshotListControl.IsEnabled = true;
                Mouse.OverrideCursor = oldCursor;
            }
        }

        private void AddSnapshotInfo(searchdata.SnapshotSelectionWizardData input, com.ibm.team.filesystem.rest.client.sync.GetBaselineSetsDTO result)
        {
            if (input != null && result != null && result.BaselineSets != null)
            {
                // The list is cleared and refilled only when BaselineSets is present; otherwise it
                // is left unchanged.
                data.SnapshotListForSelectedWorkspace.Clear();
                foreach (com.ibm.team.filesystem.rest.client.core.BaselineSetDTO bl in result.BaselineSets)
                {
                    data.SnapshotListForSelectedWorkspace.Add(new searchdata.SnapshotListDialogData(bl));
                }
            }
        }

        private void SnapshotListControl_OnSelectionChanged_SnapshotList(object sender, EventArgs e)
        {
            // Deselecting disables Finish but leaves the earlier SelectedSnapshot in the data, and
            // PerformAction reads the selection again anyway.
            if (this.SnapshotListControl.ListView_Snapshots.SelectedItem != null)
            {
                data.SelectedSnapshot = this.SnapshotListControl.ListView_Snapshots.SelectedItem as searchdata.SnapshotListDialogData;
                ButtonPanel.EnableFinishButton = true;
            }
            else
            {
                ButtonPanel.EnableFinishButton = false;
            }
        }

        private void SnapshotListControl_OnMouseDoubleClick_SnapshotList(object sender, EventArgs e)
        {
            PerformAction();
        }

        private void PerformAction()
        {
            if (this.SnapshotListControl.ListView_Snapshots.SelectedItem != null)
            {
                data.SelectedSnapshot = this.SnapshotListControl.ListView_Snapshots.SelectedItem as searchdata.SnapshotListDialogData;
                // The controller's OnReturn turns this into IsFinished true.
                Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.OK, data));
            }
            else
            {
                // With nothing selected the result is CANCEL, and the controller clears
                // SelectedSnapshot.
                Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.CANCEL, data));
            }
        }

        /// <summary>
        /// The Finish button uses the same path as a double-click on a snapshot.
        /// </summary>
        public override void Finish()
        {
            PerformAction();
        }
    }
}
