/*
 * Creates a work item from a dialog prefilled with the context's summary and description, whose OK
 * button is enabled only while the trimmed summary is non-empty. PerformAction copies the edited
 * text back into the context and runs Create on a blocking runner. Create fetches a new work item,
 * builds parallel attribute and value lists from the context, saves them, and either returns a
 * WorkItemSummary or throws. The runner callback reports any error and stores the result in
 * CreatedWorkItem. The base action runs only when that result is non-null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.dialogs.workitemselection
{
    /// <summary>
    /// Creates a work item in the context's project area, of the context's type: the user types
    /// the summary and description (filled from the context); the category, found in, severity,
    /// owner, planned for and tags set in the context are saved with it. After OK, CreatedWorkItem
    /// is the new work item.
    /// </summary>
    public class LightweightWorkItemCreationDialog : RTCDialog
    {
        /// <summary>
        /// Read for the initial text, then written back in PerformAction before Create reads it.
        /// </summary>
        private readonly LightweightWorkItemCreationContext context;
        private readonly TextBox summaryBox = new TextBox { Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBox descriptionBox = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 120, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(0, 4, 0, 8) };
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();

        public LightweightWorkItemCreationDialog(DependencyObject parent, LightweightWorkItemCreationContext context)
            : base(parent)
        {
            this.context = context;
            Title = WorkItemUIResources.LighweightWorkItemCreator_CREATE_WORK_ITEM;
            Width = 480;
            SizeToContent = SizeToContent.Height;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            // The project area line is shown only when both ProjectArea and its DTO are present.
            if (context.ProjectArea != null && context.ProjectArea.DTO != null)
            {
                panel.Children.Add(new TextBlock { Text = WorkItemUIResources.LighweightWorkItemCreator_PROJECT_AREA_LABEL + " " + context.ProjectArea.DisplayName, Margin = new Thickness(0, 0, 0, 8) });
            }
            panel.Children.Add(new TextBlock { Text = WorkItemUIResources.LightweightWorkItemCreator_SUMMARY_LABEL });
            panel.Children.Add(summaryBox);
            panel.Children.Add(new TextBlock { Text = WorkItemUIResources.LightweightWorkItemCreator_DESCRIPTION_LABEL });
            panel.Children.Add(descriptionBox);
            panel.Children.Add(buttons);
            Content = panel;
            summaryBox.Text = context.Summary ?? string.Empty;
            descriptionBox.Text = context.Description ?? string.Empty;
            buttons.SetActionHandler(this);
            // Evaluated once for the prefilled text and again on each edit: a summary of "   "
            // trims to length 0, so OK is disabled.
            buttons.EnableActionButton = summaryBox.Text.Trim().Length > 0;
            summaryBox.TextChanged += delegate { buttons.EnableActionButton = summaryBox.Text.Trim().Length > 0; };
            Loaded += delegate { summaryBox.Focus(); };
        }

        /// <summary>The work item created (null until OK saved it).</summary>
        public WorkItemSummary CreatedWorkItem { get; private set; }

        public override void PerformAction()
        {
            // Create reads only the context, so the text box contents are copied into it first.
            // The summary is trimmed; the description is kept as typed.
            context.Summary = summaryBox.Text.Trim();
            context.Description = descriptionBox.Text;
            IProgressViewer viewer = new ProgressMonitorDialog(this, WorkItemUIResources.LighweightWorkItemCreator_SAVING_WORK_ITEM_PROGRESS);
            OperationRunner<LightweightWorkItemCreationContext, WorkItemSummary> runner = new OperationRunner<LightweightWorkItemCreationContext, WorkItemSummary>(viewer);
            // CreatedWorkItem is checked right after Run, so the runner must block until the
            // callback has set it.
            runner.IsBlocking = true;
            runner.Run(Create, context, (argument, result, isCancelled, error) =>
            {
                if (error != null)
                {
                    ExceptionHandler.Handle(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.LighweightWorkItemCreator_ERROR_SAVING_ATTRIBUTES, error);
                }
                // Set even when an error was reported, so the null check below decides on its own
                // whether to finish.
                CreatedWorkItem = result;
            });
            if (CreatedWorkItem != null)
            {
                base.PerformAction();
            }
        }

        /// <summary>Makes the new work item and saves the context's values on it.</summary>
        private static WorkItemSummary Create(LightweightWorkItemCreationContext context, IProgressMonitor monitor)
        {
            // Splits 100 units of progress: 40 for getting the new work item and 60 for the save.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.LighweightWorkItemCreator_SAVING_WORK_ITEM_PROGRESS, 100);
            try
            {
                // With no type in the context, null is passed as the type id to both calls.
                string typeId = context.WorkItemType != null ? context.WorkItemType.Id : null;
                // If this returns null, the save below is passed a null item id.
                WorkItemDTO newWorkItem = WorkItemClient.DefaultInstance.GetNewWorkItem(context.ProjectArea, typeId, new SubProgressMonitor(monitor, 40));
                List<string> attributes = new List<string> { "summary", "description" };
                // A null description is sent as an empty string; the summary was already trimmed
                // in PerformAction.
                List<string> values = new List<string> { context.Summary, context.Description ?? string.Empty };
                // When the Is…Set flag is false, null is passed, so AddIfSet skips that attribute.
                // For example, IsCategorySet true with Category.Id "x" appends "category" and "x".
                AddIfSet(attributes, values, "category", context.IsCategorySet ? context.Category : null);
                AddIfSet(attributes, values, "foundIn", context.IsFoundInSet ? context.FoundIn : null);
                AddIfSet(attributes, values, "internalSeverity", context.IsSeveritySet ? context.Severity : null);
                AddIfSet(attributes, values, "owner", context.IsOwnedBySet ? context.OwnedBy : null);
                AddIfSet(attributes, values, "target", context.IsTargetSet ? context.Target : null);
                // Tags are added only when flagged as set and non-empty, and are sent as a single
                // string value.
                if (context.IsTagsSet && !String.IsNullOrEmpty(context.Tags))
                {
                    attributes.Add("internalTags");
                    values.Add(context.Tags);
                }
                OperationReportDTO report = WorkItemClient.DefaultInstance.SaveWorkItem(context.ProjectArea, typeId, newWorkItem != null ? newWorkItem.ItemId : null,
                    attributes.ToArray(), values.ToArray(), null, null, null, new SubProgressMonitor(monitor, 60));
                // A null report, a non-OK severity or a report without a WorkItem all throw, using
                // the report's message when it has one; the runner callback then shows the error.
                if (report == null || report.Severity != lightweightworkitemeditor.LightweightWorkItemEditorConstants.OK || report.WorkItem == null)
                {
                    throw new InvalidOperationException(report != null && !String.IsNullOrEmpty(report.Message) ? report.Message : WorkItemUIResources.LighweightWorkItemCreator_ERROR_SAVING_ATTRIBUTES);
                }
                // The ids come from the save report, while the summary, project area and type come
                // from the context instead of being read back from the server.
                return new WorkItemSummary
                {
                    ItemId = report.WorkItem.ItemId,
                    Id = report.WorkItem.Id,
                    Summary = context.Summary,
                    ProjectArea = context.ProjectArea,
                    Type = context.WorkItemType != null ? new WorkItemType(context.WorkItemType.Id, context.WorkItemType.Label, null, context.ProjectArea) : null
                };
            }
            finally
            {
                // Runs whether the save returned or threw, so the monitor is always finished.
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Appends to both lists together or to neither, so attribute and value indexes stay
        /// aligned; a null value or a null Id adds nothing.
        /// </summary>
        private static void AddIfSet(List<string> attributes, List<string> values, string attributeId, UIItemDTO value)
        {
            if (value != null && value.Id != null)
            {
                attributes.Add(attributeId);
                values.Add(value.Id);
            }
        }
    }
}
