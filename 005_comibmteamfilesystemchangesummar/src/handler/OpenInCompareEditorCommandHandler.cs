/*
 * Opens one change-summary entry in the compare editor from a menu item. The constructor records
 * whether the entry is a review entry or an item entry. EvaluateCanExecute decides whether the
 * item is enabled. PerformExecute opens the entry in the background under a progress dialog and
 * routes any uncancelled failure to ExceptionHandler, using ActionTitle and ErrorMessage.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.changesummary.data;
using com.ibm.team.filesystem.changesummary.resources;
using com.ibm.team.filesystem.changesummary.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.changesummary.handler
{
    /// <summary>
    /// Opens a change of the change summary in the compare editor: a changed file (its state
    /// before the change sets against its state after them) or one change set's change to it
    /// (a review entry of the details pane).
    /// </summary>
    internal class OpenInCompareEditorCommandHandler : CommandHandler
    {
        private readonly object entry;
        private readonly CompareEditorInputType inputType;
        private readonly string repositoryUri;

        public OpenInCompareEditorCommandHandler(DependencyObject parent, ICommand command, object entry, string repositoryUri)
            : base(parent, command)
        {
            this.entry = entry;
            this.repositoryUri = repositoryUri;
            // The kind is fixed once, here: anything that is not a ChangeSummaryReviewEntry counts
            // as an item entry. EvaluateCanExecute is what keeps other objects away from the cast
            // in PerformExecute.
            inputType = entry is ChangeSummaryReviewEntry ? CompareEditorInputType.ChangeSummaryReviewEntry : CompareEditorInputType.ChangeSummaryItemEntry;
        }

        public override string ActionTitle
        {
            get { return ChangeSummaryViewResources.OpenInCompareEditor_Title; }
        }

        protected override string ErrorMessage
        {
            get { return ChangeSummaryViewResources.ErrorOpeningCompareEditor; }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            // Binding goes into the item's CommandBindings so that choosing the item reaches this
            // handler's EvaluateCanExecute and PerformExecute. The item is placed in the
            // open-and-compare group.
            return new ContributedMenuItem
            {
                Command = Command,
                Header = ChangeSummaryViewResources.OpenInCompareEditor,
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.OPEN_AND_COMPARE
            };
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // A review entry is always enabled. An item entry is enabled only when IsIncomplete is
            // false. Null or any other object disables the command.
            return (entry is ChangeSummaryReviewEntry) || (entry is ChangeSummaryItemEntry && !((ChangeSummaryItemEntry)entry).IsIncomplete);
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // The progress dialog is owned by ParentControl and titled with ActionTitle.
            // IsBlocking is set to false for this run.
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new ProgressMonitorDialog(ParentControl, ActionTitle)) { IsBlocking = false };
            runner.Run(delegate(object input, IProgressMonitor monitor)
            {
                if (inputType == CompareEditorInputType.ChangeSummaryReviewEntry)
                {
                    ChangeSummaryUtil.OpenInCompareEditor((ChangeSummaryReviewEntry)entry, repositoryUri, monitor);
                }
                else
                {
                    ChangeSummaryUtil.OpenInCompareEditor((ChangeSummaryItemEntry)entry, repositoryUri, monitor);
                }
                // The runner's result is not used; the completion callback below ignores it.
                return null;
            }, null, delegate(object input, object result, bool isCancelled, Exception error)
            {
                // A cancelled run shows nothing, even if it raised an error, and a successful run
                // shows nothing either.
                if (!isCancelled && error != null)
                {
                    ExceptionHandler.Handle(ParentControl, ActionTitle, ErrorMessage, error);
                }
            });
        }
    }
}
