/*
 * Builds the right-click menu for sandbox working copies shown in a CustomTreeView.
 * ExportSandboxContextMenu turns the tree's selection into a Selection of working copies and lets
 * ContextMenuHelper fill a new context menu. CreateMenuItems is the contribution entry point; it
 * adds sandbox items only when every selected element is a working copy. Remove is offered for any
 * such selection, and the other items appear only for a single sandbox. Set Current and Open
 * Solution depend on whether that sandbox is the current one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui;
using System.Windows;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact
{
    public class SandboxContextMenu : MenuContribution
    {
        public static void ExportSandboxContextMenu(ContextMenuEventArgs e, CustomTreeView selectedTreeView)
        {
            // Items that are not TreeItems, or whose handle is not a SandboxWorkingCopy, are
            // skipped. A mixed selection therefore yields a shorter list, possibly an empty one.
            List<object> selectedItems = selectedTreeView.GetSelectedItems();
            List<SandboxWorkingCopy> sandboxes = new List<SandboxWorkingCopy>(selectedItems.Count);
            foreach (object o in selectedItems)
            {
                if (o is TreeItem)
                {
                    TreeItem t = o as TreeItem;
                    SandboxWorkingCopy sandbox = t.Handle as SandboxWorkingCopy;
                    if (sandbox != null)
                    {
                        sandboxes.Add(sandbox);
                    }
                }
            }
            ContextMenu selectionContextMenu = new ContextMenu();
            // The menu is opened directly instead of being assigned to the tree view's ContextMenu
            // property, and items are contributed into it afterwards.
            selectionContextMenu.IsOpen = true;
            selectionContextMenu.IsEnabled = true;
            ContextMenuHelper.ContributeItemsToContextMenu(Selection.Create<SandboxWorkingCopy>(selectedTreeView, sandboxes), selectionContextMenu);
            // Marking the routed event handled stops it from travelling further, so the click
            // produces no other context menu through this event.
            e.Handled = true;
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // Contributes nothing unless the selection comes from a CustomTreeView and every
            // element is a SandboxWorkingCopy.
            if (selection.ParentView is CustomTreeView)
            {
                if (selection.AreAllOfType(typeof(SandboxWorkingCopy)))
                {
                    CreateSandboxContextMenu(selection.ParentView as CustomTreeView, selection.SelectedElements as SandboxWorkingCopy[], result);
                }
            }
        }

        private void CreateSandboxContextMenu(CustomTreeView selectedTreeView, ICollection<SandboxWorkingCopy> sandboxes, ICollection<ContributedMenuItem> result)
        {
            // Remove is added first and for any number of selected sandboxes. Every item below
            // needs exactly one selected sandbox.
            ContributedMenuItem deleteSandboxItem = CreateDeleteSandboxMenuItem(selectedTreeView);
            result.Add(deleteSandboxItem);
            if (sandboxes.Count != 1)
            {
                return;
            }
            // The display name comes from the tree's SelectedItem, not from the sandboxes
            // collection. If that item's handle is not a working copy, only Remove is offered.
            TreeItem treeItem = (TreeItem)selectedTreeView.SelectedItem;
            string displayname = string.Empty;
            if (treeItem.Handle is SandboxWorkingCopy)
            {
                SandboxWorkingCopy selectedSandbox = treeItem.Handle as SandboxWorkingCopy;
                displayname = selectedSandbox.DisplayName;
            }
            else
            {
                return;
            }

            // Set Current is offered only for a sandbox that is not already current, and Open
            // Solution only for the current one. The two checks are complementary.
            if (!SandboxUtil.IsCurrentSandbox(displayname))
            {
                ContributedMenuItem setCurrentMenuItem = CreateSetCurrentMenuItem(selectedTreeView);
                result.Add(setCurrentMenuItem);
            }
            // Explore, Copy Location and Open in Windows Explorer are added for every single
            // selection, whether or not the sandbox is current.
            ContributedMenuItem exploreCurrentMenuItem = CreateExploreMenuItem(selectedTreeView);
            result.Add(exploreCurrentMenuItem);
            
            if (SandboxUtil.IsCurrentSandbox(displayname))
            {
                ContributedMenuItem openSolutionMenuItem = CreateOpenSolutionMenuItem(selectedTreeView);
                result.Add(openSolutionMenuItem);
            }

            ContributedMenuItem copySandboxMenuItem = CreateCopySandboxMenuItem(selectedTreeView);
            result.Add(copySandboxMenuItem);

            ContributedMenuItem openInWindowsExplorerMenuItem = CreateOpenInWindowsExplorerMenuItem(selectedTreeView);
            result.Add(openInWindowsExplorerMenuItem);
        }


        /// <summary>
        /// Relevance values in this menu are Explore 100, Remove and Open in Windows Explorer 85,
        /// Copy Location and Set Current 80, and Open Solution 70. MenuGroup sets the section each
        /// item belongs to.
        /// </summary>
        private ContributedMenuItem CreateDeleteSandboxMenuItem(CustomTreeView selectedTreeView)
        {
            ContributedMenuItem deleteSandboxMenuItem = new ContributedMenuItem
            {
                Command = SandboxCommands.RemoveSandbox,
                Header = SandboxExplorerResources.REMOVE_MENU,
                Icon = SCMImageCollection.GetImage("remove_co.gif"),
                CommandParameter = selectedTreeView,
                CommandBindings = {SandboxCommandHandlers.CreateRemoveSandboxCommandBinding(selectedTreeView)},
                MenuGroup = MenuGroup.SANDBOX_EXPLORER_REMOVE,
                Relevance = 85
            };
            return deleteSandboxMenuItem;
        }

        /// <summary>
        /// Each factory creates a fresh command binding on every call, tied to the tree view passed
        /// in. That tree view is also the command parameter.
        /// </summary>
        private ContributedMenuItem CreateOpenInWindowsExplorerMenuItem(CustomTreeView selectedTreeView)
        {
            ContributedMenuItem openInWindowsExplorerMenuItem = new ContributedMenuItem
            {
                Command = SandboxCommands.OpenInWindowsExplorer,
                Header = SandboxExplorerResources.SANDBOX_OPEN_IN_WIN_EXPLORER_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxCommandHandlers.CreateOpenInWindowsExplorerCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.SANDBOXEXPLORER_EXPLORE,
                Relevance = 85
            };
            return openInWindowsExplorerMenuItem;
        }
        
        /// <summary>
        /// Sits alone in the COPY_LOCATION group with relevance 80.
        /// </summary>
        static private ContributedMenuItem CreateCopySandboxMenuItem(CustomTreeView selectedTreeView)
        {
            ContributedMenuItem copySandboxLocationItem = new ContributedMenuItem
            {
                Command = SandboxCommands.CopySandboxLocation,
                Header = SandboxExplorerResources.SANDBOX_COPY_SANDBOX_LOCATION_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxCommandHandlers.CreateCopySandboxLocationCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.COPY_LOCATION,
                Relevance = 80
            };
            return copySandboxLocationItem;
        }

        /// <summary>
        /// Shares the SANDBOXEXPLORER_NEW group with the Explore item, which carries the higher
        /// relevance of 100.
        /// </summary>
        static private ContributedMenuItem CreateSetCurrentMenuItem(CustomTreeView selectedTreeView)
        {
            ContributedMenuItem setCurrentMenuItem = new ContributedMenuItem
            {
                Command = SandboxCommands.SetCurrentSandbox,
                Header = SandboxExplorerResources.SANDBOX_SET_CURRENT_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxCommandHandlers.CreateSetSandboxCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.SANDBOXEXPLORER_NEW,
                Relevance = 80
            };
            return setCurrentMenuItem;
        }

        static private ContributedMenuItem CreateExploreMenuItem(CustomTreeView selectedTreeView)
        {
            ContributedMenuItem setCurrentMenuItem = new ContributedMenuItem
            {
                Command = SandboxCommands.ExploreCurrentSandbox,
                Header = SandboxExplorerResources.SANDBOX_EXPLORE_CURRENT_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxCommandHandlers.CreateExploreSandboxCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.SANDBOXEXPLORER_NEW,
                Relevance = 100
            };
            return setCurrentMenuItem;
        }

        /// <summary>
        /// Placed in the SANDBOXEXPLORER_FILE group with the lowest relevance in this menu, 70.
        /// </summary>
        static private ContributedMenuItem CreateOpenSolutionMenuItem(CustomTreeView selectedTreeView)
        {
            ContributedMenuItem setCurrentMenuItem = new ContributedMenuItem
            {
                Command = SandboxCommands.OpenSolutionOrProjectInSandbox,
                Header = SandboxExplorerResources.OPEN_SOLUTION_PROJECT_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxCommandHandlers.CreateOpenSolutionOrProjectCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.SANDBOXEXPLORER_FILE,
                Relevance = 70
            };
            return setCurrentMenuItem;
        }
    }
}
