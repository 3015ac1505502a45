/*
 * Offers the ignore command in the Edit menu group only when every selected element is a
 * FileItemWrapper in the local view with a local-change or conflict context. Any other selection
 * adds no item at all. If some file's component is unloaded, or its workspace id differs from that
 * of the first element, the item is added but disabled. Otherwise an AddToIgnoreHandler is built
 * for the wrappers and bound to the AddToIgnore command on the item.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.handlers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.scm.ui.menucontributions
{
    public class AddToIgnoreMenuContribution : MenuContribution
    {
        public AddToIgnoreMenuContribution()
        {
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection.SelectedElements.Length == 0)
            {
                return;
            }

            if (!selection.AreAllOfType(typeof (FileItemWrapper)))
            {
                return;
            }

            List<FileItemWrapper> wrappers = new List<FileItemWrapper>(selection.SelectedElements.Length);

            bool hasUnloadedComponent = false;
            bool hasOutgoing = false;

            // The first element's workspace is the reference, and every element, the first
            // included, is compared against it.
            String workspaceUUID = (selection.SelectedElements[0] as FileItemWrapper).WorkspaceId;
            foreach (FileItemWrapper selectedPathWrapper in selection.SelectedElements)
            {
                // A single element that fails this or the next test drops the whole item, even
                // when the others qualify.
                if (selectedPathWrapper.ViewHint != WrapperViewContext.Local)
                {
                    return;
                }

                if(selectedPathWrapper.ContextHint != WrapperContext.CHANGE_LOCAL && selectedPathWrapper.ContextHint != WrapperContext.CHANGE_CONFLICT)
                {
                    return;
                }

                // Only a ComponentSyncDTO whose Loaded is false sets the flag; a null DTO or a DTO
                // of another type leaves it unchanged.
                if (selectedPathWrapper.ComponentWrapper.DescribingDTO != null
                    && (selectedPathWrapper.ComponentWrapper.DescribingDTO is ComponentSyncDTO)
                    && !(selectedPathWrapper.ComponentWrapper.DescribingDTO as ComponentSyncDTO).Loaded)
                {
                    hasUnloadedComponent = true;
                }

                if (!(workspaceUUID.Equals(selectedPathWrapper.WorkspaceId)))
                {
                    hasOutgoing = true;
                }
                wrappers.Add(selectedPathWrapper);
            }

            if(wrappers.Count == 0)
            {
                return;
            }

            ContributedMenuItem ignoreMenuItem = new ContributedMenuItem();
            ignoreMenuItem.Header = ResourceUtil.IgnoreCommand_Menu;
            ignoreMenuItem.MenuGroup = MenuGroup.Edit;
            ignoreMenuItem.Relevance = 9;
            if (hasOutgoing || hasUnloadedComponent)
            {
                ignoreMenuItem.IsEnabled = false;
            }
            else
            {
                AddToIgnoreHandler handler = new AddToIgnoreHandler(selection.ParentView, wrappers);
                // The binding sits on the menu item itself, so the handler's CmdCanExecute can
                // still disable an enabled item when no copy file area exists.
                CommandBinding commandBinding = new CommandBinding(ScmUICommands.AddToIgnore, handler.CmdExecuted, handler.CmdCanExecute);
                ignoreMenuItem.Command = ScmUICommands.AddToIgnore;
                ignoreMenuItem.CommandBindings.Add(commandBinding);
            }
            // A fixed automation id lets UI automation tools locate this item.
            System.Windows.Automation.AutomationProperties.SetAutomationId(ignoreMenuItem, "RtcNetSCM_AddToIgnoreMenu");
            result.Add(ignoreMenuItem);
               
        }

    }

}
