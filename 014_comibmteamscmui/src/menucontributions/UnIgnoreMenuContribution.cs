/*
 * Adds an un-ignore menu item only when every selected element is a workspace resource with a
 * local or unresolved change, has a parent folder in its relative path, and is ignored according
 * to SyncCache. If any element fails these tests, no item is added at all. The item is added but
 * disabled when the selection spans several workspaces or touches a component whose sync DTO is
 * not loaded. Otherwise its command is bound to an UnIgnoreHandler for the collected files.
 */
using System;
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Input;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.handlers;

using ScmUIResources = com.ibm.team.scm.ui.resources.ScmUIResources;

namespace com.ibm.team.scm.ui.menucontributions
{

    public class UnIgnoreMenuContribution : MenuContribution
    {
        public UnIgnoreMenuContribution() : base()
        {
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection.SelectedElements.Length == 0) {
                return;
            }

            if (!selection.AreAllOfType(typeof(ResourceWrapper))) {
                return;
            }

            List<ResourceWrapper> files = new List<ResourceWrapper>(selection.SelectedElements.Length);
            bool emergentPending = false;
            bool crossWorkspace = false;
            // The first element's workspace is the reference: any element with a different
            // workspace ID marks the selection as cross-workspace.
            String workspaceId = (selection.SelectedElements[0] as ResourceWrapper).WorkspaceId;
            foreach (ResourceWrapper wrapper in selection.SelectedElements)
            {
                if (!(wrapper.ViewHint == WrapperViewContext.WORKSPACE && (wrapper.ContextHint == WrapperContext.LOCAL_CHANGE || wrapper.ContextHint == WrapperContext.UNRESOLVED)))
                {
                    return;
                }

                // A relative path whose parent directory comes back null or empty, either before
                // or after GetResilientPath converts it, ends the method without an item.
                String parent = ResilientPath.GetDirectoryName(wrapper.RelativePath);
                if (string.IsNullOrEmpty(parent))
                {
                    return;
                }

                parent = ResilientPath.GetResilientPath(parent);
                if (string.IsNullOrEmpty(parent))
                {
                    return;
                }

                if (!SyncCache.Instance.IsIgnored(wrapper.RelativePath))
                {
                    return;
                }

                // A component whose describing DTO is a ComponentSyncDTO that is not loaded leaves
                // the item present but disabled.
                if (wrapper.ComponentWrapper.DescribingDTO != null &&
                    wrapper.ComponentWrapper.DescribingDTO is
                    com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO &&
                    !(wrapper.ComponentWrapper.DescribingDTO as
                      com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO).Loaded)
                {
                    emergentPending = true;
                }

                if (!workspaceId.Equals(wrapper.WorkspaceId)) {
                    crossWorkspace = true;
                }

                files.Add(wrapper);
            }

            if (files.Count == 0) {
                return;
            }

            ContributedMenuItem unignoreMenu = new ContributedMenuItem();
            unignoreMenu.Header = ResourceUtil.RemoveFromIgnoreCommandStr;
            unignoreMenu.MenuGroup = MenuGroup.MENU_GROUP_4;
            unignoreMenu.Relevance = 9;
            if (crossWorkspace || emergentPending) {
                unignoreMenu.IsEnabled = false;
            } else {
                // The handler gets the collected files and the selection's parent view. The
                // binding is added to this menu item's own command bindings, so it serves only
                // this item.
                UnIgnoreHandler unignoreExecutor = new UnIgnoreHandler(selection.ParentView, files);
                CommandBinding unignoreCmdBinding = new CommandBinding(ScmUICommands.RemoveFromIgnore,
                                                                         unignoreExecutor.CmdExecuted,
                                                                         unignoreExecutor.CmdCanExecute);

                unignoreMenu.Command = ScmUICommands.RemoveFromIgnore;
                unignoreMenu.CommandBindings.Add(unignoreCmdBinding);
            }

            AutomationProperties.SetAutomationId(unignoreMenu, "RtcNetSCM_UnIgnoreMenu");
            result.Add(unignoreMenu);
        }
    }
}
