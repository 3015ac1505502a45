/*
 * Handles a menu command that opens a component search dialog and shows the matching components in
 * the search view. The status callback always shows the command, but enables it only when the
 * search provider reports SCM as active and the client knows at least one team repository.
 * Execution checks the repository condition again and runs the dialog modally. When the user
 * confirms, it passes the chosen repository, owner, owner type and name prefix to the search view
 * as a new results page.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Design;
using System.Resources;

using com.ibm.team.foundation.search;
using com.ibm.team.foundation.search.handlers;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.common;
using com.ibm.team.process.client;
using com.ibm.team.filesystem.ui.searchui;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class SearchComponentHandler : AbstractSearchHandler
    {
        public SearchComponentHandler(IJazzScmSearchProvider searchViewProvider) :
            base(searchViewProvider)
        {
        }
        override public void CmdCanExecute(object sender, EventArgs e)
        {
            OleMenuCommand cmd = sender as OleMenuCommand;
            if (cmd != null)
            {
                cmd.Visible = true;
                // Visible is set to true unconditionally, so when either condition fails the
                // command stays in the menu but is greyed out.
                cmd.Enabled = this.IsScmActive() && ShouldExecute();
            }
        }
        private bool IsScmActive()
        {
            // The `as` cast yields null if the provider does not implement the interface, and that
            // case counts as inactive, which disables the command.
            IJazzScmSearchProvider jazzSearchController = this.searchViewProvider as IJazzScmSearchProvider;
            return jazzSearchController != null && jazzSearchController.IsJazzScmActive();
        }

        private static bool ShouldExecute()
        {
            // A null array and an empty array both give false, so the command needs at least one
            // connected repository.
            ITeamRepository[] repos = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
            return repos != null && repos.Length > 0;
        }

        override public void CmdExecute(object sender, EventArgs args)
        {
            // The repository check runs again at execution time, so with no repository the handler
            // returns without opening the dialog.
            if (ShouldExecute())
            {
                ComponentSearchDialog pp = new ComponentSearchDialog(null);
                bool? ret = WPFUtil.ShowModalDialog(pp);
                // ShowModalDialog returns a bool?; only an explicit true starts a search, while
                // false or null leave the view untouched.
                if (ret != null && ret == true)
                {
                    DisplayResults(pp.SearchRepository, pp.OwnedUser, pp.OwnedUserType, pp.PrefixToSearch);
                }
            }
        }

        /// <summary>
        /// Displays the results of search in the search view.
        /// </summary>
        private void DisplayResults(ITeamRepository repository, string ownedUser, OwnerType ownerType, string prefix)
        {
            // With no search view available, the confirmed search is silently dropped.
            SearchView searchView = this.SearchView;

            if (searchView != null)
            {
                ComponentResultListView resultListView = new ComponentResultListView(searchView);
                searchView.SetActivePage(resultListView);
                // The search data carries ComponentResultListView.ID, which pairs it with the page
                // that was just made active.
                searchView.ShowResults(
                    new ComponentSearchData(ComponentResultListView.ID, 
                        repository,
                        ownedUser,
                        ownerType,
                        prefix));
            }
        }

        private Hashtable CreateUserMap(List<ContributorDTO> userList)
        {
            // Builds a map from each contributor's ItemId to its Name; if an ItemId appears twice,
            // the Hashtable indexer keeps the later Name.
            Hashtable users = new Hashtable();
            foreach (ContributorDTO user in userList)
            {
                users[user.ItemId] = user.Name;
            }

            return users;
        }

    }

}
