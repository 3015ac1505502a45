/*
 * Contributes a search-streams item to the search menu group for team area selections. With
 * exactly one team area selected, it binds SearchCommands.SearchStreams to a
 * SearchWorkspaceStreamInContextHandler for that team area; otherwise the item is shown disabled.
 */
namespace com.ibm.team.filesystem.ui.menucontributions
{
    using com.ibm.team.foundation.search.ui;
    using com.ibm.team.foundation.ui.registry;
    using com.ibm.team.foundation.core.wrappers;
    using System.Collections.Generic;
    using com.ibm.team.filesystem.ui.handlers;
	using com.ibm.team.filesystem.ui.resources;
	using com.ibm.team.filesystem.ui.searchdata;
	using com.ibm.team.process.common.wrapper;
	using com.ibm.team.scm.ui;
	
	using System
;
    public class SearchTeamAreaStreamsMenuContribution : MenuContribution
    {

        #region public methods

        private ISearchViewProvider searchViewProvider;
        public SearchTeamAreaStreamsMenuContribution(ISearchViewProvider searchViewProvider)
        {
            this.searchViewProvider = searchViewProvider;
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (!selection.AreAllOfType(typeof(TeamAreaWrapper)))
            {
                return;
            }
            ContributedMenuItem menuItem = new ContributedMenuItem();
			menuItem.Header = FilesystemUIResources.SearchStreams;
            menuItem.MenuGroup = MenuGroup.SEARCH;

            menuItem.Icon = SCMImageCollection.GetImage("stream_obj.gif");

            // This is higher than the relevance of 5 to 9 used by the accept, delete, promote and
            // reverse contributions.
            menuItem.Relevance = 100;
            if (selection.Count != 1)
            {
                menuItem.IsEnabled = false;
            }
            else
            {
                SearchWorkspaceStreamInContextHandler handler = new SearchWorkspaceStreamInContextHandler(selection.SelectedElements[0] as TeamAreaWrapper, searchViewProvider);

                // The command comes from SearchCommands rather than from the handler, so only the
                // handler's binding ties that shared command to this team area.
                menuItem.Command = SearchCommands.SearchStreams;
                menuItem.CommandBindings.Add(handler.Binding);
            }
            result.Add(menuItem);
    }

        #endregion
    }
}
