using System;
using System.Collections.Generic;
using System.Diagnostics;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;

using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.historyview.view.inputs;


namespace com.ibm.team.scm.ui.historyview.view
{
    /// <summary>
    /// Handles changeset refreshes and discards done elsewhere.
    /// </summary>
    public class ChangeSetRefreshHandler
    {
        private readonly HistoryView view;

        private static IDictionary<string, ScmOslcLink[]> oslcLinkMap;

        public ChangeSetRefreshHandler( HistoryView view )
        {
            this.view = view;
            // Subscribes to the shared mediator, so change set refreshes and discards raised
            // anywhere in the client reach this view.
            ScmEventMediator.DefaultInstance.ChangeSetsRefreshed += HandleChangeSetsRefreshEvent;
            ScmEventMediator.DefaultInstance.ChangeSetsDiscarded += HandleChangeSetsDiscardEvent;
        }

        /// <summary>
        /// Matching rows are re-fetched in the background and rewritten in UpdateComplete. Nothing
        /// runs when no visible row matches.
        /// </summary>
        private void HandleChangeSetsRefreshEvent( object sender, ChangeSetOperationEventArgs refreshedChangeSets )
        {
            List<HistoryViewItem> itemsToUpdate = GetItemsToUpdate( refreshedChangeSets );

            if (itemsToUpdate.Count > 0)
            {
                // fetch the change set details in the background
                OperationRunner<List<HistoryViewItem>, List<ScmChangeSetWithUserDetails>> operationRunner = new OperationRunner<List<HistoryViewItem>, List<ScmChangeSetWithUserDetails>>( null );
                // UpdateComplete gets this same list and pairs rows with results by position, so
                // the list must not change while the run is in progress.
                operationRunner.Run(RunUpdate, itemsToUpdate, UpdateComplete);
            }
        }

        /// <summary>
        /// Discards need no server call; matching rows are removed straight away.
        /// </summary>
        private void HandleChangeSetsDiscardEvent( object sender, ChangeSetOperationEventArgs discardedChangeSets )
        {
            List<HistoryViewItem> itemsToDiscard = GetItemsToUpdate( discardedChangeSets );

            if (itemsToDiscard.Count > 0)
            {
                view.DiscardItems(itemsToDiscard);
            }
        }

        /// <summary>
        /// Returns an empty list unless the list page shows change set results and the event named
        /// at least one id. Rows wrapping baselines are never picked.
        /// </summary>
        private List<HistoryViewItem> GetItemsToUpdate(ChangeSetOperationEventArgs refreshedChangeSets)
        {
            List<HistoryViewItem> itemsToUpdate = new List<HistoryViewItem>();

            // check if we're on the correct page
            if (view.GetActiveViewPageId() == "com.ibm.team.scm.ui.historyview.list" &&
                view.GetCurrentInput() is ChangeSetResultInput)
            {
                // don't refresh anything if the event didn't send any individual ids
                List<String> changeSetIdList = refreshedChangeSets.ChangeSetIdList;
                if (changeSetIdList != null && changeSetIdList.Count != 0)
                {
                    // get the items which are actually updateable from the current view
                    List<HistoryViewItem> viewItems = view.GetAllItems();
                    foreach( HistoryViewItem viewItem in viewItems )
                    {
                        ChangeSetWrapper wrapper = viewItem.Wrapper as ChangeSetWrapper;
                        // List.Contains is a linear scan, so matching costs rows times ids.
                        if (wrapper != null && changeSetIdList.Contains(wrapper.ChangeSetId))
                        {
                            itemsToUpdate.Add(viewItem);
                        }
                    }
                }
            }

            return itemsToUpdate;
        }

        /**
         * Main execution: fetch the details of the change sets and of their authors.
         */
        private static List<ScmChangeSetWithUserDetails> RunUpdate(List<HistoryViewItem> itemsToUpdate, IProgressMonitor monitor)
        {
            // 100 units in total: 40 for the change set fetch, 40 for the user fetch and 20
            // reported in finally.
            monitor = ProgressMonitorUtil.BeginWork(monitor, String.Empty, 100);
            try
            {
                // Sized for every item. Slots for items without a change set wrapper stay null at
                // the end of the array.
                string[] changeSetIdArray = new string[itemsToUpdate.Count];
                int i = 0;
                // Stays null if no item wraps a change set.
                ITeamRepository repo = null;
                foreach( HistoryViewItem historyViewItem in itemsToUpdate )
                {
                    ChangeSetWrapper wrapper = historyViewItem.Wrapper as ChangeSetWrapper;
                    if (wrapper != null)
                    {
                        if( repo == null )
                        {
                            // NOTE: All changesets of a refresh are from the same repo, so we can retrieve the repo from only the first wrapper
                            repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository( wrapper.RepositoryURL );
                        }
                        // add to array which will be queried
                        changeSetIdArray[i] = wrapper.ChangeSetId;
                        i++;
                    }
                }

                // Execute the service to get the changesets, pass sub monitor with 40 points
                ScmChangeSetList detailedChangeSets =
                    ScmClient.DefaultInstance.GetChangeSets(repo, changeSetIdArray, new SubProgressMonitor(monitor, 40));

                // create list of unique author ids
                List<string> authorIds = new List<string>();
                foreach (ScmChangeSet changeSet in detailedChangeSets.ChangeSets)
                {
                    // Each author is requested once; for example, five change sets by two authors
                    // send two ids.
                    if (!authorIds.Contains(changeSet.AuthorId))
                    {
                        authorIds.Add(changeSet.AuthorId);
                    }
                }

                // Send list of unique authorids to retrieve the author user infos in one request.
                ScmContributorList contributors =
                    ScmClient.DefaultInstance.GetUserDetails(repo, authorIds, new SubProgressMonitor(monitor, 40));

                // create map with the authorId as key for easy access to the right authors
                Dictionary<string, ScmContributor> authorMap = new Dictionary<string, ScmContributor>();
                foreach (ScmContributor contributor in contributors.Contributors)
                {
                    // Assigning through the indexer means a contributor repeated in the reply
                    // overwrites the earlier entry instead of throwing.
                    authorMap[contributor.ItemId] = contributor;
                }

                // create list of final results containing both the changesets and a the corresponding user info
                List<ScmChangeSetWithUserDetails> results = new List<ScmChangeSetWithUserDetails>();
                foreach (ScmChangeSet changeSet in detailedChangeSets.ChangeSets)
                {
                    ScmChangeSetWithUserDetails details = new ScmChangeSetWithUserDetails();
                    details.ScmChangeSet = changeSet;
                    // An author missing from the contributor reply gets a null contributor.
                    details.Contributor = ChangeSetResultInput.GetUser(changeSet.AuthorId, authorMap);
                    results.Add(details);
                }

                return results;
            }
            finally
            {
                // Runs on success and on failure, so the monitor always reaches Done.
                monitor.Worked(20);
                monitor.Done();
            }
        }

        /**
         * Callback to process the results.
         */
        private static void UpdateComplete(List<HistoryViewItem> itemsToUpdate, List<ScmChangeSetWithUserDetails> result, bool isCanceled, Exception error)
        {
            // Every failure in this callback is traced here and goes no further.
            try
            {
                // A cancelled run leaves the rows unchanged.
                if (isCanceled)
                {
                    return;
                }

                if (error != null)
                {
                    RTCTrace.Msg(TraceLevel.Error, "Problem while computing change sets to refresh");
                    RTCTrace.Exception(error);
                    return;
                }

                // use the detailed changesets, the properly user-info enhanced results, to update the history view items
                for (int i = 0; i < itemsToUpdate.Count; i++)
                {
                    HistoryViewItem item = itemsToUpdate[i];
                    ChangeSetWrapper wrapper = item.Wrapper as ChangeSetWrapper;
                    if (wrapper != null && result[i] != null)
                    {
                        ChangeSetResultInput.UpdateItem(item, result[i].ScmChangeSet, result[i].Contributor, wrapper.ComponentWrapper);
                    }
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Error, "Problem while computing change sets to refresh");
                RTCTrace.Exception(e);
            }
        }

        // to be able to store the result of the requests for detailed changesets
        // and the corresponding user info done above
        private class ScmChangeSetWithUserDetails
        {
            public ScmChangeSet ScmChangeSet { get; set; }
            public ScmContributor Contributor { get; set; }
        }
    }
}
