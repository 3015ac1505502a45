/*
 * Delivers a fixed set of tree items handed in at construction rather than the current view
 * selection. CreateOperation asks about change sets without a comment, then runs the shared
 * pre-deliver checks. It returns a DeliverOperation made only of the outgoing change sets, with
 * empty workspace, component and baseline lists.
 */
namespace com.ibm.team.filesystem.ui.handlers
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    using com.ibm.team.filesystem.client.operations;
    using com.ibm.team.foundation.core.operations;
    using com.ibm.team.foundation.ui.handlers;

    /// <summary>
    /// Handles delivery of the selected changesets.
    /// </summary>
    public class ExternalDeliverHandler : AbstractDeliverHandler
    {
        /// <summary>
        /// The items given to the constructor; CreateOperation reads them each time it runs.
        /// </summary>
        private readonly List<TreeItem> treeitems;

        public ExternalDeliverHandler(PendingChangesControl control, List<TreeItem> changeSets)
            : base(control, PendingChangesCommands.Deliver)
        {
            this.treeitems = changeSets;
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            if (this.treeitems == null || this.treeitems.Count == 0)
            {
                return null;
            }

            // The no-comment confirmation comes before the analyses, so declining it skips
            // workspace and code analysis entirely.
            if (TreeItemsUtil.AreThereChangeSetsWithNoComment(this.treeitems))
            {
                if (!ConfirmChangeSetWithNoComment())
                {
                    return null;
                }
            }

            if (!RunPreDeliverCheck(sender, ea, this.treeitems))
            {
                return null;
            }

            // Only items of type OUTGOING_CHANGESET are delivered; other item types in the list
            // are ignored.
            List<ChangeSetArtifact> outgoingChangeSets = new List<ChangeSetArtifact>();
            foreach (var item in treeitems)
            {
                if (item.Type == TreeItemType.OUTGOING_CHANGESET)
                {
                    outgoingChangeSets.Add(item.ToArtifact() as ChangeSetArtifact);
                }
            }

            return new DeliverOperation(new List<WorkspaceArtifact>(0), new List<ComponentArtifact>(0), new List<BaselineArtifact>(0), outgoingChangeSets);
        }
    }
}
