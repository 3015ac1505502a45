/*
 * Offers a new-sandbox command on the sandbox explorer's context menu by two routes. One is a
 * static builder that handles the context-menu event directly; the other is a MenuContribution
 * override that adds the same item when asked for items. Both build the item with
 * CreateNewSandboxMenuItem, bound to the tree view that receives the command.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact
{
    public class SandboxRootContextMenu : MenuContribution
    {
        public static void CreateSandboxRootContextMenu(ContextMenuEventArgs e, CustomTreeView selectedTreeView)
        {
            List<object> selectedItems = selectedTreeView.GetSelectedItems();

            // A menu is built only for exactly one selected item, yet the event is marked handled
            // in every case, including none or several selected.
            if (selectedItems.Count == 1)
            {
                ContextMenu cm = new ContextMenu();
                cm.IsOpen = true;
                cm.IsEnabled = true;

                ContributedMenuItem newSandboxItem = CreateNewSandboxMenuItem(selectedTreeView);
                cm.Items.Add(newSandboxItem);
            }

            e.Handled = true;
        }

        private static ContributedMenuItem CreateNewSandboxMenuItem(CustomTreeView selectedTreeView)
        {
            // Each call makes a fresh item with its own command binding for this tree view, which
            // is also the command parameter.
            return new ContributedMenuItem
            {
                Command = SandboxCommands.NewSandbox,                 
                Header = SandboxExplorerResources.NEW_SANDBOX_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxCommandHandlers.CreateNewSandboxCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.COMMAND,         
                Relevance = 100
            };
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // Unlike the static route, this one does not check the selection count; any selection
            // whose parent view is a CustomTreeView gets the item, and others add nothing.
            if (selection.ParentView is CustomTreeView)           
            {
               CreateSandboxContextMenu(selection.ParentView as CustomTreeView, result);                    
            }
        }

        private void CreateSandboxContextMenu(CustomTreeView selectedTreeView, ICollection<ContributedMenuItem> result)
        {
             ContributedMenuItem newSandboxItem = CreateNewSandboxMenuItem(selectedTreeView);
             result.Add(newSandboxItem);
        }
    }
}
