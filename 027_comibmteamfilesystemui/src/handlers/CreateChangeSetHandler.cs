/*
 * Handles the new-change-set command. It collects the component items from the selection and
 * returns a CreateChangeSetOperation for them, with no prompt or confirmation. The command is
 * disabled for an empty selection and whenever TreeItemsUtil.AreComponentsNotLocal reports the
 * selection, the same check the baseline handler uses.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;

namespace com.ibm.team.filesystem.ui.handlers
{
    /// <summary>
    /// Handler to create a change set for the selected component.
    /// </summary>
    public class CreateChangeSetHandler : OperationCommandHandler
    {
        private readonly PendingChangesControl control;

        public CreateChangeSetHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.NewChangeSet)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.NewChangeSetTitle; }
        }

        protected override string ErrorMessage { get { return FilesystemUIResources.ProblemCreatingChangeSet; } }

        /// <see cref="OperationCommandHandler.CreateOperation" />
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selection = control.GetSelectedItems();
            if (selection == null || selection.Count == 0)
            {
                return null;
            }

            List<ComponentArtifact> artifacts = new List<ComponentArtifact>();
            foreach (TreeItem item in selection)
            {
                if (item.Type == TreeItemType.COMPONENT)
                {
                    // Items of other types are dropped, so a mixed selection acts on its
                    // components only.
                    artifacts.Add(item.ToArtifact() as ComponentArtifact);
                }
            }

            // A selection with no component items yields no operation, even though
            // EvaluateCanExecute does not check item types itself.
            if (artifacts.Count == 0)
            {
                return null;
            }

            return new CreateChangeSetOperation(artifacts);
        }

        /// <see cref="OperationCommandHandler.EvaluateCanExecute" />
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selection = control.GetSelectedItems();
            if (selection == null || selection.Count == 0)
            {
                return false;
            }

            // cannot run when a component target is selected
            if (TreeItemsUtil.AreComponentsNotLocal(selection))
            {
                return false;
            }

            return true;
        }
    }
}
