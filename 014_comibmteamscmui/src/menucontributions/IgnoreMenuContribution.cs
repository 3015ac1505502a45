/*
 * Builds two context-menu entries, Ignore and Add to ignore, for a selection of resource wrappers.
 * CreateMenuItems narrows the selection to eligible resources and, along the way, sets two flags
 * that decide whether both items are disabled or bound to IgnoreHandler instances. Both items
 * share the same filtered list and the same enabled state. Nothing is added to the result when no
 * resource survives the filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.util;
using System.Windows.Input;
using com.ibm.team.scm.ui.handlers;
using System.Windows.Automation;
using com.ibm.team.foundation.core.io;
using com.ibm.team.filesystem.client;

namespace com.ibm.team.scm.ui.menucontributions
{
    public class IgnoreMenuContribution : MenuContribution
    {
        public IgnoreMenuContribution() { }

        /// <summary>
        /// Returns early, adding nothing, when the selection is empty or holds any element that is
        /// not a ResourceWrapper, so the cast in the loop below cannot fail.
        /// </summary>
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection.SelectedElements.Length == 0) 
            {
                return;
            }
            if(!selection.AreAllOfType(typeof(ResourceWrapper)))
            {
                return;
            }
            List<ResourceWrapper> resources = new List<ResourceWrapper>(selection.SelectedElements.Length);
            bool shouldDisable = false;
            bool shouldDisableForMultiple = false;
            // The reference workspace comes from the first selected element, even if the loop
            // later drops that element; any kept resource from a different workspace disables both
            // items.
            String workspaceId = (selection.SelectedElements[0] as ResourceWrapper).WorkspaceId;
            foreach (ResourceWrapper resource in selection.SelectedElements)
            {
                // A resource is kept only if it is shown in the sandbox explorer view or its
                // context is CHANGE_LOCAL or Unresolved; all others are silently dropped.
                if (resource.ViewHint != com.ibm.team.foundation.core.wrappers.WrapperViewContext.SANDBOX_EXPLORER 
                    && (resource.ContextHint != com.ibm.team.foundation.core.wrappers.WrapperContext.CHANGE_LOCAL 
                        && resource.ContextHint != com.ibm.team.foundation.core.wrappers.WrapperContext.Unresolved))
                {
                    continue;
                }

                // Resources are dropped if their relative path yields no directory part, if that
                // directory cannot be turned into a resilient path, or if SyncCache already
                // reports them as ignored.
                var dirPath = ResilientPath.GetDirectoryName(resource.RelativePath);
                if(String.IsNullOrEmpty(dirPath))
                {
                    continue;
                }
                dirPath = ResilientPath.GetResilientPath(dirPath);
                if (String.IsNullOrEmpty(dirPath))
                {
                    continue;
                }
                if (SyncCache.Instance.IsIgnored(resource.RelativePath))
                {
                    continue;
                }
                // A resource whose component is described by a ComponentSyncDTO that is not loaded
                // still goes into the list, but it disables both items.
                if ((resource.ComponentWrapper.DescribingDTO != null) &&
                    (resource.ComponentWrapper.DescribingDTO is com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO) &&
                    !(resource.ComponentWrapper.DescribingDTO as com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO).Loaded)
                {
                    shouldDisable = true;
                }
                if (!workspaceId.Equals(resource.WorkspaceId))
                {
                    shouldDisableForMultiple = true;
                }
                resources.Add(resource);
            }
            if (resources.Count == 0)
            {
                return;
            }
            ContributedMenuItem menuItem = new ContributedMenuItem();
            menuItem.Header = ResourceUtil.IgnoreCommand_Menu;
            menuItem.MenuGroup = MenuGroup.PART_CONTENT;
            menuItem.Relevance = Relevance.VERY_HIGH;

            ContributedMenuItem addToIgnoreMenuItem = new ContributedMenuItem();
            addToIgnoreMenuItem.Header = ResourceUtil.AddToIgnoreCommandStr;
            addToIgnoreMenuItem.MenuGroup = MenuGroup.PART_CONTENT;
            addToIgnoreMenuItem.Relevance = Relevance.HIGH;

            
            // Disabled items get no command or binding, so they appear in the menu but do nothing.
            if (shouldDisableForMultiple || shouldDisable)
            {
                menuItem.IsEnabled = false;
                addToIgnoreMenuItem.IsEnabled = false;
            }
            else
            {
                // Both handlers receive only the FileItemWrapper members of the list, so other
                // ResourceWrapper kinds can make the menu appear but are not passed on. The two
                // handlers differ only in the boolean flag and the command they are bound to.
                IgnoreHandler ignoreHandler = new IgnoreHandler(selection.ParentView, resources.OfType<FileItemWrapper>().ToList(), false);
                CommandBinding ignoreCmd = new CommandBinding(ScmUICommands.Ignore, ignoreHandler.CmdExecuted, ignoreHandler.CmdCanExecute);
                menuItem.Command = ScmUICommands.Ignore;
                menuItem.CommandBindings.Add(ignoreCmd);

                IgnoreHandler addToIgnoreHandler = new IgnoreHandler(selection.ParentView, resources.OfType<FileItemWrapper>().ToList(), true);
                CommandBinding addToIgnoreCmd = new CommandBinding(ScmUICommands.AddToIgnore, addToIgnoreHandler.CmdExecuted, addToIgnoreHandler.CmdCanExecute);
                addToIgnoreMenuItem.Command = ScmUICommands.AddToIgnore;
                addToIgnoreMenuItem.CommandBindings.Add(addToIgnoreCmd);
            }

            // Fixed automation IDs let UI automation find each item.
            AutomationProperties.SetAutomationId(menuItem, "RtcNetSCM_IgnoreMenu");
            AutomationProperties.SetAutomationId(addToIgnoreMenuItem, "RtcNetSCM_AddToIgnoreMenu");

            result.Add(menuItem);
            result.Add(addToIgnoreMenuItem);
        }
    }
}
