/*
 * Command and menu item that undoes local changes from the Pending Changes view. It is enabled
 * only when the live selection lies under one workspace and passes
 * TreeItemsUtil.AreThereUnresolved. CreateOperation reads the selection when run and asks for a
 * Yes/No confirmation. It then gathers LocalChangeArtifacts from UNRESOLVED component nodes,
 * UNRESOLVED_FOLDER nodes and single LOCALCHANGE items into an UndoLocalChangesOperation. On
 * failure, out-of-sync shares go to the operation's dilemma handler, and other failures go to the
 * base handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class UndoLocalChangesHandler : OperationCommandHandler, IMenuItemProvider
    {
        private readonly PendingChangesControl pendingChangesControl;

        public override string ActionTitle
        {
            get { return FilesystemUIResources.UndoLocalChanges; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemUndoingChanges; }
        }

        public UndoLocalChangesHandler(PendingChangesControl parentControl)
            : base(parentControl, PendingChangesCommands.UndoLocalChanges)
        {
            pendingChangesControl = parentControl;
            this.OperationContext = new OperationInVSContext(parentControl);
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem
            {
                Command = PendingChangesCommands.UndoLocalChanges,
                Header = PendingChangesCommands.UndoLocalChanges.Text,
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.EditGroup,
                Relevance = 7,
            };
        }

        protected override com.ibm.team.foundation.core.operations.AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea)
        {
            // Read at execution time, unlike handlers that capture their items in the constructor.
            var selectedItems = pendingChangesControl.GetSelectedItems();

            if (selectedItems == null || selectedItems.Count == 0)
            {
                return null;
            }

            // Set before the confirmation, so the context is already updated even if the user
            // declines.
            OperationContext.SetContext(selectedItems);

            // Get user confirmation
            if (!ConfirmUndoOnce())
            {
                return null;
            }

            var localChanges = new List<LocalChangeArtifact>();

            foreach (var treeItem in selectedItems)
            {
                // A component-level UNRESOLVED node expands to every local change of every
                // unresolved dilemma in that component; dilemmas without local changes add
                // nothing.
                if (treeItem.Type == TreeItemType.UNRESOLVED)
                {
                    var compoArt = treeItem.ToArtifact() as ComponentArtifact;

                    if (compoArt != null)
                    {
                        foreach (var dilemmaDTO in compoArt.component.Unresolved)
                        {
                            if (dilemmaDTO.LocalChanges != null)
                            {
                                foreach (var localChangeDto in dilemmaDTO.LocalChanges)
                                {
                                    localChanges.Add(new LocalChangeArtifact(compoArt, localChangeDto));
                                }
                            }
                        }
                    }
                }
                else if (treeItem.Type == TreeItemType.UNRESOLVED_FOLDER)
                {
                    // The folder artifact supplies its own component artifact, which each
                    // LocalChangeArtifact is built with.
                    var unresArt = treeItem.ToArtifact() as UnresolvedFolderArtifact;

                    if (unresArt != null && unresArt.localChanges != null)
                    {
                        foreach (var localChangeDto in unresArt.localChanges)
                        {
                            localChanges.Add(new LocalChangeArtifact(unresArt.componentArtifact, localChangeDto));
                        }
                    }
                }
                else if (treeItem.Type == TreeItemType.LOCALCHANGE)
                {
                    // Other selected item types contribute nothing to the operation.
                    localChanges.Add(treeItem.ToArtifact() as LocalChangeArtifact);
                }
            }

            return new UndoLocalChangesOperation(localChanges);
        }

        protected override bool HandleOperationFailure(com.ibm.team.foundation.core.operations.AbstractOperation operation)
        {
            var operation2 = operation as UndoLocalChangesOperation;

            if (operation2 == null)
            {
                return base.HandleOperationFailure(operation);
            }

            var result = operation2.Result;

            if (result == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // Out-of-sync shares are passed to the dilemma handler and the failure is not retried.
            if (result.OutOfSyncShares != null)
            {
                operation2.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, result.OutOfSyncShares);

                return false;
            }

            return base.HandleOperationFailure(operation);
        }

        private Boolean ConfirmUndoOnce()
        {
            // No is the default; only an explicit Yes returns true, and every other result cancels
            // the undo.
            var result = MessageDialog.YesNo(
                ActionTitle,
                FilesystemUIResources.UndoChangesWarning,
                MessageBoxResult.No);

            if (result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            var selectedItems = pendingChangesControl.GetSelectedItems();

            // Bail out quickly if no nothing is selected
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return false;
            }

            // Items from different workspaces disable the command.
            if (!TreeItemsUtil.AreUnderOneWorkspace(selectedItems))
            {
                return false;
            }

            // Only unresolved
            if (!TreeItemsUtil.AreThereUnresolved(selectedItems))
            {
                return false;
            }

            return true;
        }
    }
}
