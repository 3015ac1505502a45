/*
 * Adds an Unload item to a context menu when the selection holds only components that share one
 * workspace which is not a stream. It walks the selection once, taking the first component's
 * WorkspaceWrapper as the common workspace and collecting each component id. The wrapper, ids and
 * scm functions then go to UnloadWorkspaceAndComponentHandler, whose command and binding the menu
 * item uses. Every failing check returns early, so the menu simply lacks the item.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class UnloadComponentsMenuContribution : MenuContribution
    {
        private readonly IScmFunctions scmFunctions;

        public UnloadComponentsMenuContribution(IScmFunctions scmFunctions)
        {
            this.scmFunctions = scmFunctions;
        }

        public override void CreateMenuItems(Selection selection, System.Collections.Generic.ICollection<ContributedMenuItem> result)
        {
            // A selection that holds anything other than components contributes nothing.
            if (!selection.AreAllOfType(typeof(ComponentWrapper))) return;

            WorkspaceWrapper commonWrapper = null;
            bool isStream = false;

            List<String> componentItemIds = new List<String>(selection.Count);
            foreach (ComponentWrapper selected in selection.SelectedElements)
            {
                if (commonWrapper == null)
                {
                    commonWrapper = selected.WorkspaceWrapper;
                    if (commonWrapper == null)
                    {
                        // A component that has no workspace wrapper stops the contribution.
                        return;
                    }
                }
                else if (commonWrapper.ItemId != selected.WorkspaceId)
                {
                    // Later components are matched by comparing their WorkspaceId with the common
                    // wrapper's ItemId, so components from two workspaces yield no item.
                    return;
                }
                if (commonWrapper.IsStream)
                {
                    // The flag depends only on the common wrapper, so it is either set on the
                    // first pass or never set; the check after the loop then drops the item.
                    isStream = true;
                }
                componentItemIds.Add(selected.ComponentId);
            }
            if (isStream)
            {
                return;
            }
            UnloadWorkspaceAndComponentHandler unloadComponentHandler =
                new UnloadWorkspaceAndComponentHandler(
                    selection.ParentView, commonWrapper, componentItemIds, scmFunctions);
            ContributedMenuItem item = new ContributedMenuItem();
            item.Command = unloadComponentHandler.Command;
            // Header and icon both come from shared resources, so their text and image are changed
            // there rather than here.
            item.Header = FilesystemUIResources.Unload_Menu;
            item.CommandBindings.Add(unloadComponentHandler.Binding);
            item.MenuGroup = MenuGroup.GENERAL;
            item.Relevance = 7;
            item.Icon = Icons.GetImage(Icons.ACTION_UNLOAD_WS);
            item.SnapsToDevicePixels = true;
            // A fixed automation id lets UI automation tools locate this menu item.
            System.Windows.Automation.AutomationProperties.SetAutomationId(item, "RtcNetFS_UnloadComponentsMenu");
            result.Add(item);
        }
    }
}
