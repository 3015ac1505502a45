/*
 * Fills the query folders of a work item tree with the queries of one project area. Each override
 * fetches query DTOs through QueryClient.DefaultInstance for the inherited projectArea and wraps
 * each one with GetQueryTreeItem. Every method follows the same sequence: start a progress
 * monitor, fetch scoped query lists, skip queries whose HasParameters is true, add tree items, and
 * close the monitor in finally. Any exception is logged as a warning, and the method returns the
 * items gathered before the failure. Team queries are grouped into one folder per scope, while the
 * other folders list their queries directly.
 */
namespace com.ibm.team.workitem.ui.navigator
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.process.common;
    using com.ibm.team.repository.client;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.workitem.client.internalimpl;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.ui.resources;

    /// <summary>
    /// Each provider returns a new list, possibly empty, and never null.
    /// </summary>
    public class StaticQueryTreeViewDataProvider : WorkItemTreeViewDataProvider
    {
        public StaticQueryTreeViewDataProvider(ProjectAreaWorkingCopy projectArea)
            : base(projectArea)
        {
        }
        
       //Personal Queries
        internal override List<TreeItem> personalQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            // Starts a 1000-unit task, from which the sub-monitors below are given 300 and 900
            // units.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfMyQueries, 1000); 
            List<TreeItem> children = new List<TreeItem>();
            try
            {
                bool isSecondaryQuery = true;
                // The contributor's own queries are fetched first, and the scoped lists are
                // requested only when this returns at least one query.
                QueryDTO[] queries = QueryClient.DefaultInstance.GetQueriesForLoggedInContributor(projectArea, new SubProgressMonitor(monitor, 300));
                if (queries != null && queries.Length > 0)
                {
                    // Fetched once outside the loop and reused for every personal query.
                    ScopedQueriesDTO[] scopedQueries = QueryClient.DefaultInstance.GetScopedQueries(projectArea, WorkItemTreeItemConstants.SCOPE_OTHER_CONTRIBUTORS, false, new SubProgressMonitor(monitor, 900));
                    foreach (var item in queries)
                    {
                        // A null HasParameters counts as not parameterized, so only an explicit
                        // true skips the query; the other providers below apply the same rule.
                        if (item.HasParameters.HasValue && item.HasParameters.Value)
                        {
                            continue;
                        }
                        // Reset for each query; without it, a match for one query would also
                        // exclude every later query.
                        isSecondaryQuery = true; //Default
                        if (scopedQueries != null && scopedQueries.Length > 0)
                        {
                            foreach (var scopedQuery in scopedQueries)
                            {
                                if (scopedQuery.Queries == null || scopedQuery.Queries.Length <= 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    foreach (var query in scopedQuery.Queries)
                                    {
                                        // Matching is by ItemId across every scope, so a personal
                                        // query that appears in any scoped list is left out. For
                                        // example, personal queries A and B with B in a scoped
                                        // list give only A.
                                        if (query.ItemId.Equals(item.ItemId))
                                        {
                                            isSecondaryQuery = false;
                                        }
                                    }
                                    
                                }
                            }
                        }
                        if (isSecondaryQuery)
                        {
                            children.Add(GetQueryTreeItem(parent, item));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Children added before the failure are still returned, so the folder can show a
                // partial list.
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of My Queries");
                RTCTrace.Msg(TraceLevel.Warning, ex.Message);
            }
            finally
            {
                // Closing in finally ends the monitor on success, on failure and on cancellation.
                ProgressMonitorUtil.Done(monitor);
            }

            return children;
        }

        //Predefined Queries
        internal override List<TreeItem> predefinedQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfProjectAreaQueries, 1000);
            List<TreeItem> children = new List<TreeItem>();
            // Used only for the duration trace in finally.
            DateTime startTime = DateTime.Now;
            try
            {
                // Passes true as the third argument, where the personal and individually shared
                // providers pass false; only scopes equal to SCOPE_PROJECT_AREA are listed below.
                ScopedQueriesDTO[] scopedQueries = QueryClient.DefaultInstance.GetScopedQueries(projectArea, WorkItemTreeItemConstants.SCOPE_OTHER_CONTRIBUTORS, true, new SubProgressMonitor(monitor, 900));
                if (scopedQueries != null && scopedQueries.Length > 0)
                {
                    // Integer division splits 100 units across the scopes: 4 scopes give 25 each,
                    // 3 give 33.
                    int worked = 100 / scopedQueries.Length;
                    foreach (var scopedQuery in scopedQueries)
                    {
                        if (scopedQuery.Queries != null 
                            && scopedQuery.Scope == WorkItemTreeItemConstants.SCOPE_PROJECT_AREA
                            && scopedQuery.Queries.Length > 0)
                        {
                            foreach (var query in scopedQuery.Queries)
                            {
                                if (query.HasParameters.HasValue && query.HasParameters.Value)
                                {
                                    continue;
                                }
                                children.Add(GetQueryTreeItem(parent,query));
                            }
                            // Reported only for scopes that pass the filter above.
                            monitor.Worked(worked);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of My Queries");
                RTCTrace.Msg(TraceLevel.Warning, ex.Message);
            }
            finally
            {
                TimeSpan span = DateTime.Now - startTime;
                // Seconds are printed with two decimals, so 1.234 s logs as 1.23.
                RTCTrace.Msg(TraceLevel.Error, string.Format("          Predefined  Queries before Change :: Duration {0:0.00} sec", span.TotalSeconds));
                ProgressMonitorUtil.Done(monitor);
            }

            return children;
        }

        //Individually Shared Query Models
        internal override List<TreeItem> individuallySharedQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfIndividuallySharedQueries, 1000);
            List<TreeItem> children = new List<TreeItem>();
            DateTime startTime = DateTime.Now;
            try
            {
                // Same request as in the personal provider, but here the queries of every
                // non-empty scope are listed with no scope filter.
                ScopedQueriesDTO[] scopedQueries = QueryClient.DefaultInstance.GetScopedQueries(projectArea, WorkItemTreeItemConstants.SCOPE_OTHER_CONTRIBUTORS, false, new SubProgressMonitor(monitor, 900));
                if (scopedQueries != null && scopedQueries.Length > 0)
                {
                    int worked = 100 / scopedQueries.Length;
                    foreach (var scopedQuery in scopedQueries)
                    {
                        if (scopedQuery.Queries != null && scopedQuery.Queries.Length > 0)
                        {
                            foreach (var query in scopedQuery.Queries)
                            {
                                if (query.HasParameters.HasValue && query.HasParameters.Value)
                                {
                                    continue;
                                }
                                children.Add(GetQueryTreeItem(parent, query));
                            }
                            monitor.Worked(worked);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of Individually Shared Queries");
                RTCTrace.Msg(TraceLevel.Warning, ex.Message);
            }
            finally
            {
                TimeSpan span = DateTime.Now - startTime;
                RTCTrace.Msg(TraceLevel.Error, string.Format("          Individually Shared  Queries before Change :: Duration {0:0.00} sec", span.TotalSeconds));
                ProgressMonitorUtil.Done(monitor);
            }
            return children;
        }
        
        //Team Queries
        internal override List<TreeItem> teamQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            // This task has 10 units: 3 for the sub-monitor, 3 reported after the fetch, then 1
            // for each team folder.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfTeamAreaQueries, 10);
            List<TreeItem> children = new List<TreeItem>();
            try
            {
                // Checks for cancellation before any remote call.
                ProgressMonitorUtil.CheckCancel(monitor);

                var loggedInContributor = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(projectArea.Parent);
                // With no logged-in contributor, the id is an empty string, so the filter below
                // skips only a scope whose ScopeItemId is also empty.
                string loggedInContributorItemId = loggedInContributor != null ? loggedInContributor.ItemId : string.Empty;
                ScopedQueriesDTO[] scopedQueriesSharedByLoggedInContributor = QueryClient.DefaultInstance.GetScopedQueries(projectArea, 1, false, loggedInContributorItemId, true, new SubProgressMonitor(monitor, 3));
                monitor.Worked(3);
                if (scopedQueriesSharedByLoggedInContributor != null && scopedQueriesSharedByLoggedInContributor.Length > 0)
                {
                    foreach (var scopedQuery in scopedQueriesSharedByLoggedInContributor)
                    {
                        // Skips empty scopes and the scope whose ScopeItemId is the contributor's
                        // own id; each remaining scope becomes one folder.
                        if (scopedQuery.Queries != null && scopedQuery.Queries.Length > 0 && !loggedInContributorItemId.Equals(scopedQuery.ScopeItemId))
                        {
                            // The label comes from a resource format string filled with ScopeName
                            // and the number of queries in the scope.
                            WorkItemTreeViewItem teamAreaItem = new WorkItemTreeViewItem(String.Format(WorkItemUIResources.WI_HISTORY_DAY_DISPLAY_FORMAT, scopedQuery.ScopeName, scopedQuery.Queries.Length), WorkItemTreeItemType.TEAM_QUERIES_FOLDER, parent);
                            foreach (var item in scopedQuery.Queries)
                            {
                                if (item.HasParameters.HasValue && item.HasParameters.Value)
                                {
                                    continue;
                                }
                                // Query items get the new folder as their parent and go into it,
                                // not into children.
                                teamAreaItem.Add(GetQueryTreeItem(teamAreaItem, item));
                            }
                            children.Add(teamAreaItem);
                            monitor.Worked(1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of Shared Queries");
                RTCTrace.Msg(TraceLevel.Warning, ex.Message);
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
            return children;
        }

        internal override List<TreeItem> teamQuerySubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfTeamAreaQueries, 1000);
            List<TreeItem> children = new List<TreeItem>();
            try
            {
                // Handle must be a TeamAreaWorkingCopy; any other type throws
                // InvalidCastException, which the catch below turns into an empty or partial list.
                TeamAreaWorkingCopy teamArea = (TeamAreaWorkingCopy)parent.Handle;
                ScopedQueriesDTO[] scopedQueries = QueryClient.DefaultInstance.GetScopedQueriesForTeamArea(projectArea, teamArea.ItemId, false, new SubProgressMonitor(monitor, 900));
                if (scopedQueries != null && scopedQueries.Length > 0)
                {
                    int worked = 100 / scopedQueries.Length;
                    foreach (var scopedQuery in scopedQueries)
                    {
                        if (scopedQuery.Queries != null && scopedQuery.Queries.Length > 0)
                        {
                            foreach (var query in scopedQuery.Queries)
                            {
                                if (query.HasParameters.HasValue && query.HasParameters.Value)
                                {
                                    continue;
                                }
                                children.Add(GetQueryTreeItem(parent, query));
                            }
                        }
                        // Unlike the other providers, progress is reported for every scope,
                        // including empty ones.
                        monitor.Worked(worked);
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of Shared Queries");
                RTCTrace.Msg(TraceLevel.Warning, ex.Message);
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
            return children;
        }
        
    }
}
