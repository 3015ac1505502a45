/*
 * Adds context menu entries for a work item when exactly one WorkItemDisplayWrapper is selected;
 * any other selection adds nothing. Every entry gets the work item as its command parameter, its
 * own command binding and relevance 200, and goes into the open, move/copy or action group. In
 * plan mode the two open entries are still added but disabled, and two entries only for plan mode
 * are added. A plan selection therefore gets nine entries and any other view seven.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.workitem;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.foundation.ui.registry;
using System.Windows.Controls;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.workitem.ui.menucontributions
{
    /**
     * Common menu entries that are contributed to many selections.
     */
    public class CommonWorkItemMenuContribution : MenuContribution
    {
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result) {
            // A null, empty or multiple selection adds no entries.
            if (selection == null || selection.Count != 1) {
                return;
            }

            // A single selected element of any other type also adds nothing.
            WorkItemDisplayWrapper workItem = selection.SelectedElements[0] as WorkItemDisplayWrapper;
            if (workItem == null) {
                return;
            }

            // Both open entries go to the navigate/open group.
            ContributedMenuItem openInWebUIMenu = new ContributedMenuItem() {
                SnapsToDevicePixels = true,
                Command = WorkItemCommands.OpenWorkItem,
                CommandParameter = workItem,
                Header = WorkItemUIResources.Open_in_Web_UI_Menu
            };
            // Each entry puts the binding for its own command into its own CommandBindings.
            openInWebUIMenu.CommandBindings.Add(new OpenWorkItemBinding());
            openInWebUIMenu.MenuGroup = MenuGroup.NAVIGATE_OPEN;
            openInWebUIMenu.Relevance = 200;
            // In plan mode the entry is disabled rather than left out, so it stays visible.
            openInWebUIMenu.IsEnabled = workItem.ViewHint != WrapperViewContext.PLAN_MODE;
            result.Add(openInWebUIMenu);

            ContributedMenuItem openInEditorMenu = new ContributedMenuItem() {
                SnapsToDevicePixels = true,
                Command = WorkItemCommands.OpenWorkIteminEditor,
                CommandParameter = workItem,
                Header = WorkItemUIResources.OpenWorkItem_Menu
            };
            openInEditorMenu.CommandBindings.Add(new OpenWorkItemInEditorBinding());
            openInEditorMenu.MenuGroup = MenuGroup.NAVIGATE_OPEN;
            openInEditorMenu.Relevance = 200;
            openInEditorMenu.IsEnabled = workItem.ViewHint != WrapperViewContext.PLAN_MODE;
            result.Add(openInEditorMenu);

            // The entries to set and remove the current work item are added in every view and are
            // never disabled here.
            ContributedMenuItem setCurrentItemMenu = new ContributedMenuItem() {
                SnapsToDevicePixels = true,
                Command = WorkItemCommands.StartCurrentWork,
                CommandParameter = workItem,
                Header = WorkItemUIResources.CurrentWorkItem_SetCurrent_Menu
            };
            setCurrentItemMenu.CommandBindings.Add(new StartCurrentWorkItemBinding());
            setCurrentItemMenu.MenuGroup = MenuGroup.MOVE_COPY;
            setCurrentItemMenu.Relevance = 200;
            result.Add(setCurrentItemMenu);

            ContributedMenuItem removeCurrentItemMenu = new ContributedMenuItem() {
                SnapsToDevicePixels = true,
                Command = WorkItemCommands.StopCurrentWork,
                CommandParameter = workItem,
                Header = WorkItemUIResources.CurrentWorkItem_RemoveCurrent_Menu
            };
            removeCurrentItemMenu.CommandBindings.Add(new StopCurrentWorkItemBinding());
            removeCurrentItemMenu.MenuGroup = MenuGroup.MOVE_COPY;
            removeCurrentItemMenu.Relevance = 200;
            result.Add(removeCurrentItemMenu);

            // The copy entries share the move/copy group with the current-work entries.
            ContributedMenuItem copyIDandSummaryMenu = new ContributedMenuItem() {
                SnapsToDevicePixels = true,
                Command = WorkItemCommands.CopyIDSummary,
                CommandParameter = workItem,
                Header = WorkItemUIResources.WorkItemExplorer_COPY_ID_SUMMARY_WORKITEM_MENUTMENU
            };
            copyIDandSummaryMenu.CommandBindings.Add(new CopyIDSummaryBinding());
            copyIDandSummaryMenu.MenuGroup = MenuGroup.MOVE_COPY;
            copyIDandSummaryMenu.Relevance = 200;
            result.Add(copyIDandSummaryMenu);

            ContributedMenuItem copyWebURLMenu = new ContributedMenuItem() {
                SnapsToDevicePixels = true,
                Command = WorkItemCommands.CopyWebURL,
                CommandParameter = workItem,
                Header = WorkItemUIResources.WorkItemExplorer_COPY_WEBURL_WORKITEM_MENUU
            };
            copyWebURLMenu.CommandBindings.Add(new CopyWebURBinding());
            copyWebURLMenu.MenuGroup = MenuGroup.MOVE_COPY;
            copyWebURLMenu.Relevance = 200;
            result.Add(copyWebURLMenu);

            // Only in plan mode is an entry added to show the work item in the plan, in the action
            // group.
            if (workItem.ViewHint != null && workItem.ViewHint.Equals(WrapperViewContext.PLAN_MODE)) {
                ContributedMenuItem showWorkItemInPlan = new ContributedMenuItem() {
                    SnapsToDevicePixels = true,
                    Command = WorkItemCommands.ShowWorkItemInPlan,
                    CommandParameter = workItem,
                    Header = WorkItemUIResources.Plan_ShowWorkItem_Menu,
                };
                showWorkItemInPlan.CommandBindings.Add(new ShowWorkItemInPlanBinding());
                showWorkItemInPlan.MenuGroup = MenuGroup.ACTION;
                showWorkItemInPlan.Relevance = 200;
                result.Add(showWorkItemInPlan);
            }

            // allow creation of actual duplicates of existing work items (can only be children of plans)
            if (workItem.ViewHint != null && workItem.ViewHint.Equals(WrapperViewContext.PLAN_MODE)) {
                ContributedMenuItem actualDuplicateMenu = new ContributedMenuItem() {
                    SnapsToDevicePixels = true,
                    Command = WorkItemCommands.CreateWorkItemCopy,
                    CommandParameter = workItem,
                    Header = WorkItemUIResources.DuplicateWorkItem_ContextMenu
                };
                actualDuplicateMenu.CommandBindings.Add(new CreateWorkItemCopyBinding());
                actualDuplicateMenu.MenuGroup = MenuGroup.ACTION;
                actualDuplicateMenu.Relevance = 200;
                result.Add(actualDuplicateMenu);
            }

            {
                // Added in every view; the braces only limit the variable's scope.
                ContributedMenuItem findDuplicateMenu = new ContributedMenuItem() {
                    SnapsToDevicePixels = true,
                    Command = WorkItemCommands.FindPotentialDuplicates,
                    CommandParameter = workItem,
                    Header = WorkItemUIResources.WorkItemExplorer_FIND_DUPLICATES_WORKITEM_CONTEXTMENU
                };
                findDuplicateMenu.CommandBindings.Add(new PotentialDuplicateWorkItemBindings());
                findDuplicateMenu.MenuGroup = MenuGroup.ACTION;
                findDuplicateMenu.Relevance = 200;
                result.Add(findDuplicateMenu);
            }


        }
    }
}
