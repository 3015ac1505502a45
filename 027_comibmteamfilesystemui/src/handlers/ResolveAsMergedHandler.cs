/*
 * Resolves the selected conflicts in the pending changes tree as merged, after an OK/Cancel
 * warning. CreateOperation turns the selection into conflict artifacts for a
 * ResolveAsMergedOperation. When the operation fails, HandleOperationFailure reads its result DTO.
 * Missing required changes prompt the user and, unless cancelled, the same operation is run again;
 * unmerged changes and out-of-sync shares each get their own message; anything else goes to the
 * base handler. The command is enabled for a selection under one workspace that contains
 * conflicts.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.conflict;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.wpf;
using ICommand = System.Windows.Input.ICommand;
using IProgressMonitor = com.ibm.team.foundation.core.operationrunner.IProgressMonitor;
namespace com.ibm.team.filesystem.ui.handlers {
    public class ResolveAsMergedHandler : OperationCommandHandler, IMenuItemProvider {
        private readonly PendingChangesControl control;
        public ResolveAsMergedHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.ResolveAsMerged) {
            this.control = control;
        }
        public override string ActionTitle {
            get { return FilesystemUIResources.ResolveAsMerged; }
        }
        protected override string ErrorMessage {
            get { return FilesystemUIResources.ProblemResolvingConflictsWithMerged; }
        }
        /// <summary>
        /// Menu entry in the accept action group, without an icon.
        /// </summary>
        public ContributedMenuItem GetContributedMenuItem() {
            return new ContributedMenuItem() {
                Command = PendingChangesCommands.ResolveAsMerged,
                Header = PendingChangesCommands.ResolveAsMerged.Text,
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.ACCEPT_ACTION,
                Relevance = 7,
            };
        }
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
            List<TreeItem> tis = control.GetSelectedItems();
            if (tis == null || tis.Count == 0) {
                return null;
            }
            // The confirmation comes after the empty check; declining yields no operation.
            if (!ConfirmResolveOnce()) {
                return null;
            }
            List<ConflictArtifact> conflicts = TreeItemsToArtifactsUtil.TreeItemToConflictArtifact(tis);
            return new ResolveAsMergedOperation(conflicts);
        }
        /// <summary>
        /// Failures of other operation types, or failures without a result, get the base handling.
        /// </summary>
        protected override bool HandleOperationFailure(AbstractOperation operation) {
            ResolveAsMergedOperation resolveAsMergedop = operation as ResolveAsMergedOperation;
            if (resolveAsMergedop == null) {
                return base.HandleOperationFailure(operation);
            }
            ResolveAsMergedResultDTO result = resolveAsMergedop.Result;
            if (result == null) {
                return base.HandleOperationFailure(operation);
            }
            // The flag is set by the first prompt, so this branch runs at most once per operation
            // object; if the rerun fails again, the checks below are used instead.
            if (!resolveAsMergedop.flagMissingRequiredChanges && result.MissingRequiredChanges != null) {
                VerifyMissingRequiredChanges(resolveAsMergedop);
                // Cancel stops here without rerunning.
                if (resolveAsMergedop.MissingRequiredChangesDilemmaHandler.Equals("cancel")) {
                    return false;
                }
                // Reruns the same operation object, now carrying the "continue" choice, and
                // returns true.
                RunOperationWithProgressViewer(resolveAsMergedop);
                return true;
            }

            // Only the first of unmerged changes or out-of-sync shares present is reported, in
            // that order.
            if (result.UnmergedChanges != null) {
                MessageDialog.Info(ActionTitle, FilesystemUIResources.ResolveAsMergedFailedUnmergedChanges);
                return false;
            }
            if (result.OutOfSyncShares != null) {
                // The operation's own out-of-sync handler deals with the listed shares, using this
                // handler's parent control and title.
                resolveAsMergedop.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, result.OutOfSyncShares);
                return false;
            }
            return base.HandleOperationFailure(operation);
        }
        private void VerifyMissingRequiredChanges(ResolveAsMergedOperation operation) {
            // Cancel is the default result. An answer other than OK or Cancel leaves the handler
            // value unchanged, but the flag is still set.
            MessageBoxResult result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.ResolveAsMergedRequiresOtherResolved, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK) {
                operation.MissingRequiredChangesDilemmaHandler = "continue";
            } else if (result == MessageBoxResult.Cancel) {
                operation.MissingRequiredChangesDilemmaHandler = "cancel";
            }
            operation.flagMissingRequiredChanges = true;
        }
        private bool ConfirmResolveOnce() {
            MessageBoxResult result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.ResolveAsMergedWarningOverwrite, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK) {
                return true;
            }
            return false;
        }
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args) {
            List<TreeItem> tis = control.GetSelectedItems();
            if (tis == null || tis.Count == 0) {
                return false;
            }
            if (!TreeItemsUtil.AreUnderOneWorkspace(tis)) {
                return false;
            }
            if (!TreeItemsUtil.AreThereConflictsInSelection(tis)) {
                return false;
            }
            return true;
        }
    }
}
