/*
 * First wizard page, where the user picks existing work items or chooses to create a new one. On
 * load it looks up the project area that owns the target workspace. If none is found, it limits
 * the selection control to the repository and returns to the controller when the control still has
 * no project area. Events from the selection control and the two radio buttons write the chosen
 * work items or the create-new choice into the shared wizard data, which the submit-for-review
 * handler reads, and they switch the Next button.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.client;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.wizards;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.workitem.util;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.scm.workitem.wizards
{
    public partial class DeliverResolveOrSubmitReviewWizard_Page1 : RTCPage
    {
        private readonly DependencyObject parentControl;

        /// <summary>
        /// Shared wizard data taken from the controller; this page writes the work items, the
        /// create-new choice and the project area into it.
        /// </summary>
        private DeliverResolveOrSubmitReviewWizardData data;

        /// <summary>
        /// Read from the selection control on every access, so it reflects whatever the control
        /// holds after SetProjectArea or RestrictToRepository.
        /// </summary>
        private ProjectAreaWorkingCopy projectArea
        {
            get { return workItemSelectionUserControl.GetProjectArea(); }
        }

        public DeliverResolveOrSubmitReviewWizard_Page1(DependencyObject parent, string title, WizardController wizardController, bool multiSelection)
            : base(title, wizardController)
        {
            // InitializeComponent must run first, because the named controls used below exist only
            // after it.
            this.InitializeComponent();
            this.parentControl = parent;
            this.data = Controller.WizardData as DeliverResolveOrSubmitReviewWizardData;

            this.workItemSelectionUserControl.parentObject = parent;
            // Whether several work items may be picked is decided by the code that creates the
            // page.
            this.workItemSelectionUserControl.multipleSelection = multiSelection;

            this.SetResourceStrings();
            this.ButtonPanel.SetNavigationHandler(this);

            // Hook up handlers
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            // A completed search only updates the description text; the selection events are what
            // feed the wizard data.
            this.workItemSelectionUserControl.OnSearchCompleted += new EventHandler<System.EventArgs>(this.SelectionControl_OnSearchCompleted);
            this.workItemSelectionUserControl.OnWorkItemsSelected += new EventHandler<System.EventArgs>(this.SelectionControl_OnWorkItemsSelected);
            this.workItemSelectionUserControl.OnWorkItemsDeselected += new EventHandler<System.EventArgs>(this.SelectionControl_OnWorkItemsDeselected);
            this.workItemSelectionUserControl.OnWorkItemDoubleClicked += new EventHandler<System.EventArgs>(this.SelectionControl_OnWorkItemDoubleClicked);
        }

        private void SetResourceStrings()
        {
            this.TopStackPanel.PanelName = ResourceUtil.DeliverAndResolveWizardPage1_PannelName;
            this.TopStackPanel.PanelSummary = ResourceUtil.DeliverAndResolveWizardPage1_PannelSummary;

            this.RadioButton_CreateNew.Content =
                " " + ResourceUtil.DeliverAndResolveWizardPage1_RadioButton_CreateNew;
            this.RadioButton_SelectExisting.Content =
                " " + ResourceUtil.DeliverAndResolveWizardPage1_RadioButton_SelectExisting;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            IProgressViewer progressMonitor = new ProgressMonitorDialog(this, Title);
            OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(progressMonitor);

            // Notice the IsBlocking to prevent the users from clicking Cancel and then re-running the query
            // to get the project area, this could cause some interesting behaviors. 
            operationRunner.IsBlocking = true;
            // Set by the work delegate and read right after Run returns; it stays null when the
            // lookup fails, throws or is cancelled.
            ProjectAreaWorkingCopy projArea = null;
            operationRunner.Run(
                delegate(object input, IProgressMonitor monitor)
                {
                    // Looks up the project area that owns the target workspace in the repository
                    // from the wizard data, reporting through the runner's monitor.
                    projArea = ScmWorkItemUtil.GetOwnerProjectArea(data.RepositoryUrl, data.TargetWorkspaceItemId, monitor);
                    return null;
                },
                null,
                delegate(object input, object output, bool isCancelled, Exception error)
                {
                    // A cancelled or failed lookup is only traced; projArea then stays null, so
                    // the code after Run takes the repository-only fallback.
                    if (isCancelled)
                    {
                        return;
                    }
                    if (error != null)
                    {
                        RTCTrace.Msg(TraceLevel.Error, "Could not retrieve project area details.");
                    }
                });

            if (projArea != null)
            {
                this.workItemSelectionUserControl.SetProjectArea(projArea);
            }
            else
            {
                // Without a project area, the selection control is at least limited to the
                // repository named in the wizard data.
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(data.RepositoryUrl);
                this.workItemSelectionUserControl.RestrictToRepository(repository);
            }

            // When there isn't a project area, there is nothing to do.
            if (projectArea == null)
            {
                // The check goes through the property, which reads what the selection control now
                // holds. With no project area, the user is told and the page returns to the
                // controller with a null result, skipping the assignment below.
                MessageDialog.Info(this, Title, ResourceUtil.SetupWorkItemViewPage_NOT_CONNECTED_TO_PROJECT_AREA);
                Controller.OnReturn(this, null);
                return;
            }
            // Stored in the wizard data for use after this page.
            data.ProjectArea = projectArea;
        }
       
        /// <summary>
        /// Display the search result description.
        /// </summary>
        private void SelectionControl_OnSearchCompleted(object sender, System.EventArgs e)
        {
            this.foundDescription.Text = this.workItemSelectionUserControl.GetSearchResultDescription();
        }

        /// <summary>
        /// Enable the Next button.
        /// </summary>
        private void SelectionControl_OnWorkItemsSelected(object sender, System.EventArgs e)
        {
            // The control's whole current selection replaces data.WorkItems each time rather than
            // being appended.
            this.data.WorkItems = this.workItemSelectionUserControl.GetWorkItems();
            this.ButtonPanel.EnableNextButton = true;
        }

        /// <summary>
        /// Disable the Next button.
        /// </summary>
        private void SelectionControl_OnWorkItemsDeselected(object sender, System.EventArgs e)
        {
            // Only Next is disabled; data.WorkItems keeps the last selection until a later
            // selection event overwrites it.
            this.ButtonPanel.EnableNextButton = false;
        }

        /// <summary>
        /// Trigger Next button.
        /// </summary>
        private void SelectionControl_OnWorkItemDoubleClicked(object sender, System.EventArgs e)
        {
            // A double-click records the selection as a normal select does, then advances without
            // waiting for Next.
            this.data.WorkItems = this.workItemSelectionUserControl.GetWorkItems();
            this.GoNext();
        }

        /// <summary>
        /// Sets up items depending on differences in UI state (radio buttons).
        /// </summary>
        private void OptionSelected(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and an unset state counts as unchecked, so nothing
            // changes when neither button is checked.
            if (this.RadioButton_CreateNew.IsChecked ?? false)
            {
                this.WorkItemPicker.IsEnabled = false;
                this.data.CreateNewWorkItem = true;
                // Creating a new work item needs no pick, so Next is enabled at once.
                this.ButtonPanel.EnableNextButton = true;
            }
            else if (this.RadioButton_SelectExisting.IsChecked ?? false)
            {
                this.WorkItemPicker.IsEnabled = true;
                this.data.CreateNewWorkItem = false;
                // Next stays off until the selection control raises a selection event.
                this.ButtonPanel.EnableNextButton = false;
            }
        }
    }
}
