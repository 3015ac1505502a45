/*
 * Finds workspaces and streams whose name or owner matches a search text, first among cached
 * entries and then, when text is given, on the server, and returns one combined list.
 * PerformSearch runs both searches and drops repository hits already found locally, compared by
 * item id. It then merges the two groups with a separator item between them. Owner names come from
 * ownerMap, which CreateOnwerMap fills by collecting owner ids per type and resolving them in
 * batched calls through FetchAndUpdateUserInfo; GetOwner reads the map. The map is only ever added
 * to, so names resolved in one search are reused by later searches on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.common;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
    class SearchHandler
    {
        /// <summary>
        /// Maps an owner's item id to its display name; entries are only added, and the first name
        /// stored for an id is kept.
        /// </summary>
        IDictionary<string, string> ownerMap = new Dictionary<string, string>(1);

        ScmClient scmclient = ScmClient.DefaultInstance;

        /// <summary>
        /// Compared with an owner handle's TypeName in AddToMap; owners of any other type are never
        /// resolved, so GetOwner returns null for them.
        /// </summary>
        const string TEAM_AREA = "com.ibm.team.process.TeamArea";
        const string PROJECT_AREA = "com.ibm.team.process.ProjectArea";
        const string CONTRIBUTOR = "com.ibm.team.repository.Contributor";

        public SearchHandler()
        {
        }

        /// <summary>
        /// Main method which attempts to detect matching streams and workspaces with search string both locally(cached) and in the repository.
        /// </summary>
        /// <param name="searchText">Search string inputted by the user</param>
        /// <param name="repository">Repository to be queried</param>
        /// <param name="searchInputData">
        /// Details of cache containing known streams and workspaces,
        /// Selection type reflecting the state of the radio buttons i.e stream or workspace or both
        /// </param>
        /// <param name="monitor"></param>
        /// <returns>The collection of matching streams and workspaces</returns>
        public List<WorkspaceStreamItem> PerformSearch(string searchText, ITeamRepository repository, SearchInputData searchInputData, IProgressMonitor monitor)
        {
            // The 100 units are split 25 for the local search and 75 for the repository search.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_WORKSPACES_MESSAGE, 100);
            try
            {
                List<WorkspaceStreamItem> localMatches = new List<WorkspaceStreamItem>();
                List<WorkspaceStreamItem> repoMatches = new List<WorkspaceStreamItem>();

                // Fills localMatches in place; the returned list is the same object and is not
                // used.
                PerformLocalSearch(searchText, localMatches,
                    repository,
                    searchInputData.CachedStreamTargets,
                    searchInputData.CachedWorkspaceTargets,
                    searchInputData.SelectionType,
                    new SubProgressMonitor(monitor, 25));

                // With null or empty text only cached entries are searched.
                if (!String.IsNullOrEmpty(searchText))
                {
                    //then do repo search
                    PerformRepositorySearch(searchText, repository, 
                        repoMatches,
                        searchInputData.SelectionType,
                        new SubProgressMonitor(monitor, 75));
                }
                // Predicate.condition is true when an item's id appears among the local matches,
                // so those items are removed. For example, local [A, B] and repository [B, C]
                // leave repository [C].
                repoMatches.RemoveAll(new Predicate(localMatches).condition);

                return MergeSearchResults(localMatches, repoMatches);
            }
            finally
            {
                // Runs even when a search throws, so the caller's monitor is always finished.
                monitor.Done();
            }
        }

        private List<WorkspaceStreamItem> PerformLocalSearch(string searchText, List<WorkspaceStreamItem> localMatches, 
            ITeamRepository repository,
            List<BasicWorkspaceDetails> cachedStreamTargets,
            List<BasicWorkspaceDetails> cachedWorkspaceTargets,
            SelectionType type, IProgressMonitor monitor)
        {
            // Ten units are reported up front and 35 go to each owner-map pass; when only one kind
            // is searched, Done covers the unused share.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_WORKSPACES_MESSAGE, 100);
            monitor.Worked(10);

            try
            {
                searchText = searchText ?? string.Empty;

                // The wildcards are stripped for the local containment test, so "my*ws" is matched
                // as "myws".
                searchText = searchText.Replace("?", string.Empty).Replace("*", string.Empty);

                // Search in cached Workspaces
                if (type == SelectionType.WORKSPACE || type == SelectionType.COMMON)
                {
                    // Owner names must be in ownerMap before items are built, because GetOwner
                    // reads the map when each item is constructed.
                    CreateOnwerMap(repository, cachedWorkspaceTargets, new SubProgressMonitor(monitor, 35));

                    foreach (BasicWorkspaceDetails workspace in cachedWorkspaceTargets)
                    {
                        WorkspaceStreamItem itemToAdd = new WorkspaceStreamItem(workspace, GetOwner(workspace.Owner));

                        // An entry is kept when either its name or its owner name contains the
                        // text.
                        if (itemToAdd.NameContainsText(searchText) || itemToAdd.OwnerContainsText(searchText))
                        {
                            localMatches.Add(itemToAdd);
                        }
                    }
                }

                //Search in cached Streams
                if (type == SelectionType.STREAM || type == SelectionType.COMMON)
                {
                    // COMMON searches both caches, workspaces first, and the sort below then
                    // interleaves them by name.
                    CreateOnwerMap(repository, cachedStreamTargets, new SubProgressMonitor(monitor, 35));

                    foreach (BasicWorkspaceDetails stream in cachedStreamTargets)
                    {
                        WorkspaceStreamItem itemToAdd = new WorkspaceStreamItem(stream, GetOwner(stream.Owner));
                        if (itemToAdd.NameContainsText(searchText) || itemToAdd.OwnerContainsText(searchText))
                        {
                            localMatches.Add(itemToAdd);
                        }
                    }
                }

                SortItems(localMatches);

                return localMatches;
            }
            finally
            {
                monitor.Done();
            }
        }

        private List<WorkspaceStreamItem> PerformRepositorySearch(string searchText, ITeamRepository repository, 
            List<WorkspaceStreamItem> repositoryMatches, SelectionType selectionType, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_WORKSPACES_MESSAGE, 100);
            monitor.Worked(10);

            try
            {
                searchText = searchText ?? string.Empty;

                // Maps the user's wildcards to SQL LIKE form: "*" becomes "%" and "?" becomes "_".
                searchText = searchText.Replace("*", "%"); // convert to SQL like wild character
                searchText = searchText.Replace("?", "_");

                // Appends "%" for a prefix match unless the text already contains "%" or ends with
                // "_". Examples: "dev" becomes "dev%", "d?v" becomes "d_v%", while "d*v" and
                // "dev?" stay as "d%v" and "dev_".
                if (!searchText.EndsWith("%")
                      && !searchText.Contains("%")
                      && !searchText.EndsWith("_"))
                {
                    searchText = searchText + "%";
                }

                WorkspaceListDTO workspacesDTO;

                // STREAM and WORKSPACE query one kind; any other value, including COMMON, queries
                // both.
                switch (selectionType)
                {
                    case SelectionType.STREAM:
                        workspacesDTO = scmclient.GetStreamsBasedOnCriteria(repository, 
                            searchText, 256, new SubProgressMonitor(monitor, 50));
						break;
                    case SelectionType.WORKSPACE:
                        workspacesDTO = scmclient.GetWorkspacesBasedOnCriteria(repository, 
                            searchText, 256, new SubProgressMonitor(monitor, 50));
		                break;
                    default:
                        workspacesDTO = scmclient.GetWorkspacesAndStreamsBasedOnCriteria(repository, 
                            searchText, 256, new SubProgressMonitor(monitor, 50));
                        break;
                }
                monitor.Worked(50);
                // A null result or a null item array leaves the list unchanged; the null-items
                // case returns before sorting.
                if (workspacesDTO != null)
                {
                    if (workspacesDTO.Items == null)
                    {
                        return repositoryMatches;
                    }
                    WorkspaceListItemDTO[] dtos = workspacesDTO.Items;
                    // Resolves all owners of the returned items in one batch before the items are
                    // built.
                    CreateOnwerMap(repository, dtos, new SubProgressMonitor(monitor, 25));
                    for (int i = 0; i < dtos.Length; i++)
                    {
                        Workspace workspace = dtos[i].Workspace;
                        // The details record the URI of the queried repository alongside the
                        // workspace's id, name, stream flag and owner.
                        repositoryMatches.Add(new WorkspaceStreamItem(new BasicWorkspaceDetails(
                            workspace.ItemId,
                            repository.ConnectionInfo.RepositoryURI,
                            workspace.Name,
                            workspace.Stream,
                            workspace.Owner),
                            GetOwner(dtos[i].Workspace.Owner)));
                    }
                }
                SortItems(repositoryMatches);

                return repositoryMatches;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Returns the local list alone when there are no repository matches. Otherwise the
        /// repository list is modified and returned as local matches in their order, then the
        /// separator, then repository matches. Inserting locals at index 0 from last to first keeps
        /// their order: local [A, B] and repository [C] give [dummy, C], then [B, dummy, C], then
        /// [A, B, dummy, C].
        /// </summary>
        private List<WorkspaceStreamItem> MergeSearchResults(List<WorkspaceStreamItem> localMatches, List<WorkspaceStreamItem> repositoryMatches)
        {
            WorkspaceStreamItem dummy = WorkspaceStreamPickerConstants.DUMMY_WORKSPACE;
            if (repositoryMatches.Count > 0)
            {
                repositoryMatches.Insert(0, dummy); // Matching Repository Items title dummy item
                for (int i = localMatches.Count - 1; i >= 0; i--)
                {
                    repositoryMatches.Insert(0, localMatches[i]);
                }
            }
            else
            {
                return localMatches;
            }

            return repositoryMatches;
        }

        /// <summary>
        /// Wraps a list so that its methods can serve as List.RemoveAll predicates against it.
        /// </summary>
        private class Predicate
        {
            List<WorkspaceStreamItem> sublist;

            public Predicate(List<WorkspaceStreamItem> sublist)
            {
                this.sublist = sublist;
            }

            /// <summary>
            /// True when the item's id equals the id of any item in the wrapped list.
            /// </summary>
            public bool condition(WorkspaceStreamItem match)
            {
                foreach (WorkspaceStreamItem i in sublist)
                {
                    if (i.Workspace.ItemId.Equals(match.Workspace.ItemId))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns false when some wrapped item has both the same id and the same name, and
            /// true otherwise, so a renamed item counts as different.
            /// </summary>
            public bool removeNonCurrentRepoItems(WorkspaceStreamItem match)
            {
                bool significantDifference = true;
                foreach (WorkspaceStreamItem i in sublist)
                {
                    if (i.Workspace.ItemId.Equals(match.Workspace.ItemId) && i.Workspace.Name.Equals(match.Workspace.Name))
                    {
                        significantDifference = false;
                    }
                }
                return significantDifference;
            }
        }

        private static void SortItems(List<WorkspaceStreamItem> itemsCollection)
        {
            itemsCollection.Sort(
                             delegate(WorkspaceStreamItem p1, WorkspaceStreamItem p2)
                             {
                                 // Orders items by Name using string.CompareTo, which compares
                                 // using the current culture.
                                 return p1.Name.CompareTo(p2.Name);
                             });
        }

        /// <summary>
        /// Appends stream items and the separator, matched by reference to DUMMY_WORKSPACE, to
        /// allStreams in their original order and returns that same list; a null input returns it
        /// unchanged.
        /// </summary>
        public List<WorkspaceStreamItem> GetStream(List<WorkspaceStreamItem> itemsCollection, List<WorkspaceStreamItem> allStreams)
        {
            WorkspaceStreamItem dummy = WorkspaceStreamPickerConstants.DUMMY_WORKSPACE;
            if (itemsCollection != null)
            {
                foreach (WorkspaceStreamItem workspaceItem in itemsCollection)
                {
                    if (workspaceItem.Workspace.Stream || workspaceItem == dummy)
                    {
                        allStreams.Add(workspaceItem);
                    }
                }
            }
            return allStreams;
        }

        /// <summary>
        /// Does the same as GetStream for non-stream items, again keeping the separator.
        /// </summary>
        public List<WorkspaceStreamItem> GetWorkspace(List<WorkspaceStreamItem> itemsCollection, List<WorkspaceStreamItem> allWorkspaces)
        {
            WorkspaceStreamItem dummy = WorkspaceStreamPickerConstants.DUMMY_WORKSPACE;
            if (itemsCollection != null)
            {
                foreach (WorkspaceStreamItem workspaceItem in itemsCollection)
                {
                    if (!workspaceItem.Workspace.Stream || workspaceItem == dummy)
                    {
                        allWorkspaces.Add(workspaceItem);
                    }
                }
            }
            return allWorkspaces;
        }

        /// <summary>
        /// Collects the owner ids of server results by type, skipping workspaces with no owner, and
        /// resolves them in one FetchAndUpdateUserInfo call; a null array does nothing.
        /// </summary>
        private void CreateOnwerMap(ITeamRepository repository, WorkspaceListItemDTO[] workspaces, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING, 100);
            monitor.Worked(20);
            try
            {
                if (workspaces != null)
                {
                    List<string> userIds = new List<string>(1);
                    List<string> paIds = new List<string>(1);
                    List<string> taIDs = new List<string>(1);

                    foreach (WorkspaceListItemDTO dto in workspaces)
                    {
                        Workspace wkspc = dto.Workspace;
                        if (wkspc.Owner != null)
                        {
                            AddToMap(wkspc.Owner.ItemId, wkspc.Owner.TypeName, userIds, paIds, taIDs);
                        }
                    }

                    FetchAndUpdateUserInfo(repository, userIds, paIds, taIDs, new SubProgressMonitor(monitor, 80));
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Collects owner ids of cached entries by type and resolves them through
        /// FetchAndUpdateUserInfo. For entries with no owner it first fetches workspace details
        /// from the entry's own repository, one call per entry.
        /// </summary>
        private void CreateOnwerMap(ITeamRepository repository, List<BasicWorkspaceDetails> workspaces, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING, 100);
            monitor.Worked(20);
            try
            {
                if (workspaces != null)
                {
                    List<string> userIds = new List<string>(1);
                    List<string> paIds = new List<string>(1);
                    List<string> taIDs = new List<string>(1);

                    if (workspaces.Count != 0)
                    {
                        // Each ownerless entry's details call gets one unit of this sub-monitor.
                        SubProgressMonitor submonitor = new SubProgressMonitor(monitor, 30);
                        submonitor.BeginWork(SCMUILibraryResources.FETCHING, workspaces.Count);
                        foreach (BasicWorkspaceDetails wkspc in workspaces)
                        {
                            if (wkspc.Owner != null)
                            {
                                AddToMap(wkspc.Owner.ItemId, wkspc.Owner.TypeName, userIds, paIds, taIDs);
                            }
                            else
                            {
                                // We need to remote call into the server to get owner informatoin since it is not known locally.

                                ITeamRepository sourceRepository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wkspc.repositoryUrl);
                                WorkspaceDetailsDTO wsDetails = FilesystemClient.DefaultInstance.GetWorkspaceDetails(sourceRepository, wkspc.ItemId, false, false, new SubProgressMonitor(submonitor, 1));

                                // Stores the fetched owner on the cached entry, so later searches
                                // over the same cache skip the server call.
                                wkspc.Owner = wsDetails.Owner;
                                AddToMap(wsDetails.Owner.ItemId, wsDetails.Owner.TypeName, userIds, paIds, taIDs);
                            }
                        }
                    }
                    // Runs even for an empty list; the empty id lists make it issue no calls.
                    FetchAndUpdateUserInfo(repository, userIds, paIds, taIDs, new SubProgressMonitor(monitor, 40));
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Skips ids already in ownerMap and adds each remaining id at most once to the list for
        /// its type; ids of other types are dropped.
        /// </summary>
        private void AddToMap(string itemId, string typeName, List<string> userList, List<string> paList, List<string> taList)
        {
            if (!ownerMap.ContainsKey(itemId))
            {
                switch (typeName)
                {
                    case CONTRIBUTOR:
                        if (!userList.Contains(itemId))
                        {
                            userList.Add(itemId);
                        }
                        break;
                    case TEAM_AREA:
                        if (!taList.Contains(itemId))
                        {
                            taList.Add(itemId);
                        }
                        break;
                    case PROJECT_AREA:
                        if (!paList.Contains(itemId))
                        {
                            paList.Add(itemId);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Makes at most one call for each non-empty id list. A failed call is traced and skipped,
        /// so those owners stay out of the map and show with no name. Names already present are
        /// never overwritten.
        /// </summary>
        private void FetchAndUpdateUserInfo(ITeamRepository repository, List<string> userIds, List<string> paIds, List<string> taIDs, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING, 100);
            monitor.Worked(20);

            try
            {

                if (userIds != null && userIds.Count >= 1)
                {
                    ScmContributorList result = null;

                    try
                    {
                        result = ScmClient.DefaultInstance.GetUserDetails(repository, userIds, new SubProgressMonitor(monitor, 20));
                    }
                    catch (Exception e)
                    {
                        RTCTrace.Msg(TraceLevel.Error, "Error fetching user data in workspacestream picker " + e.ToString());
                    }

                    if (result != null)
                    {
                        // Adds each returned contributor's name unless its id is already mapped.
                        foreach (ScmContributor contributor in result.Contributors)
                            if (!ownerMap.ContainsKey(contributor.ItemId))
                            {
                                ownerMap[contributor.ItemId] = contributor.Name;
                            }
                    }
                    monitor.Worked(20);
                }

                if (paIds != null && paIds.Count >= 1)
                {
                    ScmProcessAreaResult result = null;

                    try
                    {
                        result = ScmClient.DefaultInstance.GetProjectAreaDetails(repository, paIds, new SubProgressMonitor(monitor, 20));
                    }
                    catch (Exception e)
                    {
                        RTCTrace.Msg(TraceLevel.Error, "Error fetching project area data in workspacestream picker " + e.ToString());
                    }

                    if (result != null && result.ProcessAreas != null)
                    {
                        // Project area names are added the same way; a result with no areas adds
                        // nothing.
                        foreach (ScmProcessArea area in result.ProcessAreas)
                        {
                            if (!ownerMap.ContainsKey(area.ItemId))
                            {
                                ownerMap[area.ItemId] = area.Name;
                            }
                        }

                    }
                    monitor.Worked(20);
                }

                if (taIDs != null && taIDs.Count >= 1)
                {
                    ScmProcessAreaResult result = null;

                    try
                    {
                        result = ScmClient.DefaultInstance.GetTeamAreaDetails(repository, taIDs, new SubProgressMonitor(monitor, 20));
                    }
                    catch (Exception e)
                    {
                        RTCTrace.Msg(TraceLevel.Error, "Error fetching team area data in workspacestream picker " + e.ToString());
                    }

                    if (result != null && result.ProcessAreas != null)
                    {
                        // Team area names use the same process-area result shape as project areas.
                        foreach (ScmProcessArea area in result.ProcessAreas)
                        {
                            if (!ownerMap.ContainsKey(area.ItemId))
                            {
                                ownerMap[area.ItemId] = area.Name;
                            }
                        }

                    }
                    monitor.Worked(20);
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Returns null for a null handle or an id that was never resolved.
        /// </summary>
        private string GetOwner(IItemHandle ownerHandle)
        {
            string ownerName = null;
            if (ownerHandle != null)
            {
                ownerMap.TryGetValue(ownerHandle.ItemId, out ownerName);
            }
            return ownerName;
        }
    }
}
