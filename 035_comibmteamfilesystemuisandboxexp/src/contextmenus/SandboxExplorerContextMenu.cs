/*
 * Builds the right-click menu for the sandbox explorer tree. ExportSandboxExplorerContextMenu
 * gathers the SandboxItemWrapper handles of the selected tree items into a Selection and passes
 * it, with a new ContextMenu, to ContextMenuHelper. CreateMenuItems, the MenuContribution
 * override, sends matching selections to CreateSandboxContextMenu. That method reads the tree
 * view's selected items again and runs them through a set of all-items predicates (ignored,
 * shared, files, top-level folders, same share root, repository logged in) to decide which
 * ContributedMenuItem objects go into the result. Each Create...MenuItem factory pairs a
 * SandboxExplorerCommands command with a binding from SandboxExplorerCommandHandlers and uses the
 * tree view itself as the command parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;

using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.io;
using com.ibm.team.repository.common;
using System.IO;
using com.ibm.team.scm.ui;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.contextmenus
{
    #region Context Menu Class
    /**
     * This class defines all the context menu options for the sandbox explorer
     * and defines which commands to call.
     * 
     * */
    public class SandboxExplorerContextMenu : MenuContribution
    {
        #region Create context menu for selected item(s)
        /// <summary>
        /// Entry point for a context-menu request on the tree. It turns the current selection into
        /// a typed Selection of wrappers, lets ContextMenuHelper fill a fresh ContextMenu from it,
        /// and then marks the event handled.
        /// </summary>
        internal static void ExportSandboxExplorerContextMenu(ContextMenuEventArgs e, CustomTreeView selectedTreeView)
        {
            List<object> list = selectedTreeView.GetSelectedItems();
            // The capacity list.Count is only an upper bound. Entries that are not TreeItem, or
            // whose Handle is not a SandboxItemWrapper, are dropped, so stw can be shorter than
            // the selection or even empty.
            IList<SandboxItemWrapper> stw = new List<SandboxItemWrapper>(list.Count);
            foreach (object foo in list)
            {
                if (foo is TreeItem)
                {
                    TreeItem parentItem = (TreeItem)foo;
                    // The `as` cast gives null for any other handle type, and the null check below
                    // then skips that entry without an error.
                    SandboxItemWrapper si = parentItem.Handle as SandboxItemWrapper;
                    if (si != null)
                    {
                        stw.Add(si);
                    }
                }
            }
            ContextMenu contextMenu = new ContextMenu();

            // The menu is opened and enabled before ContextMenuHelper adds the contributed items
            // to it.
            contextMenu.IsOpen = true;
            contextMenu.IsEnabled = true;
            ContextMenuHelper.ContributeItemsToContextMenu(Selection.Create<SandboxItemWrapper>(selectedTreeView, stw), contextMenu);
            // In WPF, marking ContextMenuEventArgs as handled stops the element's default context
            // menu from opening, so only the menu built here is shown.
            e.Handled = true;
        }
        /// <summary>
        /// Contributes only when the selection's parent view is a CustomTreeView and AreAllOfType
        /// reports that every element is a SandboxItemWrapper. Any other selection leaves result
        /// unchanged.
        /// </summary>
        public override void CreateMenuItems(Selection selection,  ICollection<ContributedMenuItem> result)
        {
            if (selection.ParentView is CustomTreeView && selection.AreAllOfType(typeof(SandboxItemWrapper)))
            {
                // CreateSandboxContextMenu bases its decisions on the tree view's own selected
                // items, not on the wrappers argument passed here.
                CreateSandboxContextMenu(selection.ParentView as CustomTreeView, selection.SelectedElements as SandboxItemWrapper[], result);
            }
        }
        /**
         * Framework independent method.
         */
        private static void CreateSandboxContextMenu(CustomTreeView selectedTreeView, ICollection<SandboxItemWrapper> wrappers, ICollection<ContributedMenuItem> result)
        {
            // Every check below works on this list. Each predicate's loop returns false only when
            // an item fails, so an empty list passes all of them.
            List<object> selectedObjects = selectedTreeView.GetSelectedItems();

             //Refresh file or folder
            ContributedMenuItem menuItem = CreateRefreshFileOrFolderMenuItem(selectedTreeView);
            // Refresh is added for every selection, before any condition is tested.
            result.Add(menuItem);

             //Ensure we are not inside the current sandbox
            if (SandboxNotIncluded(selectedObjects))
            {
                //Delete file or folder from the sandbox
                ContributedMenuItem deleteMenuItem = CreateDeleteFromSandboxMenuItem(selectedTreeView);
                // Delete from sandbox and the ignore items are added only when no selected entry
                // is the current sandbox itself and every entry is a sandbox tree item with a
                // wrapper handle.
                result.Add(deleteMenuItem);               

                //create the "ignore" menu items
                if (AllResourcesUnIgnored(selectedObjects) && AllAreShared(selectedObjects) && NoneAreTopLevelFolders(selectedObjects))
                {
                    // Add-to-ignore needs every entry to be unignored, shared (AllAreShared also
                    // rejects ignored entries) and not a top-level folder. Example: a shared file
                    // inside a shared folder qualifies, but the shared top-level folder itself
                    // does not.
                    ContributedMenuItem menuItem1 = CreateAddToIgnoreMenuItem(selectedTreeView);
                    result.Add(menuItem1);
                }
                if (AllResourcesIgnored(selectedObjects))
                {
                    // Remove-from-ignore needs every entry to be ignored already. For a non-empty
                    // selection it cannot appear together with add-to-ignore, because one entry
                    // cannot be both ignored and unignored.
                    ContributedMenuItem menuItem2 = CreateRemoveFromIgnoreMenuItem(selectedTreeView);
                    result.Add(menuItem2);
                }
            }
          
            //create menu items that must have all files selected as shared
            if (AllAreFiles(selectedObjects) && AllAreShared(selectedObjects))
            {             
                // Lock and Unlock are both offered whenever every entry is a shared, unignored
                // file. The entry's current lock state is not consulted here.
                ContributedMenuItem menuItem1 = CreateLockMenuItem(selectedTreeView);
                result.Add(menuItem1);

                ContributedMenuItem menuItem2 = CreateUnlockMenuItem(selectedTreeView);
                result.Add(menuItem2);

                //create menu items that are part of the change set
                if (AllHaveSameShareRoot(selectedObjects))
                {
                    // Check-in and undo also need every file to resolve to the same share root.
                    // Example: two files under one shared folder pass, while one file from each of
                    // two shared folders fails AllHaveSameShareRoot.
                    ContributedMenuItem menuItem3 = CreateCheckInMenuItem(selectedTreeView);
                    result.Add(menuItem3);

                    ContributedMenuItem menuItem4 = CreateUndoMenuItem(selectedTreeView);
                    result.Add(menuItem4);
                }
            }

            //create menu items that must have all folders selected are shared at top-level
            if (AllAreTopLevelFolders(selectedObjects))
            {
                // Share and disconnect are offered only when every entry is a top-level folder.
                if (AllAreUnshared(selectedObjects))
                {
                    //share project
                    ContributedMenuItem menuItem1 = CreateShareMenuItem(selectedTreeView);
                    result.Add(menuItem1);
                }
                else if (AllAreShared(selectedObjects))
                {
                    //disconnect project
                    ContributedMenuItem menuItem1 = CreateDisconnectMenuItem(selectedTreeView);
                    // Disconnect is reached only when all top-level folders are shared and
                    // unignored. A mix of shared and unshared folders fails both branches and gets
                    // neither share nor disconnect.
                    result.Add(menuItem1);

                    // Delete-from-repository is always added in this branch. It is enabled only
                    // when every folder's repository is logged in with no error state.
                    bool allowRepoOperations = AllowRepositoryOperations(selectedObjects);
                    ContributedMenuItem menuItem2 = CreateDeleteFromRepositoryMenuItem(selectedTreeView, allowRepoOperations);
                    result.Add(menuItem2);
                }
            }

            //create menu items that must have a single sandbox file selected
            if (selectedObjects.Count == 1)
            {
                // The single-entry block reads SelectedItem directly and casts it to TreeItem,
                // rather than using the selectedObjects list.
                TreeItem item1 = (TreeItem)selectedTreeView.SelectedItem;
                if (item1.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sitWrapper = item1.Handle as SandboxItemWrapper;

                    // Properties is left out when the single entry is the current sandbox itself.
                    if (!SandboxUtil.IsCurrentSandbox(sitWrapper))
                    {
                        //show properties
                        ContributedMenuItem menuItem1 = CreateJazzPropertiesMenuItem(selectedTreeView);
                        result.Add(menuItem1);
                    }

                    FileSystemInfo info = sitWrapper.Handle;
                    // Warns when the path behind the wrapper's DirectoryInfo or FileInfo no longer
                    // exists on disk. The dialog appears while the menu is being built and does
                    // not stop the items below from being added.
                    if (info is DirectoryInfo && 
                        (!Directory.Exists(info.FullName)))
                    {
                        //show warning dialog
                        MessageDialog.Warn(
                               selectedTreeView,
                               SandboxExplorerResources.FOLDER_DOES_NOT_EXIST_TITLE,
                               SandboxExplorerResources.FOLDER_DOES_NOT_EXIST_WARNING);
                    }
                    else if (info is FileInfo && (!File.Exists(info.FullName)))
                    {
                        //show warning dialog
                        MessageDialog.Warn(
                               selectedTreeView,
                               SandboxExplorerResources.FILE_DOES_NOT_EXIST_TITLE,
                               SandboxExplorerResources.FILE_DOES_NOT_EXIST_WARNING);
                    }

                    // Open in Windows Explorer depends only on the handle's type, so a directory
                    // that was just reported missing still gets this item.
                    if (info is DirectoryInfo)
                    {
                        ContributedMenuItem menuItem11 = CreateOpenInWindowsExplorerMenuItem(selectedTreeView);
                        result.Add(menuItem11);
                    }

                    // The repository items need a shared entry that is not the current sandbox.
                    // Here that is tested by full path, whereas the Properties check above passes
                    // the wrapper.
                    if (!SandboxUtil.IsCurrentSandbox(info.FullName) &&
                        sitWrapper.IsShared)
                    {
                        ITeamRepository repo = sitWrapper.Repository;
                        // Applies the same rule as AllowRepositoryOperations to this one wrapper:
                        // a repository is present, logged in, and in no error state. The items
                        // that depend on it are still added, only disabled.
                        bool allowRepoOperations = false;
                        //Determine if the repository is connected
                        //and the last connection attempt was successful
                        if (repo != null &&
                            repo.State == TeamRepositoryState.STATE_LOGGED_IN &&
                            repo.ErrorState == TeamRepositoryErrorState.ERROR_STATE_NONE)
                        {
                            allowRepoOperations = true;
                        }

                        // Worked cases for the shared single entry: a top-level folder gets
                        // move-in-repository and rename but not move-in-sandbox; a nested folder
                        // gets both moves and rename; a file gets move-in-sandbox, rename and
                        // compare-with.
                        bool isTopLevelFolder = SandboxUtil.IsTopLevelFolder(info);
                        bool isFolder = sitWrapper.IsFolder;
                        if (isFolder)
                        {
                            ContributedMenuItem menuItem5 = CreateMoveInRepositoryMenuItem(selectedTreeView, allowRepoOperations);
                            result.Add(menuItem5);
                        }
                        if (!isTopLevelFolder)
                        {
                            ContributedMenuItem menuItem6 = CreateMoveInSandboxMenuItem(selectedTreeView);
                            result.Add(menuItem6);
                        }

                        ContributedMenuItem menuItem7 = CreateRenameInRepositoryMenuItem(selectedTreeView, allowRepoOperations);
                        result.Add(menuItem7);

                        //compare with previous item is only valid for a file not folder
                        if (info is FileInfo)
                        {
                            // Compare-with is built only for a FileInfo handle. Its submenu holds
                            // the compare-with-previous command.
                            ContributedMenuItem menuItem8 = CreateCompareWithMenuItem(selectedTreeView);
                            result.Add(menuItem8);
                        }
                    }
                }
            }
        }

        /**
         * Framework independent method.
         */
        private static bool AllResourcesIgnored(List<object> selectedObjects)
        {
            // Returns false at the first entry that is not a SandboxTreeItem, has a handle that is
            // not a wrapper, or is not ignored. It returns true only if the loop finishes, which
            // an empty list always does.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sit = sandboxItem.Handle as SandboxItemWrapper;
                    if (sit.IsIgnored == false)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * Framework independent method.
         */
        private static bool AllResourcesUnIgnored(List<object> selectedObjects)
        {
            // Same shape as AllResourcesIgnored but fails on any ignored entry. It is not simply
            // the negation: a selection with one ignored and one unignored entry fails both
            // predicates.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sit = sandboxItem.Handle as SandboxItemWrapper;
                    if (sit.IsIgnored == true)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * Framework independent method.
         */
        private static bool SandboxNotIncluded(List<object> selectedObjects)
        {
            // Fails when any wrapper is the current sandbox according to
            // SandboxUtil.IsCurrentSandbox, or when any entry is not a sandbox tree item with a
            // wrapper handle.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sit = sandboxItem.Handle as SandboxItemWrapper;
                    if (SandboxUtil.IsCurrentSandbox(sit))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * Framework independent
         */
        private static bool AllHaveSameShareRoot(List<object> selectedObjects)
        {
            // currentRoot holds the share root of the first qualifying entry. Each later entry's
            // share root is compared with it through ResilientPath.Equals.
            string currentRoot = null;
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sitWrapper = sandboxItem.Handle as SandboxItemWrapper;
                    FileSystemInfo fsInfo = sitWrapper.Handle;

                    //Ignore the top-level item
                    if (ResilientPath.Equals(fsInfo.FullName, FilesystemClient.DefaultInstance.CurrentSandbox))
                    {
                        // If any entry's path equals the client's current sandbox path, the whole
                        // selection fails, so the sandbox root never gets check-in or undo.
                        return false;
                    }

                    if (currentRoot == null)
                    {
                        currentRoot = SandboxUtil.GetShareRoot(fsInfo.FullName);
                    }
                    else if (!ResilientPath.Equals(currentRoot, SandboxUtil.GetShareRoot(fsInfo.FullName)))
                    {
                        return false;
                    }
                }
            }

            // Unlike the other predicates, an entry whose handle is not a wrapper falls through
            // without failing here; only non-SandboxTreeItem entries fail outright.
            return true;
        }
   
        /**
         * Framework independent method.
         */
        private static bool AllAreFiles(List<object> selectedObjects)
        {
            // A DirectoryInfo handle fails the check. Only FileInfo handles pass.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sitWrapper = sandboxItem.Handle as SandboxItemWrapper;
                    FileSystemInfo fsInfo = sitWrapper.Handle;
                    if (!(fsInfo is FileInfo))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * Framework independent method.
         */
        private static bool AllAreTopLevelFolders(List<object> selectedObjects)
        {
            // Delegates to SandboxUtil.IsTopLevelFolder for each handle. Any entry that is not a
            // top-level folder fails.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sitWrapper = sandboxItem.Handle as SandboxItemWrapper;
                    FileSystemInfo fsInfo = sitWrapper.Handle;
                    if (SandboxUtil.IsTopLevelFolder(fsInfo) == false)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * Framework independent method.
         */
        private static bool NoneAreTopLevelFolders(List<object> selectedObjects)
        {
            // Not the negation of AllAreTopLevelFolders: a mix of top-level and nested folders
            // fails both predicates, so such a selection gets neither the ignore items nor
            // share/disconnect.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sitWrapper = sandboxItem.Handle as SandboxItemWrapper;
                    FileSystemInfo fsInfo = sitWrapper.Handle;
                    if (SandboxUtil.IsTopLevelFolder(fsInfo) == true)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * Framework independent method.
         */
        private static bool AllAreUnshared(List<object> selectedObjects)
        {
            // Fails on the first shared entry or on any entry that is not a wrapper-backed sandbox
            // tree item.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sit = sandboxItem.Handle as SandboxItemWrapper;
                    if (sit.IsShared == true)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * Framework independent method.
         */
        private static bool AllAreShared(List<object> selectedObjects)
        {
            // An entry counts as shared only if IsShared is true and IsIgnored is false. Shared
            // but ignored entries therefore block lock, check-in, add-to-ignore and disconnect.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sit = sandboxItem.Handle as SandboxItemWrapper;
                    if (sit.IsShared == false)
                    {
                        return false;
                    }
                    else if (sit.IsIgnored == true)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * Framework independent method.
         */
        private static bool AllowRepositoryOperations(List<object> selectedObjects)
        {
            // Each entry must be shared and its repository must be present, logged in and in no
            // error state. Otherwise the method returns false, and the delete-from-repository item
            // is disabled.
            foreach (object item in selectedObjects)
            {
                SandboxTreeItem sandboxItem = item as SandboxTreeItem;
                if (sandboxItem == null)
                {
                    return false;
                }
                else if (sandboxItem.Handle is SandboxItemWrapper)
                {
                    SandboxItemWrapper sit = sandboxItem.Handle as SandboxItemWrapper;
                    if (sit.IsShared == false)
                    {
                        return false;
                    }
                    else
                    {
                        //Determine if the repository is connected
                        //and the last connection attempt was successful
                        if (sit.Repository != null &&
                            sit.Repository.State == TeamRepositoryState.STATE_LOGGED_IN &&
                            sit.Repository.ErrorState == TeamRepositoryErrorState.ERROR_STATE_NONE)
                        {
                            // A connected entry lets the loop go on to the next item. The method
                            // returns true only after every entry has passed.
                            continue; //success
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Create menu items for selected item(s)
        //The following methods create menu items for the context menu of a selected item in the treeview control.
        //Create opt for share menu item
        private static ContributedMenuItem CreateShareMenuItem(CustomTreeView selectedTreeView)
        {
            // Share is always enabled. Like the other factories, it passes the tree view as the
            // command parameter so the handler can read the selection itself.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.ShareInRepository,
                Header = SandboxExplorerResources.SHARE_PROJECTS_IN_JAZZ_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateShareCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.Actions,
                Relevance = 70,
                IsEnabled = true
            };
        }

        //Create opt for check in menu item
        private static ContributedMenuItem CreateCheckInMenuItem(CustomTreeView selectedTreeView)
        {
            // Check-in sits in the Edit group with relevance 4, next to undo at 2, and takes its
            // icon from SCMImageCollection.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.CheckIn,
                Header = SandboxExplorerResources.CHECK_IN_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateCheckInCommandBinding(selectedTreeView) },
                IsEnabled = true,
                MenuGroup = MenuGroup.Edit,
                Relevance = 4,
                Icon = SCMImageCollection.GetImage(SCMImageCollection.ACTION_CHECK_IN_RESOURCE)
            };
        }

        //Create opt for undo menu item
        private static ContributedMenuItem CreateUndoMenuItem(CustomTreeView selectedTreeView)
        {
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.Undo,
                Header = SandboxExplorerResources.UNDO_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateUndoCommandBinding(selectedTreeView) },
                IsEnabled = true,
                MenuGroup = MenuGroup.Edit,
                Relevance = 2
            };
        }

        //Create opt for compareWith menu item
        private static ContributedMenuItem CreateCompareWithMenuItem(CustomTreeView selectedTreeView)
        {
            // Compare-with is a parent item with no command of its own. Only its child carries the
            // CompareWithPrevious command and binding.
            ContributedMenuItem compareWithMenuItem = new ContributedMenuItem();
            compareWithMenuItem.Header = SandboxExplorerResources.COMPARE_WITH_MENU;
            compareWithMenuItem.CommandParameter = selectedTreeView;
            compareWithMenuItem.IsEnabled = true;
            compareWithMenuItem.MenuGroup = MenuGroup.Compare;
            compareWithMenuItem.Relevance = 1;

            ContributedMenuItem previousMenuItem = new ContributedMenuItem();
            previousMenuItem.Command = SandboxExplorerCommands.CompareWithPrevious;
            previousMenuItem.Header = SandboxExplorerResources.PREVIOUS_SUB_MENU;
            previousMenuItem.CommandParameter = selectedTreeView;
            previousMenuItem.IsEnabled = true;
            compareWithMenuItem.MenuGroup = MenuGroup.Compare;
            compareWithMenuItem.Relevance = 1;

            // The child is attached to the parent's Items first, and its command binding is added
            // afterwards.
            compareWithMenuItem.Items.Add(previousMenuItem);
            previousMenuItem.CommandBindings.Add(SandboxExplorerCommandHandlers.
                CreateCompareWithPreviousCommandBinding(selectedTreeView));

            return compareWithMenuItem;
        }

        //Create opt for lock menu item
        private static ContributedMenuItem CreateLockMenuItem(CustomTreeView selectedTreeView)
        {
            // Lock and Unlock share the Reservation group, with relevance 9 and 8. Both are
            // enabled without checking whether the files are already locked.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.Lock,
                Header = SandboxExplorerResources.LOCK_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateLockCommandBinding(selectedTreeView) },
                IsEnabled = true,
                Icon = SCMImageCollection.GetImage(SCMImageCollection.ACTION_LOCK_RESOURCE),
                MenuGroup = MenuGroup.Reservation,
                Relevance = 9
            };
        }

        //Create opt for Unlock menu item
        private static ContributedMenuItem CreateUnlockMenuItem(CustomTreeView selectedTreeView)
        {
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.Unlock,
                Header = SandboxExplorerResources.UNLOCK_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateUnlockCommandBinding(selectedTreeView) },
                IsEnabled = true,
                Icon = SCMImageCollection.GetImage(SCMImageCollection.ACTION_UNLOCK_RESOURCE),
                MenuGroup = MenuGroup.Reservation,
                Relevance = 8
            };
        }

        //Create opt for add sandbox resource to ignore menu item
        private static ContributedMenuItem CreateAddToIgnoreMenuItem(CustomTreeView selectedTreeView)
        {
            // Add-to-ignore and remove-from-ignore share the Ignore group, with relevance 3 and 2.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.AddToIgnore,
                Header = SandboxExplorerResources.ADD_TO_IGNORE_LIST_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateAddToIgnoreListCommandBinding(selectedTreeView) },
                IsEnabled = true,
                MenuGroup = MenuGroup.Ignore,
                Relevance = 3
            };
        }

        //Create opt for remove sandbox resource from ignore menu item
        private static ContributedMenuItem CreateRemoveFromIgnoreMenuItem(CustomTreeView selectedTreeView)
        {
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.RemoveFromIgnore,
                Header = SandboxExplorerResources.REMOVE_FROM_IGNORE_LIST_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateRemoveFromIgnoreListCommandBinding(selectedTreeView) },
                IsEnabled = true,
                MenuGroup = MenuGroup.Ignore,
                Relevance = 2
            };
        }

        //Create opt for move remote file or folder item
        private static ContributedMenuItem CreateMoveInRepositoryMenuItem(CustomTreeView selectedTreeView, bool allowRepoOperations)
        {
            // The enabled state follows allowRepoOperations, which the caller derives from the
            // repository's login and error state. The item uses the MoveTopLevelInRepository
            // command.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.MoveTopLevelInRepository,
                Header = SandboxExplorerResources.MOVE_IN_REPOSITORY_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateMoveInRepositoryCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.RepoChanges,
                Relevance = 160,
                IsEnabled = allowRepoOperations
            };
        }

        //Create opt for move sandbox file folder menu item
        private static ContributedMenuItem CreateMoveInSandboxMenuItem(CustomTreeView selectedTreeView)
        {
            // The move-in-sandbox item uses the MoveInRepository command with the
            // move-file-or-folder binding and is always enabled.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.MoveInRepository,
                Header = SandboxExplorerResources.MOVE_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateMoveFileOrFolderCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.RepoChanges,
                Relevance = 150,
                IsEnabled = true
            };
        }

        //Create opt for rename menu item
        private static ContributedMenuItem CreateRenameInRepositoryMenuItem(CustomTreeView selectedTreeView, bool allowRepoOperations)
        {
            // Only the command is set in the initializer, because the header depends on the
            // selection and is chosen below.
            ContributedMenuItem menuItem = new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.RenameInRepository,
            };

            // Reads the tree selection again. A selection made only of top-level folders gets the
            // RENAME_IN_REPOSITORY_MENU header; anything else gets RENAME_MENU.
            if (AllAreTopLevelFolders(selectedTreeView.GetSelectedItems()))
            {
                menuItem.Header = SandboxExplorerResources.RENAME_IN_REPOSITORY_MENU;
            }
            else
            {
                menuItem.Header = SandboxExplorerResources.RENAME_MENU;
            }

            menuItem.CommandParameter = selectedTreeView;
            menuItem.CommandBindings.Add(SandboxExplorerCommandHandlers.CreateRenameFileOrFolderCommandBinding(selectedTreeView));
            menuItem.MenuGroup = MenuGroup.RepoChanges;
            menuItem.Relevance = 100;
            // Disabled, though still listed, when the repository is not logged in or has an error
            // state.
            menuItem.IsEnabled = allowRepoOperations;
            return menuItem;
        }

        //Create opt for Delete from sandbox menu item
        private static ContributedMenuItem CreateDeleteFromSandboxMenuItem(CustomTreeView selectedTreeView)
        {
            // Delete from sandbox is always enabled once the caller has ruled out the current
            // sandbox. It shares an icon with delete-from-repository.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.DeleteFromSandbox,
                Header = SandboxExplorerResources.DELETE_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateDeleteFromSandboxCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.RepoChanges,
                Relevance = 120,
                IsEnabled = true,
                Icon = SCMImageCollection.GetImage("delete_edit.gif")
            };
        }

        //Create opt for Delete from repository menu item
        private static ContributedMenuItem CreateDeleteFromRepositoryMenuItem(CustomTreeView selectedTreeView, bool allowRepoOperations)
        {
            // The RepoChanges group holds this item at relevance 90, alongside rename (100),
            // delete from sandbox (120), move in sandbox (150) and move in repository (160).
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.DeleteFromRepository,
                Header = SandboxExplorerResources.DeleteFromRepository_Menu,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateDeleteFileOrFolderCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.RepoChanges,
                Relevance = 90,
                IsEnabled = allowRepoOperations,
                Icon = SCMImageCollection.GetImage("delete_edit.gif")
            };
        }

        //Create opt for properties menu item
        private static ContributedMenuItem CreateJazzPropertiesMenuItem(CustomTreeView selectedTreeView)
        {
            // Properties is enabled whenever it is added. The caller adds it only for a single
            // entry that is not the current sandbox.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.JazzProperties,
                Header = SandboxExplorerResources.JAZZ_PROPERTIES_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateJazzPropertiesCommandBinding(selectedTreeView) },
                IsEnabled = true,
                MenuGroup = MenuGroup.Properties,
                Relevance = 50
            };
        }

        //Create opt for refrehs file or folder menu item
        private static ContributedMenuItem CreateRefreshFileOrFolderMenuItem(CustomTreeView selectedTreeView)
        {
            // Refresh sets no IsEnabled value, so the menu item's default applies. It is added for
            // every selection.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.Refresh,
                Header = SandboxExplorerResources.Refresh_Menu,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateRefreshFileOrFolderCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.Properties,
                Relevance = 40,
                Icon = SCMImageCollection.GetImage("refresh_co.gif")
            };
        }

        //Create opt for disconnect menu item
        private static ContributedMenuItem CreateDisconnectMenuItem(CustomTreeView selectedTreeView)
        {
            // Disconnect is always enabled. It sits in the ShareChanges group with relevance 69.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.DisconnectFromRepository,
                Header = SandboxExplorerResources.DISCONNECT_PROJECTS_FROM_JAZZ_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateDisconnectCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.ShareChanges,
                Relevance = 69,
                IsEnabled = true
            };
        }

        //Create opt for Open-In-Windows-Explorer menu item
        private static ContributedMenuItem CreateOpenInWindowsExplorerMenuItem(CustomTreeView selectedTreeView)
        {
            // Like Refresh, this item leaves IsEnabled unset. The caller adds it only for a single
            // directory entry.
            return new ContributedMenuItem()
            {
                Command = SandboxExplorerCommands.OpenInWindowsExplorer,
                Header = SandboxExplorerResources.SANDBOX_OPEN_IN_WIN_EXPLORER_MENU,
                CommandParameter = selectedTreeView,
                CommandBindings = { SandboxExplorerCommandHandlers.CreateOpenInWindowsExplorerCommandBinding(selectedTreeView) },
                MenuGroup = MenuGroup.ExternalCommands,
                Relevance = 85
            };
        }
        #endregion
    }
    #endregion
}
