/*
 * Lets a user pick one or more values of a query attribute from a list that can hide or show
 * archived values, and check any query variables. The constructor builds the title and the
 * variable check boxes, then starts an OperationRunner fetch. The fetch's work method asks the
 * work item client for the attribute's values. Its completion callback stores them in listValues
 * and copies them, filtered, into the observable collection behind the list box. Clicking the
 * archive button flips showArchived, restyles the button and fetches again. Callers read
 * ParameterName, UpdateSelectedVariables and UpdateSelectedValues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.ObjectModel;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    /// <summary>
    /// Interaction logic for FilteredListWidget.xaml
    /// </summary>
    public partial class FilteredListWidget : System.Windows.Controls.UserControl, IQueryAttributeWidget
    {
        private com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea;
        private string parameterName;
        /// <summary>
        /// Passed to GetAllValues as its archived flag and also used by UpdateContents to filter
        /// locally; only checkBoxImage_Click changes it.
        /// </summary>
        private bool showArchived;
        /// <summary>
        /// Holds the last non-empty fetch result; a later fetch that returns nothing leaves it
        /// unchanged.
        /// </summary>
        private List<QueryParameterListItem> listValues;
        /// <summary>
        /// The list box's DataContext; the same instance is kept and UpdateContents rebuilds it in
        /// place from listValues.
        /// </summary>
        private ObservableCollection<QueryParameterListItem> ComboWidgetDataContext;
        /// <summary>
        /// Kept so checkBoxImage_Click can fetch again for the same attribute.
        /// </summary>
        private QueryAttributePresentation presentation;

        /// <summary>
        ///Constructor
        /// </summary>
        /// <param name="projectArea"></param>
        /// <param name="presentation"></param>
        public FilteredListWidget(com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            InitializeComponent();
            this.projectArea = projectArea;
            this.parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);
            showArchived = false;
            this.presentation = presentation;
            // Both collections must exist before GetValuesAndUpdateUI, because its completion
            // callback clears and fills ComboWidgetDataContext through UpdateContents.
            ComboWidgetDataContext = new ObservableCollection<QueryParameterListItem>();
            listValues = new List<QueryParameterListItem>();
            WidgetListBox.DataContext = ComboWidgetDataContext;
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

            // Cornsilk with the first tooltip is the look that matches showArchived being false;
            // checkBoxImage_Click switches to Coral and the second tooltip when archived values
            // are shown.
            this.checkBoxImage.Background = System.Windows.Media.Brushes.Cornsilk;
            this.checkBoxImage.ToolTip = WorkItemUIResources.FilteredListbox_ArchiveImage_Tooltip1;

            // add variables
            List<VariableDTO> variables = presentation.Variables;
            if (variables != null && variables.Count > 0)
            {
                foreach (VariableDTO variable in variables)
                {
                    // One check box per query variable; the VariableDTO is stored in
                    // CommandParameter so UpdateSelectedVariables can read it back when the box is
                    // checked.
                    CheckBox checkbox = new CheckBox();
                    checkbox.Margin = new Thickness(10, 0, 10, 0);
                    checkbox.Content = variable.Label;
                    checkbox.CommandParameter = variable;
                    this.CheckBoxStack.Children.Add(checkbox);
                }
            }
        }

        /// <summary>
        /// Handle checkbox click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxImage_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the state and fetches again, because the server request itself
            // depends on showArchived and not only the local filter.
            if (showArchived)
            {
                showArchived = false;
                this.checkBoxImage.Background = System.Windows.Media.Brushes.Cornsilk;
                GetValuesAndUpdateUI(this.presentation);
                this.checkBoxImage.ToolTip = WorkItemUIResources.FilteredListbox_ArchiveImage_Tooltip1;
            }
            else
            {
                showArchived = true;
                this.checkBoxImage.Background = System.Windows.Media.Brushes.Coral;
                GetValuesAndUpdateUI(this.presentation);
                this.checkBoxImage.ToolTip = WorkItemUIResources.FilteredListbox_ArchiveImage_Tooltip2;
            }
        }

        /// <summary>
        /// Update list contents
        /// </summary>
        private void UpdateContents()
        {
            // Clearing first means a null or empty listValues leaves the list box empty.
            ComboWidgetDataContext.Clear();
            if (this.listValues == null || this.listValues.Count == 0)
            {
                return;
            }
            
            if (showArchived)
            {
                foreach (var item in listValues)
                {
                    ComboWidgetDataContext.Add(item);
                }
            }
            else
            {
                foreach (var item in listValues)
                {
                    // With archived values hidden, items A, B (archived) and C show as A and C
                    // only.
                    if (!item.IsArchived)
                    {
                        ComboWidgetDataContext.Add(item);
                    }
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
            // The viewer reports progress in the status bar. runner.Run takes the work method, its
            // argument and the callback that receives the result, a cancel flag and any exception.
            com.ibm.team.foundation.core.operationrunner.IProgressViewer viewer =
               new com.ibm.team.foundation.ui.operationrunner.VsStatusbarProgressViewer(this, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES);
            com.ibm.team.foundation.core.operationrunner.OperationRunner<QueryAttributePresentation, List<QueryParameterListItem>> runner =
                new com.ibm.team.foundation.core.operationrunner.OperationRunner<QueryAttributePresentation, List<QueryParameterListItem>>(viewer);
            runner.Run(
                GetListValuesRun,
                presentation,
                GetListValuesRunCompleted);
        }

        private List<QueryParameterListItem> GetListValuesRun(QueryAttributePresentation argument, com.ibm.team.foundation.core.operationrunner.IProgressMonitor monitor)
        {

            // Five units of work are declared; the same monitor is passed to GetAllValues and to
            // each icon lookup.
            monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 5);

            try
            {
                com.ibm.team.workitem.client.IWorkItemClient client = com.ibm.team.workitem.client.internalimpl.WorkItemClient.DefaultInstance;

                com.ibm.team.workitem.rest.dto.UIItemSetDTO[] allValues = client.GetAllValues(this.projectArea,
                                null,
                                new string[] { argument.Id},
                                true,   // include all
                                showArchived,
                                monitor);

                List<QueryParameterListItem> queryParameterListItems = new List<QueryParameterListItem>();
                // Only a response with exactly one item set, the one requested for argument.Id, is
                // converted; any other response gives an empty list.
                if (allValues!=null && (allValues.Length == 1))
                {
                    UIItemDTO[] uiItemDTOs = allValues[0].UiItems;
                    if (uiItemDTOs != null && uiItemDTOs.Length > 0)
                    {
                        foreach (UIItemDTO uiItemDTO in uiItemDTOs)
                        {
                            // Each DTO is wrapped, and its icon URL is resolved against the
                            // project area's parent before the item reaches the list.
                            QueryParameterListItem queryParameterListItem = new QueryParameterListItem(uiItemDTO)
                            {
                                IconUrl = ImageLocationFetcher.GetImageLocation(uiItemDTO.IconUrl, this.projectArea.Parent, monitor)
                            };
                            queryParameterListItems.Add(queryParameterListItem);
                        }
                    }
                }
                else
                {
                    // no values returned not an error
                }

                return queryParameterListItems;
            }
            finally
            {
                // Done runs even when GetAllValues throws, so the progress display always ends.
                com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.Done(monitor);
            }
        }

        private void GetListValuesRunCompleted(QueryAttributePresentation argument, List<QueryParameterListItem> result, bool iscanceled, Exception exception)
        {
            if (iscanceled)
            {
                // do not show any error if operation is cancelled by user
                return;
            }

            // An error is shown to the user and traced, and the list keeps what it showed before.
            if (exception != null)
            {
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.ERROR_FETCHING_QUERIES, exception);
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, exception.Message);
                return;
            }

            try
            {
                // A null or empty result does not replace listValues, so UpdateContents shows the
                // earlier values again, filtered by the current showArchived.
                if (result != null && result.Count > 0)
                {
                    listValues = result;
                }

                // Failures while rebuilding the list are only traced, not shown to the user.
                UpdateContents();
            }
            catch (Exception e)
            {
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "FilteredListWidget::GetListValuesRunCompleted: errors " + e);
            }
        }

        #region public methods to access parameter name, custom attributes and variable values

        public string ParameterName
        {
            get
            {
                return this.parameterName;
            }
        }

        public List<VariableDTO> UpdateSelectedVariables()
        {
            // Gets the Enumerator for the colleciton of UIElement objects contained by the panel.    
            UIElementCollection uiElements = CheckBoxStack.Children;
            // Collects the VariableDTO of every checked CheckBox. An IsChecked of null counts as
            // unchecked. Null is returned instead of an empty list when no box qualifies.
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

        public List<string> UpdateSelectedValues()
        {
           System.Collections.IList selectedItems = WidgetListBox.SelectedItems;
           if (WidgetListBox.SelectedItems.Count == 0)
           {
               return null;
           }

           if (selectedItems == null || selectedItems.Count <= 0)
           {
               return null;
           }
           List<string> combowidgetvalueDTOList = new List<string>();
           foreach (Object obj in selectedItems)
           {
               // The cast holds because UpdateContents only ever adds QueryParameterListItem
               // objects to the bound collection; the Id of each selected item is returned.
               combowidgetvalueDTOList.Add(((QueryParameterListItem)obj).Id);
           }

           return combowidgetvalueDTOList;

           
        }
        #endregion
    }
}
