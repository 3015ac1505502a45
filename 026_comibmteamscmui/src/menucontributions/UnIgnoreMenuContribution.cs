/*
 * Adds a Remove From Ignore menu item for resources in the timeline editor. Every selected element
 * must be a ResourceWrapper shown in the timeline editor under the Changes or LoadRules context,
 * with a non-empty directory part in its relative path, and must be reported as ignored by
 * SyncCache. If any one element fails, no item is added. The item is shown disabled when the
 * selection spans several workspaces or includes a resource from an unloaded component. Otherwise
 * an UnIgnoreHandler over the selected resources is bound to the RemoveFromIgnore command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.scm.ui.menucontributions
{
    public class UnIgnoreMenuContribution : MenuContribution
    {
        #region Public methods

        public override void CreateMenuItems( Selection selection, ICollection<ContributedMenuItem> result )
	    {
            if( selection.SelectedElements.Length == 0 )
                return;

            if (!selection.AreAllOfType(typeof(ResourceWrapper)))
                return;

            List<ResourceWrapper> selectedResources = new List<ResourceWrapper>(selection.SelectedElements.Length);
            bool isLoadingResource = false;
            bool isInMultipleWorkspaces = false;
            // The first element's workspace ID is the reference every element is compared against.
            string selectedWorkspaceId = ((ResourceWrapper)selection.SelectedElements[0]).WorkspaceId;
            foreach (ResourceWrapper wrapper in selection.SelectedElements)
            {
                // Returns unless the view is the timeline editor and the context is either Changes
                // or LoadRules.
                if (wrapper.ViewHint != WrapperViewContext.TimelineEditor || 
                    (wrapper.ContextHint != WrapperContext.Changes && wrapper.ContextHint != WrapperContext.LoadRules))
                    return;

                // Both the directory part and its resilient form must be non-empty, otherwise no
                // item is offered for the whole selection.
                string path = ResilientPath.GetDirectoryName(wrapper.RelativePath);
                if (String.IsNullOrEmpty(path) )
                    return;
                path = ResilientPath.GetResilientPath(path);
                if (String.IsNullOrEmpty(path))
                    return;

                if (!SyncCache.Instance.IsIgnored(wrapper.RelativePath))
                    return;

                // Only a component described by a ComponentSyncDTO whose Loaded is false marks the
                // selection as loading; a null component or another DTO type never does.
                if (wrapper.ComponentWrapper != null && wrapper.ComponentWrapper.DescribingDTO is ComponentSyncDTO)
                    if (!(wrapper.ComponentWrapper.DescribingDTO as ComponentSyncDTO).Loaded)
                        isLoadingResource = true;

                if (!selectedWorkspaceId.Equals(wrapper.WorkspaceId))
                {
                    isInMultipleWorkspaces = true;
                }

                selectedResources.Add(wrapper);
            }

            if (selectedResources.Count == 0)
                return;

            ContributedMenuItem menuItem = new ContributedMenuItem
            {
                Header = SCMUILibraryResources.RemoveFromIgnore_Menu,
                MenuGroup = MenuGroup.EditWhoops,
                Icon = SCMImageCollection.GetImage(SCMImageCollection.REMOVE_IGNORELIST_OVR),
                Relevance = 9
            };
            // A disabled item gets no command or binding at all.
            if (isInMultipleWorkspaces || isLoadingResource)
            {
                menuItem.IsEnabled = false;
            } else
            {
                UnIgnoreHandler handler = new UnIgnoreHandler(selection.ParentView, selectedResources);
                CommandBinding cb = new CommandBinding( SCMUILibraryCommands.RemoveFromIgnore, handler.CmdExecuted, handler.CmdCanExecute );
                menuItem.Command = SCMUILibraryCommands.RemoveFromIgnore;
                menuItem.CommandBindings.Add(cb);
             }

            // Fixed automation ID so UI automation can locate this menu item.
            AutomationProperties.SetAutomationId( menuItem, "RtcNetSCM_UnIgnoreMenu" );
            result.Add(menuItem);
        }

	    #endregion
    }
}
