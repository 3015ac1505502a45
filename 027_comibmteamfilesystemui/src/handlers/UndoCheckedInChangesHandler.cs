/*
 * Provides the pending-changes command that undoes selected checked-in changes, and contributes
 * that command as a menu item. The command is enabled only for a non-empty selection that comes
 * from one workspace and contains no complete change set. On execution, CreateOperation reads the
 * selection again, stores it in the operation context and asks the user to confirm. It then
 * flattens outgoing folders and individual outgoing changes into ChangeArtifacts for an
 * UndoCheckedInChangesOperation; a null return means no operation is run. When the operation fails
 * and its result lists out-of-sync shares, those shares go to the operation's out-of-sync dilemma
 * instead of the default failure handling.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class UndoCheckedInChangesHandler : OperationCommandHandler, IMenuItemProvider
    {
        public UndoCheckedInChangesHandler(PendingChangesControl parentControl)
            : base(parentControl, PendingChangesCommands.UndoCheckedInChanges)
        {
            // The control is kept here as well as passed to the base class, because selection
            // queries go through this typed reference.
            this.pendingChangesControl = parentControl;
            // The context is created once per handler; CreateOperation fills it with the current
            // selection before each run.
            this.OperationContext = new OperationInVSContext(parentControl);
        }

        public override String ActionTitle
        {
            get
            {
                return FilesystemUIResources.UndoCheckedInChanges;
            }
        }

        protected override String ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemUndoingChanges;
            }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            // The base class's Binding is attached so that invoking the menu item routes to this
            // handler's execute and can-execute logic.
            return new ContributedMenuItem()
            {
                Command = PendingChangesCommands.UndoCheckedInChanges,
                Header = PendingChangesCommands.UndoCheckedInChanges.Text,
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.MIDDLE,
                Relevance = 7
            };
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selection = pendingChangesControl.GetSelectedItems();
            // An empty or null selection produces no operation, so nothing runs.
            if (selection == null || selection.Count == 0)
                return null;

            // The selection is recorded on the context before the confirmation prompt, so it is
            // set even when the user then declines.
            OperationContext.SetContext(selection);

            // Any answer other than Yes cancels, and no artifacts are collected.
            if (!ConfirmUndoOnce())
            {
                return null;
            }
            List<ChangeArtifact> changesToUndo = new List<ChangeArtifact>();
            foreach (TreeItem selectedItem in selection)
            {
                // A folder expands into one ChangeArtifact per change it holds, each paired with
                // the folder's change-set artifact. For example, one folder holding 3 changes plus
                // 1 selected change gives 4 entries.
                if (selectedItem.Type == TreeItemType.OUTGOING_FOLDER)
                {
                    ChangeFolderArtifact artifact = selectedItem.ToArtifact() as ChangeFolderArtifact;
                    if (artifact != null)
                    {
                        foreach (var change in artifact.changes)
                        {
                            changesToUndo.Add(new ChangeArtifact(artifact.changeSetArtifact, change));
                        }
                    }
                }
                else if (selectedItem.Type == TreeItemType.CHANGE_OUTGOING)
                {
                    // Selected items of any other type contribute nothing to the list.
                    changesToUndo.Add(selectedItem.ToArtifact() as ChangeArtifact);
                }
            }
            return new UndoCheckedInChangesOperation(changesToUndo);
        }

        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            UndoCheckedInChangesOperation undoOp = operation as UndoCheckedInChangesOperation;
            if (undoOp == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // A missing result falls back to the base handling, since there is nothing specific to
            // inspect.
            UndoCheckedInChangesResultDTO result = undoOp.Result;
            if (result == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // Out-of-sync shares are handed to the dilemma with the parent control and this
            // command's title, and the method returns false instead of the base result.
            if (result.OutOfSyncShares != null)
            {
                undoOp.OutOfSyncDilemma.Handle(this.ParentControl, ActionTitle, result.OutOfSyncShares);
                return false;
            }

            return base.HandleOperationFailure(operation);
        }

        private bool ConfirmUndoOnce()
        {
            // The prompt defaults to No, so dismissing it without choosing Yes counts as a
            // refusal.
            MessageBoxResult result = MessageDialog.YesNo(this.ActionTitle, FilesystemUIResources.UndoChangesWarning, MessageBoxResult.No);
            if (result == MessageBoxResult.Yes)
            {
                return true;
            }
            return false;
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selection = pendingChangesControl.GetSelectedItems();

            if (selection == null || selection.Count == 0)
            {
                return false;
            }

            //accept only changes from the same workspace
            if (!TreeItemsUtil.AreUnderOneWorkspace(selection))
            {
                return false;
            }

            // cannot accept changesets, even if they are complete
            if (TreeItemsUtil.AreThereCompleteChangeSets(selection))
            {
                return false;
            }
            return true;
        }

        private readonly PendingChangesControl pendingChangesControl;
    }
}
