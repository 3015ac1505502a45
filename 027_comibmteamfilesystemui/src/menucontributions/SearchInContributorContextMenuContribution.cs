/*
 * Adds a navigate-group menu item for searching workspaces and streams when every selected element
 * is a ContributorWrapper. For a single selection, a SearchWorkspaceStreamInContextHandler built
 * from that contributor and the shared search view provider supplies the command binding. With
 * more than one contributor selected, the item is shown but disabled.
 */
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.common.wrapper;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;

namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class SearchInContributorContextMenuContribution : MenuContribution
    {

        private ISearchViewProvider searchViewProvider;

        public SearchInContributorContextMenuContribution(ISearchViewProvider searchViewProvider)
        {
            this.searchViewProvider = searchViewProvider;
        }
        
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            // A mixed or non-contributor selection adds no item at all, not even a disabled one.
            if (!selection.AreAllOfType(typeof(ContributorWrapper)))
            {
                return;
            }

            ContributedMenuItem item = new ContributedMenuItem();
            item.Header = FilesystemUIResources.SearchWorkspace_Menu;
            item.MenuGroup = MenuGroup.MENU_NAVIGATE_GROUP;
            item.Icon = SCMImageCollection.GetImage("workspace_obj.gif");
            item.Relevance = 100;

            // Several contributors give no single owner to search for, so the item stays visible
            // but inert.
            if (selection.Count != 1)
            {
                item.IsEnabled = false;
            }
            else
            {
                SearchWorkspaceStreamInContextHandler searchWorkspaceHandler = new SearchWorkspaceStreamInContextHandler(selection.SelectedElements[0] as ContributorWrapper, this.searchViewProvider);
                item.Command = SearchCommands.SearchWorkspaceStreams;
                // The handler's binding connects the SearchWorkspaceStreams command to the chosen
                // contributor.
                item.CommandBindings.Add(searchWorkspaceHandler.Binding);
            }
            result.Add(item);
        }
    }
}
