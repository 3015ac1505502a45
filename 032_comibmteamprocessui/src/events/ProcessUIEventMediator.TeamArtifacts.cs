using System;
using System.Windows.Input;
using com.ibm.team.foundation.ui.events;

namespace com.ibm.team.process.ui.events
{
    /// <summary>
    /// The events of the team artifacts view: the view raises them, the parts that contribute
    /// nodes to its tree listen.
    /// </summary>
    public partial class ProcessUIEventMediator
    {
        /// <summary>
        /// The view's top nodes are to be collapsed; the sender is the view's tree.
        /// </summary>
        public event EventHandler CollapseAllNodes;

        /// <summary>
        /// The view has loaded its top nodes.
        /// </summary>
        public event EventHandler<TreeLoadedEventArgs> TeamArtifactsLoaded;

        /// <summary>
        /// A node of the view's tree was double-clicked; the sender and source are the tree.
        /// </summary>
        public event MouseButtonEventHandler TeamArtifactsNodeDoubleClicked;

        public void RaiseCollapseAllNodes(object tree)
        {
            EventHandler handler = CollapseAllNodes;
            if (handler != null)
            {
                handler(tree, EventArgs.Empty);
            }
        }

        public void RaiseTeamArtifactsLoaded(TreeLoadedEventArgs e)
        {
            EventHandler<TreeLoadedEventArgs> handler = TeamArtifactsLoaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void RaiseTeamArtifactsNodeDoubleClicked(object tree, MouseButtonEventArgs e)
        {
            MouseButtonEventHandler handler = TeamArtifactsNodeDoubleClicked;
            if (handler != null)
            {
                handler(tree, e);
            }
        }
    }
}
