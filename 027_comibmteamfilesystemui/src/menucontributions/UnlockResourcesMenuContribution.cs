/*
 * Adds an Unlock Resources item to the context menu when every selected element is a
 * FileItemWrapper carrying the search-result view hint. One element without that hint suppresses
 * the item. Otherwise all of the selected file items go to a single UnlockResourcesHandler, whose
 * command and binding are attached to the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.ui.registry;
using System.Windows.Automation;
using System.Windows;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class UnlockResourcesMenuContribution : MenuContribution
    {
        public UnlockResourcesMenuContribution() 
        {
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if ((selection.SelectedElements == null) || (selection.Count == 0))
            {
                // This goes on the context menu for project areas so if nothing is selected don't trigger.
                 return;
            }

            // A selection that mixes file items with other element types gets no item.
            if (!selection.AreAllOfType(typeof(FileItemWrapper)))
            {
                return;
            }

            List<FileItemWrapper> fileItems = new List<FileItemWrapper>(selection.Count);
            foreach (FileItemWrapper s  in selection.SelectedElements)
            {
                // All the items in the selection must be local changes.    
                if(s.ViewHint != WrapperViewContext.SEARCH_RESULT_CONTEXT) {
                    
                    // At least one of the selected items was not a local change. 
                    return;
                }
                fileItems.Add(s);
                
            }

            // The handler receives the parent view and the complete list, so one command unlocks
            // every selected file.
            UnlockResourcesHandler handler = new UnlockResourcesHandler(selection.ParentView, fileItems);

            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = handler.Command;
            item.CommandBindings.Add(handler.Binding);
            item.Header = FilesystemUIResources.UnlockResources_Menu;
            // The item gets the unlock icon.
            item.Icon = com.ibm.team.filesystem.ui.Icons.GetImage(Icons.ACTION_UNLOCK_RESOURCE); 
            item.MenuGroup = MenuGroup.UPDATE_GROUP;
            item.Relevance = 8;
            
            result.Add(item);
             
        }
            
    }
}
