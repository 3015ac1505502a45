/*
 * Handles the new-baseline command for the components in the current selection. CreateOperation
 * keeps only component items and refuses when any of them has unresolved conflicts. It asks for
 * confirmation when any has incoming change sets after its basis, then prompts for a name and
 * description and returns a CreateBaselineOperation. If that operation fails,
 * HandleOperationFailure reads its result and offers a check-in retry, hands off out-of-sync
 * shares, or explains conflicts; otherwise it falls back to the base handling. The command is
 * enabled for a non-empty selection unless TreeItemsUtil.AreComponentsNotLocal reports it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;

namespace com.ibm.team.filesystem.ui.handlers
{
    /// <summary>
    /// Handler to create a baseline for the selected component.
    /// </summary>
    public class CreateBaselineHandler : OperationCommandHandler
    {
        private readonly PendingChangesControl control;

        public CreateBaselineHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.NewBaseline)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.NewBaselineTitle; }
        }

        protected override string ErrorMessage { get { return FilesystemUIResources.ProblemCreatingBaseline; } }

        /// <see cref="OperationCommandHandler.CreateOperation" />
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selection = control.GetSelectedItems();
            // An empty selection, or one with no component items, ends without an operation.
            if (selection == null || selection.Count == 0)
            {
                return null;
            }

            List<ComponentArtifact> artifacts = new List<ComponentArtifact>();
            foreach (TreeItem item in selection)
            {
                if (item.Type == TreeItemType.COMPONENT)
                {
                    // Non-component items in a mixed selection are skipped silently.
                    artifacts.Add(item.ToArtifact() as ComponentArtifact);
                }
            }

            if (artifacts.Count == 0)
            {
                return null;
            }

            // Conflicts block the baseline outright with only an information message, while
            // incoming changes just need the user's OK. Conflicts are checked first, so a
            // selection with both shows only the conflict message.
            if (ConfirmConflicts(artifacts))
            {
                MessageDialog.Info(ActionTitle, FilesystemUIResources.NewBaselineWarningConflict);
                return null;
            }

            if (ConfirmIncomings(artifacts))
            {
                // Cancel is the default result passed to the dialog, and a Cancel answer returns
                // no operation.
                MessageBoxResult confirm = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.NewBaselineWarningIncoming, MessageBoxResult.Cancel);
                if (confirm == MessageBoxResult.Cancel)
                {
                    return null;
                }
            }

            NameAndDescriptionDialog getName = new NameAndDescriptionDialog(ParentControl, FilesystemUIResources.NewBaseline, FilesystemUIResources.EnterNewBaselineName, FilesystemUIResources.NewBaselineName);
            getName.ShowDialog();
            // A null or empty name creates no baseline; the description is passed through without
            // a check.
            if (!string.IsNullOrEmpty(getName.Result))
            {
                return new CreateBaselineOperation(artifacts, getName.Result, getName.Description);
            }

            return null;
        }

        /// <see cref="OperationCommandHandler.HandleOperationFailure" />
        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            // Only a CreateBaselineOperation that has a result gets the special handling below;
            // anything else uses the base behaviour.
            CreateBaselineOperation cbo = operation as CreateBaselineOperation;
            if (cbo == null)
            {
                return base.HandleOperationFailure(operation);
            }

            CreateBaselineResultDTO result = cbo.Result;
            if (result == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // The flag limits the check-in question to once per operation. It is set before the
            // answer is examined, so if the rerun fails again for the same reason, handling moves
            // on to the out-of-sync, conflict or base cases.
            if (!cbo.flagConfigurationsWithUnCheckedInChanges && result.ConfigurationsWithUnCheckedInChanges != null)
            {
                MessageBoxResult confirm = MessageDialog.OkCancel(ParentControl, FilesystemUIResources.ConfirmCheckInChanges, FilesystemUIResources.NewBaselineWarningCheckIn, MessageBoxResult.Cancel);

                cbo.flagConfigurationsWithUnCheckedInChanges = true;
                if (confirm == MessageBoxResult.Cancel)
                {
                    return false;
                }
                else
                {
                    // The pending-changes instruction is set before the same operation object is
                    // rerun with a progress viewer, and true is returned after the rerun is
                    // started.
                    cbo.PendingChangesDilemma.Instruction.pendingChangesInstruction = "no";
                    RunOperationWithProgressViewer(cbo);
                    return true;
                }
            }
            else if (result.OutOfSyncShares != null)
            {
                // Out-of-sync shares are handed to the operation's own dilemma handler, and the
                // method returns false, as it does after a Cancel.
                cbo.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, result.OutOfSyncShares);
                return false;
            }
            else if (result.ConfigurationsWithConflicts != null)
            {
                MessageDialog.Info(ActionTitle, FilesystemUIResources.NewBaselineWarningConflict);
                return false;
            }

            return base.HandleOperationFailure(operation);
        }

        /// <summary>
        /// Returns true as soon as any unresolved folder entry of any selected component has at
        /// least one conflict; null lists and arrays count as empty.
        /// </summary>
        private bool ConfirmConflicts(List<ComponentArtifact> componentArtifactList)
        {
            foreach (ComponentArtifact ca in componentArtifactList)
            {
                if (ca.component.Unresolved != null)
                {
                    foreach (UnresolvedFolderSyncDTO unresolved in ca.component.Unresolved)
                    {
                        if (unresolved.Conflicts != null && unresolved.Conflicts.Length > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when any component has at least one incoming change set after its basis; a
        /// null array counts as none.
        /// </summary>
        private bool ConfirmIncomings(List<ComponentArtifact> componentArtifactList)
        {
            foreach (ComponentArtifact ca in componentArtifactList)
            {
                if (ca.component.IncomingChangeSetsAfterBasis != null && ca.component.IncomingChangeSetsAfterBasis.Length > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <see cref="OperationCommandHandler.EvaluateCanExecute" />
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selection = control.GetSelectedItems();

            // run only when there is a selection
            if (selection == null || selection.Count == 0)
            {
                return false;
            }

            // cannot run when component in a different workspace other than current workspace (as Stream instructed)
            if (TreeItemsUtil.AreComponentsNotLocal(selection))
            {
                return false;
            }

            return true;
        }
    }
}
