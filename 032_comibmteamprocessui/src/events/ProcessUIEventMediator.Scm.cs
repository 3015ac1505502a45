using System;
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.internalimpl;

namespace com.ibm.team.process.ui.events
{
    /// <summary>
    /// The team artifacts events that the source-control parts contribute to: the children of
    /// the nodes they own, the Delete key on a node, and the domains that come and go.
    /// </summary>
    public partial class ProcessUIEventMediator
    {
        public event PendingChildrenComputer.GetChildrenInBackground MyWorkspacesNodeExpanded;

        public event PendingChildrenComputer.GetChildrenInBackground SandboxRootExpanded;

        public event PendingChildrenComputer.GetChildrenInBackground TeamArtifactNodeExpanded;

        public event KeyEventHandler TeamArtifactsNodeDeleteKeyClicked;

        public event EventHandler<TeamArtifactsDomainChangeArgs> TeamArtifactsDomainAdded;

        public event EventHandler<TeamArtifactsDomainChangeArgs> TeamArtifactsDomainRemoved;

        /// <summary>
        /// The children of an expanded team artifacts node, from the contributors of its kind: the
        /// My Workspaces, sandboxes, project area and work item history roots each have their
        /// own event, and every other node the general one.
        /// </summary>
        public List<TreeItem> RaiseNodeExpanded(TreeItem parent, IProgressMonitor monitor)
        {
            TATreeItem taItem = parent as TATreeItem;
            if (taItem != null)
            {
                switch (taItem.Type)
                {
                    case TATreeItemType.MYWORKSPACES_ROOT:
                        return Collect(MyWorkspacesNodeExpanded, parent, monitor);
                    case TATreeItemType.SANDBOX_ROOT:
                        return Collect(SandboxRootExpanded, parent, monitor);
                    case TATreeItemType.PROJECT_AREA:
                        return Collect(ProjectAreaNodeExpanded, parent, monitor);
                    case TATreeItemType.WORKITEM_HISTORY_ROOT:
                        return Collect(WorkItemHistoryNodeExpanded, parent, monitor);
                }
            }
            return Collect(TeamArtifactNodeExpanded, parent, monitor);
        }

        public void RaiseTeamArtifactsNodeDeleteKeyClicked(object tree, KeyEventArgs e)
        {
            KeyEventHandler handler = TeamArtifactsNodeDeleteKeyClicked;
            if (handler != null)
            {
                handler(tree, e);
            }
        }

        public void RaiseTeamArtifactsDomainAdded(TeamArtifactsDomainChangeArgs e)
        {
            EventHandler<TeamArtifactsDomainChangeArgs> handler = TeamArtifactsDomainAdded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void RaiseTeamArtifactsDomainRemoved(TeamArtifactsDomainChangeArgs e)
        {
            EventHandler<TeamArtifactsDomainChangeArgs> handler = TeamArtifactsDomainRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
