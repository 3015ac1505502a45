/*
 * Adds a replace-in-flow-target menu item when the selection is made entirely of workspace
 * wrappers or entirely of component wrappers. Every selected wrapper must be in the HISTORY view
 * context and carry the matching sync DTO; if any one fails, the method returns at once and adds
 * nothing. The header names the shared target workspace, or the generic flow-target text when the
 * items disagree. The item is added disabled when TreeItemsUtil.AreComponentsNotLocal reports
 * true, and for workspaces also when more than one is selected. Otherwise it is bound to a replace
 * handler built for the collected wrappers.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.menucontributions;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.uiutil;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class ReplaceInFlowTargetMenuContribution : MenuContribution
    {
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> menus)
        {
            if (selection.AreAllOfType(typeof(WorkspaceWrapper)))
            {
                // Both lists are sized to the selection, because every element must qualify or the
                // method returns.
                List<WorkspaceWrapper> wwrappers = new List<WorkspaceWrapper>(selection.SelectedElements.Length);
                List<WorkspaceSyncDTO> wsyncs = new List<WorkspaceSyncDTO>(selection.SelectedElements.Length);
                // Null marks that no target name has been seen yet. The first qualifying item sets
                // it, and each later one is compared against it.
                string targetWorkspaceName = null;
                foreach (WorkspaceWrapper wrapper in selection.SelectedElements)
                {
                    if (wrapper.ViewHint == WrapperViewContext.HISTORY
                            && wrapper.DescribingDTO != null && (wrapper.DescribingDTO is WorkspaceSyncDTO))
                    {
                        if (targetWorkspaceName == null)
                        {
                            // No null-coalescing happens here, so a null TargetWorkspaceName keeps
                            // the variable null, and the next item is treated as the first.
                            targetWorkspaceName = (wrapper.DescribingDTO as WorkspaceSyncDTO).TargetWorkspaceName;
                        }
                        else if (!targetWorkspaceName.Equals((wrapper.DescribingDTO as WorkspaceSyncDTO).TargetWorkspaceName))
                        {
                            // For example, targets "A" then "B" give the FlowTarget text. A later
                            // "A" still differs from that text, so it stays.
                            targetWorkspaceName = FilesystemUIResources.FlowTarget;
                        }
                        wsyncs.Add(wrapper.DescribingDTO as WorkspaceSyncDTO);
                        wwrappers.Add(wrapper);
                    }
                    else
                    {
                        // A single wrapper outside the history context, or without a
                        // WorkspaceSyncDTO, ends the whole method, which also skips the component
                        // branch.
                        return;
                    }
                }
                // This handles a selection that passed the type check but supplied no wrappers,
                // such as an empty one.
                if (wwrappers.Count == 0) { return; }

                ContributedMenuItem menuitem = new ContributedMenuItem();
                menuitem.Header = LabelUtil.PreserveAcceleratorCharacter(String.Format(FilesystemUIResources.ReplaceInFlowTarget_Menu, targetWorkspaceName));
                menuitem.MenuGroup = MenuGroup.NEW_ITEM;
                menuitem.Relevance = 7;
                // Replacing from workspaces is offered for exactly one workspace. With two or more
                // selected, the item still appears but is disabled.
                if (wwrappers.Count != 1 || TreeItemsUtil.AreComponentsNotLocal(wsyncs))
                {
                    menuitem.IsEnabled = false;
                }
                else
                {
                    // The handler receives the parent view and the wrappers. Its Command and
                    // Binding are both attached so that clicking the item runs it.
                    var replaceInTargetWorkspaceHandler = new ReplaceInFlowTargetWorkspaceHandler(selection.ParentView, wwrappers);
                    menuitem.Command = replaceInTargetWorkspaceHandler.Command;
                    menuitem.CommandBindings.Add(replaceInTargetWorkspaceHandler.Binding);
                }
                menus.Add(menuitem);
            }
            if (selection.AreAllOfType(typeof(ComponentWrapper)))
            {
                List<ComponentWrapper> cwrappers = new List<ComponentWrapper>(selection.SelectedElements.Length);
                List<ComponentSyncDTO> csyncs = new List<ComponentSyncDTO>(selection.SelectedElements.Length);
                string targetWorkspaceName = null;
                foreach (ComponentWrapper wrapper in selection.SelectedElements)
                {
                    if (wrapper.ViewHint == WrapperViewContext.HISTORY
                            && wrapper.DescribingDTO != null && (wrapper.DescribingDTO is ComponentSyncDTO))
                    {
                        if (targetWorkspaceName == null)
                        {
                            // The ?? turns a null name into "", so a null counts as seen and later
                            // compares equal only to another null or empty name.
                            targetWorkspaceName = (wrapper.DescribingDTO as ComponentSyncDTO).TargetWorkspaceName ?? String.Empty;
                        }
                        else if (!targetWorkspaceName.Equals((wrapper.DescribingDTO as ComponentSyncDTO).TargetWorkspaceName ?? String.Empty))
                        {
                            targetWorkspaceName = FilesystemUIResources.FlowTarget;
                        }
                        csyncs.Add(wrapper.DescribingDTO as ComponentSyncDTO);
                        cwrappers.Add(wrapper);
                    }
                    else
                    {
                        // As with workspaces, one unqualified component wrapper ends the method
                        // and adds no item.
                        return;
                    }
                }
                if (cwrappers.Count == 0) { return; }

                ContributedMenuItem menuitem = new ContributedMenuItem();
                menuitem.Header = LabelUtil.PreserveAcceleratorCharacter(String.Format(FilesystemUIResources.ReplaceInFlowTarget_Menu, targetWorkspaceName));
                menuitem.MenuGroup = MenuGroup.NEW_ITEM;
                menuitem.Relevance = 7;
                // Unlike the workspace case, any number of components may be selected; only the
                // locality check disables the item.
                if (TreeItemsUtil.AreComponentsNotLocal(csyncs))
                {
                    menuitem.IsEnabled = false;
                }
                else
                {
                    var replaceInTargetComponentHandler = new ReplaceInFlowTargetComponentHandler(selection.ParentView, cwrappers);
                    menuitem.Command = replaceInTargetComponentHandler.Command;
                    menuitem.CommandBindings.Add(replaceInTargetComponentHandler.Binding);
                }
                // The automation ID is set on the component item only.
                System.Windows.Automation.AutomationProperties.SetAutomationId(menuitem, "RtcNetFS_ReplaceInFlowTargetMenu");
                menus.Add(menuitem);
            }
        }

    }
}
