/*
 * Drives the change-flow-target wizard page around a workspace-and-stream picker. On construction
 * it fetches the active workspace's current flow targets through an operation runner and splits
 * them into cached stream and workspace targets. It then initializes the picker with those targets
 * and a starting repository. Picker selection enables or disables the OK button. Finishing, by OK
 * or a double-click, resolves the target repository, notes whether the choice is already a flow
 * target, and saves through ChangeFlowTargetViewModel. The save outcome, or Cancel, is reported
 * through the wizard data's OnReturn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    /// <summary>
    /// Interaction logic for ChangeFlowTargetWizard.xaml
    /// </summary>
    public partial class ChangeFlowTargetWizard : Page
    {
        private readonly ChangeFlowWizardData data;
        /// <summary>
        /// Both flags are set by PerformSaveFlowTarget just before the save runs and are read by
        /// the save worker.
        /// </summary>
        private bool isSetAsDefault = false;
        private bool isCachedWorkspace = false;
        /// <summary>
        /// Existing flow targets from the initial fetch, split by kind. They mark a selection as
        /// already cached and also seed the picker.
        /// </summary>
        private List<BasicWorkspaceDetails> cachedWorkspaceTargets = new List<BasicWorkspaceDetails>();
        private List<BasicWorkspaceDetails> cachedStreamTargets = new List<BasicWorkspaceDetails>();

        public BasicWorkspaceDetails SelectedWorkspace { get; private set; }

        #region Constructors
        /// <summary>
        /// Represents Change Flow Target wizard. Inputs to this wizard are passed through the ChangeFlowWizardData data class.
        /// </summary>
        /// <param name="data">Change Flow Target wizard user input data.</param>
        public ChangeFlowTargetWizard(ChangeFlowWizardData data)
        {
            // InitializeComponent must run before Init, which hands picker.Block_Progress to the
            // progress viewer; a double-click on a picker entry finishes the wizard just like OK.
            this.data = data;

            // Visual Componentry initialization
            InitializeComponent();

            // Application initialization
            Init();

            // Register event handlers in the main page
            picker.WorkspaceStreamDoubleClicked += OnFinish;
            picker.WorkspaceStreamSelected += PerformWorkspaceStreamSelected;
            picker.WorkspaceStreamUnselected += PerformWorkspaceStreamUnselected;
                       
            // The set-as-default checkbox applies only to workspace-level changes, so it is hidden
            // when components are being retargeted.
            if (!data.Input.WorkspaceToBeChanged)
            {
                this.cbox_isdefault.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        // Initialize
        private void Init()
        {
            // Runs GetFlowTarget with the active workspace id through an operation runner that
            // shows progress in the picker's progress block; GetFlowTargetRunCompleted then fills
            // the caches and initializes the picker.
            EmbeddedProgressViewer viewer = new EmbeddedProgressViewer(picker.Block_Progress, true, null);
            OperationRunner<string, List<BasicWorkspaceDetails>> runner = new OperationRunner<string, List<BasicWorkspaceDetails>>(viewer);
            runner.Run(
                GetFlowTarget
            , data.Input.ActiveWorkspaceItemId,
                GetFlowTargetRunCompleted
            );
        }

        // Handling Cancel event
        private void OnCancel(object sender, EventArgs e)
        {
            // Reports Canceled to the wizard host without saving anything.
            data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Canceled, data));
        }

        // Handling Finish (Ok) event
        private void OnFinish(object sender, EventArgs e)
        {
            PerformSaveFlowTarget(sender, e);
        }

        // Perform stream selection
        private void PerformWorkspaceStreamSelected(object sender, EventArgs e)
        {
            // Stores the picker's current selection and enables OK; unselecting clears it and
            // disables OK again.
            SelectedWorkspace = picker.GetSelectedWorkspaceStream();
            // Enabling fetch button
            Button_Ok.IsEnabled = true;
        }

        // Unselect occures
        private void PerformWorkspaceStreamUnselected(object sender, EventArgs e)
        {
            SelectedWorkspace = null;
            // Disabling fetch button
            Button_Ok.IsEnabled = false;
        }

        // Save Flow Target
        private void PerformSaveFlowTarget(object sender, EventArgs e)
        {
            // Only if the workspace is set, the boolean for setting default flow target should be considered
            if (data.Input.WorkspaceToBeChanged)
            {
                // Comparing with true treats an unchecked checkbox and an indeterminate (null) one
                // alike.
                if (this.cbox_isdefault.IsChecked == true)
                {
                    isSetAsDefault = true;
                }
            }

            // in a selected target workspace or stream based on the radio button behavior, and for the selected repository
            // perform flow target set
            if (picker.SearchRepository.SelectedItem == null)
            {
                // When no repository is chosen, nothing is saved and the wizard stays open.
                return;
            }

            // Save operation can be performed
            foreach (BasicWorkspaceDetails cachedWorkspaceTarget in cachedWorkspaceTargets)
            {
                // A selection whose ItemId matches an existing workspace or stream flow target is
                // saved with isCachedWorkspace set.
                if (cachedWorkspaceTarget.ItemId == picker.GetSelectedWorkspaceStream().ItemId)
                {
                    this.isCachedWorkspace = true;
                    break;
                }
            }
            if (!this.isCachedWorkspace)
            {
                foreach (BasicWorkspaceDetails cachedStreamTarget in cachedStreamTargets)
                {
                    if (cachedStreamTarget.ItemId == picker.GetSelectedWorkspaceStream().ItemId)
                    {
                        this.isCachedWorkspace = true;
                        break;
                    }
                }
            }
            // Looks up the repository named by the selected combo item's text and stores it on the
            // input, which the view model reads as the target repository during the save.
            ITeamRepository target_repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository((picker.SearchRepository.SelectedItem as ComboBoxItem).Content as string);
            data.Input.TargetRepository = target_repo;

            FlowTargetInputObject save_param = data.Input;
            EmbeddedProgressViewer viewer = new EmbeddedProgressViewer(picker.Block_Progress, true, null);
            OperationRunner<FlowTargetInputObject, object> saveRunner = new OperationRunner<FlowTargetInputObject, object>(viewer);
            // The runner is set non-blocking; WorkerRunSave performs the save and
            // WorkerCompletedSave reports the outcome.
            saveRunner.IsBlocking = false;
            saveRunner.Run(
                WorkerRunSave
            , save_param,
                WorkerCompletedSave
            );

        }

        // Worker for fetching current flow targets
        private List<BasicWorkspaceDetails> GetFlowTarget(string workspaceId, IProgressMonitor monitor)
        {
            ScmClient monoClient = ScmClient.DefaultInstance;
            try
            {
                // Ten work units in total, two of which are handed to the workspace fetch.
                monitor.BeginWork(SCMUILibraryResources.SearchingAddedFlowTargets, 10);

                // fetch the workspace associated with the flow target
                WorkspaceDTO wdto = monoClient.GetWorkspace(data.Input.SourceRepository, workspaceId, new SubProgressMonitor(monitor, 2));
                // fetch current flow targets
                List<BasicWorkspaceDetails> existing_flow_targets = new List<BasicWorkspaceDetails>();
                foreach (com.ibm.team.scm.Workspace targ in wdto.FlowTargets)
                {
                    // Each flow target is recorded with the source repository's URI, its name, its
                    // stream flag and its owner.
                    existing_flow_targets.Add(new BasicWorkspaceDetails(targ.ItemId, data.Input.SourceRepository.ConnectionInfo.RepositoryURI, targ.Name, targ.Stream, targ.Owner));
                }

                // A cancel request after the fetch discards the result by throwing, even though
                // the list is already built.
                if (monitor.Canceled)
                    throw new System.OperationCanceledException();
                return existing_flow_targets;
            }
            finally
            {
                monitor.Done();
            }
        }

        // OnComplete of performing flow target fetch
        private void GetFlowTargetRunCompleted(string workspaceId, List<BasicWorkspaceDetails> basicWorkspaceList, bool isCancelled, System.Exception error)
        {
            try
            {
                // On cancel the method returns early, so the picker is never initialized.
                if (isCancelled)
                    return;

                // A fetch error is only traced; the picker is still initialized, with empty caches
                // if no list came back.
                if (error != null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Change Flow Target dialog - Failed to fetch workspace DTO from active workspace ID: " + error);
                }

                if (basicWorkspaceList != null)
                {
                    // Splits the targets by the Stream flag into the two caches used by the picker
                    // and by the cached-target check on save.
                    foreach (BasicWorkspaceDetails fst in basicWorkspaceList)
                    {
                        if (fst.Stream)
                        {
                            cachedStreamTargets.Add(fst);
                        }
                        else
                        {
                            cachedWorkspaceTargets.Add(fst);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ChangeFlowTargetWizard::GetFlowTargetRunCompleted: error " + e);
            }
            // Starts the picker at the previous target repository when one was set, otherwise at
            // the source repository.
            WorkspaceStreamPickerDataContext dataContext = new WorkspaceStreamPickerDataContext((data.Input.WasTargetSet ? data.Input.OldTargetRepository : data.Input.SourceRepository), cachedWorkspaceTargets, cachedStreamTargets, true);
                        
            // Setting the contextual data - includes cache / searched repository data preferably
            picker.InitPicker(dataContext);
        }

        private object WorkerRunSave(FlowTargetInputObject ftObject, IProgressMonitor monitor)
        {
            try
            {
                // 100 units in total, half of which are passed to the view model's save.
                monitor.BeginWork(CommonMessages.SavingProgressMsg, 100);

                // A new view model is created for each save and takes the source, workspace and
                // target repository from the wizard data, including the TargetRepository set just
                // before.
                ChangeFlowTargetViewModel cftViewModel = new ChangeFlowTargetViewModel(data);
                cftViewModel.Save.Execute
                    (new ParmsSaveFlowTarget
                        (
                            picker.GetSelectedWorkspaceStream(),
                            this.isSetAsDefault,
                            this.isCachedWorkspace,
                            new SubProgressMonitor(monitor, 50)
                        )
                    );

                // Cancellation is checked only after the save call has returned.
                if (monitor.Canceled)
                    throw new System.OperationCanceledException();
                return null;
            }
            finally
            {
                monitor.Done();
            }
        }

        private void WorkerCompletedSave(FlowTargetInputObject ftobject, object result, bool isCancelled, System.Exception error)
        {
            try
            {
                // A cancelled save returns without calling OnReturn, so the wizard is not closed.
                if (isCancelled)
                    return;

                if (error != null)
                {
                    // A save error is shown to the user, and the wizard then returns Canceled.
                    ExceptionHandler.Handle(SCMUILibraryResources.ChangeFlowTarget, SCMUILibraryResources.GenericErrorSearchingStreams, error);
                    data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Canceled, data));
                    return;
                }

                // Only a save that finished with no error and no cancellation reports Finished.
                data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finished, data));
            }
            catch (System.Exception e)
            {
                // Exceptions raised while reporting the outcome are traced as warnings and not
                // propagated.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, 
                    "ChangeFlowTargetWizard::WorkerCompletedSave: error " + e);
            }
        }
    }
}
