/*
 * Loads a work item when the dialog is shown, puts its summary into the summary box and keeps its
 * state id in the shared context. Save becomes enabled only after a load that returned a work
 * item. Save then sends the trimmed summary and the comment text, together with that state id,
 * through a blocking runner. A report whose severity is not OK is turned into an error and shown
 * to the user. The dialog's base action runs only when the save finished without error, was not
 * cancelled and returned a report.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor
{
    /// <summary>
    /// Quick edit of a work item (the context's item, in its project area's repository): the work
    /// item is loaded when the dialog opens; the user changes its summary and adds a comment, and
    /// Save writes both on the state that was loaded.
    /// </summary>
    public class LightweightWorkItemEditorDialog : RTCDialog
    {
        /// <summary>
        /// Shared between the two steps: Load writes StateId, and PerformAction reads ItemId,
        /// StateId and TeamRepository from it.
        /// </summary>
        private readonly LightweightWorkItemEditorContext context;
        private readonly TextBox summaryBox = new TextBox { Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBox commentBox = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 100, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(0, 4, 0, 8) };
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();

        public LightweightWorkItemEditorDialog(DependencyObject parent, LightweightWorkItemEditorContext context)
            : base(parent)
        {
            this.context = context;
            Title = WorkItemUIResources.LightweightWorkItemEditor_EDIT_WORK_ITEM;
            Width = 480;
            SizeToContent = SizeToContent.Height;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = WorkItemUIResources.LightweightWorkItemCreator_SUMMARY_LABEL });
            panel.Children.Add(summaryBox);
            panel.Children.Add(new TextBlock { Text = WorkItemUIResources.LightweightWorkItemEditor_ADD_COMMENT });
            panel.Children.Add(commentBox);
            panel.Children.Add(buttons);
            Content = panel;
            buttons.SetActionHandler(this);
            // Save stays disabled until Load has stored a StateId, so a save can only be sent with
            // the state that was loaded.
            buttons.EnableActionButton = false;
            // The work item is fetched only once the dialog's Loaded event fires, not in the
            // constructor.
            Loaded += delegate { Load(); };
        }

        private void Load()
        {
            OperationRunner<LightweightWorkItemEditorContext, WorkItemDTO> runner = new OperationRunner<LightweightWorkItemEditorContext, WorkItemDTO>(new ProgressMonitorDialog(this, WorkItemUIResources.LightweightWorkItemEditor_STATUS_LOADING));
            runner.Run((argument, monitor) => WorkItemClient.DefaultInstance.GetWorkItem(argument.ItemId, argument.TeamRepository, false, true, true, true, monitor), context,
                (argument, workItem, isCancelled, error) =>
                {
                    // An error is reported but does not return by itself; a null work item then
                    // stops the callback and Save stays disabled.
                    if (error != null)
                    {
                        ExceptionHandler.Handle(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.LightweightWorkItemEditor_ERROR_LOADING_WORK_ITEM, error);
                    }
                    if (workItem == null)
                    {
                        return;
                    }
                    // This state id goes to SaveWorkItem, so the save is made against the version
                    // that was loaded.
                    context.StateId = workItem.StateId;
                    // Null Attributes is treated as empty. Only an entry keyed "summary" with a
                    // ContentDTO value fills the box; if there are several, the last one wins, and
                    // with none the box stays empty.
                    foreach (AttributeEntry entry in workItem.Attributes ?? new AttributeEntry[0])
                    {
                        if (entry.Key == "summary" && entry.Value is ContentDTO)
                        {
                            summaryBox.Text = ((ContentDTO)entry.Value).Content;
                        }
                    }
                    buttons.EnableActionButton = true;
                });
        }

        public override void PerformAction()
        {
            // These are parallel arrays: values[i] is the new value for attributes[i].
            string[] attributes = { "summary", "internalComments" };
            // The summary is trimmed but the comment is sent as typed, so an empty comment box
            // sends an empty string.
            string[] values = { summaryBox.Text.Trim(), commentBox.Text };
            OperationRunner<LightweightWorkItemEditorContext, OperationReportDTO> runner = new OperationRunner<LightweightWorkItemEditorContext, OperationReportDTO>(new ProgressMonitorDialog(this, WorkItemUIResources.LightweightWorkItemEditor_SAVING_WORK_ITEM_PROGRESS));
            // saved is read right after Run returns, so the runner must block until the callback
            // has set it.
            runner.IsBlocking = true;
            bool saved = false;
            runner.Run((argument, monitor) => WorkItemClient.DefaultInstance.SaveWorkItem(argument.ItemId, argument.StateId, argument.TeamRepository, attributes, values, null, null, null, monitor), context,
                (argument, report, isCancelled, error) =>
                {
                    // The call can succeed and still return a non-OK report; that case becomes an
                    // exception, using the report's message or, if it is empty, the conflict text.
                    if (error == null && report != null && report.Severity != LightweightWorkItemEditorConstants.OK)
                    {
                        error = new InvalidOperationException(String.IsNullOrEmpty(report.Message) ? WorkItemUIResources.LightweightWorkItemEditor_SAVE_CONFLICT : report.Message);
                    }
                    if (error != null)
                    {
                        ExceptionHandler.Handle(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.LightweightWorkItemEditor_ERROR_SAVING_ATTRIBUTES, error);
                    }
                    // A save counts as done only if there is no error, no cancel and a report
                    // exists; for example, a cancelled run leaves saved false.
                    saved = error == null && !isCancelled && report != null;
                });
            if (saved)
            {
                // On failure nothing else happens, so the user can change the text and try Save
                // again.
                base.PerformAction();
            }
        }
    }
}
