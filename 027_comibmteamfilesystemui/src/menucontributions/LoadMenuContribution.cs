/*
 * Adds Load, and for a single component also Load As, to the context menu for either one selected
 * workspace or components that all belong to one workspace. It finds the target workspace and the
 * optional component ids from the selection. It then computes two flags: whether every workspace
 * involved has the snapshot view hint, and whether no component is marked locally removed or added
 * in the target. Entries are added disabled when the selection is snapshot-only but not a cheap
 * load candidate. Nothing is added for streams, components from several workspaces, or any other
 * selection.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using System.Windows.Automation;


namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class LoadMenuContribution : MenuContribution
    {
        public LoadMenuContribution() : base() { }
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            WorkspaceWrapper wsWrapper = null;
            string[] componentItemIds = null;
            //By default enable the menu
            bool bIsOfflineEnabled = true;
            bool bIsCheapLoadCandidate = true;

            // For a single workspace, componentItemIds stays null, and the handler receives no
            // component list.
            if (selection.Count == 1 && selection.AreAllOfType(typeof(WorkspaceWrapper)))
            {
                wsWrapper = selection.SelectedElements[0] as WorkspaceWrapper;
                if (wsWrapper != null && wsWrapper.ViewHint != WrapperViewContext.SNAPSHOT)
                {
                    bIsOfflineEnabled = false;
                }
                if (wsWrapper.DescribingDTO is WorkspaceSyncDTO)
                {
                    //check for remove components
                    WorkspaceSyncDTO wsSyncDTO = wsWrapper.DescribingDTO as WorkspaceSyncDTO;
                    if (wsSyncDTO != null && wsSyncDTO.Components != null)
                    {
                        // One flagged component is enough to clear the flag, so the loop stops
                        // there.
                        foreach (ComponentSyncDTO compSync in wsSyncDTO.Components)
                        {
                            if (compSync.LocalRemovedType || compSync.TargetAddedType)
                            {
                                bIsCheapLoadCandidate = false;
                                break;
                            }
                        }
                    }
                }
            }
            else if (selection.AreAllOfType(typeof(ComponentWrapper)))
            {
                // The first component's WorkspaceWrapper becomes the reference, and each later
                // component must have a WorkspaceId equal to its ItemId, or no menu is added.
                List<string> componentWrappers = new List<string>(selection.Count);
                foreach (ComponentWrapper comp in selection.SelectedElements)
                {
                    if (wsWrapper == null)
                    {
                        wsWrapper = comp.WorkspaceWrapper;
                        if (wsWrapper == null)
                        {
                            return;
                        }
                    }
                    else if (wsWrapper.ItemId != comp.WorkspaceId)
                    {
                        return; //more than one workspace is selected while trying to load component.
                    }
                    componentWrappers.Add(comp.ComponentId);
                    if (wsWrapper.ViewHint != WrapperViewContext.SNAPSHOT)
                    {
                        bIsOfflineEnabled = false;
                    }
                    ComponentSyncDTO compSyncDTO = comp.DescribingDTO as ComponentSyncDTO;
                    if (compSyncDTO != null)
                    {
                        if (compSyncDTO.LocalRemovedType || compSyncDTO.TargetAddedType)
                        {
                            bIsCheapLoadCandidate = false;
                        }
                    }
                }
                // The component ids keep the order of the selection.
                componentItemIds = componentWrappers.ToArray();
            }
            // Also covers a selection that matched neither branch above, since wsWrapper is then
            // still null.
            if (wsWrapper == null || wsWrapper.IsStream)
            {
                return; //we must have a workspace to load.
            }
            //We are dealing with Load menu
            {
                LoadWorkspaceHandler loadHandler = new LoadWorkspaceHandler(wsWrapper, componentItemIds);

                ContributedMenuItem loadMenu = new ContributedMenuItem();
                loadMenu.Header = FilesystemUIResources.Load_Menu;
                loadMenu.MenuGroup = MenuGroup.ACTION_GROUP_3;
                loadMenu.Relevance = 9;
                loadMenu.Command = loadHandler.Command;
                loadMenu.CommandBindings.Add(loadHandler.Binding);
                loadMenu.Icon = Icons.GetImage(Icons.ACTION_LOAD_WS);
                loadMenu.SnapsToDevicePixels = true;
                // Example: a snapshot workspace with one locally removed component gives true and
                // false, so Load is shown disabled. In any non-snapshot workspace,
                // bIsOfflineEnabled is false and Load stays enabled.
                if (bIsOfflineEnabled == true && bIsCheapLoadCandidate == false)
                {
                    //we have to disable CloadLite for now.
                    loadMenu.IsEnabled = false;
                }
                // A fixed automation id lets UI automation find this menu item.
                AutomationProperties.SetAutomationId(loadMenu,"RtcNetFS_LoadWorkspaceMenu");
                result.Add(loadMenu);
                //Load as
                //We are dealing with Load As menu
                {
                    // Load As needs exactly one selected component. The loadMenu variable is
                    // reused, but the Load item is already in result and is not affected.
                    if (selection.Count == 1 && selection.AreAllOfType(typeof(ComponentWrapper)))
                    {
                        LoadComponentAsHandler loadComponentHandler = new LoadComponentAsHandler(selection.SelectedElements[0] as ComponentWrapper);

                        loadMenu = new ContributedMenuItem();
                        loadMenu.Header = FilesystemUIResources.LoadAs_Menu;
                        loadMenu.MenuGroup = MenuGroup.ACTION_GROUP_3;
                        loadMenu.Relevance = 8;
                        loadMenu.Command = loadComponentHandler.Command;
                        loadMenu.CommandBindings.Add(loadComponentHandler.Binding);
                        loadMenu.Icon = com.ibm.team.scm.ui.SCMImageCollection.GetImage("load_as.gif");
                        loadMenu.SnapsToDevicePixels = true;
                        if (bIsOfflineEnabled == true && bIsCheapLoadCandidate == false)
                        {
                            //we have to disable CloadLite for now.
                            loadMenu.IsEnabled = false;
                        }
                        result.Add(loadMenu);
                    }
                }
            }
        }

    }
}
