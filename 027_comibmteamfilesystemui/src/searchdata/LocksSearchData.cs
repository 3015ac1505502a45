/*
 * Produces the rows for a lock search as an observable list of LocksViewObject entries. The
 * constructor picks one of two modes. Repository mode asks the SCM REST service for locks matching
 * the criteria, then resolves workspace, component, contributor and file IDs to display names
 * through extra server queries that fill one shared dictionary. Flow-target mode reads every entry
 * of LockedResourcesCache and maps each stream ID to a repository URL through a supplied
 * dictionary. Compute runs the selected mode and fills SearchEntries. GetLocks is public and
 * static, so it can be used on its own to get the raw locks plus the name dictionary.
 */
namespace com.ibm.team.filesystem.ui.searchdata {

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using com.ibm.team.filesystem.client;
    using com.ibm.team.filesystem.client.registry;
    using com.ibm.team.filesystem.common.wrappers;
    using com.ibm.team.filesystem.rest.client.core;
    using com.ibm.team.filesystem.ui.resources;

    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.search.data;
    using com.ibm.team.foundation.ui.labels;

    using com.ibm.team.repository.common;
    using com.ibm.team.repository.service.rest;
    using com.ibm.team.repository.service.rest.internalimpl;

    using com.ibm.team.scm;
    using com.ibm.team.scm.common;
    using com.ibm.team.scm.common.rest;
    using com.ibm.team.scm.dto;
    using com.ibm.team.scm.rich.rest.dto;
    using com.ibm.team.scm.service.rest;

    public class LocksSearchData : ISearchInput {

        /// <summary>
        /// Pairs the raw lock tree with one dictionary from item ID to display name. Workspaces,
        /// components, contributors and files share the dictionary, because every lookup is by item
        /// ID alone.
        /// </summary>
        public class LocksInfo {
            public WorkspaceLocks[] Locks { get; private set; }
            public IDictionary<string, string> Keys { get; private set; }

            public LocksInfo(WorkspaceLocks[] locks, IDictionary<string, string> keys) {
                this.Locks = locks;
                this.Keys = keys;
            }
        }

        /// <summary>
        /// Exposed as Description.
        /// </summary>
        private readonly String id;
        /// <summary>
        /// Repository URI captured at construction and put into every LockWrapper in repository
        /// mode. It is null in flow-target mode.
        /// </summary>
        private readonly string rURL;
        private readonly ParmsLockSearchCriteria searchCriteria;
        private readonly ObservableCollection<ISearchResultObject> resultCollection;
        private readonly ITeamRepository repository;
        private readonly bool showFlowTargetLocks;
        /// <summary>
        /// Maps a stream ID to a repository URL. It is set only by the flow-target constructor and
        /// is null otherwise.
        /// </summary>
        private readonly IDictionary<string, string> streamRepoMap;

        public LocksSearchData(String id, ParmsLockSearchCriteria searchCriteria, ITeamRepository repository) {
            this.id = id;
            // repository must be non-null here, because its ConnectionInfo is read immediately.
            this.rURL = repository.ConnectionInfo.RepositoryURI;
            this.searchCriteria = searchCriteria;
            this.repository = repository;
            this.showFlowTargetLocks = false;
            this.resultCollection = new ObservableCollection<ISearchResultObject>();
        }

        /// <summary>
        /// Flow-target mode: no repository or criteria is held, and results come only from
        /// LockedResourcesCache.
        /// </summary>
        public LocksSearchData(String id, IDictionary<string, string> streamRepoMap) {
            this.id = id;
            this.rURL = null;
            this.searchCriteria = null;
            this.repository = null;
            this.showFlowTargetLocks = true;
            this.streamRepoMap = streamRepoMap;
            this.resultCollection = new ObservableCollection<ISearchResultObject>();
        }

        public string Description {
            get { return this.id; }
        }

        public ObservableCollection<ISearchResultObject> SearchEntries {
            get { return this.resultCollection; }
        }

        /// <summary>
        /// The monitor has 110 units: 10 reported up front and 100 given to the lock fetch. The
        /// flow-target branch reports no further work.
        /// </summary>
        public void Compute(IProgressMonitor topMonitor) {
            IProgressMonitor monitor = ProgressMonitorUtil.BeginWork(topMonitor, FilesystemUIResources.FetchingLocksSets, 110);
            monitor.Worked(10);
            if (showFlowTargetLocks) {
                CreateResultCollection(GetFlowTargetLocks());
            } else {
                // GetLocks returns null when the SCM REST service is unavailable, and then no
                // results are shown.
                LocksInfo info = GetLocks(this.repository, this.searchCriteria, new SubProgressMonitor(monitor, 100));
                if (info != null) {
                    this.CreateResultCollection(info.Locks, info.Keys);
                } else {
                    // Clearing keeps rows from an earlier Compute from staying on screen when the
                    // service cannot be reached.
                    this.resultCollection.Clear();
                }
            }
            // Cancellation is checked only after the rows are built.
            ProgressMonitorUtil.CheckCancel(monitor);
            monitor.Done();
        }

        public static LocksInfo GetLocks(ITeamRepository repository, ParmsLockSearchCriteria searchCriteria, IProgressMonitor monitor) {
            // Of these 110 units, finding locks and resolving names get 50 each.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingLocksSets, 110);
            try {
                ServiceInterfaceManager mgr = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
                IScmRestService scmService = mgr.GetModeledRestServiceInterface<IScmRestService>();
                ProgressMonitorUtil.CheckCancel(monitor);
                // A missing service makes the result null, and Compute then clears the rows.
                if (scmService == null) {
                    return null;
                }
                WorkspaceLocks[] locks = scmService.getFindLocks(searchCriteria, new SubProgressMonitor(monitor, 50));
                ProgressMonitorUtil.CheckCancel(monitor);
                return GetLocksDetails(locks, repository, new SubProgressMonitor(monitor, 50));
            } finally {
                monitor.Done();
            }
        }

        private static LocksInfo GetLocksDetails(WorkspaceLocks[] locks, ITeamRepository repository, IProgressMonitor monitor) {
            try {
                // Names are fetched with at most five kinds of query: per-component path queries,
                // then one workspace-details call, one component call and one contributor call.
                monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingLocksSets, 470);
                // Each Fill method skips IDs already present, so the first name recorded for an ID
                // wins.
                IDictionary<string, string> keys = new Dictionary<string, string>();
                ServiceInterfaceManager mgr = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
                IScmRichClientRestService scmService = mgr.GetModeledRestServiceInterface<IScmRichClientRestService>();
                monitor.Worked(10);

                List<string> workspaces; List<string> components; List<string> contributors;
                List<ParmsGetPaths> pathArgs = GetQueryArguments(locks, out workspaces, out components, out contributors);
                monitor.Worked(10);
                // The list is empty when no component lock has contributor locks. No path query is
                // sent then, and file rows show Unknown.
                if (pathArgs.Count > 0) {
                    // The path queries share 100 units by integer division. For example, 3 queries
                    // get 33 each, and more than 100 queries get 0 each.
                    int workUnit = 100 / pathArgs.Count;
                    foreach (ParmsGetPaths pathArg in pathArgs) {
                        ScmPathList paths = scmService.getPaths(pathArg, new SubProgressMonitor(monitor, workUnit));
                        FillFileKeyMap(paths, keys);
                        monitor.Worked(workUnit);
                    }
                }
                // GetQueryArguments never returns null lists, so this test in effect skips the
                // server call when a list is empty.
                if (workspaces != null && workspaces.Count > 0) {
                    List<QueryWorkspace> queryArgs = new List<QueryWorkspace>(workspaces.Count);
                    foreach (string workspace in workspaces) {
                        // Every workspace is queried against the same repository URI as the locks.
                        queryArgs.Add(new QueryWorkspace(repository.ConnectionInfo.RepositoryURI, workspace, false, false));
                    }
                    List<WorkspaceDetailsDTO> workspaceDetails = FilesystemClient.DefaultInstance.GetWorkspaceDetails(queryArgs, new SubProgressMonitor(monitor, 100));
                    FillWorkspaceKeyMap(workspaceDetails, keys);
                }
                if (components != null && components.Count > 0) {
                    ParmsGetComponents parm = new ParmsGetComponents() { componentItemIds = components.ToArray() };
                    ScmComponent2List componentsInfo = scmService.getComponents2(parm, new SubProgressMonitor(monitor, 100));
                    FillComponentKeyMap(componentsInfo, keys);
                }
                if (contributors != null && contributors.Count > 0) {
                    ParmsGetContributors parm = new ParmsGetContributors() { contributorItemIds = contributors.ToArray() };
                    ScmContributorList contributorInfo = scmService.getContributors(parm, new SubProgressMonitor(monitor, 100));
                    FillContributorKeyMap(contributorInfo, keys);
                }
                return new LocksInfo(locks, keys);
            } finally {
                monitor.Done();
            }
        }

        private static void FillWorkspaceKeyMap(IEnumerable<WorkspaceDetailsDTO> workspaces, IDictionary<string, string> dictionary) {
            if (workspaces != null) {
                foreach (WorkspaceDetailsDTO workspace in workspaces) {
                    // Null entries in the details list are skipped.
                    if (workspace != null && !dictionary.ContainsKey(workspace.ItemId)) {
                        dictionary[workspace.ItemId] = workspace.Name;
                    }
                }
            }
        }

        private static void FillContributorKeyMap(ScmContributorList contributors, IDictionary<string, string> dictionary) {
            if (contributors != null && contributors.Contributors != null) {
                foreach (ScmContributor contributor in contributors.Contributors) {
                    // An ID already in the dictionary keeps its earlier name.
                    if (!dictionary.ContainsKey(contributor.ItemId)) {
                        dictionary[contributor.ItemId] = contributor.Name;
                    }
                }
            }
        }

        private static void FillComponentKeyMap(ScmComponent2List components, IDictionary<string, string> dictionary) {
            if (components != null && components.Components != null) {
                foreach (ScmComponent2 component in components.Components) {
                    if (!dictionary.ContainsKey(component.ItemId)) {
                        dictionary[component.ItemId] = component.Name;
                    }
                }
            }
        }

        private static void FillFileKeyMap(ScmPathList result, IDictionary<string, string> dictionary) {
            if (result != null && result.Paths != null) {
                foreach (ScmPath path in result.Paths) {
                    // A file's name is the last segment of its path, so ["src", "Main.cs"] gives
                    // "Main.cs". A path with no segments or an empty last segment leaves the file
                    // unnamed.
                    if (path.Segments != null && path.Segments.Length > 0 && !String.IsNullOrEmpty(path.Segments[path.Segments.Length - 1])
                        && !dictionary.ContainsKey(path.Versionable.ItemId)) {
                        dictionary[path.Versionable.ItemId] = path.Segments[path.Segments.Length - 1];
                    }
                }
            }
        }

        /// <summary>
        /// Walks the lock tree from workspace to component to contributor to versionable. It
        /// collects distinct workspace, component and contributor IDs and builds one path query for
        /// each component lock that has contributor locks. For example, one workspace with two such
        /// components, each with one contributor locking two files, gives workspaces [ws],
        /// components [c1, c2] and two queries with two file IDs each.
        /// </summary>
        private static List<ParmsGetPaths> GetQueryArguments(WorkspaceLocks[] locks, out List<string> workspaces, out List<string> components, out List<string> contributors) {
            List<ParmsGetPaths> lstPathArg = new List<ParmsGetPaths>();
            workspaces = new List<string>();
            components = new List<string>();
            contributors = new List<string>();
            if (locks != null) {
                for (int i = 0; i < locks.Length; i++) {
                    WorkspaceLocks wklocks = locks[i];
                    // Workspace is dereferenced without a null check, so every WorkspaceLocks
                    // entry must have one.
                    if (!workspaces.Contains(wklocks.Workspace.ItemId)) {
                        workspaces.Add(wklocks.Workspace.ItemId);
                    }
                    if (wklocks.ComponentLocks != null) {
                        foreach (ComponentLocks complocks in wklocks.ComponentLocks) {
                            if (!components.Contains(complocks.Component.ItemId)) {
                                components.Add(complocks.Component.ItemId);
                            }
                            // A query is still added when none of the contributors lists
                            // versionables, and its ID arrays are then empty.
                            if (complocks.ContributorLocks != null) {
                                ParmsGetPaths pathArg = new ParmsGetPaths();
                                pathArg.contextItemNamespace = "com.ibm.team.scm";
                                pathArg.contextItemType = "Workspace";
                                pathArg.contextItemId = wklocks.Workspace.ItemId;
                                pathArg.componentItemId = complocks.Component.ItemId;
                                List<String> versionableItemNamespaces = new List<string>();
                                List<String> versionableItemTypes = new List<string>();
                                List<String> versionableItemIds = new List<string>();
                                foreach (ContributorLocks conlcoks in complocks.ContributorLocks) {
                                    if (!contributors.Contains(conlcoks.Contributor.ItemId)) {
                                        contributors.Add(conlcoks.Contributor.ItemId);
                                    }
                                    if (conlcoks.Versionables != null) {
                                        foreach (IVersionableHandle versionable in conlcoks.Versionables) {
                                            // Every locked versionable is asked for as a file
                                            // item.
                                            versionableItemNamespaces.Add("com.ibm.team.filesystem");
                                            versionableItemTypes.Add("FileItem");
                                            versionableItemIds.Add(versionable.ItemId);
                                        }
                                    }
                                }
                                // The three arrays run in parallel: index i of each describes the
                                // same versionable.
                                pathArg.versionableItemNamespaces = versionableItemNamespaces.ToArray();
                                pathArg.versionableItemTypes = versionableItemTypes.ToArray();
                                pathArg.versionableItemIds = versionableItemIds.ToArray();
                                lstPathArg.Add(pathArg);
                            }
                        }
                    }
                }
            }
            return lstPathArg;
        }

        /// <summary>
        /// Reads every key in the singleton cache and skips keys whose lock info comes back null.
        /// </summary>
        private static List<LockedResourcesCache.LockedResourcesInfo> GetFlowTargetLocks() {
            LockedResourcesCache cache = LockedResourcesCache.Instance;
            List<LockedResourcesCache.LockedResourcesInfo> lstLocks = new List<LockedResourcesCache.LockedResourcesInfo>(cache.AllLockedResourcesKeys.Count);
            foreach (LockedResourcesCache.LockedResourcesInfoKey lockedWorkspaceKey in cache.AllLockedResourcesKeys) {
                LockedResourcesCache.LockedResourcesInfo lockInfo = cache.GetLockInfo(lockedWorkspaceKey);
                if (lockInfo != null) {
                    lstLocks.Add(lockInfo);
                }
            }
            return lstLocks;
        }

        private void CreateResultCollection(IEnumerable<LockedResourcesCache.LockedResourcesInfo> locks) {
            // A null input leaves the existing rows untouched instead of clearing them.
            if (locks != null) {
                this.resultCollection.Clear();
                foreach (LockedResourcesCache.LockedResourcesInfo lockedWorkspaceInfo in locks) {
                    // A stream with no known URL still gets a row, but with a null LockWrapper and
                    // a null or empty URL.
                    string repoURL = GetRepoURL(lockedWorkspaceInfo.StreamId);
                    LockWrapper lockWrapper = null;
                    if (!String.IsNullOrEmpty(repoURL)) {
                        lockWrapper = new LockWrapper(repoURL, lockedWorkspaceInfo.FileId, lockedWorkspaceInfo.FileName, lockedWorkspaceInfo.ComponentId, lockedWorkspaceInfo.StreamId);
                    }
                    // Control characters are removed from the file name before display.
                    LocksViewObject viewObject = new LocksViewObject(lockWrapper, repoURL) {
                        Name = LabelUtil.RemoveControlCharacters(lockedWorkspaceInfo.FileName),
                        Component = lockedWorkspaceInfo.ComponentName,
                        Owner = lockedWorkspaceInfo.ContributorName,
                        Stream = lockedWorkspaceInfo.StreamName
                    };
                    this.resultCollection.Add(viewObject);
                }
            }
        }

        /// <summary>
        /// TryGetValue leaves result null when the ID is missing, and a null map also gives null.
        /// </summary>
        private string GetRepoURL(string id) {
            string result = null;
            if (streamRepoMap != null) {
                streamRepoMap.TryGetValue(id, out result);
            }
            return result;
        }

        /// <summary>
        /// Emits one row per locked versionable, skipping null branches at each level of the tree.
        /// Every name comes from keys, and any missing ID shows as Unknown.
        /// </summary>
        private void CreateResultCollection(WorkspaceLocks[] result, IDictionary<string, string> keys) {
            if (result != null) {
                // A null lock array leaves the previous rows in place.
                this.resultCollection.Clear();
                for (int i = 0; i < result.Length; i++) {
                    WorkspaceLocks wklocks = result[i];
                    if (wklocks.ComponentLocks != null) {
                        foreach (ComponentLocks complocks in wklocks.ComponentLocks) {
                            if (complocks.ContributorLocks != null) {
                                foreach (ContributorLocks conlcoks in complocks.ContributorLocks) {
                                    if (conlcoks.Versionables != null) {
                                        foreach (IVersionableHandle versionable in conlcoks.Versionables) {
                                            LockWrapper lockWrapper = new LockWrapper(this.rURL, versionable.ItemId, versionable.ItemId, complocks.Component.ItemId, wklocks.Workspace.ItemId);
                                            string workspaceName;
                                            // The workspace name is shown in the row's Stream
                                            // column.
                                            if (!keys.TryGetValue(wklocks.Workspace.ItemId, out workspaceName)) {
                                                workspaceName = FilesystemUIResources.Unknown;
                                            }
                                            string componentName;
                                            if (!keys.TryGetValue(complocks.Component.ItemId, out componentName)) {
                                                componentName = FilesystemUIResources.Unknown;
                                            }
                                            string ownerName;
                                            if (!keys.TryGetValue(conlcoks.Contributor.ItemId, out ownerName)) {
                                                ownerName = FilesystemUIResources.Unknown;
                                            }
                                            string versionName;
                                            if (!keys.TryGetValue(versionable.ItemId, out versionName)) {
                                                versionName = FilesystemUIResources.Unknown;
                                            }
                                            LocksViewObject viewObject = new LocksViewObject(lockWrapper, this.rURL) {
                                                Name = LabelUtil.RemoveControlCharacters(versionName),
                                                Component = componentName,
                                                Owner = ownerName,
                                                Stream = workspaceName
                                            };
                                            this.resultCollection.Add(viewObject);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
