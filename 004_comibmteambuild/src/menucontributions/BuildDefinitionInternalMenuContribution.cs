/*
 * Shows the context menu for a build definition node. The menu holds items contributed for the
 * selected definition, then a separator and a Refresh entry. It is attached to the TreeViewItem
 * kept in the tree's Tag and opened at once.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.data;
using com.ibm.team.build.commands;
using com.ibm.team.build.resources;
using com.ibm.team.build.util;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.build.menucontributions
{
    class BuildDefinitionInternalMenuContribution : IBuildItemContributions
    {
        public void AddContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView, object handle)
        {
            ContextMenu menu = new ContextMenu();

            BuildTreeViewItem treeItem = selectedTreeView.SelectedItem as BuildTreeViewItem;
            // Contributions are gathered only when the selected node holds a
            // BuildDefinitionWrapper; otherwise the menu has just the separator and Refresh.
            if (treeItem != null && treeItem.Handle is BuildDefinitionWrapper)
            {
                ContextMenuHelper.ContributeItemsToContextMenu(
                        Selection.CreateFromSingle(selectedTreeView, treeItem.Handle as BuildDefinitionWrapper), menu);
            }
            menu.Items.Add(ContextMenuHelper.CreateSeparator(MenuGroup.Last));
            
            ContributedMenuItem item = new ContributedMenuItem();
            item.SnapsToDevicePixels = true;
            item.Command = BuildUICommands.RefreshBuildDefinition;
            item.CommandParameter = selectedTreeView;
            item.Header = BuildUIResources.Refresh_Menu;
            item.Icon = BuildImageCollection.GetImage("refresh.gif");
            item.CommandBindings.Add(BuildUICommandHandlers.CreateRefreshBuildDefinitionCommandBinding());
            item.MenuGroup = MenuGroup.Last;
            menu.Items.Add(item);
            
            // The cast throws if Tag is not a TreeViewItem. Handled is set so the control does not
            // also open its own menu.
            TreeViewItem treeViewItem = (TreeViewItem)selectedTreeView.Tag;
            treeViewItem.ContextMenu = menu;
            treeViewItem.ContextMenu.IsOpen = true;
            treeViewItem.ContextMenu.IsEnabled = true;
            e.Handled = true;
        }
    }
}
