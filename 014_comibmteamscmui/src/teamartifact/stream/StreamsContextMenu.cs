/*
 * Builds and opens the context menu for a streams tree node. The menu has a new stream item, a
 * group separator and a refresh item. Each item takes the tree view as its command parameter and
 * carries its own command binding, so the routed command is handled starting at that item. The
 * menu is attached to the TreeViewItem stored in the tree view's Tag and opened right away, and
 * the event is marked handled.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.images;

namespace com.ibm.team.scm.ui.teamartifact.stream
{
    class StreamsContextMenu
    {
        internal static void CreateStreamsContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView)
        {
            ContextMenu ctx = new ContextMenu();
            // Automation ids let UI Automation clients find the menu and its items by name.
            AutomationProperties.SetAutomationId(ctx, "RtcNetSCM_Stream(s)ContextMenu");

            ContributedMenuItem newStrem = new ContributedMenuItem();
            newStrem.Command = SCMUILibraryCommands.NewStream;
            newStrem.Header = ScmUIResources.NEW_STREAM_MENU;
            // The command receives the whole tree view, not the clicked node.
            newStrem.CommandParameter = selectedTreeView;
            newStrem.Icon = SCMImageCollection.GetImage("new_strm_pal16.gif");
            newStrem.CommandBindings.Add(SCMUILibraryCommandHandlers.CreateNewStreamCommandBinding());
            AutomationProperties.SetAutomationId(newStrem, "RtcNetSCM_newStreamMenu");
            ctx.Items.Add(newStrem);

            // The separator comes from ContextMenuHelper for a specific menu group, unlike the
            // plain Separator in the workspaces menu.
            ctx.Items.Add(ContextMenuHelper.CreateSeparator(MenuGroup.FS_Global_Repository_Group));

            ContributedMenuItem refreshStreams = new ContributedMenuItem();
            refreshStreams.Command = SCMUILibraryCommands.RefreshStreams;
            refreshStreams.CommandParameter = selectedTreeView;
            refreshStreams.Header = ScmUIResources.REFRESH_MENU;
            refreshStreams.CommandBindings.Add(SCMUILibraryCommandHandlers.CreateRefreshStreamsCommandBinding());
            refreshStreams.Icon = SCMImageCollection.GetImage("refresh_co.gif");
            AutomationProperties.SetAutomationId(refreshStreams, "RtcNetSCM_refreshStreamsMenu");
            ctx.Items.Add(refreshStreams);

            // Tag must hold a TreeViewItem. Another type throws InvalidCastException, and null
            // fails on the next line.
            TreeViewItem item = (TreeViewItem)selectedTreeView.Tag;
            // A new menu replaces any earlier one on the item each time this runs.
            item.ContextMenu = ctx;
            item.ContextMenu.IsOpen = true;
            item.ContextMenu.IsEnabled = true;

            // Marking the event handled stops WPF from opening another context menu for the same
            // request.
            e.Handled = true;
        }
    }
}
