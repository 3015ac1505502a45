/*
 * Provides a free-text tag parameter widget with comma-separated entry and a one-suggestion popup.
 * The constructor reads the parameter name, writes the title, and starts an operation that fetches
 * all values of the attribute for the project area. Its completion callback stores their Ids as
 * autocomplete strings. While the user types, the last comma-separated segment is matched by
 * prefix against those strings, and the first hit appears in a popup; clicking it rewrites that
 * segment. UpdateSelectedValues splits the text into trimmed, non-blank tags.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.process.client;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.foundation.ui;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.rest.dto;
using System.Linq;
using System.Windows.Documents;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    /// <summary>
    /// Interaction logic for TagWidget.xaml
    /// </summary>
    public partial class TagWidget : UserControl, IQueryAttributeWidget
    {
        private com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea;
        private string parameterName;
        /// <summary>
        /// Ids of known tags. The list is null until a fetch completes without cancellation or
        /// error, so suggestions stay off until then.
        /// </summary>
        private List<String> autoCompleteStrings;

        public TagWidget (com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            InitializeComponent();
            this.projectArea = projectArea;
            parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);
            UpdateTitleAndOptions(presentation);
            GetValuesAndUpdateUI(presentation);
        }

        private void UpdateTitleAndOptions(QueryAttributePresentation presentation)
        {
            TitleBlock.Inlines.Add(new Bold(new Run(presentation.Label)));
            TitleBlock.Inlines.Add(new Run("  "));
            TitleBlock.Inlines.Add(new Italic(new Run(presentation.AttributeExpressionDTO.Operator.Label)));
        }

        /// <summary>
        /// Returns the Name of the first value with Id "parameterVariable", or null if there is
        /// none or the array is null or empty.
        /// </summary>
        private String GetParameterName(UIItemDTO[] dtoArrary)
        {
            if (dtoArrary == null || dtoArrary.Length == 0)
            {
                return null;
            }

            foreach (UIItemDTO dto in dtoArrary)
            {
                if (!String.IsNullOrEmpty(dto.Id) && dto.Id.Equals("parameterVariable"))
                {
                    return dto.Name;
                }
            }

            return null;
        }

        private void GetValuesAndUpdateUI(QueryAttributePresentation presentation)
        {
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES);
            OperationRunner<QueryAttributePresentation, UIItemSetDTO[]> runner = new OperationRunner<QueryAttributePresentation, UIItemSetDTO[]>(viewer);
            runner.Run(new OperationRunner<QueryAttributePresentation, UIItemSetDTO[]>.RunWithProgress(GetListValuesRun), presentation, new OperationRunner<QueryAttributePresentation, UIItemSetDTO[]>.RunCompleted(GetListValuesRunCompleted));
        }

        private UIItemSetDTO[] GetListValuesRun(QueryAttributePresentation argument, IProgressMonitor monitor)
        {
            // Reports 5 units of work; the monitor itself is passed on to GetAllValues.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 5);
            try
            {
                IWorkItemClient workItemClient = WorkItemClient.DefaultInstance;
                // Requests the values of the one attribute whose Id is argument.Id; the completion
                // callback uses the result only if it holds exactly one item set.
                return workItemClient.GetAllValues(projectArea, null, new String[] { argument.Id }, true, monitor);
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        private void GetListValuesRunCompleted(QueryAttributePresentation argument, UIItemSetDTO[] result, bool iscanceled, Exception exception)
        {
            if (iscanceled)
            {
                return;
            }
            if (exception != null)
            {
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.ERROR_FETCHING_QUERIES, exception);
                RTCTrace.Msg(TraceLevel.Warning, exception.Message);
                return;
            }

            // update UI
            try
            {
                // The list is created before the result is checked, so a null result, or one
                // without exactly one set, leaves autocomplete empty.
                autoCompleteStrings = new List<String>();
                if (result != null && result.Length == 1)
                {
                    List<UIItemDTO> UIItemList = result[0].UiItems.ToList<UIItemDTO>();
                    foreach (UIItemDTO item in UIItemList)
                    {
                        // The Id, not the Label, is the text offered as a suggestion.
                        autoCompleteStrings.Add(item.Id);
                    }
                }
            }
            catch (Exception e)
            {
                // Parsing errors are only traced; the user sees no message.
                RTCTrace.Msg(TraceLevel.Warning, "TagWidget::GetListValuesRunCompleted: errors " + e);
            }
        }

        #region IQueryAttributeWidget members
        public String ParameterName
        {
            get
            {
                return parameterName;
            }
        }

        public List<VariableDTO> UpdateSelectedVariables()
        {
            return null;
        }

        //Parse the text content in WidgettextBox and put them into list values.
        public List<String> UpdateSelectedValues()
        {
            // Returns null for an empty box; otherwise it returns a list, which may be empty if
            // every entry is blank.
            String content = WidgettextBox.Text;
            if (String.IsNullOrEmpty(content))
            {
                return null;
            }

            String[] contentvalues = content.Split(',');
            // Entries are split on commas and trimmed. Blank ones are dropped. For example,
            // "a, ,b" yields "a" and "b".
            return contentvalues.Select(content1 => content1.Trim()).Where(content1 => !String.IsNullOrEmpty(content1)).ToList();
        }

        #endregion

        private void WidgettextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The popup closes on every edit and reopens only if a match is found below.
            WidgettextBoxPopup.IsOpen = false;
            if (autoCompleteStrings == null || autoCompleteStrings.Count <= 0)
            {
                return;
            }
            String content = WidgettextBox.Text;
            if (String.IsNullOrEmpty(content))
            {
                return;
            }
            String[] contentvalues = content.Split(',');

            // Only the text after the last comma is completed. For "bug, ui" the current text is
            // "ui"; a trailing comma or space gives a blank segment, so no popup opens.
            String currentText = contentvalues[contentvalues.Length > 0 ? contentvalues.Length - 1 : 0];
            currentText = currentText.Trim();
            if (String.IsNullOrEmpty(currentText))
            {
                return;
            }

            //In autoCompleteStrings, which string startwith currentText, that will pop up the string for user to select
            String newText = autoCompleteStrings.Find(autoCompleteString => autoCompleteString.StartsWith(currentText));
            // Find returns the first match in fetch order, or null. StartsWith(string) is
            // case-sensitive and uses the current culture.
            if (!String.IsNullOrEmpty(newText))
            {
                WidgettextBoxPopup.IsOpen = true;
                WidgettextBoxPopupTextBox.Text = newText;
            }
        }

        //When user select something in WidgettextBoxPopupTextBox
        private void WidgettextBoxPopupTextBox_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            String content = WidgettextBox.Text;
            if (String.IsNullOrEmpty(content))
            {
                // With an empty box, the suggestion becomes the whole text, with no separator
                // appended.
                WidgettextBox.Text = ((TextBlock)sender).Text;
                WidgettextBoxPopup.IsOpen = false;
                return;
            }

            String[] contentvalues = content.Split(',');
            // A single segment is replaced outright by the suggestion plus ", ", ready for the
            // next tag.
            if (contentvalues.Length == 1)
            {
                //Only one tag
                WidgettextBox.Text = ((TextBlock)sender).Text + ", ";
                WidgettextBoxPopup.IsOpen = false;
            }
            else
            {
                // Keeps everything up to and including the last comma and replaces only the final
                // segment. For "bug, u", clicking "ui-review" keeps "bug," and gives "bug,
                // ui-review, ".
                String temp = content.Substring(0, content.LastIndexOf(',') + 1);
                temp += " ";
                // Setting Text raises TextChanged; the new last segment after the trailing ", "
                // trims to empty, so the popup stays closed.
                WidgettextBox.Text = temp + ((TextBlock)sender).Text + ", ";
                WidgettextBoxPopup.IsOpen = false;
            }

            // Moves the caret past the appended separator so typing continues at the end.
            WidgettextBox.CaretIndex = WidgettextBox.Text.Length;
        }
    }
}
