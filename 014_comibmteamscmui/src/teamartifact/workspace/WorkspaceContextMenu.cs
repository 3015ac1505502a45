/*
 * Builds the context menu for local workspaces shown in a custom tree view.
 * ExportWorkspaceContextMenu opens a new ContextMenu and wraps each selected tree item's workspace
 * working copy in a WorkspaceWrapper tagged with the explorer tree view hint. It then passes those
 * wrappers as a Selection to ContextMenuHelper, which fills the menu. CreateMenuItems accepts only
 * a CustomTreeView selection of non-stream workspace wrappers with that hint. It then lets
 * CreateWorksapceContextMenu add New Component, New Stream, Delete, Refresh and Rename for a
 * single workspace, or Refresh alone for several.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;


using ScmCommon = com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.scm.ui.commands;

namespace com.ibm.team.scm.ui.teamartifact.workspace
{
    using ScmUICommands = com.ibm.team.scm.ui.commands.SCMUILibraryCommands;
    using ScmUICommandHandlers = com.ibm.team.scm.ui.commands.SCMUILibraryCommandHandlers;

    public class WorkspaceContextMenu : com.ibm.team.foundation.ui.registry.MenuContribution
    {
        /// <summary>
        /// This static method is out of the class framework. It will create MenuItems with CommandBindings for every Workspace context menu.
        /// Do NOT use the MenuContribution Framework as this has HAD bad impacts with other context menus.
        /// </summary>
        /// <param name="e">This is the parameter from the Customized TreeView you want to have a context menu</param>
        /// <param name="selectedTreeView">This is the customized TreeView you want to have a context menu</param>
        internal static void ExportWorkspaceContextMenu(ContextMenuEventArgs e, foundation.ui.CustomTreeView selectedTreeView)
        {
            // A fresh menu is built on each call, so items from an earlier opening never carry
            // over.
            ContextMenu tempContextMenu = new ContextMenu();
            AutomationProperties.SetAutomationId(tempContextMenu, "RtcNetSCM_ContextMenuID");
            // The menu is opened and enabled before any items are added, and
            // ContributeItemsToContextMenu fills it afterwards.
            tempContextMenu.IsOpen = true;
            tempContextMenu.IsEnabled = true;

            List<object> selectedItems = selectedTreeView.GetSelectedItems();
            List<common.wrappers.WorkspaceWrapper> wrappers = new List<common.wrappers.WorkspaceWrapper>();

            // Selected objects that are not ScmTreeItem instances are skipped, so a mixed
            // selection yields wrappers only for the ScmTreeItem entries.
            foreach (object item in selectedItems)
            {
                ScmTreeItem scmTreeItem = item as ScmTreeItem;
                if (scmTreeItem != null)
                {
                    ScmCommon.WorkspaceWorkingCopy wc = scmTreeItem.Handle as ScmCommon.WorkspaceWorkingCopy;
                    // The repository URI comes from the working copy's parent connection, and the
                    // item id, name, DTO and Stream value come from its DTO.
                    common.wrappers.WorkspaceWrapper wrapper = new common.wrappers.WorkspaceWrapper(wc.Parent.ConnectionInfo.RepositoryURI, wc.DTO.ItemId, wc.DTO.Name, wc.DTO, null, wc.DTO.Stream);
                    // AllAreTanWorkspaceObjects checks for this hint, so wrappers built here can
                    // pass the filter in CreateMenuItems as long as they are not streams.
                    wrapper.ViewHint = com.ibm.team.foundation.core.wrappers.WrapperViewContext.EXPLORER_TREE_VIEW;
                    wrappers.Add(wrapper);
                }
            }

            com.ibm.team.foundation.ui.registry.ContextMenuHelper.ContributeItemsToContextMenu(com.ibm.team.foundation.ui.registry.Selection.Create(selectedTreeView, wrappers), tempContextMenu);
            // Marking the event handled stops WPF from opening the tree view's own context menu on
            // top of this one.
            e.Handled = true;
        }

        /// <summary>
        /// Items are added only when the parent view is a CustomTreeView, every selected element is
        /// a WorkspaceWrapper and all of them are local workspaces. The as-cast to a
        /// WorkspaceWrapper array yields null unless SelectedElements is itself such an array.
        /// AllAreTanWorkspaceObjects returns false for null, so in that case no items are added.
        /// </summary>
        public override void CreateMenuItems(com.ibm.team.foundation.ui.registry.Selection selection, ICollection<com.ibm.team.foundation.ui.registry.ContributedMenuItem> result)
        {
            // Provide workspace specific menu entries
            if (selection.ParentView is foundation.ui.CustomTreeView && selection.AreAllOfType(typeof(common.wrappers.WorkspaceWrapper))
                && AllAreTanWorkspaceObjects(selection.SelectedElements as common.wrappers.WorkspaceWrapper[]))
            {
            	CreateWorksapceContextMenu(selection.ParentView as foundation.ui.CustomTreeView, selection.SelectedElements as common.wrappers.WorkspaceWrapper[], result);
            }
        }

        /// <summary>
        /// check the view hint and get if all workspaces are local workspaces
        /// </summary>
        private static bool AllAreTanWorkspaceObjects(ICollection<common.wrappers.WorkspaceWrapper> wrappers)
        {
            // A null or empty collection counts as not all local workspaces.
            if (wrappers == null || wrappers.Count == 0)
                return false;

            bool isTanWorkspaces = true;
            foreach (var wrapper in wrappers)
            {
                // The &= keeps the result false once any wrapper is a stream or carries another
                // view hint; for example, two workspaces and one stream give false.
                isTanWorkspaces &= !wrapper.IsStream && wrapper.ViewHint.Equals(com.ibm.team.foundation.core.wrappers.WrapperViewContext.EXPLORER_TREE_VIEW);
            }
            return isTanWorkspaces;
        }

        private static void CreateWorksapceContextMenu(foundation.ui.CustomTreeView selectedTreeView, ICollection<common.wrappers.WorkspaceWrapper> wrappers, ICollection<com.ibm.team.foundation.ui.registry.ContributedMenuItem> result)
        {
            // An empty collection adds nothing, not even Refresh.
            if (wrappers.Count == 0)
                return;

            bool singleSelect = wrappers.Count == 1 ? true : false;

            // New Component, New Stream and Delete are offered for exactly one workspace; with two
            // or more selected, only Refresh is added.
            if (singleSelect)
            {
                // create menuitem for creating compoent
                com.ibm.team.foundation.ui.registry.ContributedMenuItem newCompontentMenuItem = new com.ibm.team.foundation.ui.registry.ContributedMenuItem();
                newCompontentMenuItem.Command = ScmUICommands.NewComponent;
                // Every item passes the tree view as its command parameter, so each command
                // receives the view the menu was opened from.
                newCompontentMenuItem.CommandParameter = selectedTreeView;
                newCompontentMenuItem.Header = ScmUIResources.NEW_COMPONENT_MENU;
                newCompontentMenuItem.Icon = SCMImageCollection.GetImage("create_compont.gif");
                newCompontentMenuItem.SnapsToDevicePixels = true;
                newCompontentMenuItem.MenuGroup = com.ibm.team.foundation.ui.registry.MenuGroup.Default;
                newCompontentMenuItem.Relevance = 100;
                newCompontentMenuItem.CommandBindings.Add(ScmUICommandHandlers.CreateNewComponentCommandBinding());
                AutomationProperties.SetAutomationId(newCompontentMenuItem, "RtcNetSCM_CreateNewComponentMenu");
                result.Add(newCompontentMenuItem);

                // create menuitem for creating stream
                com.ibm.team.foundation.ui.registry.ContributedMenuItem newStreamMenuItem = new com.ibm.team.foundation.ui.registry.ContributedMenuItem();
                newStreamMenuItem.Command = ScmUICommands.NewStream;
                newStreamMenuItem.CommandParameter = selectedTreeView;
                newStreamMenuItem.Header = ScmUIResources.NEW_STREAM_MENU;
                newStreamMenuItem.CommandBindings.Add(ScmUICommandHandlers.CreateNewStreamCommandBinding());
                newStreamMenuItem.Icon = SCMImageCollection.GetImage("new_strm_pal16.gif");
                newStreamMenuItem.MenuGroup = com.ibm.team.foundation.ui.registry.MenuGroup.Default;
                newStreamMenuItem.Relevance = 101;
                AutomationProperties.SetAutomationId(newStreamMenuItem, "RtcNetSCM_CreateNewStreamMenu");
                result.Add(newStreamMenuItem);

                com.ibm.team.foundation.ui.registry.ContributedMenuItem deleteMenuItem = new com.ibm.team.foundation.ui.registry.ContributedMenuItem();
                deleteMenuItem.Command = ScmUICommands.DeleteWorkspace;
                deleteMenuItem.CommandParameter = selectedTreeView;
                deleteMenuItem.Header = ScmUIResources.DELETE_MENU;
                // Delete and Rename build their bindings with the tree view, while the component,
                // stream and refresh bindings are created without an argument.
                deleteMenuItem.CommandBindings.Add(ScmUICommandHandlers.CreateDeleteWorkspaceCommandBinding(selectedTreeView));
                deleteMenuItem.Icon = SCMImageCollection.GetImage("delete_edit.gif");
                deleteMenuItem.MenuGroup = com.ibm.team.foundation.ui.registry.MenuGroup.Delete;
                deleteMenuItem.Relevance = 90;
                AutomationProperties.SetAutomationId(deleteMenuItem, "RtcNetSCM_DeleteWorkspaceMenu");
                result.Add(deleteMenuItem);
            }

            // refresh workspace menu
            com.ibm.team.foundation.ui.registry.ContributedMenuItem refreshMenuItem = new com.ibm.team.foundation.ui.registry.ContributedMenuItem();
            refreshMenuItem.Command = ScmUICommands.RefreshWorkspace;
            refreshMenuItem.CommandParameter = selectedTreeView;
            refreshMenuItem.Header = ScmUIResources.REFRESH_MENU;
            refreshMenuItem.CommandBindings.Add(ScmUICommandHandlers.CreateRefreshWorkspaceCommandBinding());
            refreshMenuItem.Icon = SCMImageCollection.GetImage("refresh_co.gif");
            refreshMenuItem.MenuGroup = com.ibm.team.foundation.ui.registry.MenuGroup.Manage;
            refreshMenuItem.Relevance = 100;
            AutomationProperties.SetAutomationId(refreshMenuItem, "RtcNetSCM_RefreshWorkspaceMenu");
            result.Add(refreshMenuItem);

            // Rename applies to one workspace only, so it joins the single-selection items but
            // comes after Refresh in the result.
            if (singleSelect)
            {
                com.ibm.team.foundation.ui.registry.ContributedMenuItem renameMenuItem = new com.ibm.team.foundation.ui.registry.ContributedMenuItem();
                renameMenuItem.Command = ScmUICommands.RenameWorkspace;
                renameMenuItem.Header = ScmUIResources.RENAME_MENU;
                renameMenuItem.CommandParameter = selectedTreeView;
                renameMenuItem.CommandBindings.Add(ScmUICommandHandlers.CreateRenameWorkspaceCommandBinding(selectedTreeView));
                renameMenuItem.MenuGroup = com.ibm.team.foundation.ui.registry.MenuGroup.Rename;
                renameMenuItem.Relevance = 100;
                AutomationProperties.SetAutomationId(renameMenuItem, "RtcNetSCM_RenameWorkspaceMenu");
                result.Add(renameMenuItem);
            }
           
        }
    }
}
