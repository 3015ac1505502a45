/*
 * Keeps, per repository, the current contributor's workspaces and components, and keeps the
 * streams and components of project areas, filling each list from the repository the first time it
 * is asked for and serving copies of it afterwards. Every dictionary is guarded by one lock; reads
 * from the repository run outside that lock, and their result is then stored under it, so a later
 * read of the same key replaces an earlier one. The component lists of workspaces and streams
 * share one map keyed by the workspace or stream item id alone. Callers add, update or remove
 * entries as changes are reported, or call the Refresh methods to read a list again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.filesystem.client.registry
{
    /// <summary>
    /// The workspaces of the current contributor, the streams of project areas and the
    /// components of each, per repository, as the team artifact views show them. What is asked
    /// for is read from the repository once and kept; the views keep it up to date through the
    /// add, update and remove calls as they hear of changes, and refresh it on demand.
    /// </summary>
    public class WorkspaceRegistry
    {
        /// <summary>
        /// The single shared instance; the constructor is private, so all callers go through
        /// DefaultInstance and see the same cached lists.
        /// </summary>
        private static readonly WorkspaceRegistry defaultInstance = new WorkspaceRegistry();

        /// <summary>
        /// Every read or write of the five dictionaries below takes this lock, while repository
        /// reads are made outside it so that network calls never hold it.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Used both as the key comparer of the repository-keyed maps and directly in
        /// GetCachedStreamsInRepository, so repositories are matched the same way everywhere.
        /// </summary>
        private readonly RepositoryComparer repositories = new RepositoryComparer();
        /// <summary>The current contributor's workspaces, by repository.</summary>
        private readonly Dictionary<ITeamRepository, List<WorkspaceWorkingCopy>> workspaces;
        /// <summary>The components of each workspace or stream, by its item id.</summary>
        private readonly Dictionary<String, List<ComponentWorkingCopy>> components = new Dictionary<String, List<ComponentWorkingCopy>>();
        /// <summary>The streams of each project area, and the project areas themselves.</summary>
        private readonly Dictionary<ProjectAreaWorkingCopy, List<StreamWorkingCopy>> streams;
        /// <summary>The components owned by the current contributor, by repository.</summary>
        private readonly Dictionary<ITeamRepository, List<ComponentWorkingCopy>> contributorComponents;
        /// <summary>The components owned by each project area or its team areas.</summary>
        private readonly Dictionary<ProjectAreaWorkingCopy, List<ComponentWorkingCopy>> projectAreaComponents;

        private WorkspaceRegistry()
        {
            // Both repository-keyed maps match keys with the RepositoryComparer rather than
            // default reference equality.
            workspaces = new Dictionary<ITeamRepository, List<WorkspaceWorkingCopy>>(repositories);
            contributorComponents = new Dictionary<ITeamRepository, List<ComponentWorkingCopy>>(repositories);
            // The project-area-keyed maps each get their own ProjectAreaComparer, so different
            // ProjectAreaWorkingCopy objects for one area are matched by that comparer's rule.
            streams = new Dictionary<ProjectAreaWorkingCopy, List<StreamWorkingCopy>>(new ProjectAreaComparer());
            projectAreaComponents = new Dictionary<ProjectAreaWorkingCopy, List<ComponentWorkingCopy>>(new ProjectAreaComparer());
        }

        public static WorkspaceRegistry DefaultInstance
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Reads the current contributor's workspaces of each logged in repository not read yet.
        /// </summary>
        public void InitializeWorkspaces(IProgressMonitor monitor)
        {
            // Only repositories in the logged-in state are read; others are skipped without
            // touching their cache entries.
            ITeamRepository[] connected = TeamRepositoryClient.DefaultInstance.GetTeamRepositories()
                .Where(r => r.State == TeamRepositoryState.STATE_LOGGED_IN).ToArray();
            // At least one unit of work is begun even when no repository is logged in, so the
            // monitor always gets a positive total before Done.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(connected.Length, 1));
            try
            {
                foreach (ITeamRepository repository in connected)
                {
                    // The refresh flag is false, so a repository whose workspaces are already kept
                    // is served from the cache and costs no read, which is what limits this to
                    // repositories not read yet.
                    GetCurrentContributorRepositoryWorkspaces(repository, false, new SubProgressMonitor(monitor, 1));
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        public List<WorkspaceWorkingCopy> GetWorkspaces()
        {
            lock (sync)
            {
                // Flattens the lists of all repositories into a new list, so the caller can change
                // it without affecting the cache.
                return workspaces.Values.SelectMany(list => list).ToList();
            }
        }

        public List<WorkspaceWorkingCopy> GetCurrentContributorRepositoryWorkspaces(ITeamRepository repository, IProgressMonitor monitor)
        {
            return GetCurrentContributorRepositoryWorkspaces(repository, false, monitor);
        }

        /// <summary>
        /// The workspaces the current contributor owns in the repository; read again when asked
        /// to refresh or not read yet.
        /// </summary>
        public List<WorkspaceWorkingCopy> GetCurrentContributorRepositoryWorkspaces(ITeamRepository repository, bool refresh, IProgressMonitor monitor)
        {
            lock (sync)
            {
                List<WorkspaceWorkingCopy> cached;
                // On a cache hit the monitor is still marked done, because callers hand in a
                // monitor expecting it to be finished either way; the list is copied so callers
                // cannot alter the kept one.
                if (!refresh && workspaces.TryGetValue(repository, out cached))
                {
                    monitor.Done();
                    return new List<WorkspaceWorkingCopy>(cached);
                }
            }
            // Called outside the lock: RefreshWorkspacesForRepository does its own locking around
            // the store.
            return RefreshWorkspacesForRepository(repository, monitor);
        }

        /// <summary>
        /// The workspaces of the current contributor kept for the repository, without reading.
        /// </summary>
        public List<WorkspaceWorkingCopy> GetCachedWorkspacesForCurrentContributor(ITeamRepository repository)
        {
            lock (sync)
            {
                List<WorkspaceWorkingCopy> cached;
                // A repository never read gives an empty list, not null, so callers cannot tell
                // "not read" from "no workspaces" here.
                return workspaces.TryGetValue(repository, out cached) ? new List<WorkspaceWorkingCopy>(cached) : new List<WorkspaceWorkingCopy>();
            }
        }

        /// <summary>
        /// The streams kept for the project areas of the repository, without reading.
        /// </summary>
        public List<StreamWorkingCopy> GetCachedStreamsInRepository(ITeamRepository repository)
        {
            lock (sync)
            {
                // Walks every project area entry and keeps those whose parent matches the
                // repository by the RepositoryComparer, then flattens their stream lists.
                return streams.Where(entry => repositories.Equals(entry.Key.Parent, repository)).SelectMany(entry => entry.Value).ToList();
            }
        }

        /// <summary>
        /// The workspaces loaded in the current sandbox.
        /// </summary>
        public List<WorkspaceWrapper> GetLoadedWorkspaces()
        {
            return SyncCache.Instance.GetLoadedWorkspaces();
        }

        public List<WorkspaceWorkingCopy> RefreshWorkspacesForRepository(ITeamRepository repository, IProgressMonitor monitor)
        {
            Contributor contributor = TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(repository);
            // Asks for the workspaces owned by the contributor's item id; the false flag is what
            // distinguishes this read from the stream read in RefreshStreams, which passes true
            // for the same call.
            List<WorkspaceWorkingCopy> read = ScmClient.DefaultInstance.GetWorkspacesOwnedBy(repository, new[] { contributor.ItemId }, false, monitor)
                .Select(workspace => new WorkspaceWorkingCopy(repository, workspace)).ToList();
            lock (sync)
            {
                // The whole list for the repository is replaced; component lists already kept
                // under the item ids of workspaces are not touched here.
                workspaces[repository] = read;
            }
            return new List<WorkspaceWorkingCopy>(read);
        }

        /// <summary>
        /// Reads the workspaces of every repository kept.
        /// </summary>
        public void RefreshWorkspaces(IProgressMonitor monitor)
        {
            List<ITeamRepository> kept;
            lock (sync)
            {
                // The keys are copied under the lock so the loop below can read each repository
                // without holding it; only repositories already kept are refreshed, not ones
                // logged in since.
                kept = workspaces.Keys.ToList();
            }
            // As in InitializeWorkspaces, one unit per repository and never fewer than one in
            // total.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(kept.Count, 1));
            try
            {
                foreach (ITeamRepository repository in kept)
                {
                    RefreshWorkspacesForRepository(repository, new SubProgressMonitor(monitor, 1));
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Reads the workspace again and keeps it in place of the old copy.
        /// </summary>
        public WorkspaceWorkingCopy RefreshWorkspace(WorkspaceWorkingCopy workspace, IProgressMonitor monitor)
        {
            com.ibm.team.scm.rest.dto.WorkspaceDTO read = ScmClient.DefaultInstance.GetWorkspace(workspace.Parent, workspace.DTO.ItemId, monitor);
            // A missing reply or one without a workspace is taken to mean the workspace no longer
            // exists, so it and its component list are dropped and null is returned.
            if (read == null || read.Workspace == null)
            {
                RemoveWorkspace(workspace);
                return null;
            }
            WorkspaceWorkingCopy refreshed = new WorkspaceWorkingCopy(workspace.Parent, read.Workspace);
            // UpdateWorkspace only replaces a copy already kept; if this workspace was not in the
            // cache, the refreshed copy is returned but not stored.
            UpdateWorkspace(refreshed);
            return refreshed;
        }

        public WorkspaceWorkingCopy GetWorkspace(ITeamRepository repository, String workspaceItemId)
        {
            lock (sync)
            {
                List<WorkspaceWorkingCopy> cached;
                // Null when the repository was never read or no kept workspace has that item id.
                return workspaces.TryGetValue(repository, out cached) ? cached.FirstOrDefault(w => w.DTO.ItemId == workspaceItemId) : null;
            }
        }

        public WorkspaceWorkingCopy GetWorkspace(ITeamRepository repository, Workspace workspace)
        {
            // A null workspace gives null without consulting the cache.
            return workspace == null ? null : GetWorkspace(repository, workspace.ItemId);
        }

        public WorkspaceWorkingCopy GetWorkspace(WorkspaceWorkingCopy workspace)
        {
            return GetWorkspace(workspace.Parent, workspace.DTO.ItemId);
        }

        /// <summary>
        /// Keeps a workspace that was created, with its components.
        /// </summary>
        public void AddNewWorkspace(WorkspaceWorkingCopy workspace, List<ComponentWorkingCopy> workspaceComponents)
        {
            lock (sync)
            {
                List<WorkspaceWorkingCopy> cached;
                // A repository not yet in the map gets a new list, so adding a workspace before
                // its repository is read creates the entry, and later
                // GetCurrentContributorRepositoryWorkspaces calls without refresh return only what
                // was added.
                if (!workspaces.TryGetValue(workspace.Parent, out cached))
                {
                    workspaces[workspace.Parent] = cached = new List<WorkspaceWorkingCopy>();
                }
                // Any copy with the same item id is removed first, so adding the same workspace
                // twice leaves one entry, the newest.
                cached.RemoveAll(w => w.DTO.ItemId == workspace.DTO.ItemId);
                cached.Add(workspace);
                // A null component list is kept as an empty list, so a later
                // GetComponentsForWorkspace without refresh returns empty instead of reading; the
                // list is copied so the caller's list stays separate from the cache.
                components[workspace.DTO.ItemId] = new List<ComponentWorkingCopy>(workspaceComponents ?? new List<ComponentWorkingCopy>());
            }
        }

        /// <summary>
        /// Keeps the changed copy of a workspace in place of the old one.
        /// </summary>
        public void UpdateWorkspace(WorkspaceWorkingCopy workspace)
        {
            lock (sync)
            {
                List<WorkspaceWorkingCopy> cached;
                if (workspaces.TryGetValue(workspace.Parent, out cached))
                {
                    // Matching is by item id; if the repository or the workspace is not kept,
                    // nothing changes.
                    int index = cached.FindIndex(w => w.DTO.ItemId == workspace.DTO.ItemId);
                    if (index >= 0)
                    {
                        cached[index] = workspace;
                    }
                }
            }
        }

        public void RemoveWorkspace(WorkspaceWorkingCopy workspace)
        {
            lock (sync)
            {
                List<WorkspaceWorkingCopy> cached;
                if (workspaces.TryGetValue(workspace.Parent, out cached))
                {
                    // Removes every copy with that item id from the repository's list.
                    cached.RemoveAll(w => w.DTO.ItemId == workspace.DTO.ItemId);
                }
                // The workspace's component list is removed even when its repository had no list
                // kept.
                components.Remove(workspace.DTO.ItemId);
            }
        }

        /// <summary>
        /// Forgets the workspaces of the repository and their components (on logout).
        /// </summary>
        public void RemoveWorkspacesForRepository(ITeamRepository repository)
        {
            lock (sync)
            {
                List<WorkspaceWorkingCopy> cached;
                if (workspaces.TryGetValue(repository, out cached))
                {
                    // Component lists are removed by each kept workspace's id before the
                    // repository entry itself is dropped, since the components map is not keyed by
                    // repository.
                    foreach (WorkspaceWorkingCopy workspace in cached)
                    {
                        components.Remove(workspace.DTO.ItemId);
                    }
                    workspaces.Remove(repository);
                }
            }
        }

        public List<ComponentWorkingCopy> GetComponentsForWorkspace(WorkspaceWorkingCopy workspace, IProgressMonitor monitor)
        {
            return GetComponentsForWorkspace(workspace, false, monitor);
        }

        /// <summary>
        /// The components of the workspace; read again when asked to refresh or not read yet.
        /// </summary>
        public List<ComponentWorkingCopy> GetComponentsForWorkspace(WorkspaceWorkingCopy workspace, bool refresh, IProgressMonitor monitor)
        {
            // Workspaces and streams both go through GetComponents with their DTO, which is why
            // one map serves both.
            return GetComponents(workspace.Parent, workspace.DTO, refresh, monitor);
        }

        public List<ComponentWorkingCopy> RefreshComponentsForWorkspace(WorkspaceWorkingCopy workspace, IProgressMonitor monitor)
        {
            return GetComponents(workspace.Parent, workspace.DTO, true, monitor);
        }

        public List<ComponentWorkingCopy> GetComponentsForStream(StreamWorkingCopy stream, IProgressMonitor monitor)
        {
            return GetComponents(stream.Repository, stream.DTO, false, monitor);
        }

        public List<ComponentWorkingCopy> RefreshComponentsForStream(StreamWorkingCopy stream, IProgressMonitor monitor)
        {
            return GetComponents(stream.Repository, stream.DTO, true, monitor);
        }

        private List<ComponentWorkingCopy> GetComponents(ITeamRepository repository, Workspace workspace, bool refresh, IProgressMonitor monitor)
        {
            lock (sync)
            {
                List<ComponentWorkingCopy> cached;
                // The cache is looked up by item id alone; on a hit the monitor is finished and a
                // copy returned.
                if (!refresh && components.TryGetValue(workspace.ItemId, out cached))
                {
                    monitor.Done();
                    return new List<ComponentWorkingCopy>(cached);
                }
            }
            // First reads the component entries of the workspace or stream, then turns that array
            // into working copies for the same repository and workspace.
            List<ComponentWorkingCopy> read = FilesystemClient.DefaultInstance.CreateComponentWorkingCopyList(repository, workspace,
                FilesystemClient.DefaultInstance.GetComponentsForWorkspace(repository, workspace.ItemId, monitor).ToArray());
            lock (sync)
            {
                // Overwrites any list stored while the read was running, so the newest completed
                // read wins.
                components[workspace.ItemId] = read;
            }
            return new List<ComponentWorkingCopy>(read);
        }

        public void SetAllComponentsForWorkspace(WorkspaceWorkingCopy workspace, List<ComponentWorkingCopy> workspaceComponents)
        {
            SetComponents(workspace.DTO.ItemId, workspaceComponents);
        }

        public void SetAllComponentsForStream(StreamWorkingCopy stream, List<ComponentWorkingCopy> streamComponents)
        {
            SetComponents(stream.DTO.ItemId, streamComponents);
        }

        private void SetComponents(String workspaceItemId, List<ComponentWorkingCopy> list)
        {
            lock (sync)
            {
                // Null becomes an empty list; the list is copied so later changes by the caller do
                // not reach the cache.
                components[workspaceItemId] = new List<ComponentWorkingCopy>(list ?? new List<ComponentWorkingCopy>());
            }
        }

        public void RemoveComponentsFromWorkspace(WorkspaceWorkingCopy workspace, List<ComponentWorkingCopy> removed)
        {
            // Only the item ids of the given components are used for matching.
            RemoveComponents(workspace.DTO.ItemId, removed.Select(c => c.ItemId));
        }

        public void RemoveComponentsFromWorkspace(WorkspaceWorkingCopy workspace, List<String> removedIds)
        {
            RemoveComponents(workspace.DTO.ItemId, removedIds);
        }

        public void RemoveComponentsFromStream(StreamWorkingCopy stream, List<ComponentWorkingCopy> removed)
        {
            RemoveComponents(stream.DTO.ItemId, removed.Select(c => c.ItemId));
        }

        public void RemoveComponentsFromStream(StreamWorkingCopy stream, List<String> removedIds)
        {
            RemoveComponents(stream.DTO.ItemId, removedIds);
        }

        private void RemoveComponents(String workspaceItemId, IEnumerable<String> ids)
        {
            // The ids are collected into a set before taking the lock, so each membership test
            // below is a hash lookup; ids not in the kept list are ignored.
            HashSet<String> removed = new HashSet<String>(ids);
            lock (sync)
            {
                List<ComponentWorkingCopy> cached;
                // When no list is kept for that workspace or stream, nothing is removed and no
                // entry is created.
                if (components.TryGetValue(workspaceItemId, out cached))
                {
                    cached.RemoveAll(c => removed.Contains(c.ItemId));
                }
            }
        }

        /// <summary>
        /// Puts the changed copies of components (renamed, new owner) in place of the old ones in
        /// every workspace kept.
        /// </summary>
        public void UpdateComponentsInAllWorkspaces(List<ComponentWorkingCopy> changed)
        {
            lock (sync)
            {
                // Only workspaces kept in the workspaces map are visited; components of streams
                // are handled by UpdateComponentsInAllStreams.
                foreach (WorkspaceWorkingCopy workspace in workspaces.Values.SelectMany(list => list))
                {
                    // Replace only swaps entries already present: with a kept list [A, B] and
                    // changed [A', C], the list becomes [A', B] and C is not added.
                    Replace(components, workspace.DTO.ItemId, changed);
                }
            }
        }

        /// <summary>
        /// As UpdateComponentsInAllWorkspaces, in the streams of the project area.
        /// </summary>
        public void UpdateComponentsInAllStreams(ProjectAreaWorkingCopy projectArea, List<ComponentWorkingCopy> changed)
        {
            lock (sync)
            {
                List<StreamWorkingCopy> list;
                // Streams of a project area not kept are left alone.
                if (streams.TryGetValue(projectArea, out list))
                {
                    foreach (StreamWorkingCopy stream in list)
                    {
                        Replace(components, stream.DTO.ItemId, changed);
                    }
                }
            }
        }

        /// <summary>
        /// Generic in the key so that it serves both the components map (keyed by item id) and
        /// contributorComponents (keyed by repository); callers must hold the lock, since it does
        /// not take it.
        /// </summary>
        private static void Replace<TKey>(Dictionary<TKey, List<ComponentWorkingCopy>> map, TKey key, List<ComponentWorkingCopy> changed)
        {
            List<ComponentWorkingCopy> cached;
            if (!map.TryGetValue(key, out cached))
            {
                // No kept list for the key means nothing to update.
                return;
            }
            foreach (ComponentWorkingCopy component in changed)
            {
                // Each changed component replaces the first entry with the same item id; list
                // order is kept.
                int index = cached.FindIndex(c => c.ItemId == component.ItemId);
                if (index >= 0)
                {
                    cached[index] = component;
                }
            }
        }

        /// <summary>
        /// The components owned by the current contributor in the repository.
        /// </summary>
        public List<ComponentWorkingCopy> GetComponentsForContributor(ITeamRepository repository, IProgressMonitor monitor)
        {
            lock (sync)
            {
                List<ComponentWorkingCopy> cached;
                // Unlike the workspace lookup there is no refresh flag; callers use
                // RefreshComponentsForRepository to read again.
                if (contributorComponents.TryGetValue(repository, out cached))
                {
                    monitor.Done();
                    return new List<ComponentWorkingCopy>(cached);
                }
            }
            return RefreshComponentsForRepository(repository, monitor);
        }

        public List<ComponentWorkingCopy> RefreshComponentsForRepository(ITeamRepository repository, IProgressMonitor monitor)
        {
            Contributor contributor = TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(repository);
            // The owner delegate ignores the component it is given, so every component read gets
            // the current contributor as its owner.
            List<ComponentWorkingCopy> read = ReadOwnedComponents(repository, new[] { contributor.ItemId },
                id => new ComponentOwnerWorkingCopy(contributor.ItemId, contributor.Name), monitor);
            lock (sync)
            {
                contributorComponents[repository] = read;
            }
            return new List<ComponentWorkingCopy>(read);
        }

        private static List<ComponentWorkingCopy> ReadOwnedComponents(ITeamRepository repository, String[] ownerIds, Func<ScmComponent, ComponentOwnerWorkingCopy> owner, IProgressMonitor monitor)
        {
            // Each component read becomes a working copy whose visibility combines its own
            // visibility and its project-area visibility, with the owner chosen by the delegate.
            return ScmClient.DefaultInstance.GetComponentsOwnedBy(repository, ownerIds, monitor)
                .Select(c => new ComponentWorkingCopy(repository, c.ItemId, c.Name, new SourceArtifactVisibility(c.Visibility, c.ProjectAreaVisibility), owner(c)))
                .ToList();
        }

        public void AddComponentsForContributor(ITeamRepository repository, List<ComponentWorkingCopy> added)
        {
            lock (sync)
            {
                List<ComponentWorkingCopy> cached;
                // Components are added only when the repository's list was already read; otherwise
                // nothing is kept, and a later read will fetch them all.
                if (contributorComponents.TryGetValue(repository, out cached))
                {
                    // Entries whose item id appears among the added ones are removed first, so the
                    // added copies replace them and are appended at the end; two entries with one
                    // id within the added list itself are both kept.
                    cached.RemoveAll(c => added.Any(a => a.ItemId == c.ItemId));
                    cached.AddRange(added);
                }
            }
        }

        public void RemoveComponentsForContributor(ITeamRepository repository, List<ComponentWorkingCopy> removed)
        {
            lock (sync)
            {
                List<ComponentWorkingCopy> cached;
                // A repository not yet read has nothing to remove from.
                if (contributorComponents.TryGetValue(repository, out cached))
                {
                    cached.RemoveAll(c => removed.Any(r => r.ItemId == c.ItemId));
                }
            }
        }

        /// <summary>
        /// Keeps the changed copy of a component of the current contributor.
        /// </summary>
        public void UpdateComponentForContributor(ITeamRepository repository, ComponentWorkingCopy component)
        {
            lock (sync)
            {
                // Wraps the one component in a list so the shared Replace can be used; a component
                // not already kept is not added.
                Replace(contributorComponents, repository, new List<ComponentWorkingCopy> { component });
            }
        }

        /// <summary>
        /// Forgets the current contributor's components of the repository (on logout).
        /// </summary>
        public void RemoveComponentFolderRepository(ITeamRepository repository)
        {
            lock (sync)
            {
                // Only the contributor's components are dropped; workspaces are forgotten
                // separately by RemoveWorkspacesForRepository.
                contributorComponents.Remove(repository);
            }
        }

        /// <summary>
        /// Keeps the project area, reading its streams when they were not read yet.
        /// </summary>
        public void AddProjectArea(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            lock (sync)
            {
                // A project area already kept, even with an empty stream list, is not read again.
                if (streams.ContainsKey(projectArea))
                {
                    monitor.Done();
                    return;
                }
            }
            // The read happens outside the lock, so two concurrent calls for one new area may both
            // read; the last to store wins.
            RefreshStreams(projectArea, monitor);
        }

        /// <summary>
        /// Forgets the project area with its streams and components.
        /// </summary>
        public void RemoveProjectArea(ProjectAreaWorkingCopy projectArea)
        {
            lock (sync)
            {
                List<StreamWorkingCopy> list;
                // Component lists of the area's streams are removed by stream item id, since the
                // components map does not know which area they belong to.
                if (streams.TryGetValue(projectArea, out list))
                {
                    foreach (StreamWorkingCopy stream in list)
                    {
                        components.Remove(stream.DTO.ItemId);
                    }
                    streams.Remove(projectArea);
                }
                // The area's own component list is dropped even if it had no streams kept.
                projectAreaComponents.Remove(projectArea);
            }
        }

        public List<StreamWorkingCopy> GetStreamsInProjectArea(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            lock (sync)
            {
                List<StreamWorkingCopy> cached;
                // Served from the cache when the area is kept, with the monitor finished;
                // otherwise the streams are read.
                if (streams.TryGetValue(projectArea, out cached))
                {
                    monitor.Done();
                    return new List<StreamWorkingCopy>(cached);
                }
            }
            return RefreshStreams(projectArea, monitor);
        }

        public StreamWorkingCopy GetStreamInProjectArea(ProjectAreaWorkingCopy projectArea, String streamItemId)
        {
            lock (sync)
            {
                List<StreamWorkingCopy> cached;
                // Null when the area is not kept or none of its streams has that item id.
                return streams.TryGetValue(projectArea, out cached) ? cached.FirstOrDefault(s => s.DTO.ItemId == streamItemId) : null;
            }
        }

        /// <summary>
        /// The team areas of the project area, those below them too.
        /// </summary>
        private static IEnumerable<TeamAreaWorkingCopy> TeamAreas(ProjectAreaWorkingCopy projectArea)
        {
            // Walks the team area tree depth-first with an explicit stack; Stack pushes the
            // initial areas in order, so the last one is popped first. With top-level [T1, T2]
            // where T1 has child T3, the order is T2, T1, T3.
            Stack<TeamAreaWorkingCopy> open = new Stack<TeamAreaWorkingCopy>(projectArea.teamAreas);
            while (open.Count > 0)
            {
                TeamAreaWorkingCopy teamArea = open.Pop();
                // A team area reached twice is yielded twice, which is why callers group the
                // result by item id.
                yield return teamArea;
                foreach (TeamAreaWorkingCopy child in teamArea.Children)
                {
                    open.Push(child);
                }
            }
        }

        /// <summary>
        /// Reads the streams that the project area or one of its team areas owns.
        /// </summary>
        public List<StreamWorkingCopy> RefreshStreams(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // Team areas are indexed by item id, keeping the first of any duplicates, so each
            // owner id is asked for once and can be mapped back to its area.
            Dictionary<String, TeamAreaWorkingCopy> teamAreas = TeamAreas(projectArea).GroupBy(t => t.ItemId).ToDictionary(g => g.Key, g => g.First());
            // The owner ids start with the project area and follow with every team area below it.
            String[] owners = new[] { projectArea.DTO.ItemId }.Concat(teamAreas.Keys).ToArray();
            // Each stream is parented to the team area that owns it when the owner is one of those
            // ids; otherwise, including a stream with no owner, it is parented to the project
            // area.
            List<StreamWorkingCopy> read = ScmClient.DefaultInstance.GetWorkspacesOwnedBy(projectArea.Parent, owners, true, monitor)
                .Select(stream => stream.Owner != null && teamAreas.ContainsKey(stream.Owner.ItemId)
                    ? new StreamWorkingCopy(teamAreas[stream.Owner.ItemId], stream)
                    : new StreamWorkingCopy(projectArea, stream)).ToList();
            lock (sync)
            {
                // The area's whole stream list is replaced; component lists of streams that
                // dropped out stay keyed by their ids.
                streams[projectArea] = read;
            }
            return new List<StreamWorkingCopy>(read);
        }

        /// <summary>
        /// Reads the stream again and keeps it in place of the old copy; null when it is gone.
        /// </summary>
        public StreamWorkingCopy RefreshSteam(ProjectAreaWorkingCopy projectArea, String streamItemId, IProgressMonitor monitor)
        {
            // The kept copy is looked up before reading so that its team area parent can be
            // carried over and so the right call, update or add, is chosen afterwards.
            StreamWorkingCopy old = GetStreamInProjectArea(projectArea, streamItemId);
            com.ibm.team.scm.rest.dto.WorkspaceDTO read = ScmClient.DefaultInstance.GetWorkspace(projectArea.Parent, streamItemId, monitor);
            // As in RefreshWorkspace, a missing reply means the stream is gone: a kept copy is
            // removed with its components, and null is returned either way.
            if (read == null || read.Workspace == null)
            {
                if (old != null)
                {
                    RemoveStream(projectArea, old);
                }
                return null;
            }
            // A stream kept under a team area stays under it; a stream not kept before is parented
            // to the project area, whoever owns it.
            StreamWorkingCopy refreshed = old != null && old.ParentTeamArea != null
                ? new StreamWorkingCopy(old.ParentTeamArea, read.Workspace)
                : new StreamWorkingCopy(projectArea, read.Workspace);
            if (old != null)
            {
                UpdateStream(refreshed);
            }
            else
            {
                // Passing null components leaves any component list already kept for the stream's
                // id as it is.
                AddNewStream(projectArea, refreshed, null);
            }
            return refreshed;
        }

        public void AddNewStream(ProjectAreaWorkingCopy projectArea, StreamWorkingCopy stream, List<ComponentWorkingCopy> streamComponents)
        {
            lock (sync)
            {
                List<StreamWorkingCopy> list;
                // A project area not kept gets a new list here, after which
                // GetStreamsInProjectArea and AddProjectArea treat the area as read and do not
                // read its other streams.
                if (!streams.TryGetValue(projectArea, out list))
                {
                    streams[projectArea] = list = new List<StreamWorkingCopy>();
                }
                // A stream with the same item id is removed first, so the list never holds two
                // copies of one stream.
                list.RemoveAll(s => s.DTO.ItemId == stream.DTO.ItemId);
                list.Add(stream);
                // Null leaves the component map untouched, unlike AddNewWorkspace, which stores an
                // empty list for null.
                if (streamComponents != null)
                {
                    components[stream.DTO.ItemId] = new List<ComponentWorkingCopy>(streamComponents);
                }
            }
        }

        /// <summary>
        /// Keeps the changed copy of a stream in place of the old one in its project area.
        /// </summary>
        public void UpdateStream(StreamWorkingCopy stream)
        {
            lock (sync)
            {
                // Searches every project area, since the stream does not name its area here, and
                // replaces each match; a stream not kept is not added.
                foreach (List<StreamWorkingCopy> list in streams.Values)
                {
                    int index = list.FindIndex(s => s.DTO.ItemId == stream.DTO.ItemId);
                    if (index >= 0)
                    {
                        list[index] = stream;
                    }
                }
            }
        }

        public void RemoveStream(ProjectAreaWorkingCopy projectArea, StreamWorkingCopy stream)
        {
            lock (sync)
            {
                List<StreamWorkingCopy> list;
                if (streams.TryGetValue(projectArea, out list))
                {
                    list.RemoveAll(s => s.DTO.ItemId == stream.DTO.ItemId);
                }
                // The stream's component list is removed even when the area had no list kept.
                components.Remove(stream.DTO.ItemId);
            }
        }

        /// <summary>
        /// The components owned by the project area or one of its team areas.
        /// </summary>
        public List<ComponentWorkingCopy> GetComponentsForProjectArea(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            lock (sync)
            {
                List<ComponentWorkingCopy> cached;
                // Served from the cache when kept, otherwise read through
                // RefreshComponentsForProjectArea.
                if (projectAreaComponents.TryGetValue(projectArea, out cached))
                {
                    monitor.Done();
                    return new List<ComponentWorkingCopy>(cached);
                }
            }
            return RefreshComponentsForProjectArea(projectArea, monitor);
        }

        public List<ComponentWorkingCopy> RefreshComponentsForProjectArea(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // Same owner set as RefreshStreams: the project area's id followed by the ids of its
            // team areas, duplicates removed.
            Dictionary<String, TeamAreaWorkingCopy> teamAreas = TeamAreas(projectArea).GroupBy(t => t.ItemId).ToDictionary(g => g.Key, g => g.First());
            String[] owners = new[] { projectArea.DTO.ItemId }.Concat(teamAreas.Keys).ToArray();
            // A component owned by one of the team areas gets that team area as owner, with the
            // team-area kind; every other component, including one with no owner, gets the project
            // area with the project-area kind.
            List<ComponentWorkingCopy> read = ReadOwnedComponents(projectArea.Parent, owners, c => c.Owner != null && teamAreas.ContainsKey(c.Owner.ItemId)
                ? new ComponentOwnerWorkingCopy(c.Owner.ItemId, teamAreas[c.Owner.ItemId].Name, FilesystemClient.TEAM_AREA)
                : new ComponentOwnerWorkingCopy(projectArea.DTO.ItemId, projectArea.DTO.Name, FilesystemClient.PROJECT_AREA), monitor);
            lock (sync)
            {
                projectAreaComponents[projectArea] = read;
            }
            return new List<ComponentWorkingCopy>(read);
        }

        public void AddComponentsForProjectArea(ProjectAreaWorkingCopy projectArea, List<ComponentWorkingCopy> added)
        {
            lock (sync)
            {
                List<ComponentWorkingCopy> cached;
                // Only applied when the area's components were already read; added copies replace
                // entries with the same item id and go to the end.
                if (projectAreaComponents.TryGetValue(projectArea, out cached))
                {
                    cached.RemoveAll(c => added.Any(a => a.ItemId == c.ItemId));
                    cached.AddRange(added);
                }
            }
        }

        public void RemoveComponentsForProjectArea(ProjectAreaWorkingCopy projectArea, List<ComponentWorkingCopy> removed)
        {
            lock (sync)
            {
                List<ComponentWorkingCopy> cached;
                // Nothing is removed when the area's components were never read.
                if (projectAreaComponents.TryGetValue(projectArea, out cached))
                {
                    cached.RemoveAll(c => removed.Any(r => r.ItemId == c.ItemId));
                }
            }
        }

        /// <summary>
        /// The streams kept for the project areas of every repository, without reading.
        /// </summary>
        public List<StreamWorkingCopy> GetCachedStreams()
        {
            lock (sync)
            {
                // Flattens the stream lists of all kept project areas into one new list,
                // regardless of repository.
                return streams.SelectMany(entry => entry.Value).ToList();
            }
        }
    }
}
