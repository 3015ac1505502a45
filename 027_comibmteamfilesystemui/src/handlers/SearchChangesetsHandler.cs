/*
 * Handles a menu command that opens a change-set search dialog and, when the dialog is confirmed,
 * shows the matching change sets in the shared search view. The command is enabled only while the
 * provider reports Jazz SCM as active and the team repository client knows at least one
 * repository. Execution checks for repositories again before opening the dialog. The repository,
 * criteria and prefix name chosen in the dialog go into a ChangeSetSearchData, which is passed to
 * the search view's ShowResults after a change-set result page has been made active.
 */
namespace com.ibm.team.filesystem.ui.handlers {

    using System;
    using System.Windows;

    using com.ibm.team.filesystem.ui.searchdata;
    using com.ibm.team.filesystem.ui.searchui;

    using com.ibm.team.foundation.search.data;
    using com.ibm.team.foundation.search.handlers;
    using com.ibm.team.foundation.search.ui;
    using com.ibm.team.foundation.ui.wpf;

    using com.ibm.team.repository.common;
    using com.ibm.team.repository.client;

    using com.ibm.team.scm.common;
    using com.ibm.team.scm.service.rest;

    public class SearchChangesetsHandler : AbstractSearchHandler {
        public SearchChangesetsHandler(IJazzScmSearchProvider searchViewProvider)
            : base(searchViewProvider) {
        }

        /// <summary>
        /// Visible is set to true on every call, so the item always stays in the menu and is only
        /// greyed out when either check fails.
        /// </summary>
        public override void CmdCanExecute(object sender, EventArgs e) {
            Microsoft.VisualStudio.Shell.OleMenuCommand command = sender as Microsoft.VisualStudio.Shell.OleMenuCommand;
            if (command != null) {
                command.Visible = true;
                command.Enabled = IsScmActive() && ShouldExecute();
            }
        }

        private bool IsScmActive() {
            // searchViewProvider comes from the base class. If it does not implement
            // IJazzScmSearchProvider, the cast yields null and the command is disabled.
            IJazzScmSearchProvider jazzScm = this.searchViewProvider as IJazzScmSearchProvider;
            return (jazzScm != null && jazzScm.IsJazzScmActive());
        }

        private static bool ShouldExecute() {
            ITeamRepository[] repositories = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
            // A null array and an empty array both count as having no repository.
            return repositories != null && repositories.Length > 0;
        }

        public override void CmdExecute(object sender, EventArgs args) {
            if (ShouldExecute()) {
                ChangeSetSearchDialog setDialog = new ChangeSetSearchDialog(null);
                bool? result = WPFUtil.ShowModalDialog(setDialog);
                // The dialog result is a nullable bool. Only an explicit true runs the search;
                // false or null does nothing.
                if (result == true) {
                    DisplayResults(setDialog.SearchRepository, setDialog.SearchCriteria, setDialog.PrefixName);
                }
            }
        }

        private void DisplayResults(ITeamRepository repository, ParmsChangeSetSearchCriteria searchCriteria, string prefixName) {
            // Get the search view
            SearchView view = this.SearchView;
            // With no search view available, a confirmed search is dropped without any message.
            if (view != null) {
                // Create the change set search view and use this view as the result
                ChangeSetResultListView csView = new ChangeSetResultListView(view);
                // The page is made active before ShowResults is called, and the data carries that
                // same page's ID.
                view.SetActivePage(csView);

                // Now show the search results
                view.ShowResults(new ChangeSetSearchData(ChangeSetResultListView.ID, searchCriteria, repository, prefixName));
            }
        }
    }
}
