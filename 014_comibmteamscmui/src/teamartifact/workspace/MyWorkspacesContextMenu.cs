/*
 * Builds and opens the context menu for the my workspaces node, following the same pattern as the
 * streams menu. The menu has a new repository workspace item, a plain separator and a refresh
 * workspace groups item. Each item passes the tree view as its command parameter and brings its
 * own command binding. The menu replaces any earlier one on the TreeViewItem in the tree view's
 * Tag, is opened at once, and the event is marked handled.
 */
using System.Windows.Controls;
using System.Windows.Automation;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.images;

namespace com.ibm.team.scm.ui.teamartifact.workspace
{
    class MyWorkspacesContextMenu
    {
        internal static void CreateMyWorkspacesContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView)
        {
            ContextMenu ctx = new ContextMenu();
            AutomationProperties.SetAutomationId(ctx, "RtcNetSCM_MyWorkspacesContextMenu");

            ContributedMenuItem newWS = new ContributedMenuItem();
            newWS.Command = SCMUILibraryCommands.NewRepositoryWorkspace;
            newWS.Header = ScmUIResources.NEW_REPOSITORY_WORKSPACE_MENU;
            newWS.CommandParameter = selectedTreeView;
            newWS.CommandBindings.Add(SCMUILibraryCommandHandlers.CreateNewWorkspaceCommandBinding());
            newWS.Icon = SCMImageCollection.GetImage("new_wrksp_pal16.gif");
            AutomationProperties.SetAutomationId(newWS, "RtcNetSCM_CreateNewWorkspaceMenu");
            ctx.Items.Add(newWS);

            // A plain WPF Separator with no menu group attached.
            Separator separator = new Separator();
            ctx.Items.Add(separator);

            // Unlike the other items here, this one is given no automation id.
            ContributedMenuItem refresh = new ContributedMenuItem();
            refresh.Command = SCMUILibraryCommands.RefreshWorkspaceGroups;
            refresh.CommandParameter = selectedTreeView;
            refresh.Header = ScmUIResources.REFRESH_MENU;
            refresh.CommandBindings.Add(SCMUILibraryCommandHandlers.CreateRefreshWorkspaceGroupsCommandBinding());
            refresh.Icon = SCMImageCollection.GetImage("refresh_co.gif");
            ctx.Items.Add(refresh);

            // Tag must hold a TreeViewItem. Another type throws InvalidCastException, and null
            // fails on the next line.
            TreeViewItem item = (TreeViewItem)selectedTreeView.Tag;
            item.ContextMenu = ctx;
            item.ContextMenu.IsOpen = true;
            item.ContextMenu.IsEnabled = true;

            // Marking the event handled keeps WPF from opening another context menu for this
            // request.
            e.Handled = true;
        }
    }
}
