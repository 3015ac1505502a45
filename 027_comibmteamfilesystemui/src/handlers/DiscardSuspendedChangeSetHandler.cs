/*
 * Discards suspended change sets chosen in the pending changes tree after the user confirms a
 * single Yes/No warning. CreateOperation turns each selected SUSPENDED container row into one
 * artifact per suspended change set of its component, and each SUSPENDED_CHANGESET row into its
 * own artifact. It then passes the list to DiscardSuspendedChangeSetOperation. The command is
 * enabled only for a non-empty selection under one workspace.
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
using ICommand = System.Windows.Input.ICommand;
using IProgressMonitor = com.ibm.team.foundation.core.operationrunner.IProgressMonitor;
namespace com.ibm.team.filesystem.ui.handlers {
    public class DiscardSuspendedChangeSetHandler : OperationCommandHandler, IMenuItemProvider {
        private readonly PendingChangesControl control;
        public DiscardSuspendedChangeSetHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.DiscardSuspendedChangeSets) {
            this.control = control;
        }
        /// <summary>
        /// Also used as the title of the confirmation dialog.
        /// </summary>
        public override string ActionTitle {
            get { return FilesystemUIResources.DiscardChangeSets; }
        }
        protected override string ErrorMessage {
            get { return FilesystemUIResources.ProblemDiscardingChangeSets; }
        }
        public ContributedMenuItem GetContributedMenuItem() {
            return new ContributedMenuItem() {
                Command = PendingChangesCommands.DiscardSuspendedChangeSets,
                Header = PendingChangesCommands.DiscardSuspendedChangeSets.Text,
                Icon = Icons.GetImage("images\\clear.gif"),
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.CHANGESET_ACTION,
                Relevance = 8,
            };
        }
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
            List<TreeItem> tis = control.GetSelectedItems();
            if (tis == null || tis.Count == 0) {
                return null;
            }
            // The prompt comes after the empty check, so an empty selection never prompts; any
            // answer but Yes cancels by returning null.
            if (!ConfirmDiscardOnce()) {
                return null;
            }
            List<ChangeSetArtifact> suspendedArtifacts = new List<ChangeSetArtifact>();
            foreach (TreeItem ti in tis) {
                if (ti.Type == TreeItemType.SUSPENDED) {
                    ComponentArtifact ca = ti.ToArtifact() as ComponentArtifact;
                    // A container row stands for every suspended change set of its component, and
                    // each one is wrapped as an INCOMING_SUSPENDED artifact tied to that
                    // component. For example, a container over three suspended change sets adds
                    // three artifacts.
                    foreach (rest.client.sync.ChangeSetSyncDTO suspended in ca.component.Suspended) {
                        suspendedArtifacts.Add(new ChangeSetArtifact(ca, suspended, ArtifactStatus.INCOMING_SUSPENDED));
                    }
                } else if (ti.Type == TreeItemType.SUSPENDED_CHANGESET) {
                    suspendedArtifacts.Add(ti.ToArtifact() as ChangeSetArtifact);
                }
            }
            // Rows of other types are ignored, so this list can be empty and an operation is still
            // created.
            return new DiscardSuspendedChangeSetOperation(suspendedArtifacts);
        }
        private bool ConfirmDiscardOnce() {
            // No is passed as the dialog's default result, and only an explicit Yes returns true.
            MessageBoxResult result = MessageDialog.YesNo(ActionTitle, FilesystemUIResources.DiscardWarning, MessageBoxResult.No);
            if (result == MessageBoxResult.Yes) {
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
            return true;
        }
    }
}
