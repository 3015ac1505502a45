/*
 * Reacts to a failed accept by working through a fixed sequence of questions. The order is
 * component replacement, component additions, component deletions, then unchecked-in changes. Each
 * failure pass handles only the first case whose flag is unset and whose result field is present.
 * It records the user's answer on the operation, sets that case's flag and reruns the same
 * operation, so the next failure moves on to the next question. Out-of-sync shares, active change
 * sets and already-accepted change sets end with a message and no rerun. When a run finishes with
 * a gap, the user may accept the gap's content as a patch in a separate blocking run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.core;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using System.Windows.Forms;

namespace com.ibm.team.filesystem.ui.handlers {
    /// <summary>
    /// Command handler to accept changes from another repository workspace or stream.
    /// </summary>
    public abstract class WorkspaceUpdateByAcceptHandler : OperationCommandHandler {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parentControl">The control over which to display popups.</param>
        /// <param name="command">The command bound to the button invoking this </param>
        public WorkspaceUpdateByAcceptHandler(DependencyObject parentControl, RoutedUICommand command)
            : base(parentControl, command) {
            // Only a PendingChangesControl parent gets an OperationInVSContext. Any other parent
            // keeps the context the base constructor set up.
            if (parentControl is PendingChangesControl) {
                OperationContext = new OperationInVSContext(parentControl as PendingChangesControl);
            }
        } 


        /// <see cref="OperationCommandHandler.ActionTitle" />
        public override String ActionTitle {
            get {
                return FilesystemUIResources.AcceptChanges;
            }
        }

        /// <see cref="OperationCommandHandler.ErrorMessage" />
        protected override String ErrorMessage {
            get {
                return FilesystemUIResources.ProblemAcceptingChanges;
            }
        }

        /// <see cref="OperationCommandHandler.HandleOperationFailure()" />
        protected override bool HandleOperationFailure(AbstractOperation operation) {
            WorkspaceUpdateOperation op = operation as WorkspaceUpdateOperation;
            if (op == null) {
                return base.HandleOperationFailure(operation);
            }
            WorkspaceUpdateResultDTO result = op.Result;
            if (result == null) {
                return base.HandleOperationFailure(operation);
            }

            // The branch order sets the order of the questions. A result that reports both
            // replacement candidates and flow additions asks about replacement first, and asks
            // about additions only on a later failed run.
            if ((!op.flagComponentReplacementCandidates) && (result.ComponentReplacementCandidates != null)) {
                VerifyComponentReplacement(op);

                // Only an explicit "cancel" stops here. Both "continue" and "no" lead to a rerun
                // that carries the chosen direction.
                if (op.WorkspaceUpdateDilemmaHandler.componentReplacementCandidatesDirection.Equals("cancel")) {
                    return false;
                }

                RunOperationWithProgressViewer(op);
                return true;
            }
            else if ((!op.flagComponentFlowAdditions) && (result.ComponentFlowAdditions != null)) {
                VerifyComponentAdd(op);

                if (op.WorkspaceUpdateDilemmaHandler.componentFlowDirection.Equals("cancel")) {
                    return false;
                }

                RunOperationWithProgressViewer(op);
                return true;
            }
            else if ((!op.flagComponentFlowDeletions) && (result.ComponentFlowDeletions != null)) {
                VerifyComponentDelete(op);

                if (op.WorkspaceUpdateDilemmaHandler.componentFlowDirection.Equals("cancel")) {
                    return false;
                }

                RunOperationWithProgressViewer(op);
                return true;
            }
            else if ((!op.flagConfigurationsWithUnCheckedInChanges) && (result.ConfigurationsWithUnCheckedInChanges != null)) {
                //do not want to go through this again if early continues.
                bool pendingChangesDialog = op.PendingChangesDilemma.Handle(ParentControl, FilesystemUIResources.ConfirmCheckInChanges, FilesystemUIResources.AcceptWarningCheckIn);
                // The flag is set whatever the dialog returns, so a rerun never shows this dialog
                // again.
                op.flagConfigurationsWithUnCheckedInChanges = true;
                // A true result from Handle ends the handling without a rerun. A false result
                // reruns the operation.
                if (pendingChangesDialog) {
                    return false;
                }
                RunOperationWithProgressViewer(op);
                return true;
            }
            else if (result.OutOfSyncShares != null) {
                op.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, result.OutOfSyncShares);
                return false;
            }
            else if (result.ActiveChangeSets != null) {
                MessageDialog.Info(ActionTitle, FilesystemUIResources.AcceptFailedActiveChangeSets);
                return false;
            }
            else if (result.ActiveChangeSetsOverlap != null ) {
                MessageDialog.Info(ActionTitle, FilesystemUIResources.AcceptFailedActiveChangeSetsOverlap);
                return false;
            } else if (result.ChangeSetsAlreadyInHistory) {
                MessageDialog.Info(ActionTitle, FilesystemUIResources.AcceptFailedChangeSetsAlreadyInHistory);
                return false;
            }
            else {
                return base.HandleOperationFailure(operation);
            }
        }

        /// <summary>
        /// Yes, No and Cancel map to "continue", "no" and "cancel". Cancel is the default button.
        /// Any other result leaves the direction as it was.
        /// </summary>
        private void VerifyComponentAdd(WorkspaceUpdateOperation operation) {
            MessageBoxResult result = MessageDialog.YesNoCancel(FilesystemUIResources.ComponentAddtionDeletion, FilesystemUIResources.AcceptWarningComponentAddition, MessageBoxResult.Cancel);
            if(result == MessageBoxResult.Yes) {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "continue";
            }
            else if(result == MessageBoxResult.No) {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "no";
            }
            else if(result == MessageBoxResult.Cancel) {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "cancel";
            }

            // The flag is set even when the user cancels, so the same question is not shown again
            // for this operation.
            operation.flagComponentFlowAdditions = true;
        }

        /// <summary>
        /// This mirrors VerifyComponentAdd but shows the deletion warning and sets the deletion
        /// flag.
        /// </summary>
        private void VerifyComponentDelete(WorkspaceUpdateOperation operation) {
            MessageBoxResult result = MessageDialog.YesNoCancel(FilesystemUIResources.ComponentAddtionDeletion, FilesystemUIResources.AcceptWarningComponentDeletion, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.Yes) {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "continue";
            }
            else if (result == MessageBoxResult.No) {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "no";
            }
            else if (result == MessageBoxResult.Cancel) {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "cancel";
            }

            operation.flagComponentFlowDeletions = true;
        }

        /// <summary>
        /// This uses its own direction field, so a replacement answer never overwrites the flow
        /// direction used by additions and deletions.
        /// </summary>
        private void VerifyComponentReplacement(WorkspaceUpdateOperation operation) {
            MessageBoxResult result = MessageDialog.YesNoCancel(FilesystemUIResources.ComponentReplacement, FilesystemUIResources.AcceptWarningComponentReplacement, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.Yes) {
                operation.WorkspaceUpdateDilemmaHandler.componentReplacementCandidatesDirection = "continue";
            }
            else if (result == MessageBoxResult.No) {
                operation.WorkspaceUpdateDilemmaHandler.componentReplacementCandidatesDirection = "no";
            }
            else if (result == MessageBoxResult.Cancel) {
                operation.WorkspaceUpdateDilemmaHandler.componentReplacementCandidatesDirection = "cancel";
            }

            operation.flagComponentReplacementCandidates = true;
        }

        /// <see cref="OperationCommandHandler.RunCompleted" />
        protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error) {
            // A cancelled or failed run skips the gap and history checks and is passed on
            // unchanged.
            if (cancelled || error != null) {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }
            WorkspaceUpdateOperation op = operation as WorkspaceUpdateOperation;
            if (op == null) {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }

            WorkspaceUpdateResultDTO updateResult = op.Result;

            // The patch offer is made only when the run returned false and reported a gap. If the
            // user does not confirm, the runner is created but never started.
            if (!result && !op.flagGap && updateResult != null && updateResult.Gap != null) {
                IProgressViewer viewer = new ProgressMonitorDialog(ParentControl, FilesystemUIResources.ApplyingPatch);
                OperationRunner<AcceptAsPatchContext, MergePatchDTO> runner = new OperationRunner<AcceptAsPatchContext, MergePatchDTO>(viewer);
                // The runner is blocking, so the patch run is meant to finish before the base
                // completion below runs.
                runner.IsBlocking = true;

                MessageBoxResult confirm = MessageDialog.OkCancel(ParentControl, FilesystemUIResources.ConfirmContentAccept, FilesystemUIResources.ContentAcceptAsPatchConfirmationMessage, MessageBoxResult.Cancel);
                if (confirm == MessageBoxResult.OK) {
                    ContentAcceptAsPatchOperation patchOperation = new ContentAcceptAsPatchOperation(ParentControl, updateResult.Gap);
                    runner.Run(new OperationRunner<AcceptAsPatchContext, MergePatchDTO>.RunWithProgress(patchOperation.RunWithProgress),
                        null,
                        new OperationRunner<AcceptAsPatchContext, MergePatchDTO>.RunCompleted(patchOperation.RunComplete));
                }
            }

            // Even a successful run is reported to the base as unsuccessful when the change sets
            // were already in history. Any cancel or error flags are passed on as they are.
            if (updateResult != null && updateResult.ChangeSetsAlreadyInHistory) {
                result = false;
            }

            base.RunCompleted(op, result, cancelled, error);
        }

    }
}
