/*
 * Builds the placeholder page of the team dashboard's query section, which prompts the user to add
 * a query or log in, or reports that there are no results. ChangeVisibility chooses which of these
 * three messages is shown. The login link tries to log in directly when every unresolved query
 * points at the same repository, and otherwise falls back to running the command handler, as the
 * add-query link does.
 */
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.resources;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    /// <summary>
    /// Interaction logic for QuerySectionInitialPage.xaml
    /// </summary>
    public partial class QuerySectionInitialPage : UserControl
         
    {
        CommandHandler handler;
        MultipleQuerySectionDataModel dataModel;
        public QuerySectionInitialPage(CommandHandler handler, MultipleQuerySectionDataModel dataModel)
        {
            this.handler = handler;
            this.dataModel = dataModel;
            InitializeComponent();
            tblock_NoResults.Text = WorkItemUIResources.TeamDashboard_NoResults;
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            handler.ExecuteCommandExplicitly(this);
        }

        private void OnClickLogin(object sender, RoutedEventArgs e)
        {
            ITeamRepository repository;

            // The repository != null check covers unresolved queries that have no repository
            // object, so these take the handler path instead of Login.
            if (FoundExactlyOneRepositoryToLogin(dataModel, out repository) && repository != null)
                RepositoryConnectionUtils.Login(this, repository);
            else
                handler.ExecuteCommandExplicitly(this);
        }

        public void ChangeVisibility(bool noQuery, bool notLoggedIn)
        {
            tblock_addQuery.Visibility = noQuery ? Visibility.Visible : Visibility.Collapsed;
            tblock_loginToRepository.Visibility = notLoggedIn ? Visibility.Visible : Visibility.Collapsed;
            // The no-results text shows only when neither of the other two messages applies. For
            // example, noQuery=false and notLoggedIn=true shows only the login prompt.
            tblock_NoResults.Visibility = noQuery == false && notLoggedIn == false ? Visibility.Visible : Visibility.Collapsed;
        }

        private bool FoundExactlyOneRepositoryToLogin(MultipleQuerySectionDataModel model, out ITeamRepository repository)
        {
            repository = null;

            bool singleRepository = false;
            var foundRepository = default(ITeamRepository);
            var repositoryUri = default(string);

            var queries = model.Queries;

            // A null or empty query list cannot name a repository, so no login target exists.
            if (queries == null || queries.Count <= 0)
                return false;
            
            foreach (var query in queries)
            {
                // Resolved queries are skipped, so only unresolved ones decide which repository to
                // log in to.
                if (!query.IsResolved)
                {
                    // The first unresolved query sets the reference repository and URI. Every
                    // later one must match it, or the method returns false at once.
                    if (!singleRepository)
                    {
                        singleRepository = true;
                        foundRepository = query.Repository;
                        repositoryUri = query.RepositoryUri;
                    }
                    else
                    {
                        // When both repositories are null, the queries are told apart by URI
                        // instead. Two null repositories with the same URI pass both checks.
                        if (query.Repository == null && foundRepository == null && !query.RepositoryUri.Equals(repositoryUri))
                            return false;
                        if (query.Repository != foundRepository)
                            return false;
                    }
                }
            }
            repository = foundRepository;
            // Returns true only if at least one unresolved query was found and all of them agreed.
            // If every query is resolved, the result is false.
            return singleRepository;
        }
    }
}
