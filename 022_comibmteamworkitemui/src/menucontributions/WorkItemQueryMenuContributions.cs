/*
 * Adds two entries when the selection is a single WorkItemQueryWrapper whose view hint is resource
 * planning. "Show work items" goes in the navigate/open group and "edit query" in the move/copy
 * group, and each gets the wrapper as parameter and its own binding. Any other selection, wrapper
 * type or view adds nothing.
 */
using System.Collections.Generic;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.workitem.ui.menucontributions
{
    /**
     * Contribute menu entries for queries showing work items
     */
    public sealed class WorkItemQueryMenuContributions : MenuContribution
    {
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result) {
            if (selection == null || selection.Count != 1) {
                return;
            }

            WorkItemQueryWrapper wrapper = selection.SelectedElements[0] as WorkItemQueryWrapper;

            // A query wrapper in any other view, plan mode for example, gets no entries here.
            if (wrapper == null || (wrapper.ViewHint != WrapperViewContext.RESOURCE_PLANNING)) {
                return;
            }
            
            ContributedMenuItem showWorkItemsMenu = new ContributedMenuItem();
            showWorkItemsMenu.CommandBindings.Add(new ShowWorkItemsBinding());
            showWorkItemsMenu.CommandParameter = wrapper;
            showWorkItemsMenu.Command = WorkItemCommands.ShowWorkItems;
            showWorkItemsMenu.Header = WorkItemUIResources.ShowWorkItems;
            // Neither entry sets Relevance, unlike the work item entries, so both keep the
            // default.
            showWorkItemsMenu.MenuGroup = MenuGroup.NAVIGATE_OPEN;
            result.Add(showWorkItemsMenu);


            ContributedMenuItem editQueryMenu = new ContributedMenuItem();
            editQueryMenu.CommandBindings.Add(new EditQueryBinding());
            editQueryMenu.CommandParameter = wrapper;
            editQueryMenu.Command = WorkItemCommands.EditQuery;
            editQueryMenu.Header = WorkItemUIResources.WorkItemFolder_EDIT_QUERY;
            editQueryMenu.MenuGroup = MenuGroup.MOVE_COPY;
            result.Add(editQueryMenu);


        }
    }
}
