using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.json;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Interaction logic for EditorStoryProgressBarWidget.xaml
    /// </summary>
    public partial class EditorStoryProgressBarWidget : UserControl, IWorkItemEditorWidget
    {
        /// <summary>
        /// Carries the project area and item id through the operation runner to the background
        /// operation.
        /// </summary>
        private class ParamForFetchProgress
        {
            public ProjectAreaWorkingCopy projectArea;
            public String itemId;
        }

        public EditorStoryProgressBarWidget()
        {            
            this.InitializeComponent();
        }

        #region Property Accessors

        /// <summary>
        /// Gets or sets the editor tab that this widget resides in
        /// </summary>
        public tabcontrols.IWorkItemEditorTab EditorTab { get; set; }

        /// <summary>
        /// Represents the logical identifier of the attribute that this widget displays
        /// This is set by the LightweightDetailsAttributeGroup when it creates this widgets
        /// </summary>
        public string AttributeIdentifier { get; set; }

        /// <summary>
        /// This represents the Uniqueidentifier of the widget for the given editortab
        /// This is set by the LightweightDetailsAttributeGroup when it creates this widgets
        /// </summary>
        public string WidgetIdentifier { get; set; }

        /// <summary>
        /// Returns if this widget has had a modified value set in the workitem editor.
        /// This means that it has undergone local changes, but not been applied to the server or persisted locally
        /// </summary>
        public bool IsModified { get; set; }

        /// <summary>
        /// Sometimes widgets cannot be set if there is no data present, or initialization for this widget has been postponed
        /// until SetDataContext has been called. Whenever the data is set or has been initializated this will be true
        /// </summary>
        public bool IsValueSet { get; set; }

        /// <summary>
        /// The label for this widget
        /// </summary>
        public TextBlock LabelContainer { get; set; }

        public com.ibm.team.workitem.ui.editors.presentation.DetailsAttribute ControlAttribute { get; set; }

        #endregion

        #region IWorkItemEditorWidget methods

        /// <summary>
        /// Returns if this widget has a label that is horizontal(along the side) or not
        /// </summary>
        public bool IsLabelOrientationHorizontal()
        {
            // Returns true, so the label sits beside the bar.
            return true;
        }

        /// <summary>
        /// Returns if this widget has the ability to have a left icon displayed
        /// </summary>
        public bool HasIconDisplay()
        {
            return false;
        }

        /// <summary>
        /// Called when the editor wants to pass around the context to the widget
        /// </summary>
        public virtual void SetWidgetDataContext(object context)
        {
            // The loading tooltip stays until the fetch completes and FillToolTipTexts replaces
            // it.
            this.ProgressBarWidget.ToolTip = WorkItemUIResources.LighweightWorkItemCreator_LOADING;
        }

        /// <summary>
        /// Called when the editor wants to pass around the current value of the widget
        /// </summary>
        public virtual void SetWidgetCurrentValue(object context)
        {
            // Items without an id cannot be queried, so zero progress is shown right away.
            if (!(String.IsNullOrEmpty(this.EditorTab.GetEditorData().ItemId)))
            {
                this.FetchWorkItemProgressBarInformation(this.EditorTab.GetEditorData().ProjectArea, this.EditorTab.GetEditorData().ItemId);
            }
            else
            {
                this.FillToolTipTexts(null);
                this.ColorProgressBar(0);
            }
            // Marked as set even while the fetch is still running; the result arrives later
            // through the completion callback.
            this.IsValueSet = true;
        }

        /// <summary>
        /// Called when the editor wants to pass around the current modified value of the widget
        /// </summary>
        public void SetWidgetModifiedValue(object context)
        {
        }

        /// <summary>
        /// Called when the editor wants to notify the editor tab that the widget has changed its stored values
        /// eg: when you update the 'current value' of a widget and the current attribute value for the widget should update
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {
        }
        
        #endregion

        #region IC
        private void FetchWorkItemProgressBarInformation(ProjectAreaWorkingCopy projectArea, String ItemId)
        {

            RTCTrace.Msg(TraceLevel.Verbose, "EditorStoryProgressBarWidget: Entering FetchWorkItemProgressBarInformation");
                            
            // Create a new operation and pass it over to run it 
            IProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.WorkItem_FETCHING_WORKITEMS);
            OperationRunner<ParamForFetchProgress, WorkItemProgressData> runner = new OperationRunner<ParamForFetchProgress, WorkItemProgressData>(viewer);

            // Runs in the background so the editor stays responsive while the server is queried.
            runner.IsBlocking = false;

            OperationRunner<ParamForFetchProgress, WorkItemProgressData>.RunWithProgress runnable = FetchWorkItemProgressBarOperation;

            ParamForFetchProgress par = new ParamForFetchProgress();
            par.projectArea = projectArea;
            par.itemId = ItemId;
            // The completion callback receives the result, the cancel flag and any exception, and
            // updates the widget.
            runner.Run(runnable, par, FetchWorkItemProgressBarCompleted);

            RTCTrace.Msg(TraceLevel.Verbose, "EditorStoryProgressBarWidget: Exiting FetchWorkItemProgressBarInformation");
        }

        private WorkItemProgressData FetchWorkItemProgressBarOperation(ParamForFetchProgress par, IProgressMonitor monitor)
        {

            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 40);

                // We check if it is a new editor, ie. Editor is opened to create new work item. While in this state ItemId will not have been generated yeat hence will be 0
                if (this.EditorTab.GetEditorData().IsNewFlagOn)
                {
                    return null;
                }

                // The id is read from the editor tab again here, not from par.itemId, so it
                // reflects the editor at the time the operation runs.
                string path = "oslc/workitems/" + this.EditorTab.GetEditorData().ItemId + "/progressTracking";
                ServiceInterfaceManager serviceInterfaceManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(par.projectArea.Parent);
                IRepositoryOSLCContentService oslcService = serviceInterfaceManager.GetResourceOSLCContentInterface<IRepositoryOSLCContentService>();

                // The monitor is passed through, so the request can report progress and observe
                // cancellation.
                byte[] content = oslcService.getContent(path, monitor);
                monitor.Worked(40);

                // An empty or missing response yields null, which the completion handler shows as
                // zero progress.
                if (content != null && content.Length > 0)
                {
                    string responseContent = System.Text.Encoding.UTF8.GetString(content);
                    JSONObject json = JSONObject.ParseAny(new StringReader(responseContent)) as JSONObject;
                    return ParseResponse(json);
                }                
            }
            finally
            {
                // The monitor is always finished, including on the early return for a new item and
                // when the request throws.
                monitor.Done();
            }
            return null;
        }


        private void FetchWorkItemProgressBarCompleted(ParamForFetchProgress argument, WorkItemProgressData result, bool isCanceled, Exception exception)
        {

            try
            {
                // A cancelled fetch leaves the bar and captions as they were.
                if (isCanceled)
                {
                    return;
                }

                // On failure the error is reported and the widget is reset to zero values so it
                // does not keep the loading tooltip.
                if (exception != null)
                {
                    ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES, exception);
                    this.ColorProgressBar(0);
                    this.FillToolTipTexts(null);                    
                    return;
                }

                if (result != null)
                {
                    long level = 0;
                    if (result.TotalWorkHours > 0)
                    {
                        // Percent of hours done, rounded down; 3 of 8 hours gives 37. With no
                        // total hours the bar stays at 0.
                        level = (result.WorkHoursDone * 100) / result.TotalWorkHours;
                    }
                    this.ColorProgressBar(level);
                    this.FillToolTipTexts(result);                    
                }
                else
                {
                    this.ColorProgressBar(0);
                    this.FillToolTipTexts(null);
                }
            }
            catch (Exception exp)
            {                
                // Errors while updating the display are reported instead of being thrown out of
                // the completion callback.
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.LightweightWorkItemEditor_ERROR_RETRIEVING_ATTRIBUTES, exp);
            }            
        }

        private static WorkItemProgressData ParseResponse(JSONObject response)
        {
            WorkItemProgressData data = new WorkItemProgressData();
            try
            {                
                int totalItems = 0;
                Object obj1; 

                obj1 = response.Get("oslc_pl:itemsCompleted");
                // Only Int64 values are used; a missing key or any other type leaves the field at
                // its default of 0.
                if (obj1 is Int64)
                {
                    data.ItemsCompleted = Convert.ToInt32(obj1);
                }

                obj1 = response.Get("oslc_pl:itemsRemaining");
                if (obj1 is Int64)
                {
                    totalItems = Convert.ToInt32(obj1);
                    // The total is remaining plus completed, so itemsCompleted must be read first;
                    // if itemsRemaining is absent, TotalItems stays 0.
                    data.TotalItems = totalItems + data.ItemsCompleted;
                }

                obj1 = response.Get("oslc_pl:workCompleted");
                if (obj1 is Int64)
                {
                    // Milliseconds are turned into whole hours by integer division, so 5400000 ms
                    // becomes 1 hour and any part hour is dropped.
                    data.WorkHoursDone = Convert.ToInt64(obj1) / 3600000;
                }

                obj1 = response.Get("oslc_pl:effortRemaining");
                if (obj1 is Int64)
                {
                    // The server's remaining effort is converted to whole hours and the hours done
                    // are added to get the total; 18000000 ms remaining with 2 hours done gives 5
                    // + 2 = 7.
                    data.TotalWorkHours = (Convert.ToInt64(obj1) / 3600000) + data.WorkHoursDone;
                }

                // Guards the division; with no remaining items EstimatedPercentage stays 0.
                if (totalItems > 0)
                {
                    obj1 = response.Get("oslc_pl:itemsRemainingEffortEstimated");
                    if (obj1 is Int64)
                    {
                        // The estimated share is taken against remaining items only, not all
                        // items; 3 estimated of 4 remaining gives 75.
                        data.EstimatedPercentage = (Convert.ToInt32(obj1) * 100) / totalItems;
                    }
                }

                if (data.TotalItems > 0)
                {
                    // Integer percentage that rounds down; 1 of 3 items gives 33.
                    data.ItemsCompletedPercentage = (data.ItemsCompleted * 100) / data.TotalItems;
                }
            }                            
            catch
            {
            }
            return data;
        }
        #endregion

        #region Helper Methods
        private void ColorProgressBar(long result)
        {
            // Level is a percentage, expected in 0..100.
            this.ProgressBarWidget.Fill = GetColorBackground(result);
        }

        /// <summary>
        /// Methdo to fill tool tip with result for Work Completed, Items completed and no fo items
        /// </summary>
        private void FillToolTipTexts(WorkItemProgressData result)
        {
            // A new tooltip is built on each call and replaces the previous one, so repeated
            // updates do not stack up.
            Grid g = new Grid() { Margin = new System.Windows.Thickness(5), VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            g.RowDefinitions.Add(new RowDefinition() { Height = System.Windows.GridLength.Auto });
            g.RowDefinitions.Add(new RowDefinition() { Height = System.Windows.GridLength.Auto });
            TextBlock tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = WorkItemUIResources.ProgressBarWidget_ToolTip_Header;
            Grid.SetRow(tb, 0);
            g.Children.Add(tb);
            TextBlock tbody = new TextBlock();
            if (result != null)
            {
                tbody.Text += Environment.NewLine;
                tbody.Text += WorkItemUIResources.ProgressBarWidget_ToolTip_WHDone + WorkItemUIResources.Single_Space + String.Format(WorkItemUIResources.ProgressBarWidget_ToolTip_Format1, result.WorkHoursDone, result.TotalWorkHours);
                tbody.Text += Environment.NewLine;
                tbody.Text += WorkItemUIResources.ProgressBarWidget_ToolTip_ItemsEstimated + WorkItemUIResources.Single_Space + result.EstimatedPercentage + "%";
                tbody.Text += Environment.NewLine;
                tbody.Text += WorkItemUIResources.ProgressBarWidget_ToolTip_ItemsCompleted + WorkItemUIResources.Single_Space + String.Format(WorkItemUIResources.ProgressBarWidget_ToolTip_Format2, result.ItemsCompleted, result.TotalItems, result.ItemsCompletedPercentage);
                tbody.Text += Environment.NewLine;
                this.ProgressTextBlock.Text = String.Format(WorkItemUIResources.ProgressWidget_CaptionFormat1, result.WorkHoursDone, result.TotalWorkHours);
                this.EstimatedTextBlock.Text = String.Format(WorkItemUIResources.ProgressWidget_CaptionFormat2, result.EstimatedPercentage);
            }
            else
            {
                // The null case shows the same layout with zeros, so the tooltip and captions look
                // the same whether or not data arrived.
                tbody.Text += Environment.NewLine;
                tbody.Text += WorkItemUIResources.ProgressBarWidget_ToolTip_WHDone + WorkItemUIResources.Single_Space + String.Format(WorkItemUIResources.ProgressBarWidget_ToolTip_Format1, 0, 0);
                tbody.Text += Environment.NewLine;
                tbody.Text += WorkItemUIResources.ProgressBarWidget_ToolTip_ItemsEstimated + WorkItemUIResources.Single_Space + 0 + "%";
                tbody.Text += Environment.NewLine;
                tbody.Text += WorkItemUIResources.ProgressBarWidget_ToolTip_ItemsCompleted + WorkItemUIResources.Single_Space + String.Format(WorkItemUIResources.ProgressBarWidget_ToolTip_Format2, 0, 0, 0);
                tbody.Text += Environment.NewLine;
                this.ProgressTextBlock.Text = String.Format(WorkItemUIResources.ProgressWidget_CaptionFormat1, 0, 0);
                this.EstimatedTextBlock.Text = String.Format(WorkItemUIResources.ProgressWidget_CaptionFormat2, 0);
            }

            Grid.SetRow(tbody, 1);
            g.Children.Add(tbody);
            this.ProgressBarWidget.ToolTip = g;
        }


        private void FillProgressBar(long level)
        {
        }

        // Compute a gradient from steel blue to white that reaches ghost white at the given level (percent)
        private static GradientBrush GetColorBackground(long level)
        {
          
            // Maps the percentage to a gradient offset in 0..1; 37 gives 0.37, where the fill
            // turns to near white.
            double z = level / 100.0;
            // The start and end colours given here are joined by the three stops added below,
            // which decide how the bar looks.
            GradientBrush background = new System.Windows.Media.LinearGradientBrush(Colors.WhiteSmoke, Colors.White, new Point(0, 0.5), new Point(1, 0.5));
            background.GradientStops.Add(new GradientStop(Colors.SteelBlue, 0));
            background.GradientStops.Add(new GradientStop(Colors.GhostWhite, z));
            background.GradientStops.Add(new GradientStop(Colors.White, 1));


            return background;
        }
        #endregion
        #region ProgressData
        /// <summary>
        /// Hours are whole hours and the percentages are whole numbers in 0..100, filled by
        /// ParseResponse.
        /// </summary>
        public class WorkItemProgressData
        {
            public string ItemId { get; set; }
            public long WorkHoursDone { get; set; }
            public long TotalWorkHours { get; set; }
            public int EstimatedCount { get; set; }
            public int ItemsCompleted { get; set; }
            public int TotalItems { get; set; }
            public int ItemsCompletedPercentage { get; set; }
            public int EstimatedPercentage { get; set; }
        }
        #endregion
    }
}
