/*
 * Handles a menu command that searches for locks and lists them in the search view, and gives
 * other code a static entry point for showing locks for a stream map. Each constructor call stores
 * its provider in a static property shared by all instances, so DisplayFlowTargetLocks uses the
 * provider of the most recently constructed handler. That method does nothing until at least one
 * handler exists. Both paths create a fresh LocksResultsListView, make it the active page and
 * submit a LocksSearchData built either from the dialog's criteria and repository or from the
 * stream map alone.
 */
using System;
using com.ibm.team.foundation.search;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.repository.common;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.foundation.search.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.filesystem.ui.searchui;
using com.ibm.team.filesystem.ui.searchdata;
using System.Collections.Generic;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.rest.client.sync;
using System.Windows.Automation.Peers;
using com.ibm.team.filesystem.ui.uiutil;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.filesystem.common.@internal.rest;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.filesystem.ui.menucontributions;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.service;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.service.rest;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class SearchLocksHandler : AbstractSearchHandler
    {
        /// <summary>
        /// This property is static, so every construction overwrites it, and it outlives any single
        /// handler instance.
        /// </summary>
        private static ISearchViewProvider SearchViewProvider { get; set; }
        public SearchLocksHandler(ISearchViewProvider searchViewProvider) : base(searchViewProvider){
            SearchViewProvider = searchViewProvider;
        }

        override public void CmdCanExecute(object sender, EventArgs e)
        {
            OleMenuCommand cmd = sender as OleMenuCommand;
            if (cmd != null)
            {
                cmd.Visible = true;
                // Unlike the component search, enabling depends only on SCM being active; no
                // repository check is made.
                cmd.Enabled = IsScmActive();
            }
        }

        override public void CmdExecute(object sender, EventArgs args)
        {
            // No precondition is rechecked here; the dialog opens whenever the command runs.
            LocksSearchDialog pp = new LocksSearchDialog(null);
            bool? ret = WPFUtil.ShowModalDialog(pp);
            // Only an explicit true from the dialog leads to a search; false or null return
            // without showing anything.
            if (ret != null && ret == true)
            {
                DisplayResults(pp.SearchRepository, pp.SearchCriteria);
            }
        }
        private void DisplayResults(ITeamRepository repository, ParmsLockSearchCriteria searchCriteria)
        {
            SearchView searchView = this.SearchView;

            // If the search view is null, the results are dropped without notice.
            if (searchView != null)
            {
                LocksResultsListView resultListView = new LocksResultsListView(searchView);
                searchView.SetActivePage(resultListView);
                searchView.ShowResults(
                    new LocksSearchData(LocksResultsListView.ID,
                        searchCriteria,
                        repository));
            }
        }
        /// <summary>
        /// A throwaway handler is built from the stored provider so that the instance's SearchView
        /// can be reached from this static method; the map is passed through unchanged, even if
        /// null.
        /// </summary>
        public static void DisplayFlowTargetLocks(IDictionary<String, String> streamRepoMap)
        {
            if (SearchViewProvider != null)
            {
                new SearchLocksHandler(SearchViewProvider).Display(streamRepoMap);
            }

        }

        private void Display(IDictionary<String, String> streamRepoMap)
        {
            SearchView searchView = this.SearchView;

            if (searchView != null)
            {
                LocksResultsListView resultListView = new LocksResultsListView(searchView);
                searchView.SetActivePage(resultListView);
                searchView.ShowResults(
                    new LocksSearchData(LocksResultsListView.ID,
                        streamRepoMap));
            }
        }

        private bool IsScmActive() { 
            // A provider that does not implement IJazzScmSearchProvider yields null here, which
            // counts as inactive.
            IJazzScmSearchProvider jazzSearchController = this.searchViewProvider as IJazzScmSearchProvider;
            return jazzSearchController != null && jazzSearchController.IsJazzScmActive();
        }

    }
}
