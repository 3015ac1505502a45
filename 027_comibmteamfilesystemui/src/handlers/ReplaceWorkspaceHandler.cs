/*
 * Provides the pending changes view's replace-workspace command: a contributed menu with two
 * sub-items whose command parameter chooses between a snapshot and the latest state of the flow
 * target. CreateOperation turns the selected workspace items and that parameter into a
 * WorkspaceUpdateByReplaceWorkspaceOperation, opening a snapshot wizard for the snapshot case.
 * When the operation fails, HandleOperationFailure inspects the result for component additions,
 * deletions, unchecked-in changes and out-of-sync shares. It asks the user, sets the matching flag
 * on the operation and runs the same operation again, so each of the first three questions is
 * asked once per operation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.client;

namespace com.ibm.team.filesystem.ui.handlers
{
    /// <summary>
    /// A command implementation to replace a workspace with a snapshot or with the latest
    /// state of its flow target on the pending changes view.
    /// </summary>
    public class ReplaceWorkspaceHandler : OperationCommandHandler, IMenuItemProvider
    {
        /// <summary>
        /// The view whose current selection is read when building both the menus and the
        /// operations.
        /// </summary>
        private readonly PendingChangesControl control;

        public ReplaceWorkspaceHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.ReplaceWorkspaceWith)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.ReplaceWorkspace; }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemReplacingWorkspace;
            }
        }

        /// <summary>
        /// Gets the top-level menu item to contribute
        /// </summary>
        public ContributedMenuItem GetContributedMenuItem()
        {
            // The top-level item is bound to this handler's command; the choices are added below
            // it as child items.
            ContributedMenuItem replaceWorkspaceMenu = new ContributedMenuItem();
            replaceWorkspaceMenu.Header = PendingChangesCommands.ReplaceComponentWith.Text;
            replaceWorkspaceMenu.MenuGroup = MenuGroup.SHOW_IN;
            replaceWorkspaceMenu.Relevance = 8;
            replaceWorkspaceMenu.CommandBindings.Add(this.Binding);

            // Add all the sub menus
            List<TreeItem> selections = control.GetSelectedItems();
            // With nothing selected, the menu has no sub-items.
            if (selections == null || selections.Count == 0)
            {
                return replaceWorkspaceMenu;
            }

            // Only workspace nodes in the selection count here; their number decides the header
            // and the enablement below.
            List<WorkspaceSyncDTO> wDatas = TreeItem.FindHandleOfType<WorkspaceSyncDTO>(selections);

            MenuItem snapshotChoice = new MenuItem();
            snapshotChoice.Command = PendingChangesCommands.ReplaceWorkspaceWith;
            snapshotChoice.Header = FilesystemUIResources.SnapshotCommand;
            snapshotChoice.CommandParameter = WorkspaceReplaceWith.SNAPSHOT;
            replaceWorkspaceMenu.Items.Add(snapshotChoice);

            MenuItem latestChoice = new MenuItem();
            latestChoice.Command = PendingChangesCommands.ReplaceWorkspaceWith;

            // For example, one selected workspace whose flow target is named "Main" gives the
            // LatestFromFlowTarget_Menu text followed by "Main"; two or more workspaces fall back
            // to the generic flow target text.
            string downstream = wDatas.Count == 1 ? wDatas[0].TargetWorkspaceName : FilesystemUIResources.FlowTarget;
            latestChoice.Header = FilesystemUIResources.LatestFromFlowTarget_Menu + downstream;
            latestChoice.CommandParameter = WorkspaceReplaceWith.LATEST;
            replaceWorkspaceMenu.Items.Add(latestChoice);
            // Snapshot replacement is offered for a single workspace only, which matches the check
            // in CreateOperation.
            if (wDatas.Count > 1)
            {
                snapshotChoice.IsEnabled = false;
            }
            // Latest is disabled when the selected workspaces are private or when components were
            // added or removed; the next line keeps the first result by and-ing with it.
            latestChoice.IsEnabled = !TreeItemsUtil.AreWorkspacesPrivate(selections);
            latestChoice.IsEnabled = latestChoice.IsEnabled && !TreeItemsUtil.AreComponentsAddedRemoved(selections);
            return replaceWorkspaceMenu;
        }

        public String WindowTitle
        {
            get
            {
                return FilesystemUIResources.ReplaceWithSnapshotWindowTitle;
            }
        }

        public String PanelSummary
        {
            get
            {
                return FilesystemUIResources.ReplaceWithSnapshotPanelSummary;
            }
        }

        /// <summary>
        /// Create the WorkspaceHandleToReplace operation
        /// </summary>
        /// <param name="sender"> the sender object </param>
        /// <param name="ea"> the event arguments </param>
        /// <returns> the WorkspaceToReplaceOperation or <code>null</code> if the dialog is canceled. </returns>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // Only WORKSPACE items become artifacts; other selected nodes are ignored.
            List<TreeItem> selections = control.GetSelectedItems();
            List<WorkspaceArtifact> wsArtifacts = new List<WorkspaceArtifact>();
            foreach (TreeItem item in selections)
            {
                if (item.Type == TreeItemType.WORKSPACE)
                {
                    wsArtifacts.Add(item.ToArtifact() as WorkspaceArtifact);
                }
            }
            // The enum value comes from the CommandParameter set on the sub-menu items.
            WorkspaceReplaceWith replaceWith = (WorkspaceReplaceWith)ea.Parameter;
            // With several workspaces the snapshot choice falls through and null is returned,
            // meaning no operation.
            if (replaceWith == WorkspaceReplaceWith.SNAPSHOT && wsArtifacts.Count == 1) //Only if one selection
            {
                SnapshotSelectionWizardController wizard = new SnapshotSelectionWizardController(control, ActionTitle, WindowTitle, PanelSummary, wsArtifacts[0].contextWorkspace);
                wizard.Show();
                // A null or unfinished wizard result, such as a cancelled dialog, also ends in
                // null.
                SnapshotSelectionWizardData data = wizard.WizardData as SnapshotSelectionWizardData;
                if (data != null && data.IsFinished)
                {
                    List<WorkpaceToReplaceArtifact> replaceTarget = new List<WorkpaceToReplaceArtifact>(1);
                    // Snapshot entries carry the chosen baseline set and false; the latest entries
                    // below carry null and true.
                    WorkpaceToReplaceArtifact wartifact = new WorkpaceToReplaceArtifact(wsArtifacts[0], data.SelectedSnapshot.BaselineSet, false);
                    replaceTarget.Add(wartifact);
                    return new WorkspaceUpdateByReplaceWorkspaceOperation(replaceTarget);
                }
            }
            else if (replaceWith == WorkspaceReplaceWith.LATEST)
            {
                // Every selected workspace gets a latest-state entry, and all of them go into one
                // operation.
                List<WorkpaceToReplaceArtifact> replaceTargets = new List<WorkpaceToReplaceArtifact>();
                foreach (WorkspaceArtifact item in wsArtifacts)
                {
                    WorkpaceToReplaceArtifact wartifact = 
                        new WorkpaceToReplaceArtifact(item, null, true);
                    replaceTargets.Add(wartifact);
                }
                return new WorkspaceUpdateByReplaceWorkspaceOperation(replaceTargets);
            }
            return null;
        }

        /// <summary>
        /// True means the failure was handled by re-running; false means stop without calling the
        /// base handler. The checks run in a fixed order, and each one is skipped once its flag on
        /// the operation is set, so a failure from the re-run moves on to the next kind of problem.
        /// Other operation types, a missing result or an unrecognised failure go to the base
        /// handler.
        /// </summary>
        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            WorkspaceUpdateByReplaceWorkspaceOperation wuop = operation as WorkspaceUpdateByReplaceWorkspaceOperation;
            if (wuop == null)
            {
                return base.HandleOperationFailure(operation);
            }
            com.ibm.team.filesystem.rest.client.changeset.WorkspaceUpdateResultDTO result = wuop.Result;
            if (result == null)
            {
                return base.HandleOperationFailure(operation);
            }
            if (!wuop.flagComponentFlowAdditions && result.ComponentFlowAdditions != null)
            {
                VerifyComponentAdd(wuop);
                //Cancel out of operation
                if (wuop.WorkspaceUpdateDilemmaHandler.componentFlowDirection.Equals("cancel"))
                {
                    return false;
                }
                RunOperationWithProgressViewer(wuop);
                return true;
            }
            else if (!wuop.flagComponentFlowDeletions && result.ComponentFlowDeletions != null)
            {
                VerifyComponentDelete(wuop);
                //Cancel out of operation
                if (wuop.WorkspaceUpdateDilemmaHandler.componentFlowDirection.Equals("cancel"))
                {
                    return false;
                }
                RunOperationWithProgressViewer(wuop);
                return true;
            }
            else if (!wuop.flagConfigurationsWithUnCheckedInChanges && result.ConfigurationsWithUnCheckedInChanges != null)
            {
                // A true result from the dilemma ends handling; the flag is set either way, so the
                // re-run does not ask again.
                bool stop = wuop.PendingChangesDilemma.Handle(base.ParentControl, FilesystemUIResources.ConfirmOverwrite, FilesystemUIResources.ReplaceWarningCheckIn);
                wuop.flagConfigurationsWithUnCheckedInChanges = true;
                if (stop)
                {
                    return false;
                }
                RunOperationWithProgressViewer(wuop);
                return true;
            }
            else if (result.OutOfSyncShares != null)
            {
                // Out-of-sync shares are reported through the dilemma, and the operation is not
                // re-run.
                wuop.OutOfSyncDilemma.Handle(ParentControl, this.ActionTitle, result.OutOfSyncShares);
                return false;
            }
            return base.HandleOperationFailure(operation);
        }
        /// <summary>
        /// Maps the Yes/No/Cancel dialog to the direction strings "continue", "no" and "cancel",
        /// with Cancel as the dialog's default. The additions flag is set whatever the answer, so
        /// this branch is not taken again for the same operation.
        /// </summary>
        private void VerifyComponentAdd(WorkspaceUpdateOperation operation)
        {
            MessageBoxResult result = MessageDialog.YesNoCancel(FilesystemUIResources.ComponentAddtionDeletion, FilesystemUIResources.AcceptWarningComponentAddition, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.Yes)
            {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "continue";
            }
            else if (result == MessageBoxResult.No)
            {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "no";
            }
            else if (result == MessageBoxResult.Cancel)
            {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "cancel";
            }
            operation.flagComponentFlowAdditions = true;
        }
        /// <summary>
        /// Uses the same mapping as VerifyComponentAdd for component deletions and sets the
        /// deletions flag.
        /// </summary>
        private void VerifyComponentDelete(WorkspaceUpdateOperation operation)
        {
            MessageBoxResult result = MessageDialog.YesNoCancel(FilesystemUIResources.ComponentAddtionDeletion, FilesystemUIResources.AcceptWarningComponentDeletion, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.Yes)
            {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "continue";
            }
            else if (result == MessageBoxResult.No)
            {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "no";
            }
            else if (result == MessageBoxResult.Cancel)
            {
                operation.WorkspaceUpdateDilemmaHandler.componentFlowDirection = "cancel";
            }
            operation.flagComponentFlowDeletions = true;
        }
        /// <summary>
        /// Enabled for any non-empty selection whatever its node types; CreateOperation then
        /// filters out non-workspace items.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selection = control.GetSelectedItems();
            if (selection == null || selection.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// These values travel as the menu CommandParameter and are cast back in CreateOperation.
        /// </summary>
        public enum WorkspaceReplaceWith 
        { 
            SNAPSHOT = 0, 
            LATEST 
        };
    }
}
