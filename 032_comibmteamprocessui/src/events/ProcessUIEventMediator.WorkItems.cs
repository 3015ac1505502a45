using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.process.ui.events
{
    /// <summary>
    /// The team artifacts events the work item nodes listen to (022): the context menu of a node,
    /// Enter on a node, dragging a node, and the expansion of a project area node and of the work
    /// item history node, whose handlers return the children they contribute.
    /// </summary>
    public partial class ProcessUIEventMediator
    {
        /// <summary>The context menu of a node opens; the sender is the view's tree.</summary>
        public event ContextMenuEventHandler ContextMenuOpening;

        /// <summary>Enter was pressed on a node; the sender is the view's tree.</summary>
        public event KeyEventHandler TeamArtifactsNodeEnterKeyClicked;

        /// <summary>The mouse moves with the button down over a node; the sender is the tree.</summary>
        public event MouseEventHandler OnDragTreeViewItem;

        /// <summary>A project area node is expanded; each handler returns its children.</summary>
        public event PendingChildrenComputer.GetChildrenInBackground ProjectAreaNodeExpanded;

        /// <summary>The work item history node is expanded; each handler returns its children.</summary>
        public event PendingChildrenComputer.GetChildrenInBackground WorkItemHistoryNodeExpanded;

        public void RaiseContextMenuOpening(object tree, ContextMenuEventArgs e)
        {
            ContextMenuEventHandler handler = ContextMenuOpening;
            if (handler != null)
            {
                handler(tree, e);
            }
        }

        public void RaiseTeamArtifactsNodeEnterKeyClicked(object tree, KeyEventArgs e)
        {
            KeyEventHandler handler = TeamArtifactsNodeEnterKeyClicked;
            if (handler != null)
            {
                handler(tree, e);
            }
        }

        public void RaiseOnDragTreeViewItem(object tree, MouseEventArgs e)
        {
            MouseEventHandler handler = OnDragTreeViewItem;
            if (handler != null)
            {
                handler(tree, e);
            }
        }

        /// <summary>The children every handler contributes to the project area node.</summary>
        public List<TreeItem> RaiseProjectAreaNodeExpanded(TreeItem projectAreaNode, IProgressMonitor monitor)
        {
            return Collect(ProjectAreaNodeExpanded, projectAreaNode, monitor);
        }

        /// <summary>The children every handler contributes to the work item history node.</summary>
        public List<TreeItem> RaiseWorkItemHistoryNodeExpanded(TreeItem historyNode, IProgressMonitor monitor)
        {
            return Collect(WorkItemHistoryNodeExpanded, historyNode, monitor);
        }

        private static List<TreeItem> Collect(PendingChildrenComputer.GetChildrenInBackground handlers, TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();
            if (handlers != null)
            {
                foreach (PendingChildrenComputer.GetChildrenInBackground handler in handlers.GetInvocationList())
                {
                    List<TreeItem> contributed = handler(parent, monitor);
                    if (contributed != null)
                    {
                        children.AddRange(contributed);
                    }
                }
            }
            return children;
        }
    }
}
