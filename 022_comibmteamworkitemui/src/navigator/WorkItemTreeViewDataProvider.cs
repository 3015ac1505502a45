/*
 * Builds a lazily expanded tree of work item queries for one project area, with a root that holds
 * a personal queries folder and a shared queries folder. Each folder gets an
 * UnresolvedChildrenPlaceholderItem whose ChildrenProviders delegate is one of the private or
 * virtual provider methods below, so no query is fetched while the tree is built. When a provider
 * runs, it calls QueryClient.DefaultInstance with the stored projectArea, wraps each QueryDTO
 * through GetQueryTreeItem, and may attach further placeholders to the folders it creates, so
 * expansion goes root, then folders, then queries. Every provider reports to its monitor, logs any
 * exception as a warning, always calls ProgressMonitorUtil.Done, and returns whatever it
 * collected, which may be empty or partial.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.resources;
using System.Windows;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.workitem.ui.navigator
{
    /// <summary>
    /// This class provides the required data for TreeView. This class holds core attributes which are used across various types of queries.
    /// This class is extended by StaticQueryTreeViewDataProvider and DynamicQueryTreeViewDataProvider for holding custom data as per requirement of TreeView.
    /// </summary>
    public class WorkItemTreeViewDataProvider
    {
        /// <summary>
        /// Read-only project area that every query fetch in this class is scoped to; the only
        /// shared state besides WorkItemContribution.
        /// </summary>
        internal readonly ProjectAreaWorkingCopy projectArea;

        public WorkItemTreeViewDataProvider(ProjectAreaWorkingCopy projectArea)
        {
            this.projectArea = projectArea;
            WorkItemContribution = null;
        }


        /// <summary>
        /// Null after construction and again after ClearData.
        /// </summary>
        public List<TreeItem> WorkItemContribution { get; set; }

        /// <summary>
        /// Build a root item - based on the root type requested. Add necessary items for expansion
        /// </summary>
        /// <param name="type">Root type requested to be created</param>
        /// <returns>Root item created</returns>
        public TreeItem GetRootItem(RootNodeType type)
        {
            string rootItemName;
            ProcessAreaDTO pa;
            TreeItem rootItem = null;
            // Only ProjectArea and WorkItem are handled, so callers must pass one of these two;
            // rootItem is null for any other value when it reaches AddRootItemChildren.
            switch (type)
            {
                case RootNodeType.ProjectArea:
                    pa = projectArea.DTO;
                    rootItemName = pa.Name;

                    //Create Project Area TreeItem
                    rootItem = new TATreeItem(rootItemName, TATreeItemType.PROJECT_AREA, null, projectArea);
                    break;
                case RootNodeType.WorkItem:
                    rootItemName = WorkItemUIResources.WorkItemTreeItem_WORK_ITEM_FOLDER_NAME;

                    //Create "Work Item" project area item
                    rootItem = new WorkItemTreeViewItem(rootItemName, WorkItemTreeItemType.WORK_ITEM_QUERIES_FOLDER, null);
                    break;
            }

            //Add children for root item - should be cheap
            AddRootItemChildren(rootItem);
            return rootItem;
        }

        /// <summary>
        /// Each Add*Children method below follows the same pattern: the placeholder is attached to
        /// the item and carries the provider that will later produce the item's real children.
        /// </summary>
        public void AddRootItemChildren(TreeItem rootItem)
        {
            var pendingChildren = new UnresolvedChildrenPlaceholderItem(rootItem);
            // The provider is subscribed before the placeholder is added to the item, so it is
            // already wired once the placeholder is in the tree.
            pendingChildren.ChildrenProviders += rootItemChildren_ChildrenProviders;
            rootItem.Add(pendingChildren);
        }

        public void AddPersonalQueriesChildren(TreeItem personalQueriesItem)
        {
            var pendingChildren = new UnresolvedChildrenPlaceholderItem(personalQueriesItem);
            pendingChildren.ChildrenProviders += personalQueriesSubItems_ChildrenProviders;
            personalQueriesItem.Add(pendingChildren);
        }
        public void AddSharedQueriesChildren(TreeItem sharedQueriesItem)
        {
            var pendingChildren = new UnresolvedChildrenPlaceholderItem(sharedQueriesItem);
            pendingChildren.ChildrenProviders += sharedQueriesSubItems_ChildrenProviders;
            sharedQueriesItem.Add(pendingChildren);
        }

        public void AddPredefinedQueriesChildren(TreeItem predefinedQueriesItem)
        {
            var pendingChildren = new UnresolvedChildrenPlaceholderItem(predefinedQueriesItem);
            pendingChildren.ChildrenProviders += predefinedQueriesSubItems_ChildrenProviders;
            predefinedQueriesItem.Add(pendingChildren);
        }

        public void AddIndividuallySharedQueriesChildren(TreeItem individuallySharedQueriesItem)
        {
            var pendingChildren = new UnresolvedChildrenPlaceholderItem(individuallySharedQueriesItem);
            pendingChildren.ChildrenProviders += individuallySharedQueriesSubItems_ChildrenProviders;
            individuallySharedQueriesItem.Add(pendingChildren);
        }

        public void AddTeamAreaSharedQueriesChildren(TreeItem treamareaSharedQueriesItem)
        {
            var pendingChildren = new UnresolvedChildrenPlaceholderItem(treamareaSharedQueriesItem);
            pendingChildren.ChildrenProviders += teamQueriesSubItems_ChildrenProviders;
            treamareaSharedQueriesItem.Add(pendingChildren);
        }

        /// <summary>
        /// Unlike the folder methods, the provider wired here reads parent.Handle, so the item
        /// passed in must carry a TeamAreaWorkingCopy handle.
        /// </summary>
        public void AddTeamQueryChildren(TreeItem teamQueryItem)
        {

            var pendingChildren = new UnresolvedChildrenPlaceholderItem(teamQueryItem);
            pendingChildren.ChildrenProviders += teamQuerySubItems_ChildrenProviders;
            teamQueryItem.Add(pendingChildren);

        }

        /// <summary>
        /// Builds the two fixed folders without any fetch and gives each its own placeholder, so
        /// their contents load separately and only on demand.
        /// </summary>
        private List<TreeItem> rootItemChildren_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {

           
            WorkItemTreeViewItem item_pq_folder = new WorkItemTreeViewItem(WorkItemUIResources.WorkItemTreeItem_PERSONAL_QUERIES_FOLDER_NAME, WorkItemTreeItemType.PERSONAL_QUERIES_FOLDER, parent);
            AddPersonalQueriesChildren(item_pq_folder);
            WorkItemTreeViewItem item_sq_folder = new WorkItemTreeViewItem(WorkItemUIResources.WorkItemTreeItem_SHARED_QUERIES_FOLDER_NAME, WorkItemTreeItemType.SHARED_QUERIES_FOLDER, parent);
            AddSharedQueriesChildren(item_sq_folder);

            return new List<TreeItem> { item_pq_folder, item_sq_folder };
        }

        /// <summary>
        /// Virtual so a derived provider can replace how the personal list is fetched and filtered.
        /// </summary>
        virtual internal List<TreeItem> personalQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfMyQueries, 1000);
            List<TreeItem> myQueriesItems = new List<TreeItem>();
            // Reset to true for every query inside the loop, so this initial value matters only
            // until the first query is checked.
            bool isAdded = true;
            try
            {

                // First fetch: every query visible to the logged-in contributor, which may include
                // queries others shared with them.
                QueryDTO[] loggedInQueries = QueryClient.DefaultInstance.GetQueriesForLoggedInContributor(projectArea , new SubProgressMonitor(monitor, 300));

                if (loggedInQueries != null && loggedInQueries.Length > 0)
                {
                      int progressBarIncrement = 700 / loggedInQueries.Length;

                      // Second fetch uses the same arguments as the individually shared provider,
                      // so queries that folder would show are removed here. Example: logged-in
                      // queries A, B, C and scopes holding B give items for A and C.
                      ScopedQueriesDTO[] result = QueryClient.DefaultInstance.GetScopedQueries(projectArea, WorkItemTreeItemConstants.SCOPE_OTHER_CONTRIBUTORS, false, new SubProgressMonitor(monitor, 900));

                    foreach (QueryDTO query in loggedInQueries)
                    {
                        isAdded = true;

                        if (result != null && result.Length > 0)
                        {

                            foreach (ScopedQueriesDTO scopedQueriesDTO in result)
                            {

                                // A scope with no queries cannot match. Skipping it leaves the
                                // flag as the earlier scopes set it.
                                if (scopedQueriesDTO.Queries == null || scopedQueriesDTO.Queries.Length <= 0)
                                {
                                    continue;
                                }

                                foreach (QueryDTO pquery in scopedQueriesDTO.Queries)
                                {

                                    // A match in any scope excludes the query. Later scopes cannot
                                    // turn the flag back to true, because it is set to true only
                                    // once per query, before the scopes are compared.
                                    if (pquery.ItemId.Equals(query.ItemId))
                                        isAdded = false;

                                }

                            }
                        }

                        // Items are appended in the server's order, and an exception thrown
                        // partway leaves the items already added in the returned list.
                        if (isAdded == false)
                            continue;
                        else
                        myQueriesItems.Add(GetQueryTreeItem(parent, query));
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only traced; the caller receives the items collected so far instead
                // of an exception.
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of My Queries");
                RTCTrace.Msg(TraceLevel.Warning, e.Message);
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }

            return myQueriesItems;
        }

        /// <summary>
        /// Builds three subfolders locally with no fetch; each gets its own placeholder, so their
        /// queries are loaded only when each is resolved.
        /// </summary>
        private List<TreeItem> sharedQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {

            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfSharedQueries, 1000);
            // Start time for the duration trace written in the finally block, which runs on
            // success, failure or cancel.
            DateTime t3 = DateTime.Now;
            List<TreeItem> sharedQueriesItems = new List<TreeItem>();
            try
            {
                
                   WorkItemTreeViewItem item_pdq = new WorkItemTreeViewItem(WorkItemUIResources.WorkItemTreeItem_PREDEFINED_QUERIED_FOLDER_NAME, WorkItemTreeItemType.SHARED_QUERIES_FOLDER, parent);
                    AddPredefinedQueriesChildren(item_pdq);
                    // The two Worked(50) calls report 100 of the 1000 units; the rest of the
                    // monitor is closed by Done.
                    monitor.Worked(50);
                    // If a cancel check throws, the catch logs it and an empty list is returned,
                    // because items are added to the list only after all three folders exist.
                    ProgressMonitorUtil.CheckCancel(monitor);
                    WorkItemTreeViewItem item_idq_folder = new WorkItemTreeViewItem(WorkItemUIResources.WorkItemTreeItem_INDIVIDUALLY_SHARED_FOLDER_NAME, WorkItemTreeItemType.SHARED_QUERIES_FOLDER, parent);
                    AddIndividuallySharedQueriesChildren(item_idq_folder);
                    monitor.Worked(50);
                    ProgressMonitorUtil.CheckCancel(monitor);
                    WorkItemTreeViewItem item_tsq_folder = new WorkItemTreeViewItem(WorkItemUIResources.WorkItemTreeItem_TEAMAREA_SHARED_FOLDER_NAME, WorkItemTreeItemType.SHARED_QUERIES_FOLDER, parent);
                    AddTeamAreaSharedQueriesChildren(item_tsq_folder);
                    // Returned order is predefined, team area, individually shared, which differs
                    // from the order the folders were created.
                    sharedQueriesItems.Add(item_pdq);
                    sharedQueriesItems.Add(item_tsq_folder);
                    sharedQueriesItems.Add(item_idq_folder);
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of Shared Queries");
                RTCTrace.Msg(TraceLevel.Warning, e.Message);
            }
            finally
            {
                TimeSpan d1 = DateTime.Now - t3;
                RTCTrace.Msg(TraceLevel.Error, string.Format(" Shared Queries before Change :: Duration {0:0.00} sec", d1.TotalSeconds));
                ProgressMonitorUtil.Done(monitor);
            }

            return sharedQueriesItems;
        }

        /// <summary>
        /// Getting the query items of the Predefined Queries Folder
        /// </summary>
        /// <param name="parent">It is The Predefined Queries Folder</param>
        /// <param name="monitor">monitor</param>
        /// <returns></returns>
        virtual internal List<TreeItem> predefinedQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            // Of the 1000 units, 900 go to the fetch sub-monitor and up to 100 are spread across
            // the scopes below.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfProjectAreaQueries, 1000);
            List<TreeItem> sharedQueriesItems = new List<TreeItem>();
            DateTime t1 = DateTime.Now;

            try
            {
                // Same scope constant as the individually shared fetch, but the boolean is true
                // here; only scopes equal to SCOPE_PROJECT_AREA are kept from the result.
                ScopedQueriesDTO[] result = QueryClient.DefaultInstance.GetScopedQueries(projectArea, WorkItemTreeItemConstants.SCOPE_OTHER_CONTRIBUTORS, true, new SubProgressMonitor(monitor, 900));
                if (result != null && result.Length > 0)
                {
                    // Integer division, guarded by the length check above; for 3 scopes each step
                    // is 33, so at most 99 units are reported. With more than 100 scopes the step
                    // is 0.
                    int progressBarIncrement = 100 / result.Length;
                    foreach (ScopedQueriesDTO scopedQueriesDTO in result)
                    {
                        // A scope is used only when it has queries and is the project area scope;
                        // all others are skipped and report no progress.
                        if ((scopedQueriesDTO.Queries != null) && (scopedQueriesDTO.Scope == WorkItemTreeItemConstants.SCOPE_PROJECT_AREA) && scopedQueriesDTO.Queries.Length > 0)
                        {
                            foreach (QueryDTO query in scopedQueriesDTO.Queries)
                            {
                                sharedQueriesItems.Add(GetQueryTreeItem(parent, query));
                            }
                            // Progress advances once per matching scope, not once per query.
                            monitor.Worked(progressBarIncrement);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of My Queries");
                RTCTrace.Msg(TraceLevel.Warning, e.Message);
            }
            finally
            {
                TimeSpan d1 = DateTime.Now - t1;
                RTCTrace.Msg(TraceLevel.Error, string.Format("          Predefined  Queries before Change :: Duration {0:0.00} sec", d1.TotalSeconds));

                ProgressMonitorUtil.Done(monitor);
            }

            return sharedQueriesItems;
        }

        /// <summary>
        /// This method bring the shared query from the Shared for me Folder.
        /// </summary>
        /// <param name="parent"> It is Shared For Me Folder</param>
        /// <param name="monitor">monitor</param>
        /// <returns></returns>
        virtual internal List<TreeItem> individuallySharedQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            // Virtual so a derived provider can change which shared queries are listed.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfIndividuallySharedQueries, 1000);

            List<TreeItem> sharedQueriesItems = new List<TreeItem>();
            DateTime t2 = DateTime.Now;
            try
            {
                // Every non-empty scope in this result is flattened into one list under the Shared
                // For Me folder, with no grouping by scope.
                ScopedQueriesDTO[] result = QueryClient.DefaultInstance.GetScopedQueries(projectArea, WorkItemTreeItemConstants.SCOPE_OTHER_CONTRIBUTORS, false, new SubProgressMonitor(monitor, 900));
                if (result != null && result.Length > 0)
                {
                    int progressBarIncrement = 100 / result.Length;
                    foreach (ScopedQueriesDTO scopedQueriesDTO in result)
                    {
                        // Empty or null scopes are skipped and report no progress, so the bar can
                        // stop short of 1000 before Done.
                        if ((scopedQueriesDTO.Queries != null) && scopedQueriesDTO.Queries.Length > 0)
                        {

                            foreach (QueryDTO query in scopedQueriesDTO.Queries)
                            {
                                sharedQueriesItems.Add(GetQueryTreeItem(parent, query));
                            }
                            monitor.Worked(progressBarIncrement);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of Individually Shared Queries");
                RTCTrace.Msg(TraceLevel.Warning, e.Message);
            }
            finally
            {
                TimeSpan d2 = DateTime.Now - t2;
                RTCTrace.Msg(TraceLevel.Error, string.Format("          Individually Shared  Queries before Change :: Duration {0:0.00} sec", d2.TotalSeconds));
                ProgressMonitorUtil.Done(monitor);
            }

            return sharedQueriesItems;
        }

        /// <summary>
        /// Produces one folder per scope for the team area shared queries, excluding the logged-in
        /// contributor's own scope.
        /// </summary>
        virtual internal List<TreeItem> teamQueriesSubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            // Uses a 10-unit budget: 3 for the sub-monitor, 3 after the fetch and 1 per folder
            // built.
            monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfTeamAreaQueries, 10);
            List<TreeItem> teamIndividuallySharedQueriesItems = new List<TreeItem>();
            try
            {
                ProgressMonitorUtil.CheckCancel(monitor);
                // Asks the repository of the project area's parent for the current contributor; a
                // null result is handled on the next line.
                Contributor loggedInContributor = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(projectArea.Parent);
                // Falls back to string.Empty so the Equals call in the scope filter never runs on
                // a null reference.
                String loggedInContributorId = loggedInContributor != null ? loggedInContributor.ItemId : string.Empty;
                // This overload takes a numeric scope of 1, the contributor id and two booleans;
                // the per-scope filter below relies on ScopeItemId identifying each scope's owner.
                ScopedQueriesDTO[] result = QueryClient.DefaultInstance.GetScopedQueries(projectArea, 1, false, loggedInContributorId, true, new SubProgressMonitor(monitor, 3));
                monitor.Worked(3);
                if (result != null && result.Length > 0)
                {
                    foreach (ScopedQueriesDTO scopedQueriesDTO in result)
                    {
                        // A scope is shown only if it has queries and its ScopeItemId differs from
                        // the logged-in contributor id, which keeps the user's own queries out of
                        // this folder.
                        if ((scopedQueriesDTO.Queries != null) && scopedQueriesDTO.Queries.Length > 0 && !loggedInContributorId.Equals(scopedQueriesDTO.ScopeItemId))
                        {
                            // Label is built from WI_HISTORY_DAY_DISPLAY_FORMAT with the scope
                            // name as argument 0 and the query count as argument 1.
                            WorkItemTreeViewItem parentTreeItem = new WorkItemTreeViewItem(string.Format(WorkItemUIResources.WI_HISTORY_DAY_DISPLAY_FORMAT, scopedQueriesDTO.ScopeName, scopedQueriesDTO.Queries.Length)
                , WorkItemTreeItemType.TEAM_QUERIES_FOLDER, parent);
                            // Queries are added directly to the folder, not through a placeholder,
                            // so these folders arrive already populated and their parent is the
                            // new folder rather than the provider's parent.
                            foreach (QueryDTO query in scopedQueriesDTO.Queries)
                            {
                                parentTreeItem.Add(GetQueryTreeItem(parentTreeItem, query));
                            }
                            teamIndividuallySharedQueriesItems.Add(parentTreeItem);
                            monitor.Worked(1);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of Shared Queries");
                RTCTrace.Msg(TraceLevel.Warning, e.Message);
            }
            finally
            {
                com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.Done(monitor);
            }
            return teamIndividuallySharedQueriesItems;

        }

        virtual internal List<TreeItem> teamQuerySubItems_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FetchingChildrenOfTeamAreaQueries, 1000);
            List<TreeItem> teamIndividuallySharedQueriesItems = new List<TreeItem>();
            try
            {
                // The cast requires the parent's Handle to be a TeamAreaWorkingCopy; any other
                // handle throws InvalidCastException, which the catch logs before an empty list is
                // returned.
                TeamAreaWorkingCopy teamArea = (TeamAreaWorkingCopy)parent.Handle;
                // Fetches by the team area's ItemId; the stored projectArea is still passed as the
                // owning project.
                ScopedQueriesDTO[] result = QueryClient.DefaultInstance.GetScopedQueriesForTeamArea(projectArea, teamArea.ItemId, false, new SubProgressMonitor(monitor, 900));
                if (result != null && result.Length > 0)
                {
                    int progressBarIncrement = 100 / result.Length;
                    foreach (ScopedQueriesDTO scopedQueriesDTO in result)
                    {
                        if (scopedQueriesDTO.Queries != null && scopedQueriesDTO.Queries.Length > 0)
                        {
                            foreach (QueryDTO query in scopedQueriesDTO.Queries)
                            {
                                teamIndividuallySharedQueriesItems.Add(GetQueryTreeItem(parent, query));
                            }

                        }
                        // Unlike the other providers, progress advances for every scope, empty
                        // ones included.
                        monitor.Worked(progressBarIncrement);
                    }
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error while fetching children of Shared Queries");
                RTCTrace.Msg(TraceLevel.Warning, e.Message);
            }
            finally
            {
                com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.Done(monitor);
            }
            return teamIndividuallySharedQueriesItems;

        }

        /// <summary>
        /// Shared factory for every query node; the node's label is the query name and the QueryDTO
        /// is kept on the item.
        /// </summary>
        public QueryTreeViewItem GetQueryTreeItem(TreeItem parent, QueryDTO query)
        {
            return new QueryTreeViewItem(query.Name, WorkItemTreeItemType.QUERY, parent, query);
        }

        /// <summary>
        /// Clean/Destroy the data. After this, object is unusable
        /// </summary>
        public void ClearData()
        {
            // Clears only WorkItemContribution; projectArea is readonly and remains set.
            WorkItemContribution = null;
        }
    }


}
