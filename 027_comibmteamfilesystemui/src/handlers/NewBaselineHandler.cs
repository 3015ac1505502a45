/*
 * Handles the New Baseline command of the pending-changes view. It gathers the selected component
 * items, blocks when they carry conflicts and warns about incoming change sets, asks for a name
 * and description, and returns a CreateBaselineOperation for the base handler to run. If that
 * operation fails, HandleOperationFailure reads its result DTO. It either reruns the operation
 * after the user accepts unchecked-in changes, hands out-of-sync shares to the operation's dilemma
 * handler, or reports conflicts; any other failure goes to the base handler. The command is
 * enabled only when items are selected and TreeItemsUtil does not report non-local components.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;
namespace com.ibm.team.filesystem.ui.handlers
{
    public class NewBaselineHandler : OperationCommandHandler, IMenuItemProvider
    {
        /// <summary>
        /// The selection is read from this control both when execution is evaluated and when the
        /// command runs.
        /// </summary>
        readonly PendingChangesControl control;

        public NewBaselineHandler(PendingChangesControl control) :
            base(control, PendingChangesCommands.NewBaseline)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.NewBaselineTitle;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemCreatingBaseline;
            }
        }

        /// <summary>
        /// Uses the base class's Binding, so choosing the menu item routes to this handler.
        /// </summary>
        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem()
            {
                Command = PendingChangesCommands.NewBaseline,
                Header = PendingChangesCommands.NewBaseline.Text,
                Icon = Icons.GetImage("images\\create_baseline.gif"),
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.DEFAULT,
                Relevance = 8
            };
        }

        /// <summary>
        /// Each early exit returns null, so no operation is created when nothing suitable is
        /// selected or the user backs out.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return null;
            }

            List<ComponentArtifact> componentArtifactList = new List<ComponentArtifact>();
            foreach (TreeItem treeItem in selectedItems)
            {
                // Only component items are collected; selecting two components and a file yields
                // two artifacts.
                if (treeItem.Type == TreeItemType.COMPONENT)
                {
                    componentArtifactList.Add(treeItem.ToArtifact() as ComponentArtifact);
                }
            }

            if (componentArtifactList.Count == 0)
            {
                return null;
            }

            // conflicts shouldn't be included in a new baseline
            if (ConfirmConflicts(componentArtifactList))
            {
                // Conflicts block the baseline entirely: the user sees an info message and no
                // operation is built.
                MessageDialog.Info(ActionTitle, FilesystemUIResources.NewBaselineWarningConflict);
                return null;
            }

            if (ConfirmIncomings(componentArtifactList))
            {
                // Incoming change sets only warn; Cancel is the default button and aborts, OK
                // continues.
                MessageBoxResult result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.NewBaselineWarningIncoming, MessageBoxResult.Cancel);
                if (result == MessageBoxResult.Cancel) {
                    return null;
                }
            }

            NameAndDescriptionDialog nameDescriptionDialog =
                new NameAndDescriptionDialog(ParentControl, FilesystemUIResources.NewBaseline, FilesystemUIResources.EnterNewBaselineName, FilesystemUIResources.NewBaselineName);

            WPFUtil.ShowModalDialog(nameDescriptionDialog);

            // A null or empty name is treated as a cancel; the description may be empty.
            if (!String.IsNullOrEmpty(nameDescriptionDialog.Result))
            {
                return new CreateBaselineOperation(componentArtifactList, nameDescriptionDialog.Result, nameDescriptionDialog.Description);
            }

            return null;
        }

        /// <summary>
        /// The checks run in a fixed order: unchecked-in changes, then out-of-sync shares, then
        /// conflicts, then the base handler. Returning true means the failure was dealt with by
        /// rerunning the operation.
        /// </summary>
        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            CreateBaselineOperation newBaselineOp = operation as CreateBaselineOperation;
            if (newBaselineOp == null)
            {
                return base.HandleOperationFailure(operation);
            }

            CreateBaselineResultDTO createResult = newBaselineOp.Result;
            if (createResult == null)
            {
                return base.HandleOperationFailure(operation);
            }

            if ( ! newBaselineOp.flagConfigurationsWithUnCheckedInChanges && createResult.ConfigurationsWithUnCheckedInChanges != null )
            {
                MessageBoxResult result =
                    MessageDialog.OkCancel(ParentControl, FilesystemUIResources.ConfirmCheckInChanges, FilesystemUIResources.NewBaselineWarningCheckIn, MessageBoxResult.Cancel);

                // The flag is set before the answer is checked, so this prompt appears at most
                // once per operation; a second failure with the same condition falls through to
                // the later checks.
                newBaselineOp.flagConfigurationsWithUnCheckedInChanges = true;

                if ( result == MessageBoxResult.Cancel ) {
                    return false;
                }

                // Sets the pending-changes instruction to "no" and runs the same operation again
                // under the progress viewer.
                newBaselineOp.PendingChangesDilemma.Instruction.pendingChangesInstruction = "no";
                RunOperationWithProgressViewer(newBaselineOp);
                
                return true;
            }  

            if (createResult.OutOfSyncShares != null)
            {
                // The operation's out-of-sync dilemma handler is given the shares, and the failure
                // is reported as not handled.
                newBaselineOp.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, createResult.OutOfSyncShares);
                return false;
            }

            if (createResult.ConfigurationsWithConflicts != null)
            {
                MessageDialog.Info(ActionTitle, FilesystemUIResources.NewBaselineWarningConflict);
                return false; // unhandled by this method.
            }

            return base.HandleOperationFailure(operation);
        }

        /// <summary>
        /// Returns true at the first unresolved entry that has a non-empty Conflicts array.
        /// Components with a null Unresolved list, and entries with null or empty Conflicts, are
        /// skipped.
        /// </summary>
        private bool ConfirmConflicts(List<ComponentArtifact> componentArtifactList)
        {
            foreach (ComponentArtifact artifact in componentArtifactList)
            {
                if (artifact.component.Unresolved != null)
                {
                    foreach (UnresolvedFolderSyncDTO d in artifact.component.Unresolved)
                    {
                        if ( d.Conflicts != null && d.Conflicts.Length > 0 )
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any component has at least one incoming change set after its basis.
        /// </summary>
        private bool ConfirmIncomings(List<ComponentArtifact> componentArtifactList)
        {
            foreach (ComponentArtifact artifact in componentArtifactList)
            {
                if (artifact.component.IncomingChangeSetsAfterBasis != null &&
                    artifact.component.IncomingChangeSetsAfterBasis.Length > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Enabled only for a non-empty selection whose components TreeItemsUtil does not report as
        /// non-local.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return false;
            }

            if (TreeItemsUtil.AreComponentsNotLocal(selectedItems))
            {
                return false;
            }

            return true;
        }
    }
}
