/*
 * Adds a Show Snapshots entry to the context menu of workspace elements. CreateMenuItem returns
 * null for any other element. For a WorkspaceWrapper it builds a ShowSnapshotsHandler for that
 * workspace and the search view provider, then wires the handler's command and binding into the
 * item, along with an icon and an automation id.
 */
using System.Windows.Automation;
using System.Windows.Controls;

using com.ibm.team.foundation.search.ui;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui;

namespace com.ibm.team.filesystem.ui.menucontributions
{

    public class ShowSnapshotsMenuContribution : MenuContribution
    {

        /// <summary>
        /// Passed unchanged to each handler that is created.
        /// </summary>
        private ISearchViewProvider searchViewProvider;

        public ShowSnapshotsMenuContribution(ISearchViewProvider searchViewProvider)
        {
            this.searchViewProvider = searchViewProvider;
        }

        public override ContributedMenuItem CreateMenuItem(object element)
        {
            WorkspaceWrapper wsWrapper = element as WorkspaceWrapper;
            if (wsWrapper == null)
            {
                return null;
            }

            ShowSnapshotsHandler command = new ShowSnapshotsHandler(wsWrapper, searchViewProvider);

            ContributedMenuItem menuItem = new ContributedMenuItem();
            menuItem.Command = command.Command;
            menuItem.Header = FilesystemUIResources.ShowSnapshots_Menu;
            // Adding the binding connects the menu command to the handler created for this one
            // element.
            menuItem.CommandBindings.Add(command.Binding);
            menuItem.MenuGroup = MenuGroup.NETWORK;
            menuItem.Relevance = 8;
            menuItem.Icon = SCMImageCollection.GetImage("snapshot_obj.gif");
            AutomationProperties.SetAutomationId(menuItem, "RtcNetFS_ShowSnapshotsMenu");

            return menuItem;
        }
    }
}
