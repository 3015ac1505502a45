/*
 * Adds an Accept menu item when every selected element is a collapsed change set, and binds it to
 * a ContentAcceptHandler built over those change sets.
 */
namespace com.ibm.team.filesystem.ui.menucontributions
{
    using com.ibm.team.foundation.ui.registry;
    using System.Collections;
    using System.Collections.Generic;
    using com.ibm.team.scm.common;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.foundation.common.util;
    using com.ibm.team.foundation.core.wrappers;
    using com.ibm.team.scm.client;
    using com.ibm.team.filesystem.ui.handlers;
    using com.ibm.team.scm.common.wrappers;
    using com.ibm.team.filesystem.ui.resources;
    using com.ibm.team.foundation.ui.handlers;
    public class ContentAcceptMenuContribution : MenuContribution
    {
        #region public methods
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (!selection.AreAllOfType(typeof(ChangeSetWrapper)))
            {
                return;
            }
            List<ChangeSetWrapper> csWrappers = new List<ChangeSetWrapper>(selection.SelectedElements.Length);
            foreach (ChangeSetWrapper cs in selection.SelectedElements)
            {
                // One change set whose context hint is not COLLAPSED removes the item for the
                // whole selection. For example, three collapsed change sets and one with another
                // hint give no menu item.
                if (cs.ContextHint != WrapperContext.COLLAPSED)
                {
                    return;
                }
                csWrappers.Add(cs);
            }
            // This is reached only when the selection holds no elements, because any change set
            // that is not collapsed has already returned.
            if ( csWrappers.Count == 0)
            {
                return;
            }


            ContributedMenuItem menuItem = new ContributedMenuItem();

			menuItem.Header = FilesystemUIResources.Accept_Menu;
            menuItem.MenuGroup = MenuGroup.FILE_ACTIONS;
            menuItem.Icon = Icons.GetImage("images\\accept_action.gif");
            menuItem.Relevance = 5;
            // The handler is created each time the menu is built, so it holds the change sets
            // selected at that moment. Both its command and its binding are attached so that the
            // item can run it.
            ContentAcceptHandler handler = new ContentAcceptHandler(selection.ParentView, csWrappers);
            menuItem.Command = handler.Command;
            menuItem.CommandBindings.Add(handler.Binding);
            System.Windows.Automation.AutomationProperties.SetAutomationId(menuItem, "RtcNetFS_ContentAcceptMenu");
            result.Add(menuItem);

        }
        #endregion
    }
}
