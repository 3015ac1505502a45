/*
 * First page of the create-from-template wizard: the user picks a project area and one of its work
 * item templates, and the choices are written into the shared wizard data object. On construction
 * the project area combo is filled with the areas connected under the current area's parent, and a
 * non-blocking operation loads templates for the data's project area. That operation also stores
 * the area's "target" and "category" value lists in the wizard data for the second page's pickers,
 * and its completion callback refills the template list. Picking a template enables Next if it has
 * attribute variables and Finish otherwise; changing the project area clears the template choice
 * and reloads.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.ui.wizards.workitemtemplate;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.workitem.ui.dialogs.workitemtemplate
{
    /// <summary>
    /// Interaction logic for WorkItemTemplateSelectionPage1.xaml
    /// </summary>
    public partial class WorkItemTemplateSelectionPage1 : RTCPage
    {
        /// <summary>
        /// Shared with the controller and the second page; this page sets TemplateDto, TargetList
        /// and CategoryList on it.
        /// </summary>
        private readonly CreateWorkItemFromTemplateWizardData data;
        
        public WorkItemTemplateSelectionPage1(CreateWorkItemFromTemplateWizardController controller, CreateWorkItemFromTemplateWizardData wizardData)
            : base(controller)
        {
            InitializeComponent();
            data = wizardData;
            WindowTitle = controller.DialogTitle;
            InitializeProjectAreas();
            // With no project area in the data, the operation returns null and the completion
            // callback leaves the template list empty.
            GetTemplatesForProjectArea(data.ProjectArea);
            
            ButtonPanel.SetNavigationHandler(this);
        }

        private void InitializeProjectAreas()
        {
            RTCTrace.Msg(TraceLevel.Verbose, "Initializing Project areas in WorkItemTemplateSelectionPage1");
            ProjectAreaWorkingCopy selectedProjectArea = data.ProjectArea;
            if (selectedProjectArea == null)
            {
                return;
            }

            // Connected areas are looked up under the selected area's Parent, not the area itself.
            List<ProjectAreaWorkingCopy> connectedProjectAreas = ProcessClient.DefaultInstance.GetConnectedProjectAreas(selectedProjectArea.Parent);
            if (connectedProjectAreas != null && connectedProjectAreas.Count > 0)
            {
                ProjectAreaSelectionCombo.ItemsSource = connectedProjectAreas;
                foreach (ProjectAreaWorkingCopy pa in connectedProjectAreas)
                {
                    // Matching on DTO ItemId finds the entry for the same project area even when
                    // it is not the same object instance as data.ProjectArea.
                    if (pa.DTO.ItemId == selectedProjectArea.DTO.ItemId)
                    {
                        ProjectAreaSelectionCombo.SelectedItem = pa;
                        break;
                    }
                }
                // Subscribed only after the initial SelectedItem is set, so that first assignment
                // does not start a second template load.
                ProjectAreaSelectionCombo.SelectionChanged += OnProjectAreaSelectionComboSelectionChanged;
            }

        }

        private void OnProjectAreaSelectionComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProjectAreaWorkingCopy selectedProjectArea = ProjectAreaSelectionCombo.SelectedItem as ProjectAreaWorkingCopy;
            // Clearing the template and data.TemplateDto before reloading keeps a template from
            // the previous area from being carried forward; Next and Finish stay off until a new
            // template is picked.
            TemplateListBox.SelectedItem = null;
            data.TemplateDto = null;
            DescriptionTextBox.Text = string.Empty;
            ButtonPanel.EnableNextButton = false;
            ButtonPanel.EnableFinishButton = false;
            if (selectedProjectArea != null)
            {
                GetTemplatesForProjectArea(selectedProjectArea);
            }
        }

        private void GetTemplatesForProjectArea(ProjectAreaWorkingCopy projectArea)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemTemplateSelectionPage1: Entering GetTemplatesForProjectArea");
            EmbeddedProgressViewer viewer = new EmbeddedProgressViewer(Block_Progress, true, null);
            // IsBlocking is false so the page stays usable while progress is shown in
            // Block_Progress; the results arrive in GetTemplatesForProjectAreaCompleted.
            OperationRunner<ProjectAreaWorkingCopy, WorkItemTemplateDTO[]> opRunner = new OperationRunner<ProjectAreaWorkingCopy, WorkItemTemplateDTO[]>(viewer) {IsBlocking = false};
            opRunner.Run(GetTemplatesForProjectAreaOperation, projectArea, GetTemplatesForProjectAreaCompleted);
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemTemplateSelectionPage1: Exiting GetTemplatesForProjectArea");
        }

        WorkItemTemplateDTO[] GetTemplatesForProjectAreaOperation(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // Ten work units in total: 2 at the start, 2 for each of the three server calls and 2
            // at the end. A null project area returns after the first 2, and the finally block
            // still calls Done.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemTemplate_ProgressMessage, 10);
            try
            {
                monitor.Worked(2);
                if (projectArea == null)
                {
                    return null;
                }
                
                WorkItemTemplateDTO[] pagedResult = QueryClient.DefaultInstance.GetWorkItemTemplates(projectArea, new SubProgressMonitor(monitor, 2));
                // The value lists are stored on the wizard data here, inside the operation, rather
                // than returned; only the templates go to the completion callback.
                data.TargetList = WorkItemClient.DefaultInstance.GetValues(projectArea, null, "target", null, null, new SubProgressMonitor(monitor, 2));
                data.CategoryList = WorkItemClient.DefaultInstance.GetValues(projectArea, null, "category", null, null, new SubProgressMonitor(monitor, 2));
                
                monitor.Worked(2);
                return pagedResult;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// On cancel or error the method returns before touching the list, so the templates shown
        /// earlier stay in place.
        /// </summary>
        void GetTemplatesForProjectAreaCompleted(ProjectAreaWorkingCopy projectArea, WorkItemTemplateDTO[] result, bool isCanceled, System.Exception exception)
        {
            if (isCanceled)
            {
                RTCTrace.Msg(TraceLevel.Verbose, "GetTemplatesForProjectArea is cancelled");
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.Error_WorkItemTemplate_Creation, exception);
                RTCTrace.Msg(TraceLevel.Verbose, " error during GetTemplatesForProjectArea is cancelled" + exception.Message);
                return;
            }
            
            try
            {
                // Cleared before refilling, so a null result leaves an empty list.
                TemplateListBox.Items.Clear();
                if (result != null)
                {
                    foreach (WorkItemTemplateDTO workItemTemplateDTO  in result)
                    {
                        TemplateListBox.Items.Add(workItemTemplateDTO);
                    }
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.Error_WorkItemTemplate_Creation, e);
            }
        }

        private void OnTemplateListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "Template list box selection changed");
            WorkItemTemplateDTO selectedTemplate = TemplateListBox.SelectedItem as WorkItemTemplateDTO;
            if (selectedTemplate != null)
            {
                DescriptionTextBox.Text = selectedTemplate.Description;
                data.TemplateDto = selectedTemplate;

                // Example: a template with two attribute variables enables only Next, leading to
                // the variables page; with none or a null array only Finish is enabled.
                if (selectedTemplate.AttributeVariables != null && selectedTemplate.AttributeVariables.Length > 0)
                {
                    ButtonPanel.EnableNextButton = true;
                    ButtonPanel.EnableFinishButton = false;
                }
                else
                {
                    ButtonPanel.EnableNextButton = false;
                    ButtonPanel.EnableFinishButton = true;
                }
            }
            else
            {
                // With no template selected neither Next nor Finish is available.
                ButtonPanel.EnableNextButton = false;
                ButtonPanel.EnableFinishButton = false;
            }
        }

        /// <summary>
        /// Returns FINISHED with the shared data straight from this page, the path used when the
        /// template has no attribute variables.
        /// </summary>
        public override void Finish()
        {
            Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.FINISHED, data));
        }
    }
}
