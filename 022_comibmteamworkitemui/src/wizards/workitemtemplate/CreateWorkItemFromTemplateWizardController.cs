using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.process.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.dialogs.workitemtemplate;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.ui.wizards.workitemtemplate
{
    /// <summary>
    /// Controls the creation of a work item from a template.  Creates & submits a query based on the selected
    /// workitem template. Displays the results of the query in the Query Results UI.
    /// </summary>
    public class CreateWorkItemFromTemplateWizardController : WizardControllerWithOperationRunner
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">parent dependency object</param>
        /// <param name="dialogTitle">title of the wizard</param>
        /// <param name="data">the data object</param>
        public CreateWorkItemFromTemplateWizardController(DependencyObject parent, string dialogTitle, CreateWorkItemFromTemplateWizardData data)
            : base(parent, dialogTitle)
        {
            WizardData = data;
        }

        /// <summary>
        /// Create the first wizard page
        /// </summary>
        /// <returns>the first page or null if no first page</returns>
        public override Page CreateFirstPage()
        {
            return new WorkItemTemplateSelectionPage1(this, WizardData as CreateWorkItemFromTemplateWizardData);
        }

        /// <summary>
        /// create the next page based on current page.
        /// </summary>
        /// <param name="currentPage">current page</param>
        /// <returns>next page</returns>
        public override Page CreateNextPage(Page currentPage)
        {
            return new WorkItemTemplateSelectionPage2(this, WizardData as CreateWorkItemFromTemplateWizardData);
        }

        /// <summary>
        /// Operation that runs in the background thread.  Creates a query and submits the query to get the results.  The results
        /// are then returned.
        /// </summary>
        /// <param name="arg">argument of type string.  should always be null</param>
        /// <param name="monitor">progress monitor</param>
        /// <returns>the result of hte query or null if any errors occur</returns>
        protected override object RunOperation(object arg, IProgressMonitor monitor)
        {
            // The total of 12 units is claimed, but only 5 are passed to the sub monitor, and Done
            // in finally ends the rest.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemTemplate_CreateProgress_msg, 12);
            try
            {
                CreateWorkItemFromTemplateWizardData wizardData = WizardData as CreateWorkItemFromTemplateWizardData;
                                
                if (wizardData == null)
                {
                    return null;
                }

                string[] queryVariables = null;
                string[] queryVariableValues = null;

                // Arrays are sized for both variables. When only one is chosen, the second slot
                // stays null, e.g. only an iteration gives {"target", null}.
                if (wizardData.SelectedCategory != null || wizardData.SelectedIteration != null)
                {
                    queryVariables = new string[2];
                    queryVariableValues = new string[2];

                    var index = 0;
                    if (wizardData.SelectedCategory != null)
                    {
                        queryVariables[index] = "category";
                        // Index moves on only after a category, so the iteration goes to slot 1
                        // when a category was set and to slot 0 when it was not.
                        queryVariableValues[index++] = wizardData.SelectedCategory.Id;
                    }
                    if (wizardData.SelectedIteration != null)
                    {
                        queryVariables[index] = "target";
                        queryVariableValues[index] = wizardData.SelectedIteration.Id;
                    }
                }

                // Throws if no template has been chosen; RunCompleted then receives the error and
                // reports it.
                return QueryClient.DefaultInstance.PostInstantiateWorkItemTemplate(wizardData.ProjectArea, 
                    wizardData.TemplateDto.Id, queryVariables, queryVariableValues, new SubProgressMonitor(monitor, 5));
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// takes the result of the background task of type OperationReportDTO and depending on content, 
        /// creates a QueryOperatorProxy and submits a query. 
        /// </summary>
        /// <param name="arg">argument passed to the background task</param>
        /// <param name="result">result from teh background task</param>
        /// <param name="isCancelled">if the task was cancelled or not</param>
        /// <param name="error">any exception that occurred while performing background task object</param>
        protected override void RunCompleted(object arg, object result, bool isCancelled, Exception error)
        {
            if (isCancelled)
            {
                RTCTrace.Msg(TraceLevel.Verbose, "Create from template is cancelled");
                return;
            }

            if (error != null)
            {
                ExceptionHandler.HandleException(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.Error_WorkItemTemplate_Creation, error);
                return;
            }

            try
            {
                OperationReportDTO opReport = result as OperationReportDTO;
                if (opReport == null)
                {
                    return;
                }
                var wizardData = WizardData as CreateWorkItemFromTemplateWizardData;
                if (wizardData == null)
                {
                    return;
                }

                EditableQueryDTO queryDto = opReport.Query;
                if (queryDto != null)
                {
                    List<string> workItemIds = GetWorkItemIds(queryDto);
                    WorkItemsUIUtil.ShowWorkItems(queryDto.Name, workItemIds, wizardData.ProjectArea);

                    // Open work item if the template created only 1 work item
                    if (queryDto.Expression.AttributeExpressions[0].Values.Length == 1)
                    {
                        var strId = queryDto.Expression.AttributeExpressions[0].Values[0].Id;
                        var id = 0;
                        // Ids that do not parse or are not above 0 are only traced, and nothing is
                        // opened.
                        if (Int32.TryParse(strId, out id) && id > 0)
                        {                        
                            WorkItemEditorProviderUtil.OpenWorkIteminEditor(null,
                                wizardData.ProjectArea.Parent, id);
                        }
                        else
                        {
                            RTCTrace.Msg(TraceLevel.Error, "Create work item from template returned an invalid work item id");
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.Error_WorkItemTemplate_Creation, ex);
            }
        }

        
        // Retrieves query results from query result data transfer object
        private List<string> GetWorkItemIds(EditableQueryDTO queryDto)
        {
            var workItemIds = new List<string>();

            if (queryDto == null || queryDto.Expression == null || queryDto.Expression.AttributeExpressions == null)                
            {
                return workItemIds;
            }
            if ((queryDto.Expression.AttributeExpressions[0] == null) ||
                (queryDto.Expression.AttributeExpressions[0].Values == null))
            {
                return workItemIds;
            }
                 

            UIItemDTO[] uiItemDtoArray = queryDto.Expression.AttributeExpressions[0].Values;
            workItemIds.AddRange(uiItemDtoArray.Select(uiItemDto => uiItemDto.Id));

            return workItemIds;
        }

    }
}
