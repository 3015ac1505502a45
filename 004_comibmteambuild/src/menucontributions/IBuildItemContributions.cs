using System.Windows.Controls;

using com.ibm.team.build;

namespace com.ibm.team.build.menucontributions
{
    /// <summary>
    /// Methods required for each service object to provide context menu support.
    /// </summary>
    internal interface IBuildItemContributions
    {
        /// <summary>
        /// Adds any entries in the context menu.
        /// </summary>
        /// <param name="e">  Gives the current event arguments. </param>
        /// <param name="selectedTreeView">  The treeview for the current selection. </param>
        void AddContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView, object handle);
    }
}
