/*
 * Saves inline comments typed into a feed back to their work items. A single shared instance
 * subscribes to the feeds mediator's CommentAdded event. Each event whose news item has an
 * inline-comment category is sent through an operation runner with a hidden progress viewer. The
 * runner fetches the work item, saves the comment into its internal comments attribute, and
 * reports any error or non-OK report against the event's parent. DisposeListener detaches the
 * handler but keeps the instance.
 */
using com.ibm.team.feeds;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.feeds;
using com.ibm.team.workitem.ui.resources;
using System;

namespace com.ibm.team.workitem.ui.feeds
{
    partial class FeedInlineCommentListener
    {
        private static FeedInlineCommentListener INSTANCE;

        private FeedsEventMediator mediator = FeedsEventMediator.DefaultInstance;

        private FeedInlineCommentListener()
        {
            // The subscription happens when CreateInstance first builds the instance; later
            // DefaultInstance reads reuse that instance.
            mediator.CommentAdded += new EventHandler<InlineCommentEventArgs>(AddComment);
        }

        public static FeedInlineCommentListener DefaultInstance {
            get {
                CreateInstance();
                return INSTANCE;
            }
        }

        public static void CreateInstance() {
            if (INSTANCE == null) {
                INSTANCE = new FeedInlineCommentListener();
             }
        }

        public void DisposeListener()
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor; INSTANCE stays set, so CreateInstance will not
            // subscribe again.
            mediator.CommentAdded -= new EventHandler<InlineCommentEventArgs>(AddComment);
        }

        private void AddComment(object sender, InlineCommentEventArgs args)
        {
            if (CanHandleRequest(args.NewsItem)) {
                SaveComment(args);
            }
        }

        private bool CanHandleRequest (NewsItem newsitem) {
            String category = newsitem.getCategory();
            // A news item with no category is never handled; otherwise the category must equal one
            // of the listed inline-comment categories.
            if (category != null) {
                foreach (string item in WorkItemFeedConstants.INLINE_COMMENT_CATEGORIES) {
                    if (item.Equals(category)) {
                        return true;
                    }
                }
            }
            return false;
        }

        private void SaveComment(InlineCommentEventArgs args) {
            IProgressViewer viewer = new HiddenProgressViewer();
            OperationRunner<InlineCommentEventArgs, OperationReportDTO> runner = new OperationRunner<InlineCommentEventArgs, OperationReportDTO>(viewer);
            // UpdateWorkitem does the server work with the event args and a monitor;
            // UpdateWorkitemComplete then receives its report, the cancellation flag and any
            // exception.
            runner.Run(UpdateWorkitem, args, UpdateWorkitemComplete);
        }

        private OperationReportDTO UpdateWorkitem(InlineCommentEventArgs args, IProgressMonitor monitor)
        {
            // Only the full state is requested; the state id it carries is passed back with the
            // save.
            Boolean fullState = true, resolveToIds = false, resolveToDisplayNames = false, resolveState=false;

            WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetWorkItem(args.ItemId, args.Repository, 
                                                                        fullState, resolveToIds, resolveToDisplayNames, resolveState, monitor);
            // A missing work item or state id returns null, which the completion handler reports
            // as a save error.
            if (workItem != null && workItem.StateId != null)
            {
                // The attribute-name and value arrays are paired by index, so the comment text
                // becomes the value of internalComments.
                return WorkItemClient.DefaultInstance.SaveWorkItem(workItem.ItemId, workItem.StateId, args.Repository,
                        new String[] { "internalComments" },
                        new String[] { args.Comment },
                        null,
                        null, null,
                        monitor);

            }
         return null;
        }
    
        /// <summary>
        /// Reports a comment that could not be saved (a failed call, or a report that is not OK);
        /// a saved comment needs nothing more: the feed shows it when it is next read.
        /// </summary>
        private void UpdateWorkitemComplete(InlineCommentEventArgs args, OperationReportDTO report, bool isCancelled, Exception error)
        {
            if (isCancelled)
            {
                return;
            }
            if (error != null)
            {
                com.ibm.team.foundation.ui.ExceptionHandler.Handle(args.Parent, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.ERROR_SAVING_WORK_ITEM, error);
            }
            else if (report == null || report.Severity != com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor.LightweightWorkItemEditorConstants.OK)
            {
                // Prefers the server's message; a null report or an empty message falls back to
                // the generic save error text.
                string message = report != null && !String.IsNullOrEmpty(report.Message) ? report.Message : WorkItemUIResources.ERROR_SAVING_WORK_ITEM;
                com.ibm.team.foundation.ui.ExceptionHandler.Handle(args.Parent, WorkItemUIResources.ERROR_TITLE, message, null);
            }
        }
}
}
