/*
 * Handles the Visual Studio menu command that searches snapshots. CmdCanExecute keeps the command
 * visible but enables it only while Jazz SCM is active and at least one team repository is known.
 * CmdExecute shows a modal SnapshotSearchDialog; when that dialog closes with true, it passes the
 * chosen repository, owner, owning workspace or stream, and name prefix to DisplayResults.
 * DisplayResults activates a new SnapshotResultListView page in the search view and feeds it a
 * SnapshotSearchData query.
 */
namespace com.ibm.team.filesystem.ui.handlers
{
	using com.ibm.team.filesystem.ui.resources;
	using com.ibm.team.filesystem.ui.searchdata;
	using com.ibm.team.filesystem.ui.searchui;
	using com.ibm.team.foundation.search.handlers;
	using com.ibm.team.foundation.search.ui;
	using com.ibm.team.foundation.ui.wpf;
	using com.ibm.team.repository.client;
	using com.ibm.team.repository.common;
	using com.ibm.team.scm.common;
	using Microsoft.VisualStudio.Shell;
	using System;

	public class SearchSnapshotsHandler : AbstractSearchHandler
	{
		public SearchSnapshotsHandler(IJazzScmSearchProvider searchViewProvider)
			: base(searchViewProvider)
		{
		}

		/// <see cref="AbstractSearchHandler.CmdCanExecute"/>
		override public void CmdCanExecute(object sender, EventArgs e)
		{
			// A sender that is not an OleMenuCommand is left untouched.
			OleMenuCommand cmd = sender as OleMenuCommand;
			if (cmd != null)
			{
				cmd.Visible = true;
				cmd.Enabled = IsScmActive() && ShouldExecute();
			}
		}

		/// <summary>
		/// Has to be overridden to handle SCC/SCM menu enablement. The SCC Provider does not
		/// want the menu enabled when non-Jazz-SCM active.
		/// </summary>
		/// <returns>true if SCM is active/bound</returns>
		private bool IsScmActive()
		{
			IJazzScmSearchProvider scmProvider = this.searchViewProvider as IJazzScmSearchProvider;
			// If the provider is not of the Jazz SCM type, the command is treated as inactive.
			return scmProvider != null ? scmProvider.IsJazzScmActive() : false;
		}
        /// <see cref="AbstractSearchHandler.CmdExecute"/>
        override public void CmdExecute(object sender, EventArgs args)
        {
            if (ShouldExecute())
            {
                SnapshotSearchDialog dialog = new SnapshotSearchDialog(null);
                bool? result = WPFUtil.ShowModalDialog(dialog);
                // A dialog result of false or null, as after cancelling, shows no results.
                if (result.HasValue && result.Value == true)
                {
                    DisplayResults(dialog.SearchRepository,dialog.OwnedUser, dialog.OwningRepoObject, dialog.OwningRepoObjectName, dialog.PrefixToSearch, dialog.IsOwningRepoObjectStream);                
                }
            }
        }

		private void DisplayResults(ITeamRepository repo,string ownerItemID, string worksapceId, string workspaceName, string namePrefix, bool isStream)
        {
            SearchView searchView = this.SearchView;
            // If no search view is available, the results are dropped without notice.
            if ( searchView != null)
            {
                SnapshotResultListView clView = new SnapshotResultListView(searchView);

                //Select the view in the stack
                searchView.SetActivePage(clView);
                //Set the input to the view.
                searchView.ShowResults(new SnapshotSearchData(SnapshotResultListView.ID,repo.ConnectionInfo.RepositoryURI, ownerItemID, worksapceId,  workspaceName ,namePrefix, isStream));
            }
        }

        /// <see cref="AbstractSearchHandler.ShouldExecute"/>
        static private bool ShouldExecute()
        {
            // A null array or an empty one disables the command and blocks CmdExecute.
            ITeamRepository[] repos = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
            return repos != null && repos.Length > 0;
        }
	}
}
