/*
 * Opens the workspace/stream search dialog pre-filled from a context item, then shows the results
 * in the search view. The constructor used decides both the command and the search: a team area
 * wrapper binds SearchStreams and runs SearchStreams, and a contributor wrapper binds
 * SearchWorkspaceStreams and runs SearchWorkspaces. Each path resolves the repository from the
 * wrapper's URL, shows the dialog modally, and on OK passes the dialog's choices to
 * DisplayResults. DisplayResults installs a WorkspaceStreamResultListView page and starts the
 * query.
 */
using System;
using System.Windows.Controls;
using system = System.Windows;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.client;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.filesystem.ui.searchui;
using com.ibm.team.process.common.wrapper;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.filesystem.ui.handlers
{
    class SearchWorkspaceStreamInContextHandler : CommandHandler
    {
        /// <summary>
        /// Stored as the base Wrapper so one field serves both constructors. PerformExecute
        /// recovers the concrete type.
        /// </summary>
        private readonly Wrapper wrapper;
        private readonly ISearchViewProvider searchViewProvider;

        /// <summary>
        /// No parent control is passed to the base class.
        /// </summary>
        public SearchWorkspaceStreamInContextHandler(TeamAreaWrapper wrapper, ISearchViewProvider searchViewProvider)
            : base(null, SearchCommands.SearchStreams)
        {
            this.wrapper = wrapper;
            this.searchViewProvider = searchViewProvider;
        }

        public SearchWorkspaceStreamInContextHandler(ContributorWrapper wrapper, ISearchViewProvider searchViewProvider)
            : base(null, SearchCommands.SearchWorkspaceStreams)
        {
            this.wrapper = wrapper;
            this.searchViewProvider = searchViewProvider;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.SearchStreams;
            }
        }
        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ErrorFetchingStreams;
            }
        }


        protected override void PerformExecute(object sender, system.Input.ExecutedRoutedEventArgs args)
        {
            // A wrapper that is neither a team area nor a contributor leaves execution with no
            // effect.
            if(wrapper is TeamAreaWrapper)
                SearchStreams(wrapper as TeamAreaWrapper);
            else if(wrapper is ContributorWrapper)
                SearchWorkspaces(wrapper as ContributorWrapper);
        }

        public void SearchStreams(TeamAreaWrapper teamAreaWrapper)
        {
            try
            {
                ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                WorkspaceStreamSearchDialog wsDialog = new WorkspaceStreamSearchDialog(null);
                // The team area's ItemId is passed in both id positions. The two flags are the
                // reverse of the pair that SearchWorkspaces passes.
                wsDialog.SetInitialInput(repository, teamAreaWrapper.ItemId, teamAreaWrapper.Name, teamAreaWrapper.ItemId,
                    OwnerType.TEAM_AREA, true, false);

                // ShowModalDialog returns a nullable bool, and only an explicit true starts a
                // search. Cancel or null does nothing.
                if (WPFUtil.ShowModalDialog(wsDialog) == true)
                {
                    // The dialog's properties are read after it closes, so the user's edits to the
                    // initial input are what get searched.
                    DisplayResults(wsDialog.SearchRepository, wsDialog.OwnedUser, wsDialog.OwnedUserName, wsDialog.NamePattern,
                        wsDialog.SearchWorkspaces, wsDialog.SearchStreams, wsDialog.MaxResults);
                }
            }
            catch (Exception e)
            {
                // Failures in repository lookup, the dialog or result setup are reported through
                // ExceptionHandler with the message as text.
                ExceptionHandler.Handle(ParentControl,
                    FilesystemUIResources.SearchStreams, e.Message, e);
            }
        }

        public void SearchWorkspaces(ContributorWrapper contributorWrapper)
        {
            try
            {
                ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                WorkspaceStreamSearchDialog wsDialog = new WorkspaceStreamSearchDialog(null);
                // For a contributor, the display name and user id fill the fields that the
                // team-area path fills from the team area.
                wsDialog.SetInitialInput(repository, contributorWrapper.ItemId, contributorWrapper.UserName, contributorWrapper.UserId,
                    OwnerType.CONTRIBUTOR, false, true);

                if (WPFUtil.ShowModalDialog(wsDialog) == true)
                {
                    DisplayResults(wsDialog.SearchRepository, wsDialog.OwnedUser, wsDialog.OwnedUserName, wsDialog.NamePattern,
                        wsDialog.SearchWorkspaces, wsDialog.SearchStreams, wsDialog.MaxResults);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(ParentControl,
                    FilesystemUIResources.SearchWorkspaceStreamCaption, e.Message, e);
            }
        }

        private void DisplayResults(ITeamRepository repository, String ownedUser, String ownedUserName, String namePattern,
            bool searchWorksapce, bool searchStream, int maxResults)
        {
            // If no search view is available, nothing is shown and no error is raised.
            SearchView view = this.searchViewProvider.GetSearchView();
            if (view != null)
            {
                WorkspaceStreamResultListView resultsView = new WorkspaceStreamResultListView(view);
                // The results page is made active before the search data is handed to the view.
                view.SetActivePage(resultsView);
                view.ShowResults(new WorkspaceStreamSearchData(WorkspaceStreamResultListView.ID, repository, ownedUser,
                        ownedUserName, namePattern, searchWorksapce, searchStream, maxResults));
            }
        }

        protected override bool EvaluateCanExecute(object sender, system.Input.CanExecuteRoutedEventArgs args)
        {
            // The command is enabled whenever a wrapper was supplied at construction.
            return (wrapper != null);
        }
    }
}
