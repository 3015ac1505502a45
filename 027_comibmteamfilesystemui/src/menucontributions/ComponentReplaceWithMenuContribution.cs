/*
 * Builds the "Replace With" submenu for components selected in the pending-changes or
 * outgoing-changes view. If any selected element is not a ComponentWrapper, has neither a
 * workspace nor a describing DTO, or comes from another view, no menu is added at all. The
 * Baseline and Another-workspace items are enabled only for exactly one component. A
 * Latest-from-flow-target item is added only when every component comes from pending changes and
 * at least one of them carries a ComponentSyncDTO. TreeItemsUtil checks on those DTOs can then
 * disable items: non-local components disable all three, and private or added/removed components
 * disable Latest.
 */
namespace com.ibm.team.filesystem.ui.menucontributions {

    using System;
    using System.Collections.Generic;
    using System.Windows.Automation;
    using System.Windows.Controls;

    using com.ibm.team.filesystem.client;
    using com.ibm.team.filesystem.rest.client.sync;
    using com.ibm.team.filesystem.ui.handlers;
    using com.ibm.team.filesystem.ui.resources;

    using com.ibm.team.foundation.core.wrappers;
    using com.ibm.team.foundation.ui.labels;
    using com.ibm.team.foundation.ui.handlers;
    using com.ibm.team.foundation.ui.registry;

    using com.ibm.team.scm.common.wrappers;

    public class ComponentReplaceWithMenuContribution : MenuContribution {

        public ComponentReplaceWithMenuContribution() {
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result) {
            // A mixed selection produces no menu, not a partial one.
            if (!selection.AreAllOfType(typeof(ComponentWrapper))) {
                return;
            }
            List<ComponentWrapper> selectedComponents = new List<ComponentWrapper>(selection.SelectedElements.Length);
            // Stays true only if every selected component has the PENDING_CHANGES hint; a single
            // outgoing component clears it, and that hides the Latest item.
            bool atLeastOneCollapsedComponent = true;
            foreach (ComponentWrapper component in selection.SelectedElements) {
                // One unusable element cancels the whole menu, not just that entry.
                if ((component.WorkspaceWrapper == null) && (component.DescribingDTO == null)) {
                    return;
                } else if ((component.ViewHint != WrapperViewContext.PENDING_CHANGES) && (component.ViewHint != WrapperViewContext.OUTGOING_CHANGES)) {
                    // return if component is in incoming or conflicts
                    return;
                }
                // At this point the hint is either pending or outgoing, so this test catches
                // outgoing components.
                if (component.ViewHint != WrapperViewContext.PENDING_CHANGES) {
                    atLeastOneCollapsedComponent = false;
                }
                selectedComponents.Add(component);
            }
            // Reached only for an empty selection, because any rejected element has already
            // returned.
            if (selectedComponents.Count == 0) {
                return;
            }
            WrapperViewContext? viewContext = selectedComponents[0].ViewHint;
            // The mode comes only from the first component. For example, [outgoing, pending]
            // returns here with no menu. [pending, outgoing] goes on with the flag cleared, so it
            // gets Baseline and Another, both disabled, and no Latest item.
            if ((viewContext == WrapperViewContext.OUTGOING_CHANGES) && (selectedComponents.Count > 1)) {
                return;
            }
            ContributedMenuItem submenu = new ContributedMenuItem();
            submenu.Header = FilesystemUIResources.ReplaceWith_Menu;
            submenu.MenuGroup = MenuGroup.BEFORE_REMOVE;
            submenu.Relevance = 8;
            submenu.IsEnabled = true;
            // These fixed automation IDs let UI automation find the submenu and each of its items.
            AutomationProperties.SetAutomationId(submenu, "RtcNetFS_ComponentReplaceWithMenu");
            // ensures that the copy file area exists
            SyncCache.Instance.GetCopyFileArea();

            // Create submenu items:
            {
                // Baseline
                MenuItem menuItem = new MenuItem();
                menuItem.Header = FilesystemUIResources.Baseline_Menu;
                // Baseline replacement targets a single component. With several pending components
                // the item is shown but disabled.
                if (selectedComponents.Count != 1) {
                    menuItem.IsEnabled = false;
                } else {
                    // The handler holds the parent view and the component and supplies both the
                    // command and the binding it needs.
                    ReplaceComponentBaselineHandler handler = new ReplaceComponentBaselineHandler(selection.ParentView, selectedComponents[0]);
                    menuItem.Command = handler.Command;
                    menuItem.CommandBindings.Add(handler.Binding);
                }
                AutomationProperties.SetAutomationId(menuItem, "RtcNetFS_ComponentReplaceWithBaselineMenu");
                submenu.Items.Add(menuItem);
                
                // Another's Workspace 
                MenuItem anotherMenuItem = new MenuItem();
                anotherMenuItem.Header = FilesystemUIResources.ComponentFromAnotherWorkspaceStream_Menu;
                if (selectedComponents.Count != 1) {
                    anotherMenuItem.IsEnabled = false;
                } else {
                    ReplaceComponentAnotherHandler handler = new ReplaceComponentAnotherHandler(selection.ParentView, selectedComponents[0]);
                    anotherMenuItem.Command = handler.Command;
                    anotherMenuItem.CommandBindings.Add(handler.Binding);
                }
                AutomationProperties.SetAutomationId(anotherMenuItem, "RtcNetFS_ComponentReplaceWithWorkspaceMenu");
                submenu.Items.Add(anotherMenuItem);


                // Stream
                if (atLeastOneCollapsedComponent) {
                    MenuItem latestMenuItem = new MenuItem();
                    List<ComponentSyncDTO> componentsWithDescribingDTO = new List<ComponentSyncDTO>(selectedComponents.Count);
                    foreach (ComponentWrapper component in selectedComponents) {
                        // Only ComponentSyncDTO describing DTOs are gathered. The handler below
                        // still receives the full selectedComponents list, including components
                        // without one.
                        if ((component.DescribingDTO != null && component.DescribingDTO is ComponentSyncDTO)) {
                            componentsWithDescribingDTO.Add(component.DescribingDTO as ComponentSyncDTO);
                        }
                    }
                    // With no sync DTOs the Latest item is never added to the submenu.
                    if (componentsWithDescribingDTO.Count != 0) {
                        ReplaceComponentLatestHandler handler = new ReplaceComponentLatestHandler(selection.ParentView, selectedComponents);
                        // Exactly one DTO gives a label naming its target workspace, with
                        // accelerator characters preserved and a null name turned into empty text.
                        // Two or more DTOs fall back to the generic FlowTarget text.
                        string latest = componentsWithDescribingDTO.Count == 1 ? LabelUtil.PreserveAcceleratorCharacter(componentsWithDescribingDTO[0].TargetWorkspaceName ?? string.Empty) : FilesystemUIResources.FlowTarget;
                        latestMenuItem.Header = FilesystemUIResources.LatestFromFlowTarget_Menu + latest;
                        latestMenuItem.Command = handler.Command;
                        latestMenuItem.CommandBindings.Add(handler.Binding);
                        AutomationProperties.SetAutomationId(latestMenuItem, "RtcNetFS_ComponentReplaceWithLatestMenu");
                        submenu.Items.Add(latestMenuItem);
                    }
                    // Non-local components disable Baseline and Another as well as Latest, even
                    // though those two were configured above.
                    if (TreeItemsUtil.AreComponentsNotLocal(componentsWithDescribingDTO)) {
                        menuItem.IsEnabled = false;
                        anotherMenuItem.IsEnabled = false;
                        latestMenuItem.IsEnabled = false;
                    }
                    // These two checks are chained with &&, so once Latest is disabled it stays
                    // disabled.
                    latestMenuItem.IsEnabled = latestMenuItem.IsEnabled && !TreeItemsUtil.AreComponentsPrivate(componentsWithDescribingDTO);
                    latestMenuItem.IsEnabled = latestMenuItem.IsEnabled && !TreeItemsUtil.AreComponentsAddedRemoved(componentsWithDescribingDTO);
                }
            }
            // The submenu is added even when all of its items are disabled.
            result.Add(submenu);
        }

    }
}
