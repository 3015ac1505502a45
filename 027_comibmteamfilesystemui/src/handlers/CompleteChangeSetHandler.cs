/*
 * Completes the outgoing or suspended change sets selected in the pending-changes tree. The
 * command is enabled only for a non-empty selection that lies under one workspace and that the
 * tree helper reports as holding no complete change sets. On execution the selection is filtered
 * to those two change-set kinds, turned into artifacts and handed to a complete operation. The
 * handler also contributes its own menu entry, which carries this handler's command binding.
 */
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class CompleteChangeSetHandler : OperationCommandHandler, IMenuItemProvider
    {
        private readonly PendingChangesControl control;

        public CompleteChangeSetHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.CompleteChangeSets)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.CompleteChangeSets; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemCompletingChangeSets; }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            // Group 3 with relevance 9 places the entry among the contributed menu items, and the
            // attached binding routes the menu item's execution through this handler.
            ContributedMenuItem item = new ContributedMenuItem
            {
                Command = PendingChangesCommands.CompleteChangeSets,
                Header = PendingChangesCommands.CompleteChangeSets.Text, 
                Icon = Icons.GetImage("images\\compchange.gif"),
                CommandBindings = { this.Binding },
                MenuGroup = MenuGroup.Group3,
                Relevance = 9
            };
            return item;
        }

        /// <summary>
        /// Returning null stops execution when nothing is selected. Items of other types are
        /// skipped, so a selection of one file and one outgoing change set yields a list of one
        /// change set.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return null;
            }

            List<ChangeSetArtifact> changeSets = new List<ChangeSetArtifact>();
            foreach (TreeItem item in selectedItems)
            {
                if (item.Type == TreeItemType.OUTGOING_CHANGESET
                    || item.Type == TreeItemType.SUSPENDED_CHANGESET)
                {
                    changeSets.Add(item.ToArtifact() as ChangeSetArtifact);
                }
            }

            return new CompleteOperation(changeSets);
        }

        /// <summary>
        /// Reads the selection again on every evaluation, so the enabled state follows the current
        /// tree selection.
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
            if (TreeItemsUtil.AreThereCompleteChangeSets(selectedItems))
            {
                return false;
            }

            return true;
        }
    }
}
