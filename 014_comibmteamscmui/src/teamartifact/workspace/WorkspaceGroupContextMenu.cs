/*
 * Builds a context menu holding a single Refresh item for a workspace group tree and opens it on
 * the tree item stored in the tree view's Tag.
 */
using com.ibm.team.foundation.ui.operationrunner;
using System.Windows.Controls;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.scm.ui.teamartifact.workspace {
    class WorkspaceGroupContextMenu
    {
        internal static void CreateWorkspaceGroupContextMenu(ContextMenuEventArgs e,
            TreeView selectedTreeView)
        {
            ContextMenu contextMenu = new ContextMenu();

            ContributedMenuItem refreshAll = new ContributedMenuItem();
            refreshAll.Command = SCMUILibraryCommands.RefreshWorkspaces;
            // The tree view goes along as the command parameter, so the refresh handler knows
            // which tree to refresh.
            refreshAll.CommandParameter = selectedTreeView;
            refreshAll.Header = ScmUIResources.REFRESH_MENU;
            refreshAll.CommandBindings.Add(SCMUILibraryCommandHandlers.CreateRefreshWorkspaceGroupCommandBinding());
            refreshAll.Icon = SCMImageCollection.GetImage("refresh_co.gif");

            contextMenu.Items.Add(refreshAll);

            // Tag must hold a TreeViewItem; any other non-null value makes this cast throw.
            TreeViewItem selectedItem = (TreeViewItem)selectedTreeView.Tag;

            selectedItem.ContextMenu = contextMenu;
            selectedItem.ContextMenu.IsOpen = true;
            selectedItem.ContextMenu.IsEnabled = true;
            // Marking the event handled stops default context menu processing.
            e.Handled = true;
        }
    }
}
