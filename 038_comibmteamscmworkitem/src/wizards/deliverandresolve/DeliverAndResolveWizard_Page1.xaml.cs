/*
 * Page one of the wizard lets the user either create a new work item or pick existing ones in an
 * embedded selection control. On load it looks up the project area owning the target workspace and
 * scopes the control to it, or to the whole repository when none is found. It ends the wizard if
 * the control still has no project area. Selection events write the chosen items into the shared
 * data and toggle Next, which the controller uses to build page two.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wizards;
namespace com.ibm.team.scm.workitem.wizards.deliverandresolve
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.process.common;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.scm.ui;
    using com.ibm.team.scm.workitem.util;
    using com.ibm.team.workitem.ui.dialogs.workitemselection;
    using com.ibm.team.workitem.ui.utils;

    /// <summary>
    /// Interaction logic for DeliverAndResolveWizard_Page1.xaml
    /// </summary>
    public partial class DeliverAndResolveWizard_Page1 : RTCPage
    {
        private readonly DependencyObject parentControl;
        private DeliverAndResolveWizardData data;

        /// <summary>
        /// Read live from the selection control, so it reflects whatever area the control currently
        /// holds rather than a cached value.
        /// </summary>
        private ProjectAreaWorkingCopy projectArea
        {
            get { return workItemSelectionUserControl.GetProjectArea(); }
        }

        public DeliverAndResolveWizard_Page1(DependencyObject parent, string title, WizardController wizardController, bool multiSelection)
            : base(title, wizardController)
        {
            this.InitializeComponent();
            this.parentControl = parent;
            this.data = this.Controller.WizardData as DeliverAndResolveWizardData;
            
            workItemSelectionUserControl.parentObject = parent;
            workItemSelectionUserControl.multipleSelection = multiSelection;

            SetResourceStrings();
            ButtonPanel.SetNavigationHandler(this);
            Loaded += OnLoaded;
            // These handlers keep data.WorkItems and the Next button in step with the user's
            // choices in the control.
            workItemSelectionUserControl.OnSearchCompleted += SelectionControl_OnSearchCompleted;
            workItemSelectionUserControl.OnWorkItemsSelected += SelectionControl_OnWorkItemsSelected;
            workItemSelectionUserControl.OnWorkItemsDeselected += SelectionControl_OnWorkItemsDeselected;
            workItemSelectionUserControl.OnWorkItemDoubleClicked += SelectionControl_OnWorkItemDoubleClicked;
        }

        private void SetResourceStrings()
        {
            TopStackPanel.PanelName = ResourceUtil.DeliverAndResolveWizardPage1_PannelName;
            TopStackPanel.PanelSummary = ResourceUtil.DeliverAndResolveWizardPage1_PannelSummary;
            RadioButton_CreateNew.Content = ' ' + ResourceUtil.DeliverAndResolveWizardPage1_RadioButton_CreateNew;
            RadioButton_SelectExisting.Content = ' ' + ResourceUtil.DeliverAndResolveWizardPage1_RadioButton_SelectExisting;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            IProgressViewer progressViewer = new ProgressMonitorDialog(this, Title);
            OperationRunner<object, object> operationRunner = new OperationRunner<object, object>(progressViewer);
            // The lookup result is read straight after Run, so this relies on blocking mode
            // finishing the job before Run returns.
            operationRunner.IsBlocking = true;

            ProjectAreaWorkingCopy projArea = null;
            operationRunner.Run(
            (input, monitor) =>
            {
                projArea = ScmWorkItemUtil.GetOwnerProjectArea(data.RepositoryUrl, data.TargetWorkspaceItemId, monitor);
                return null;
            },
            null,
            (input, output, isCancelled, error) =>
            {
                // On cancel or error projArea stays null, so the code below falls back to
                // restricting the control to the repository.
                if (isCancelled)
                {
                    return;
                }
                if (error != null)
                {
                    RTCTrace.Msg(TraceLevel.Error, "Could not retrieve project area details.");
                    return;
                }
            });

            if (projArea != null)
            {
                workItemSelectionUserControl.SetProjectArea(projArea);
            }
            else
            {
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(data.RepositoryUrl);
                workItemSelectionUserControl.RestrictToRepository(repository);
            }

            // This checks the control's own area, not projArea: after the repository fallback it
            // can still be null, and then the user is told there is no project area and the wizard
            // ends with null return arguments.
            if (projectArea == null)
            {
                MessageDialog.Info(this, this.Title, com.ibm.team.workitem.ui.utils.ResourceUtil.SetupWorkItemViewPage_NOT_CONNECTED_TO_PROJECT_AREA);
                Controller.OnReturn(this, null);
                return;
            }
            else
            {
                data.ProjectArea = projectArea;
            }
        }

        private void SelectionControl_OnSearchCompleted(object sender, EventArgs e)
        {
            this.foundDescription.Text = workItemSelectionUserControl.GetSearchResultDescription();
        }

        /// <summary>
        /// Next stays disabled until something is selected, since the controller needs at least one
        /// work item to move on to page two.
        /// </summary>
        private void SelectionControl_OnWorkItemsSelected(object sender, EventArgs e)
        {
            data.WorkItems = workItemSelectionUserControl.GetWorkItems();
            ButtonPanel.EnableNextButton = true;
        }

        private void SelectionControl_OnWorkItemsDeselected(object sender, EventArgs e)
        {
            ButtonPanel.EnableNextButton = false;
        }

        private void SelectionControl_OnWorkItemDoubleClicked(object sender, EventArgs e)
        {
            // Double-click stores the selection and advances at once, as if Next had been pressed.
            data.WorkItems = workItemSelectionUserControl.GetWorkItems();
            GoNext();
        }

        private void OptionSelected(object sender, RoutedEventArgs e)
        {
            // Creating needs no selection, so Next is enabled right away and the picker disabled;
            // switching back to selecting disables Next again until a selection event re-enables
            // it.
            if (RadioButton_CreateNew.IsChecked == true)
            {
                this.WorkItemPicker.IsEnabled = false;
                data.CreateNewWorkItem = true;
                ButtonPanel.EnableNextButton = true;
            }

            else if (RadioButton_SelectExisting.IsChecked == true)
            {
                this.WorkItemPicker.IsEnabled = true;
                data.CreateNewWorkItem = false;
                ButtonPanel.EnableNextButton = false;
            }
        }
    }
}
