/*
 * Lets a user pick values of a query attribute from a list and check any query variables. The
 * constructor builds the title and one check box per variable, then starts an OperationRunner
 * fetch. The fetch requests every value of the attribute, archived ones included, turns each into
 * a CheckBoxUIItem with a resolved icon, and sets the resulting list as the list box DataContext.
 * Callers then read ParameterName, UpdateSelectedVariables and UpdateSelectedValues, which return
 * the chosen name, the variable DTOs and the selected value Ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.foundation.ui;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    /// <summary>
    /// Interaction logic for ListWidget.xaml
    /// </summary>

    public partial class ListWidget : System.Windows.Controls.UserControl, IQueryAttributeWidget
    {
        private com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea;
        private string parameterName;

        /// <summary>
        ///Constructor
        /// </summary>
        /// <param name="projectArea"></param>
        /// <param name="presentation"></param>
        public ListWidget(com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            // InitializeComponent must run first, because it creates TitleBlock, CheckBoxStack and
            // WidgetListBox, which the later calls use.
            InitializeComponent();
            this.projectArea = projectArea;
            this.parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);
            UpdateTitleAndOptions(presentation);
            GetValuesAndUpdateUI(presentation);
        }

        /// <summary>
        /// Update title and options
        /// </summary>
        /// <param name="presentation"></param>
        private void UpdateTitleAndOptions(QueryAttributePresentation presentation)
        {
            TitleBlock.Inlines.Add(new Bold(new Run(presentation.Label)));
            TitleBlock.Inlines.Add(new Run("  "));
            TitleBlock.Inlines.Add(new Italic(new Run(presentation.AttributeExpressionDTO.Operator.Label)));

            // add variables
            List<VariableDTO> variables = presentation.Variables;
            if (variables != null && variables.Count > 0)
            {
                foreach (VariableDTO variable in variables)
                {
                    // The VariableDTO is stored in CommandParameter so UpdateSelectedVariables can
                    // recover it from a checked box.
                    CheckBox checkbox = new CheckBox();
                    checkbox.Margin = new Thickness(10, 0, 10, 0);
                    checkbox.Content = variable.Label;
                    checkbox.CommandParameter = variable;
                    this.CheckBoxStack.Children.Add(checkbox);
                }
            }
        }
 
        /// <summary>
        /// Given a array of UIItemDTOs check value of id e.g. "parameterVariable" and return appropriate name
        /// </summary>
        /// <param name="dtoArrary"></param>
        private string GetParameterName(UIItemDTO[] dtoArrary)
        {
            // Returns the Name of the first item whose Id is exactly "parameterVariable". It
            // returns null for a null or empty array, or when no item matches.
            if (dtoArrary == null || dtoArrary.Length == 0)
            {
                return null;
            }
            foreach (UIItemDTO uiItemDTO in dtoArrary)
            {
                if (!String.IsNullOrEmpty(uiItemDTO.Id) && (uiItemDTO.Id.Equals("parameterVariable")))
                {
                    return uiItemDTO.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Get list values for the attribte and update list
        /// </summary>
        /// <param name="presentation"></param>
        private void GetValuesAndUpdateUI(QueryAttributePresentation presentation)
        {
            // runner.Run takes the work method, its argument and the completion callback, which
            // gets the result, a cancel flag and any exception.
            com.ibm.team.foundation.core.operationrunner.IProgressViewer viewer =
               new com.ibm.team.foundation.ui.operationrunner.VsStatusbarProgressViewer(this, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES);
            com.ibm.team.foundation.core.operationrunner.OperationRunner<QueryAttributePresentation, List<CheckBoxUIItem>> runner =
                new com.ibm.team.foundation.core.operationrunner.OperationRunner<QueryAttributePresentation, List<CheckBoxUIItem>>(viewer);
            runner.Run(
                GetListValuesRun,
                presentation,
                GetListValuesRunCompleted);
        }

        private List<CheckBoxUIItem> GetListValuesRun(QueryAttributePresentation argument, com.ibm.team.foundation.core.operationrunner.IProgressMonitor monitor)
        {

            // Ten units of work are declared, and each value's icon lookup takes one unit through
            // its own SubProgressMonitor, so progress moves forward item by item.
            monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 10);
            // Created before the try so an empty list is returned when the response has no usable
            // item set.
            List<CheckBoxUIItem> checkboxItemList = new List<CheckBoxUIItem>();
            try
            {
                com.ibm.team.workitem.client.IWorkItemClient client = com.ibm.team.workitem.client.internalimpl.WorkItemClient.DefaultInstance;

                com.ibm.team.workitem.rest.dto.UIItemSetDTO[] allValues = client.GetAllValues(this.projectArea,
                                null,
                                new string[] { argument.Id},
                                true,   // include all
                                true,   // include archived
                                monitor);
                // Only a response with exactly one item set, the one for argument.Id, is read; a
                // null UiItems array also leaves the list empty.
                if (allValues != null && (allValues.Length == 1))
                {
                    UIItemDTO[] uiItemDTOs = allValues[0].UiItems;
                    if (uiItemDTOs != null)
                    {
                        foreach (UIItemDTO uiItemDTO in uiItemDTOs)
                        {
                            // fetch image Uri for rendering the widget
                            Uri icon = ImageLocationFetcher.GetImageLocation(uiItemDTO.IconUrl, this.projectArea.Parent, new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 1));

                            checkboxItemList.Add(new CheckBoxUIItem()
                            {
                                Icon = icon,
                                Id = uiItemDTO.Id,
                                Label = uiItemDTO.Label
                            });
                        }
                    }
                }
                else
                {
                    // no values returned not an error
                }

                return checkboxItemList;
            }
            finally
            {
                // Done runs even when the fetch throws, so the status bar progress always ends.
                com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.Done(monitor);
            }
        }

        private void GetListValuesRunCompleted(QueryAttributePresentation argument, List<CheckBoxUIItem> result, bool iscanceled, Exception exception)
        {
            if (iscanceled)
            {
                // do not show any error if operation is cancelled by user
                return;
            }

            // An error is shown to the user and traced, and the list box keeps its previous
            // DataContext.
            if (exception != null)
            {
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.ERROR_FETCHING_QUERIES, exception);
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, exception.Message);
                return;
            }

            try
            {
                // Each completed fetch replaces the DataContext with the whole result list; there
                // is no local archived filter here.
                WidgetListBox.DataContext = result;
            }
            catch (Exception e)
            {
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ListWidget::GetListValuesRunCompleted: errors " + e);
            }
        }

        #region public methods to access parameter name, custom attributes and variable values

        public string ParameterName {       
            get
            {
                return this.parameterName;
            }
        }

        public System.Collections.Generic.List<VariableDTO> UpdateSelectedVariables()
        {
            // Gets the Enumerator for the colleciton of UIElement objects contained by the panel.    
            UIElementCollection uiElements = CheckBoxStack.Children;
            // Collects the VariableDTO of every checked CheckBox, with an IsChecked of null
            // counted as unchecked. Null is returned rather than an empty list when none qualify.
            if (uiElements == null || uiElements.Count <= 0)
            {
                return null;
            }
            List<VariableDTO> variableDTOList = new List<VariableDTO>();
            foreach (Object obj in uiElements)
            {
                if (obj is CheckBox)
                {
                    bool? isChecked = ((CheckBox)obj).IsChecked;
                    if (isChecked.HasValue && isChecked.GetValueOrDefault())
                    {
                        VariableDTO variable = ((CheckBox)obj).CommandParameter as VariableDTO;
                        if (variable != null)
                        {
                            variableDTOList.Add(variable);
                        }
                    }
                }
            }

            if (variableDTOList.Count <= 0)
            {
                return null;
            }
            else
            {
                return variableDTOList;
            }

        }

        public System.Collections.Generic.List<string> UpdateSelectedValues()
        {
            if (WidgetListBox.SelectedItems.Count == 0)
            {
                return null;
            }
            System.Collections.IList selectedItems = WidgetListBox.SelectedItems;
            if (selectedItems == null || selectedItems.Count <= 0)
            {
                return null;
            }
            List<string> combowidgetvalueDTOList = new List<string>();
            foreach (Object obj in selectedItems)
            {
                // The cast holds because the DataContext only ever holds CheckBoxUIItem lists
                // built by GetListValuesRun; the Id of each selected item is returned.
                combowidgetvalueDTOList.Add(((CheckBoxUIItem)obj).Id);
            }

            return combowidgetvalueDTOList;
        }
        #endregion

        /// <summary>
        /// One entry of the list box. Id is what UpdateSelectedValues returns; Label and Icon are
        /// copied from the value's DTO and its resolved icon location.
        /// </summary>
        private class CheckBoxUIItem
        {
            public string Id { get; set; }
            public string Label { get; set; }
            public Uri Icon { get; set; }
        }
    }
}
