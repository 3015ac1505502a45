/*
 * Builds a three-item context menu for a stream node in a tree view and opens it on the node that
 * the tree view's Tag holds. Each item carries its own command binding, with the tree view as its
 * command parameter. Each call builds a new menu, which replaces any menu the node had.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.teamartifact.stream
{
    /// <summary>
    /// Builds and opens the context menu of a stream node: refresh, rename and delete.
    /// </summary>
    static class StreamContextMenu
    {
        internal static void ExportWorkspaceContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView)
        {
            ContextMenu contextMenu = new ContextMenu();
            AutomationProperties.SetAutomationId(contextMenu, "RtcNetSCM_StreamContextMenu");
            // Only refresh builds its binding without the tree view; all three items still get the
            // tree view as their command parameter through CreateItem.
            contextMenu.Items.Add(CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateRefreshStreamCommandBinding(),
                ScmUIResources.REFRESH_MENU, "refresh_co.gif", "RtcNetSCM_refreshStreamMenu"));
            contextMenu.Items.Add(CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateRenameStreamCommandBinding(selectedTreeView),
                ScmUIResources.RENAME_MENU, null, "RtcNetSCM_renameStreamMenu"));
            contextMenu.Items.Add(CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateDeleteStreamCommandBinding(selectedTreeView),
                ScmUIResources.DELETE_MENU, "delete_obj.gif", "RtcNetSCM_deleteStreamMenu"));
            Open(e, selectedTreeView, contextMenu);
        }

        /// <summary>
        /// A menu item for the command of the binding, with the tree view as its parameter.
        /// </summary>
        internal static ContributedMenuItem CreateItem(TreeView selectedTreeView, CommandBinding binding, string header, string image, string automationId)
        {
            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = binding.Command;
            item.CommandParameter = selectedTreeView;
            item.Header = header;
            // Rename passes no image, so its item has no icon.
            if (image != null)
            {
                item.Icon = SCMImageCollection.GetImage(image);
            }
            // The binding sits on the item itself, so the command can find a handler from the item
            // even if no element above it binds the command.
            item.CommandBindings.Add(binding);
            AutomationProperties.SetAutomationId(item, automationId);
            return item;
        }

        /// <summary>
        /// Opens the menu on the clicked item, which the tree view's Tag holds.
        /// </summary>
        internal static void Open(ContextMenuEventArgs e, TreeView selectedTreeView, ContextMenu contextMenu)
        {
            // Tag must already hold the TreeViewItem that was clicked when this runs.
            TreeViewItem selectedItem = (TreeViewItem)selectedTreeView.Tag;
            selectedItem.ContextMenu = contextMenu;
            selectedItem.ContextMenu.IsOpen = true;
            selectedItem.ContextMenu.IsEnabled = true;
            // Marking the event handled keeps WPF from opening any other context menu for the same
            // click.
            e.Handled = true;
        }
    }
}
