/*
 * Resolves the conflicts selected in the pending-changes tree as merged, after warning the user
 * that local content will overwrite them. Execution needs a non-empty selection and an OK on that
 * warning; the selection is then converted to conflict artifacts for a resolve-as-merged
 * operation. When a run fails, the result drives what happens next. Missing required changes
 * prompt once and rerun unless the answer is cancel. Unmerged changes are set to continue and
 * rerun without asking. Out-of-sync shares are shown and stop. The command is enabled only for a
 * non-empty selection under one workspace that contains conflicts.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.ui.util;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class ResolveWithMineHandler : OperationCommandHandler, IMenuItemProvider
    {
        private readonly PendingChangesControl control;

        public ResolveWithMineHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.ResolveWithMine)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.ResolveWithMine; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemResolvingConflictsWithMine; }
        }

        /// <summary>
        /// Group 3 with relevance 8 places this entry among the contributed menu items; the binding
        /// routes its execution through this handler, and the entry has no icon.
        /// </summary>
        public ContributedMenuItem GetContributedMenuItem()
        {
            ContributedMenuItem item = new ContributedMenuItem
            {
                Command = PendingChangesCommands.ResolveWithMine,
                Header = PendingChangesCommands.ResolveWithMine.Text,
                CommandBindings = { this.Binding },
                MenuGroup = MenuGroup.Group3,
                Relevance = 8
            };
            return item;
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // The selection is read again at execution time, so it may differ from the one seen
            // when the command was enabled.
            List<TreeItem> selectedItems = control.GetSelectedItems();
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return null;
            }

            if (!ConfirmResolveOnce())
            {
                return null;
            }

            // The utility converts the whole selection, and the operation receives that list as it
            // is.
            List<ConflictArtifact> selectedConflicts = TreeItemsToArtifactsUtil.TreeItemToConflictArtifact(selectedItems);
            return new ResolveAsMergedOperation(selectedConflicts);
        }

        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            ResolveAsMergedOperation op = operation as ResolveAsMergedOperation;
            if (op == null) { return base.HandleOperationFailure(operation); }

            com.ibm.team.filesystem.rest.client.conflict.ResolveAsMergedResultDTO result = op.Result;

            if (result == null) { return base.HandleOperationFailure(operation); }

            // VerifyMissingRequiredChanges prompts and sets the flag, so this branch runs at most
            // once per operation; a stored answer of cancel stops the flow, and any other answer
            // reruns.
            if (!op.flagMissingRequiredChanges && result.MissingRequiredChanges != null)
            {
                VerifyMissingRequiredChanges(op);

                if (op.MissingRequiredChangesDilemmaHandler.Equals("cancel"))
                {
                    return false;
                }
                base.RunOperationWithProgressViewer(op);
                return true;
            }

            // No prompt here: the handler stores continue on the operation itself and reruns, and
            // no flag guards this branch.
            if (result.UnmergedChanges != null)
            {
                op.UnmergedChangesDilemmaHandler = "continue";
                base.RunOperationWithProgressViewer(op);
                return true;
            }

            if (result.OutOfSyncShares != null)
            {
                op.OutOfSyncDilemma.Handle(ParentControl, this.ActionTitle, result.OutOfSyncShares);
                return false;
            }

            return base.HandleOperationFailure(operation);
        }

        /// <summary>
        /// OK stores continue and Cancel stores cancel; any other dialog result leaves the stored
        /// value unchanged. The flag is set whatever the answer, so the prompt appears only once
        /// per operation.
        /// </summary>
        private void VerifyMissingRequiredChanges(ResolveAsMergedOperation operation)
        {
            var messageBoxResult = MessageDialog.OkCancel(
                this.ActionTitle,
                FilesystemUIResources.ResolveWithMineRequiresOtherResolved,
                MessageBoxResult.Cancel);

            if (messageBoxResult == MessageBoxResult.OK)
            {
                operation.MissingRequiredChangesDilemmaHandler = "continue";
            } 
            else if (messageBoxResult == MessageBoxResult.Cancel)
            {
                operation.MissingRequiredChangesDilemmaHandler = "cancel";
            }

            operation.flagMissingRequiredChanges = true;
        }

        /// <summary>
        /// Cancel is the default, so only an explicit OK lets execution go on.
        /// </summary>
        private bool ConfirmResolveOnce()
        {
            var messageBoxResult = MessageDialog.OkCancel(
                this.ActionTitle,
                FilesystemUIResources.ResolveWithMineWarningOverwrite,
                MessageBoxResult.Cancel);

            if (messageBoxResult == MessageBoxResult.OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every check uses the same freshly read selection, and failing any one of them disables
        /// the command.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return false;
            }
            if (!TreeItemsUtil.AreUnderOneWorkspace(selectedItems))
            {
                return false;
            }
            if (!TreeItemsUtil.AreThereConflictsInSelection(selectedItems))
            {
                return false;
            }

            return true;
        }
    }
}
