/*
 * Handles the menu command that searches workspaces and streams. CmdCanExecute keeps the command
 * visible. It enables the command only when the search provider reports Jazz SCM as active and at
 * least one repository is known. CmdExecute re-checks the repository count, then shows the search
 * dialog modally. On OK it opens a new result page in the search view and passes it the criteria
 * the dialog collected.
 */
using com.ibm.team.filesystem.ui.searchui;
using com.ibm.team.foundation.search.handlers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class SearchWorkspaceStreamHandler : AbstractSearchHandler
    {
        public SearchWorkspaceStreamHandler(IJazzScmSearchProvider searchViewProvider)
            : base(searchViewProvider)
        {
        }

        #region can execute 

        public override void CmdCanExecute(object sender, System.EventArgs e)
        {
            OleMenuCommand mc = sender as OleMenuCommand;
            if (mc != null)
            {
                // The command stays visible at all times; only its enabled state changes with the
                // checks.
                mc.Visible = true;
                mc.Enabled = IsScmActive() && ShouldExecute();
            }
        }

        private bool IsScmActive()
        {
            // The inherited provider is cast back to the SCM-specific interface. Any other
            // provider type counts as inactive.
            var prov = searchViewProvider as IJazzScmSearchProvider;
            return prov != null && prov.IsJazzScmActive();
        }

        static private bool ShouldExecute()
        {
            // it just requires that there is at least one repo in system
            var repos = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
            // A null or empty repository array disables the command.
            return repos != null && repos.Length > 0;
        }

        #endregion

        public override void CmdExecute(object sender, System.EventArgs args)
        {
            // Checked again because repositories can change between the enablement query and the
            // click.
            if (ShouldExecute())
            {
                var searchDialog = new WorkspaceStreamSearchDialog( null );
                var success = WPFUtil.ShowModalDialog(searchDialog);
                // ShowModalDialog returns a nullable bool, and only an explicit true means OK.
                // Null or false means the dialog was cancelled.
                if ( success != null && success == true)
                {
                    DisplayResults(searchDialog.SearchRepository, searchDialog.OwnedUser, searchDialog.OwnedUserName,
                                   searchDialog.NamePattern, searchDialog.SearchWorkspaces,
                                   searchDialog.SearchStreams, searchDialog.MaxResults);
                }
            }
        }


        private void DisplayResults(ITeamRepository repository, string ownedUser, string ownedUserName, string namePattern,
                                    bool searchWorksapce, bool searchStream, int maxResults)
        {
            var view = SearchView;
            
            // Without a search view the dialog's criteria are dropped and nothing is shown.
            if (view != null)
            {
                var resultControl = new WorkspaceStreamResultListView(view);
                // The page is made active before ShowResults. The search data carries
                // WorkspaceStreamResultListView.ID, which pairs it with that page.
                view.SetActivePage(resultControl);
                view.ShowResults(new searchdata.WorkspaceStreamSearchData( WorkspaceStreamResultListView.ID,repository, ownedUser, ownedUserName, namePattern,
                                                                   searchWorksapce, searchStream, maxResults ) );
            }
        }
    }
}
