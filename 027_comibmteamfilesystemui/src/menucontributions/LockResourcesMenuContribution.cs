/*
 * Offers a Lock Resources menu item for a selection of file items. An item is added only when the
 * selection is not empty, every element is a FileItemWrapper and every element's ViewHint is ALL.
 * The item is backed by a LockResourcesHandler over those wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class LockResourcesMenuContribution : MenuContribution
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LockResourcesMenuContribution()
        {
        }

        /// <see cref="MenuContribution.CreateMenuItems" />
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // Without any selection, nothing is added to the result.
            if (selection.SelectedElements == null || selection.Count == 0)
            {
                return;
            }
            if (!selection.AreAllOfType(typeof(FileItemWrapper)))
            {
                return;
            }

            List<FileItemWrapper> pathList = new List<FileItemWrapper>(selection.Count);
            // The cast in the loop depends on the AreAllOfType check above; a different element
            // type would fail here.
            foreach (FileItemWrapper wrapper in selection.SelectedElements) {
                if (wrapper.ViewHint != WrapperViewContext.ALL) {
                    // A single element with another view hint drops the whole item, not just that
                    // element.
                    return;
                }

                pathList.Add(wrapper);
            }

            // The handler is created for this menu item alone and receives the selection's parent
            // view and the collected wrappers.
            LockResourcesHandler handler = new LockResourcesHandler(selection.ParentView, pathList);

            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = handler.Command;
            item.CommandBindings.Add(handler.Binding);
            item.Header = FilesystemUIResources.LockResources_Menu;
            item.Icon = Icons.GetImage(Icons.ACTION_LOCK_RESOURCE);
            item.MenuGroup = MenuGroup.WORKSPACE_RESOURCE;
            item.Relevance = 9;
            result.Add(item);
        }
    }
}
