/*
 * Adds an Unlock Resources entry to the context menu when the selection is not empty and every
 * element is a LockWrapper, binding the entry to an UnlockLocksHandler built from the parent view
 * and all selected locks.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.common.wrappers;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class UnlockLocksMenuContribution : MenuContribution
    {
        public UnlockLocksMenuContribution() : base() { }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // An empty or missing selection adds no menu item.
            if (selection.SelectedElements == null || selection.Count == 0)
            {
                return;
            }

            // A selection with any element that is not a lock adds nothing, so locks are never
            // mixed with other items.
            if (!selection.AreAllOfType(typeof(LockWrapper)))
            {
                return;
            }

            // Holds every selected lock in selection order and is handed to the handler as a
            // whole.
            List<LockWrapper> locksToUnlock = new List<LockWrapper>(selection.SelectedElements.Length);
            foreach (LockWrapper lockWrapper in selection.SelectedElements)
            {
                locksToUnlock.Add(lockWrapper);
            }

            //We didn't find any locks that can be unlocked.
            if (locksToUnlock.Count == 0)
            {
                return;
            }

            //We are dealing with Unlock Resources... menu
            {
                ContributedMenuItem unlockMenu = new ContributedMenuItem();
                unlockMenu.Header = FilesystemUIResources.UnlockResources_Menu;
                unlockMenu.MenuGroup = MenuGroup.ACTION_GROUP_2;
                unlockMenu.Icon = Icons.GetImage(Icons.ACTION_UNLOCK_RESOURCE);
                unlockMenu.Relevance = 9;

                UnlockLocksHandler unlockHandler = new UnlockLocksHandler(selection.ParentView, locksToUnlock);
                unlockMenu.Command = unlockHandler.Command;
                unlockMenu.CommandBindings.Add(unlockHandler.Binding);
                result.Add(unlockMenu);
            }
        }
    }
}
