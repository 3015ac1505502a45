/*
 * Discards change sets from one workspace in one repository; the IDs are fixed at construction.
 * Execution first asks the user to confirm, then builds a discard operation. When the parent is
 * the pending-changes control, an operation context is created in the constructor and loaded with
 * the current tree selection before each run. If a failure lists configurations with changes not
 * yet checked in, the user is prompted once and the operation may rerun; out-of-sync shares are
 * shown and stop the flow. After a run that neither threw nor was cancelled, an event announces
 * the discarded change sets.
 */
using System;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.events;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class DiscardChangeSetHandler : OperationCommandHandler
    {
        /// <summary>
        /// These are fixed at construction; the same IDs feed the confirmation text, the operation
        /// and the discarded event.
        /// </summary>
        private readonly String repositoryURL;
        private readonly String workspaceId;
        private readonly String[] changeSetIds;

        public DiscardChangeSetHandler(DependencyObject parent, String repositoryURL, String workspaceId, String[] changeSetIds)
            : base(parent, PendingChangesCommands.DiscardChangeSets)
        {
            this.repositoryURL = repositoryURL;
            this.workspaceId = workspaceId;
            this.changeSetIds = changeSetIds;

            // Only the pending-changes control gets a new operation context here; other parents
            // leave the context untouched.
            if (parent is PendingChangesControl)
            {
                base.OperationContext = new OperationInVSContext(parent as PendingChangesControl);
            }
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.DiscardChangeSets; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemDiscardingChangeSets; }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // Declining returns null, so no operation runs. The array length picks the warning
            // text: one ID gives the single warning, two or more give the multiple one.
            if (!ConfirmDiscardOnce(changeSetIds.Length))
            {
                return null;
            }

            if (ParentControl is PendingChangesControl)
            {
                PendingChangesControl control = ParentControl as PendingChangesControl;
                base.OperationContext.SetContext(control.GetSelectedItems());
            }

            return new DiscardOperation(repositoryURL, workspaceId, changeSetIds);
        }

        public override bool PostRun(AbstractOperation operation, bool exceptionOrCancelled)
        {
            // Always returns true; the event is raised only when an operation exists and the run
            // neither threw nor was cancelled.
            if (operation != null && !exceptionOrCancelled)
            {
                // Fire an event so that listeners can know what changes have been discarded
                ScmEventMediator.DefaultInstance.OnChangeSetsDiscarded(Command, repositoryURL, new List<string>(changeSetIds));
            }
            return true;
        }
        
        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            DiscardOperation op = operation as DiscardOperation;
            if (op == null) { return base.HandleOperationFailure(operation); }

            com.ibm.team.filesystem.rest.client.changeset.DiscardResultDTO result = op.Result;
            if (result == null) { return base.HandleOperationFailure(operation); }

            // The flag is set after the prompt, so a rerun that reports unchecked-in changes again
            // skips this branch and moves on to the later checks.
            if (!op.flagConfigurationsWithUnCheckedInChanges && result.ConfigurationsWithUnCheckedInChanges != null)
            {
                // Let the user decide to discard or not
                bool dilemmaCancalled = op.PendingChangesDilemma.Handle(ParentControl,
                    FilesystemUIResources.ConfirmCheckInChanges, FilesystemUIResources.DiscardWarningCheckIn);
                op.flagConfigurationsWithUnCheckedInChanges = true;
                // A true answer from the pending-changes handler ends the flow without rerunning;
                // a false answer reruns the same operation.
                if (dilemmaCancalled)
                {
                    return false;
                }
                else
                {
                    base.RunOperationWithProgressViewer(operation);
                    return true;
                }
            }

            if (result.OutOfSyncShares != null)
            {
                op.OutOfSyncDilemma.Handle(ParentControl, this.ActionTitle, result.OutOfSyncShares);
                return false;
            }

            return base.HandleOperationFailure(operation);
        }

        private bool ConfirmDiscardOnce(int numberOfChangeSets)
        {
            // No is the default answer, so only an explicit Yes confirms the discard.
            var messageBoxResult = MessageDialog.YesNo(
                this.ActionTitle,
                numberOfChangeSets == 1 ? FilesystemUIResources.DiscardWarningSingle : FilesystemUIResources.DiscardWarningMultiple,
                MessageBoxResult.No);

            if (messageBoxResult == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always enabled; the change set IDs come from the constructor rather than the current
        /// selection.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            return true;
        }
    }
}
