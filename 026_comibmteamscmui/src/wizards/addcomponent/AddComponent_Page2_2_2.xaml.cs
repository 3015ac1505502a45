/*
 * Lists the snapshots of the workspace or stream held in the picker data and finishes the add with
 * the snapshot chosen. The constructor disables Next, clears the shared snapshot list and starts a
 * blocking fetch. The worker gets baseline sets from the filesystem client and refills
 * AllSnapshotsFromWS on the UI thread through the Dispatcher. GetSnapshotsComplete therefore
 * handles only cancellation and errors. Selecting a snapshot stores it and toggles Finish, and
 * Finish checks the optional validator before handing the data to the controller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Threading;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui.wizards.selectionwizard;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.itemssources;

using com.ibm.team.scm.common;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.dialogs;

namespace com.ibm.team.scm.ui.wizards.addcomponent {
	/// <summary>
	/// Interaction logic for AddComponent_Page2_2_2.xaml
	/// </summary>
	public partial class AddComponent_Page2_2_2 : RTCPage {
		AddComponentWizardData data;
		/// <summary>
		/// This is a parameterless delegate type, so the anonymous methods below can be passed to
		/// Dispatcher.Invoke, which takes a Delegate.
		/// </summary>
		private delegate void UpdateSnapshotSource();

        /// <summary>
        /// Checks the selection before the wizard goes on; none lets every selection pass.
        /// </summary>
        private readonly SelectionWizardGoNextValidator validator;

        private bool SelectionIsValid()
        {
            if (validator == null)
            {
                return true;
            }
            validator.SetWizadPageToValidate(this);
            string errorMessage;
            if (validator.Validate(out errorMessage))
            {
                return true;
            }
            WPFUtil.ShowModalDialog(new BasicMessageDialog(Controller.Parent, Controller.DialogTitle, errorMessage,
                System.Drawing.SystemIcons.Warning, MessageBoxButton.OK, MessageBoxResult.OK));
            return false;
        }

		public AddComponent_Page2_2_2(SelectionWizardController controller, SelectionWizardGoNextValidator validator = null) {
            this.validator = validator;
			Controller = controller;
			data = controller.WizardData as AddComponentWizardData;

			InitializeComponent();
			ButtonPanel.SetNavigationHandler(this);
			DataContext = data;

			// Next is switched off here, and only Finish is toggled, through the snapshot
			// selection.
			ButtonPanel.EnableNextButton = false;
			data.AllSnapshotsFromWS.Clear();
			GetSnapshotsForSelection();
		}

		private void GetSnapshotsForSelection() {
			ProgressMonitorDialog progressMonitorDialog =
                new ProgressMonitorDialog(Controller.Parent, SCMUILibraryResources.FETCHING_SNAPSHOTS);
			OperationRunner<ITeamRepository, object> searchrunner =
			   new OperationRunner<ITeamRepository, object>(progressMonitorDialog);
			searchrunner.IsBlocking = true;
			searchrunner.Run(
				delegate(ITeamRepository repository, IProgressMonitor monitor) {
					// Progress runs on 100 units: 10 here, 80 given to GetSnapshots, and 10 in the
					// finally block.
					monitor = ProgressMonitorUtil.BeginWork(monitor,
                        SCMUILibraryResources.FETCHING_COMPONENTS_TITLE, 100);
					monitor.Worked(10);

					try {
                        // The repository and workspace come from the picker data, not from the
                        // data.Repository passed in as the runner input. SelectedWorkspace must be
                        // non-null at this point.
                        List<BaselineSetWorkingCopy> baselineSets =
                                    FilesystemClient.DefaultInstance.GetSnapshots(data.WorkspaceStreamPickerData.SearchCriteria.Repository,
                                                data.WorkspaceStreamPickerData.SelectedWorkspace.Workspace, new SubProgressMonitor(monitor, 80));

                        // The list is replaced on the UI thread because the page binds to it.
                        // Clearing again inside the delegate means a repeated fill never
                        // duplicates items.
                        UpdateSnapshotSource updateDelegate = delegate {
                                            data.AllSnapshotsFromWS.Clear();
                                            if (baselineSets.Count > 0) {
                                                foreach (BaselineSetWorkingCopy baselineSet in baselineSets) {
                                                                ListBox_BaselineSetItem item = new ListBox_BaselineSetItem(baselineSet);
                                                                data.AllSnapshotsFromWS.Add(item);
                                                }
                                            }
                           };

                        // This is a sync call that will execute it on the actual UI thread, and wait for it to complete
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, updateDelegate);
                    } finally {
						monitor.Worked(10);
						monitor.Done();
					}
					// The runner's result is unused. The worker returns null because the list has
					// already been filled.
					return null;
				},
				data.Repository,
				GetSnapshotsComplete
			);
		} // GetSnapshotsForSelection
		// GetSnapshotsComplete
		private void GetSnapshotsComplete(ITeamRepository repository, object result,
					bool isCancelled, Exception error) {
			UpdateSnapshotSource updateDelegate = null;
			try {
				// On cancel or error, the list is emptied and Finish disabled on the UI thread. On
				// success nothing is needed here, since the worker filled the list.
				if (isCancelled || error != null) {
					updateDelegate
					= delegate {
						data.AllSnapshotsFromWS.Clear();
						ButtonPanel.EnableFinishButton = false;
					};
					// This is a sync call that will execute it on the actual UI thread, and wait for it to complete
					this.Dispatcher.Invoke(DispatcherPriority.Normal, updateDelegate);
					// Only an error is reported to the user; a cancel just leaves the empty list.
					if (error != null) {
						ExceptionHandler.Handle(Controller.Parent,
						                        SCMUILibraryResources.FETCHING_SNAPSHOTS,
							                    SCMUILibraryResources.FETCHING_SNAPSHOTS_ERROR, error);
						ButtonPanel.EnableFinishButton = false;
					}
				}
			}
			catch (Exception e) {
				RTCTrace.Msg(TraceLevel.Warning, "AddComponent_Page2_2_1::GetComponentsComplete: error " + e);
			}
		}
		private void ListBox_Snapshots_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// A deselection yields null through the 'as' cast, and that disables Finish.
			data.SelectedBaselineSet = ListBox_Snapshots.SelectedItem as ListBox_BaselineSetItem;
			if (data.SelectedBaselineSet != null)
				ButtonPanel.EnableFinishButton = true;
			else
				ButtonPanel.EnableFinishButton = false;
		}

		// CONTROLLER METHODS
		public override void Finish() {
			// A failed check shows the warning dialog and returns before the add operation starts,
			// keeping the wizard on this page.
			if (!SelectionIsValid()) {
				return;
			}
			OperationRunner<AddComponentWizardData, bool> addComponentRunner =
			   new OperationRunner<AddComponentWizardData, bool>(
				   new HiddenProgressViewer()
			     );
			addComponentRunner.Run(
				 ((AddComponentWizardController)Controller).RunBeforeOperation,
				data,
				((AddComponentWizardController)Controller).RunBeforeOperationCompleted);
		}

	} 
}
