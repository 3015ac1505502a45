/*
 * Shows a context menu with a single Refresh entry for the build definitions folder node. The tree
 * view is passed as the command parameter, and the menu is attached to the TreeViewItem stored in
 * the tree's Tag.
 */
using System.Windows.Controls;
using com.ibm.team.build.resources;
using com.ibm.team.build.util;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.build.commands;

namespace com.ibm.team.build.menucontributions
{
    public class BuildDefinitonFolderMenuContribution : IBuildItemContributions
    {
        public void AddContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView, object handle)
        {
            ContextMenu menu = new ContextMenu();

            ContributedMenuItem item = new ContributedMenuItem();
            item.SnapsToDevicePixels = true;
            item.Command = BuildUICommands.RefreshBuildDefinitionFolder;
            item.CommandParameter = selectedTreeView;
            item.Header = BuildUIResources.Refresh_Menu;
            item.Icon = BuildImageCollection.GetImage("refresh.gif");
            item.CommandBindings.Add(BuildUICommandHandlers.CreateRefreshBuildsDefFolderCommandBinding());
            item.MenuGroup = MenuGroup.Last;
            menu.Items.Add(item);

            // The cast throws if Tag is not a TreeViewItem. Unlike the definition menu, this
            // method does not set Handled on the event args.
            TreeViewItem treeViewItem = (TreeViewItem)selectedTreeView.Tag;
            treeViewItem.ContextMenu = menu;
            treeViewItem.ContextMenu.IsOpen = true;
            treeViewItem.ContextMenu.IsEnabled = true;
        }
    }
}
