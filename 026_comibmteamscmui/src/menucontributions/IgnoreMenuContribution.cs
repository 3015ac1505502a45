using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.registry;
using com.ibm.team.scm.ui.resources;
using SystemEnvironment = System.Environment;

namespace com.ibm.team.scm.ui.menucontributions
{
    /// <summary>
    /// Adds "Ignore" and "Add to Ignore" items only when every selected element is a local
    /// file-system or path resource.
    /// </summary>
    public class IgnoreMenuContribution : MenuContribution
    {
        public IgnoreMenuContribution()
        {
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection.SelectedElements.Length == 0)
            {
                return;
            }

            if (!selection.AreAllOfType(typeof(ResourceWrapper)))
            {
                return;
            }

            // Used to store the ResourceWrapper that are valid for ADD TO IGNORE
            List<ResourceWrapper> rWrapperList = new List<ResourceWrapper>(selection.SelectedElements.Length);
            bool hasFutureComponents = false;
            bool hasFutureRepository = false;
            // The first element's workspace is the reference; selections that span workspaces get
            // disabled items.
            string workspaceId = (selection.SelectedElements[0] as ResourceWrapper).WorkspaceId;
            foreach (ResourceWrapper rWrapper in selection.SelectedElements)
            {
                // BUGZILLA 145679 - The item must be resource/path wrapper representing a File System Resource
                // 0                - Check to see if all of the resources in the Selection is of type ResourceWrapper
                // 1 (Done in Step0)- Execute this logic at ADD TO IGNORE LIST
                // 2.2              - Checking to see how the resource is wrapped
                // 2.3              - is this a Shared Resource
                // 3                - Check to see if the resource is local, checking to see the parent is local
                // Second Requirement - We must not add a local resource which already belongs in the .jazzignore list
                //                      in the Add to Ignore list item context menu.
                //                      So now we don't need to check to see if the resource is shared, 
                //                      but we need to check to see if the file is in .jazzignore list or not.

                if ((rWrapper.ViewHint == WrapperViewContext.LOCAL) &&
                    (rWrapper.ContextHint == WrapperContext.FILE_SYSTEM || rWrapper.ContextHint == WrapperContext.PATH)) // 2.2
                {
                    string directoryPath = ResilientPath.GetDirectoryName(rWrapper.RelativePath); // Step 3
                    if (String.IsNullOrEmpty(directoryPath))
                    {
                        // One invalid element hides the whole menu, not just that element. This
                        // covers a resource with no parent directory, one already ignored, or one
                        // that is not local.
                        return;
                    }
                    directoryPath = ResilientPath.GetResilientPath(directoryPath);
                    if (String.IsNullOrEmpty(directoryPath))
                    {
                        return;
                    }

                    if (SyncCache.Instance.IsIgnored(rWrapper.RelativePath)) // Second Requirement
                    {
                        return;
                    }

                    if (rWrapper.ComponentWrapper != null &&
                        rWrapper.ComponentWrapper.DescribingDTO is ComponentSyncDTO &&
                        !(rWrapper.ComponentWrapper.DescribingDTO as ComponentSyncDTO).Loaded)
                    {
                        // A component that is not loaded yet makes the items show but disabled.
                        hasFutureComponents = true;
                    }

                    if (!workspaceId.Equals(rWrapper.WorkspaceId))
                    {
                        hasFutureRepository = true;
                    }
                    rWrapperList.Add(rWrapper);
                }
                else
                {
                    return;
                }
            }

            // Check to see if we find any valid ResourceWrapper
            if (rWrapperList.Count == 0)
            {
                return;
            }

            // if there are valid ResourceWrapper, create the menu item & associate the commands to them

            ContributedMenuItem ignoreItem = new ContributedMenuItem();
            ignoreItem.Header = SCMUILibraryResources.Ignore_Menu;
            ignoreItem.MenuGroup = MenuGroup.TEAM;
            // The relevance values 9 and 8 keep "Ignore" ahead of "Add to Ignore" within the TEAM
            // group.
            ignoreItem.Relevance = 9;

            ContributedMenuItem addToIngoreMenuItem = new ContributedMenuItem();
            addToIngoreMenuItem.Header = SCMUILibraryResources.AddToIgnore_Menu;

            addToIngoreMenuItem.MenuGroup = MenuGroup.TEAM;
            addToIngoreMenuItem.Icon = SCMImageCollection.GetImage(SCMImageCollection.ADD_TO_IGNORELIST_OVR);
            addToIngoreMenuItem.Relevance = 8;

            if (hasFutureRepository || hasFutureComponents)
            {
                ignoreItem.IsEnabled = false;
                addToIngoreMenuItem.IsEnabled = false;                
            }
            else
            {
                // Both items share the same resource list. The last argument selects which handler
                // mode runs: false for Ignore, true for Add to Ignore.
                IgnoreHandler handler = new IgnoreHandler(selection.ParentView, rWrapperList, false);
                CommandBinding commandBinding = new CommandBinding(SCMUILibraryCommands.Ignore, handler.CmdExecuted, handler.CmdCanExecute);
                ignoreItem.Command = SCMUILibraryCommands.Ignore;
                ignoreItem.CommandBindings.Add(commandBinding);
                IgnoreHandler handler1 = new IgnoreHandler(selection.ParentView, rWrapperList, true);
                CommandBinding commandBinding1 = new CommandBinding(SCMUILibraryCommands.AddToIgnore, handler1.CmdExecuted,
                                                                    handler1.CmdCanExecute);
                addToIngoreMenuItem.Command = SCMUILibraryCommands.AddToIgnore;
                addToIngoreMenuItem.CommandBindings.Add(commandBinding1);
            }
            result.Add(ignoreItem);
            result.Add(addToIngoreMenuItem);
        }
    }
    
}
