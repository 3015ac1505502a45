/*
 * Provides the Check In All command for the pending-changes view, which can be started from the
 * toolbar button or from the context menu. The command parameter, cast to the nested CommandSource
 * enum, sets the scope. BUTTON checks in every workspace among the visible nodes, while a null
 * parameter or CONTEXTMENU checks in the components that contain the selected items.
 * EvaluateCanExecute uses the same split to choose which nodes go to the inherited ShouldEnable
 * check. CreateOperation returns null whenever nothing qualifies.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.menucontributions;
using System.Windows.Input;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class CheckInAllHandler : CheckInAbstractHandler, IMenuItemProvider
    {
        /// <summary>
        /// Source of the visible and selected tree nodes read by both CreateOperation and
        /// EvaluateCanExecute.
        /// </summary>
        private readonly PendingChangesControl control;

        public CheckInAllHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.CheckInAll)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.CheckInChanges; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemCheckingInChanges; }
        }

        /// <summary>
        /// The item uses the same CheckInAll command that was given to the base constructor, and
        /// takes its header from that command's text. The item sets no command parameter of its
        /// own.
        /// </summary>
        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem(){
                    Command = PendingChangesCommands.CheckInAll, 
                    Header = PendingChangesCommands.CheckInAll.Text, 
                    CommandBindings = {this.Binding}, 
                    MenuGroup = MenuGroup.COMMAND_GROUP, 
                    Relevance = 8
                };
        }

        public enum CommandSource { CONTEXTMENU, BUTTON };
        /// <summary>
        /// The command can be initiated from the button to check in everything or from the context menu to check in the 
        /// selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        /// <returns></returns>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> items;
            // A null parameter counts as a context-menu call, and the enum cast runs only when a
            // parameter is present.
            if ((ea.Parameter != null) && ((CommandSource)ea.Parameter == CommandSource.BUTTON))
            {
                // Because this is from the toolbar check everything in ... 
                items = this.control.GetVisibleNodes();
                if ((items == null) || (items.Count == 0))
                {
                    return null;
                }
                // The node count is used as the capacity because it is an upper bound; nodes that
                // are not workspaces are dropped.
                List<WorkspaceArtifact> components = new List<WorkspaceArtifact>(items.Count);
                foreach (TreeItem i in items)
                {
                    // Nodes whose artifact is not a WorkspaceArtifact are skipped.
                    WorkspaceArtifact workspace = i.ToArtifact() as WorkspaceArtifact;
                    if (workspace != null)
                    {
                        components.Add(workspace);
                    }
                }
                if (components.Count == 0)
                {
                    return null;
                }
                // Workspaces go in the first argument and components in the second, and the last
                // two arguments are null in both branches.
                return new CheckInOperation(components, null, null, null);
            } 
            else
            {
                // Something has been selected so filter on that selection                 
                items = this.control.GetSelectedItems();
                if ((items == null) || (items.Count == 0))
                {
                    return null;
                }
                
                List<ComponentArtifact> componenets = new List<ComponentArtifact>(items.Count);
                foreach (TreeItem i in items)
                {
                    // Each selected item is mapped to its nearest enclosing COMPONENT node, and
                    // items with no component ancestor are skipped.
                    TreeItem parent = i.FindParent(TreeItemType.COMPONENT);
                    if (parent == null)
                    {
                        continue;
                    }
                    componenets.Add(parent.ToArtifact() as ComponentArtifact);
                }
                // If no selected item lies under a component, there is nothing to check in, so no
                // operation is created.
                if (componenets.Count == 0)
                {
                    return null;
                }
                return new CheckInOperation(null, componenets, null, null);
            }
        }

        /// <summary>
        /// Disable the command when there are no items to check in
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> items;
            if ((args.Parameter != null) && ((CommandSource)args.Parameter == CommandSource.BUTTON))
            {
                // Because this is from the toolbar check everything in
                items = this.control.GetVisibleNodes();
            }
            else
            {
                // Something has been selected so filter on that selection                 
                items = this.control.GetSelectedItems();
            }
            
            // With no nodes the command is disabled before ShouldEnable is consulted.
            if ((items == null) || (items.Count == 0))
            {
                return false;
            }

            
            // The inherited ShouldEnable makes the final decision on the chosen node list.
            if (!ShouldEnable(items))
            {
                return false;
            }

            return true;
        }

    }
}
