/*
 * Command handler that auto-resolves conflicts in the pending changes selection and adds itself to
 * the Share menu. EvaluateCanExecute enables it only for a selection under one workspace that
 * holds conflicts. CreateOperation turns the selected tree items into conflict artifacts for an
 * AutoResolveOperation. When that operation fails, HandleOperationFailure reads its result DTO,
 * asks the user about missing required changes or missing storage mergers, records the answer on
 * the operation and reruns it, so one operation object can run several times. RunCompleted tells
 * the user when a successful run resolved nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.conflict;
using com.ibm.team.filesystem.ui.util;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class AutoResolveHandler : OperationCommandHandler, IMenuItemProvider
    {
        /// <summary>
        /// Source of the selection read by both CreateOperation and EvaluateCanExecute.
        /// </summary>
        private readonly PendingChangesControl control;

        public AutoResolveHandler(PendingChangesControl control) : base(control, PendingChangesCommands.AutoResolve)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.AutoResolve;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemAutoResolvingConflicts;
            }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem()
            {
                Command = PendingChangesCommands.AutoResolve,
                Header = PendingChangesCommands.AutoResolve.Text,
                CommandBindings = { Binding},
                MenuGroup = MenuGroup.SHARE,
                Relevance = 9,
            };
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            // An empty or absent selection yields null instead of an operation with no artifacts.
            if (selectedItems == null || selectedItems.Count == 0) return null;
            List<ConflictArtifact> conflictArtifacts = TreeItemsToArtifactsUtil.TreeItemToConflictArtifact(selectedItems);
            return new AutoResolveOperation(conflictArtifacts);
        }

        protected override bool HandleOperationFailure(AbstractOperation operation) {
            AutoResolveOperation autoResolveOperation = operation as AutoResolveOperation;
            if (autoResolveOperation == null) return base.HandleOperationFailure(operation);
            // The result DTO describes why the run stopped; without it the failure falls back to
            // the base handling.
            ResolveAutoMergeResultDTO result = autoResolveOperation.Result;

            if (result == null) return base.HandleOperationFailure(operation);
            // The flag marks that the user was already asked about missing required changes, so a
            // rerun that reports them again does not prompt a second time and falls through to the
            // later checks. Cancel ends handling with false; otherwise the same operation, now
            // carrying the continue answer, runs again and true is returned.
            if (!autoResolveOperation.flagMissingRequiredChanges && result.MissingRequiredChanges != null) {
                VerifyMissingRequiredChanges(autoResolveOperation);
                if (autoResolveOperation.MissingRequiredChangesDilemmaHandler.Equals("cancel")) return false;
                base.RunOperationWithProgressViewer(autoResolveOperation);
                return true;
            }
            // This is checked only after the required-changes case, so a run that reports both
            // asks about storage mergers on its next failure; the flag again limits this prompt to
            // once per operation.
            if (!autoResolveOperation.flagMissingStorageMergers && result.MissingStorageMergers != null) {
                VerifyMissingStorageMergers(autoResolveOperation);
                if (autoResolveOperation.MissingStorageMergerDilemmaHandler.generalStorageMergerInstruction.Equals("cancel")) return false;
                base.RunOperationWithProgressViewer(autoResolveOperation);
                return true;
            }
            // Out-of-sync shares go to the operation's own dilemma with the parent control and
            // title, and false is returned without rerunning.
            if (result.OutOfSyncShares != null)
            {
                autoResolveOperation.OutOfSyncDilemma.Handle(base.ParentControl, this.ActionTitle, result.OutOfSyncShares);
                return false;
            }
            return base.HandleOperationFailure(operation);
        }

        protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error)
        {
            base.RunCompleted(operation, result, cancelled, error);
            // The base completion runs first; after it, a successful run whose DTO reports zero
            // resolved conflicts shows an informational message, because success alone does not
            // mean anything was resolved.
            if (result && operation is AutoResolveOperation) {
                AutoResolveOperation autoResolveOperation = operation as AutoResolveOperation;
                ResolveAutoMergeResultDTO resultDTO = autoResolveOperation.Result;
                if (resultDTO != null && resultDTO.NumberConflictsResolved == 0) {
                    MessageDialog.Info(ActionTitle, FilesystemUIResources.AutoResolvedNone);
                }
            }
        }

        private void VerifyMissingRequiredChanges(AutoResolveOperation operation)
        {
            // Cancel is passed as the default result. OK stores continue and Cancel stores cancel
            // on the operation, which HandleOperationFailure then reads. The flag is set whatever
            // the answer.
            MessageBoxResult dialogResult = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.AutoResolveRequiresOtherResolved, MessageBoxResult.Cancel);
            
            if (dialogResult ==  MessageBoxResult.OK) {
                operation.MissingRequiredChangesDilemmaHandler = "continue";
            }
            else if (dialogResult == MessageBoxResult.Cancel)
            {
                operation.MissingRequiredChangesDilemmaHandler = "cancel";
            }
            operation.flagMissingRequiredChanges = true;
        }

        private void VerifyMissingStorageMergers(AutoResolveOperation operation)
        {
            // Same prompt pattern for storage mergers; OK also records a text content type as the
            // general content type for the rerun, and the flag is set in every case.
            MessageBoxResult dialogResult = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.AutoResolveDefaultMerger, MessageBoxResult.Cancel);

            if (dialogResult == MessageBoxResult.OK)
            {
                operation.MissingStorageMergerDilemmaHandler.generalStorageMergerInstruction = "continue";
                operation.MissingStorageMergerDilemmaHandler.generalContentType = "org.eclipse.core.runtime.text";
            }
            else if (dialogResult == MessageBoxResult.Cancel)
            {
                operation.MissingStorageMergerDilemmaHandler.generalStorageMergerInstruction = "cancel";
            }
            operation.flagMissingStorageMergers= true;
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            //check there is a selection
            List<TreeItem> selectedItems = control.GetSelectedItems();
            // All three checks must pass: a non-empty selection, every item under one workspace,
            // and at least one conflict among them.
            if (selectedItems == null || selectedItems.Count == 0) return false;

            //check all selected items are under same workspace
            if (!TreeItemsUtil.AreUnderOneWorkspace(selectedItems)) return false;

            //check there are conflicts in the selection
            if (!TreeItemsUtil.AreThereConflictsInSelection(selectedItems)) return false;

            return true;
        }
    }
}
