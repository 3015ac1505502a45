/*
 * Turns workspace, stream, component, flow target, snapshot and baseline requests into calls on
 * the file system REST service of a repository, which GetService looks up again on every call.
 * Most methods build parameter objects (ParmsSaveWorkspace, ParmsComponentSeed, ParmsFlowTarget,
 * ParmsComponentOwner) from working copies and editor change sets, then turn the DTOs that come
 * back into working copies. Repositories given by URL are resolved through the default
 * TeamRepositoryClient, and an unknown URL throws. The single-id GetWorkspaceDetails underlies the
 * component, flow target and remote item lookups. Apart from the constants, the class keeps no
 * state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.filesystem.service.@internal.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.editors;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The workspace, stream and component calls: answered by the file system service of the
    /// repository.
    /// </summary>
    public partial class FilesystemClient : IFilesystemRestClient
    {
        /// <summary>
        /// The kinds of owner of a component or stream, as the repository names their item types.
        /// </summary>
        public const string PROJECT_AREA = ProcessAreaWorkingCopy.PROJECT_AREA;
        public const string TEAM_AREA = ProcessAreaWorkingCopy.TEAM_AREA;
        public const string CONTRIBUTOR = ContributorHandle.TYPE;

        /// <summary>
        /// The kinds of seed a component is added from.
        /// </summary>
        public const string SEED_WORKSPACE = "workspace";
        public const string SEED_BASELINE = "baseline";

        /// <summary>
        /// A thin alias, so that every service call in this part of the class goes through one
        /// lookup per call and nothing is cached here.
        /// </summary>
        private static IFilesystemRestService GetService(ITeamRepository repository)
        {
            return GetFilesystemRestService(repository);
        }

        /// <summary>
        /// The URI of the repository with the id, among the repositories the client knows; null
        /// when it knows none with that id.
        /// </summary>
        public String GetRepositoryUrl(String repositoryId)
        {
            // Looked up by id among the repositories the client already knows; it connects to
            // nothing new.
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepositoryById(repositoryId);
            // A repository without connection info also yields null rather than throwing.
            return repository == null || repository.ConnectionInfo == null ? null : repository.ConnectionInfo.RepositoryURI;
        }

        /// <summary>
        /// Asks for a one-element id array and unwraps the answer. The refresh flag is not passed
        /// on; the service always answers from the repository.
        /// </summary>
        public WorkspaceDetailsDTO GetWorkspaceDetails(ITeamRepository repository, String workspaceItemId, bool includeComponents, bool refresh, IProgressMonitor monitor)
        {
            WorkspaceDetailsDTO[] details = GetService(repository).getWorkspaceDetails(new[] { workspaceItemId }, includeComponents, monitor);
            // A null or empty answer gives null, so callers must test for null before using
            // Components or FlowEntries.
            return details == null || details.Length == 0 ? null : details[0];
        }

        /// <summary>
        /// The details of each queried workspace, in order, asking each repository once.
        /// </summary>
        public List<WorkspaceDetailsDTO> GetWorkspaceDetails(List<QueryWorkspace> queries, IProgressMonitor monitor)
        {
            // Reserves one unit per query, with a floor of one so that an empty list still opens
            // valid work. For example, three queries over two repositories (two and one) use 2 + 1
            // = 3 units, and each group consumes its own share through a SubProgressMonitor.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(queries.Count, 1));
            try
            {
                // Keyed by the query objects, so each answer can be mapped back to the caller's
                // query whatever the grouping.
                Dictionary<QueryWorkspace, WorkspaceDetailsDTO> found = new Dictionary<QueryWorkspace, WorkspaceDetailsDTO>();
                // Makes one service call per distinct RepositoryURL; the groups keep the order in
                // which their URLs first appear.
                foreach (IGrouping<string, QueryWorkspace> group in queries.GroupBy(query => query.RepositoryURL))
                {
                    // Throws for an unknown URL, which aborts the whole batch, including groups
                    // already answered.
                    ITeamRepository repository = GetRepository(group.Key);
                    List<QueryWorkspace> inRepository = group.ToList();
                    // Component hierarchy is fetched for the whole group if any one query in it
                    // asks for it. A null answer becomes an empty array, so none of that group's
                    // queries are found.
                    WorkspaceDetailsDTO[] details = GetService(repository).getWorkspaceDetails(
                        inRepository.Select(query => query.WorkspaceItemId).ToArray(), inRepository.Any(query => query.IncludeComponentHierarchy),
                        new SubProgressMonitor(monitor, inRepository.Count)) ?? new WorkspaceDetailsDTO[0];
                    // Pairs ids with answers by position, so the service must answer in request
                    // order. A short answer leaves the trailing queries out: ids [a, b, c] with
                    // two details gives entries for a and b only.
                    for (int i = 0; i < inRepository.Count && i < details.Length; i++)
                    {
                        found[inRepository[i]] = details[i];
                    }
                }
                // Returns answers in the caller's original order and drops unanswered queries, so
                // the list can be shorter than the queries and its indexes need not match theirs.
                return queries.Where(found.ContainsKey).Select(query => found[query]).ToList();
            }
            finally
            {
                // Runs even when a lookup throws, so the monitor is always closed.
                monitor.Done();
            }
        }

        private static ITeamRepository GetRepository(String repositoryURL)
        {
            ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(repositoryURL);
            if (repository == null)
            {
                // The exception carries the requested URL together with every repository the
                // client knows.
                throw new com.ibm.team.repository.common.exception.UnknownRepositoryException(repositoryURL, TeamRepositoryClient.DefaultInstance.GetTeamRepositories());
            }
            return repository;
        }

        /// <summary>
        /// Creates the workspace or stream (no item id) or saves the changes made to it in its
        /// editor: name, description, owner, read access, components and flow targets.
        /// </summary>
        public WorkspaceDetailsDTO SaveChangesToWorkspace(ITeamRepository repository, String workspaceItemId, String name, String description, bool isStream,
            object owner, String visibility, String projectAreaScope, List<ComponentWorkingCopy> existingComponents, ComponentEditChanges componentChanges,
            List<FlowTargetWorkingCopy> existingFlowTargets, FlowTargetEditChanges flowTargetChanges, IProgressMonitor monitor)
        {
            // A null item id passes straight through; per the summary, that is the create case.
            ParmsSaveWorkspace parms = new ParmsSaveWorkspace { workspaceItemId = workspaceItemId, name = name, description = description, stream = isStream, visibility = visibility, projectAreaItemId = projectAreaScope };
            // Leaves both owner fields null when the owner is null or of a kind GetOwner does not
            // recognise.
            GetOwner(owner, out parms.ownerItemId, out parms.ownerType);
            // Without a change set, every component field of the parameters stays unset rather
            // than being sent as an empty array.
            if (componentChanges != null)
            {
                parms.componentsToCreate = componentChanges.NewComponents.ToArray();
                parms.componentsToRemove = componentChanges.ComponentsToBeDeleted.Select(c => c.ItemId).ToArray();
                parms.componentsToRename = componentChanges.RenamedComponents.Select(c => new ParmsRenameComponent { componentItemId = c.ItemId, name = c.Name }).ToArray();
                // Baseline seeds come first and use this repository's URI; seeds from another
                // workspace use the component's own repository and its parent workspace id (null
                // when it has no parent).
                parms.componentsToAdd = componentChanges.BaselinedComponentsToBeAdded
                    .Select(b => new ParmsComponentSeed { repositoryUrl = repository.ConnectionInfo.RepositoryURI, itemId = b.Baseline.ItemId, itemTypeId = SEED_BASELINE, componentItemId = b.ComponentId })
                    .Concat(componentChanges.ComponentsToBeAddedFromAnotherWorkspace
                        .Select(c => new ParmsComponentSeed { repositoryUrl = c.Repository.ConnectionInfo.RepositoryURI, itemId = c.Parent == null ? null : c.Parent.ItemId, itemTypeId = SEED_WORKSPACE, componentItemId = c.ItemId }))
                    .ToArray();
                // One owner record per changed component, converted by ToParmsComponentOwner.
                parms.componentOwners = componentChanges.ComponentsThatChangedOwner.Select(change => ToParmsComponentOwner(change)).ToArray();
            }
            if (flowTargetChanges != null)
            {
                List<ParmsFlowTarget> targets = new List<ParmsFlowTarget>();
                // Walks the existing targets first, then the scope changes. An entry is skipped
                // when its item id is already in the list or is marked for removal, so each target
                // id is sent at most once.
                foreach (FlowTargetWorkingCopy target in (existingFlowTargets ?? new List<FlowTargetWorkingCopy>()).Concat(flowTargetChanges.FlowTargetScopeChanges))
                {
                    if (targets.Any(t => t.workspaceItemId == target.ItemId) || flowTargetChanges.FlowTargetsToRemove.Any(t => t.ItemId == target.ItemId))
                    {
                        continue;
                    }
                    // When a new default or current target is named, only the matching target gets
                    // true and every other gets false; otherwise each keeps its own flag. With a
                    // new default B, A is sent false and B true.
                    targets.Add(new ParmsFlowTarget
                    {
                        repositoryUrl = target.RepositoryUri,
                        workspaceItemId = target.ItemId,
                        defaultFlow = flowTargetChanges.NewDefaultFlowTarget != null ? flowTargetChanges.NewDefaultFlowTarget.ItemId == target.ItemId : target.DefaultFlow,
                        currentFlow = flowTargetChanges.NewCurrentFlowTarget != null ? flowTargetChanges.NewCurrentFlowTarget.ItemId == target.ItemId : target.CurrentFlow,
                        scopedComponentItemIds = target.ScopedComponentItemIds == null ? null : target.ScopedComponentItemIds.ToArray()
                    });
                }
                // Set even when empty, so the service receives the full target list and not a
                // missing one.
                parms.flowTargets = targets.ToArray();
                // Removals are also sent as ids of their own, apart from the filtered list.
                parms.flowTargetsToRemove = flowTargetChanges.FlowTargetsToRemove.Select(t => t.ItemId).ToArray();
            }
            return GetService(repository).postSaveWorkspace(parms, monitor);
        }

        /// <summary>
        /// Tests team area, then project area, then contributor, and the first one set wins. With
        /// none set, the owner id and type stay null and only the component id is sent.
        /// </summary>
        private static ParmsComponentOwner ToParmsComponentOwner(ComponentOwnerChange change)
        {
            ParmsComponentOwner parms = new ParmsComponentOwner { componentItemId = change.Component.ItemId };
            if (change.OwningTeamArea != null)
            {
                parms.ownerItemId = change.OwningTeamArea.ItemId;
                parms.ownerType = TEAM_AREA;
            }
            else if (change.OwningProjectArea != null)
            {
                // A project area's id is read through its DTO, while the team area and the
                // contributor expose ItemId directly.
                parms.ownerItemId = change.OwningProjectArea.DTO.ItemId;
                parms.ownerType = PROJECT_AREA;
            }
            else if (change.OwningContributor != null)
            {
                parms.ownerItemId = change.OwningContributor.ItemId;
                parms.ownerType = CONTRIBUTOR;
            }
            return parms;
        }

        /// <summary>
        /// The item id and type of an owner: a team area, a project area or a contributor.
        /// </summary>
        private static void GetOwner(object owner, out String ownerItemId, out String ownerType)
        {
            // Out parameters must be assigned on every path; null for both is what callers get for
            // a null or unrecognised owner.
            ownerItemId = null;
            ownerType = null;
            if (owner is TeamAreaWorkingCopy)
            {
                ownerItemId = ((TeamAreaWorkingCopy)owner).ItemId;
                ownerType = TEAM_AREA;
            }
            else if (owner is ProjectAreaWorkingCopy)
            {
                ownerItemId = ((ProjectAreaWorkingCopy)owner).DTO.ItemId;
                ownerType = PROJECT_AREA;
            }
            else if (owner is ContributorWorkingCopy)
            {
                ownerItemId = ((ContributorWorkingCopy)owner).ItemId;
                ownerType = CONTRIBUTOR;
            }
            else if (owner is ProcessAreaWorkingCopy)
            {
                // Tested last; unlike the branches above, the type comes from the area's own
                // ProcessAreaType rather than from a constant.
                ownerItemId = ((ProcessAreaWorkingCopy)owner).ItemId;
                ownerType = ((ProcessAreaWorkingCopy)owner).ProcessAreaType;
            }
        }

        /// <summary>
        /// A working copy for each component of the workspace, with its baseline and read access;
        /// the owner is only named by its id.
        /// </summary>
        public List<ComponentWorkingCopy> CreateComponentWorkingCopyList(ITeamRepository repository, Workspace workspace, WorkspaceComponentDTO[] components)
        {
            List<ComponentWorkingCopy> result = new List<ComponentWorkingCopy>();
            // A null array gives an empty list instead of throwing.
            foreach (WorkspaceComponentDTO component in components ?? new WorkspaceComponentDTO[0])
            {
                BaselineDTO baseline = component.Baseline;
                // With no baseline, the id is -1 and the name null. With no owner, the owner id is
                // null. Read access combines the component's visibility with its project area
                // visibility.
                result.Add(new ComponentWorkingCopy(component.ItemId, component.Name, workspace, repository,
                    component.Owner == null ? null : component.Owner.ItemId, baseline == null ? -1 : baseline.Id, baseline == null ? null : baseline.Name,
                    new SourceArtifactVisibility(component.Visibility, component.ProjectAreaVisibility)));
            }
            return result;
        }

        public List<WorkspaceComponentDTO> GetComponentsForWorkspace(ITeamRepository repository, String workspaceItemId, IProgressMonitor monitor)
        {
            // Always asks for the components; the refresh flag passed here is false.
            WorkspaceDetailsDTO details = GetWorkspaceDetails(repository, workspaceItemId, true, false, monitor);
            // Never returns null: missing details or components give an empty list.
            return details == null || details.Components == null ? new List<WorkspaceComponentDTO>() : details.Components.ToList();
        }

        /// <summary>
        /// As GetComponentsForWorkspace; the copy file area is the one the call may use.
        /// </summary>
        public List<WorkspaceComponentDTO> GetComponentsForWorkspace(ITeamRepository repository, String workspaceItemId, String copyFileArea, IProgressMonitor monitor)
        {
            // The copy file area is not used; the call is the same as the overload without it.
            return GetComponentsForWorkspace(repository, workspaceItemId, monitor);
        }

        /// <summary>
        /// The component as the workspace holds it, null when it does not hold it.
        /// </summary>
        public ComponentWorkingCopy GetComponentForWorkspace(ITeamRepository repository, Workspace workspace, String componentItemId, bool refresh, IProgressMonitor monitor)
        {
            // Refresh is passed on, but GetWorkspaceDetails does not use it.
            WorkspaceDetailsDTO details = GetWorkspaceDetails(repository, workspace.ItemId, true, refresh, monitor);
            WorkspaceComponentDTO component = details == null || details.Components == null ? null : details.Components.FirstOrDefault(c => c.ItemId == componentItemId);
            // Reuses the list builder on a one-element array so that a single component is built
            // the same way as many.
            return component == null ? null : CreateComponentWorkingCopyList(repository, workspace, new[] { component })[0];
        }

        /// <summary>
        /// The service answers with the whole workspace, so the components already present are
        /// filtered out to leave the added ones. Existing [A, B] with answer [A, B, C] gives [C]. A
        /// null existing list returns every component, and a null answer returns an empty list.
        /// </summary>
        private List<ComponentWorkingCopy> AddComponents(ITeamRepository repository, String workspaceItemId, List<String> existingComponentIds, ParmsComponentSeed[] seeds, IProgressMonitor monitor)
        {
            WorkspaceDetailsDTO details = GetService(repository).postAddComponents(workspaceItemId, seeds, monitor);
            if (details == null)
            {
                return new List<ComponentWorkingCopy>();
            }
            // The workspace the copies point to is rebuilt from the answer, not taken from the
            // caller.
            Workspace workspace = new Workspace { ItemId = details.ItemId, Name = details.Name, Stream = details.Stream, Owner = details.Owner };
            List<String> existing = existingComponentIds ?? new List<String>();
            return CreateComponentWorkingCopyList(repository, workspace,
                (details.Components ?? new WorkspaceComponentDTO[0]).Where(c => !existing.Contains(c.ItemId)).ToArray());
        }

        /// <summary>
        /// Adds the component at the baseline; answers the components that were added.
        /// </summary>
        public List<ComponentWorkingCopy> AddBaselinedComponentWorkspace(ITeamRepository repository, String workspaceItemId, List<String> existingComponentIds, BaselineDTO baseline, String componentItemId, IProgressMonitor monitor)
        {
            // A single seed in this repository; the baseline must not be null.
            return AddComponents(repository, workspaceItemId, existingComponentIds, new[]
            {
                new ParmsComponentSeed { repositoryUrl = repository.ConnectionInfo.RepositoryURI, itemId = baseline.ItemId, itemTypeId = SEED_BASELINE, componentItemId = componentItemId }
            }, monitor);
        }

        /// <summary>
        /// Adds the components as the seed workspace holds them.
        /// </summary>
        public List<ComponentWorkingCopy> AddComponentsToWorkspace(ITeamRepository repository, String workspaceItemId, List<String> existingComponentIds, String seedWorkspaceItemId, List<ComponentWorkingCopy> components, IProgressMonitor monitor)
        {
            // Every component is seeded from the same seed workspace in this repository; the list
            // must not be null.
            return AddComponents(repository, workspaceItemId, existingComponentIds, components.Select(component =>
                new ParmsComponentSeed { repositoryUrl = repository.ConnectionInfo.RepositoryURI, itemId = seedWorkspaceItemId, itemTypeId = SEED_WORKSPACE, componentItemId = component.ItemId }).ToArray(), monitor);
        }

        /// <summary>
        /// Adds the components of a snapshot, each at its baseline.
        /// </summary>
        public List<ComponentWorkingCopy> AddSnapshotToWorkspace(ITeamRepository repository, String workspaceItemId, List<String> existingComponentIds, List<BaselinedComponent> components, IProgressMonitor monitor)
        {
            // Each component is seeded from its own baseline in this repository.
            return AddComponents(repository, workspaceItemId, existingComponentIds, components.Select(component =>
                new ParmsComponentSeed { repositoryUrl = repository.ConnectionInfo.RepositoryURI, itemId = component.Baseline.ItemId, itemTypeId = SEED_BASELINE, componentItemId = component.ComponentId }).ToArray(), monitor);
        }

        public void DeleteComponentFromWorkspace(ITeamRepository repository, Workspace workspace, String componentItemId, IProgressMonitor monitor)
        {
            // Removes just the one component, sent as a one-element array.
            GetService(repository).postRemoveComponents(workspace.ItemId, new[] { componentItemId }, monitor);
        }

        /// <summary>
        /// Deletes the workspace or stream. The peer workspace and the stream flag name what the
        /// caller deletes; the repository needs only the item.
        /// </summary>
        public void DeleteWorkspace(ITeamRepository repository, String workspaceItemId, String workspaceName, String peerWorkspaceItemId, bool isStream, IProgressMonitor monitor)
        {
            // Only the item id is sent; the name, the peer workspace and the stream flag are not
            // used.
            GetService(repository).postDeleteWorkspace(workspaceItemId, monitor);
        }

        public void ChangeComponentAccess(ITeamRepository repository, String componentItemId, String visibility, String projectAreaItemId, IProgressMonitor monitor)
        {
            GetService(repository).postComponentAccess(componentItemId, visibility, projectAreaItemId, monitor);
        }

        public void ChangeComponentOwner(ITeamRepository repository, String componentItemId, String componentName, String ownerItemId, String ownerType, String visibility, IProgressMonitor monitor)
        {
            // The component name is not sent; only the ids, the owner type and the visibility
            // reach the service.
            GetService(repository).postComponentOwner(componentItemId, ownerItemId, ownerType, visibility, monitor);
        }

        /// <summary>
        /// Makes the target a flow target of the workspace (its default and current one if
        /// asked), or changes it.
        /// </summary>
        public void AddOrChangeWorkspaceFlowTarget(ITeamRepository repository, String workspaceItemId, ITeamRepository targetRepository, String targetWorkspaceItemId,
            bool setAsDefault, bool setAsCurrent, bool refresh, IProgressMonitor monitor)
        {
            // Null scoped component ids make a flow target for the whole workspace; the refresh
            // flag is not used.
            GetService(repository).postFlowTarget(workspaceItemId, targetRepository.ConnectionInfo.RepositoryURI, targetWorkspaceItemId, setAsDefault, setAsCurrent, null, monitor);
        }

        /// <summary>
        /// Makes the components flow to the target: a flow target limited to them.
        /// </summary>
        public void ChangeComponentFlowTarget(ITeamRepository repository, String workspaceItemId, ITeamRepository targetRepository, String targetWorkspaceItemId, String[] componentItemIds, IProgressMonitor monitor)
        {
            // Never makes this target the default or current one; it only scopes the flow to the
            // given components.
            GetService(repository).postFlowTarget(workspaceItemId, targetRepository.ConnectionInfo.RepositoryURI, targetWorkspaceItemId, false, false, componentItemIds, monitor);
        }

        /// <summary>
        /// The snapshots of the workspace or stream, each with its baselines.
        /// </summary>
        public List<BaselineSetWorkingCopy> GetSnapshots(ITeamRepository repository, Workspace workspace, IProgressMonitor monitor)
        {
            // A null answer is treated as no snapshots.
            BaselineSetDTO[] snapshots = GetService(repository).getSnapshots(workspace.ItemId, monitor) ?? new BaselineSetDTO[0];
            List<BaselineSetWorkingCopy> result = new List<BaselineSetWorkingCopy>();
            foreach (BaselineSetDTO snapshot in snapshots)
            {
                BaselineSetWorkingCopy copy = new BaselineSetWorkingCopy(snapshot.ItemId, snapshot.Name, workspace, repository);
                foreach (String baselineItemId in snapshot.BaselineItemIds ?? new String[0])
                {
                    // The baseline copies carry only an item id, the workspace as owner and the
                    // repository; names are not fetched here.
                    copy.Baselines.Add(new BaselineWorkingCopy { ItemId = baselineItemId, Owner = workspace, Repository = repository });
                }
                result.Add(copy);
            }
            return result;
        }

        public GetBaselinesDTO GetBaselines(ITeamRepository repository, List<String> baselineItemIds, IProgressMonitor monitor)
        {
            // Passes no component id; the list must not be null, since it is converted to an
            // array.
            return GetService(repository).getBaselines(baselineItemIds.ToArray(), null, monitor);
        }

        /// <summary>
        /// The baselines with the ids, or, with none, every baseline of the component.
        /// </summary>
        public GetBaselinesDTO GetBaselines(ITeamRepository repository, List<String> baselineItemIds, String componentItemId, IProgressMonitor monitor)
        {
            // A null list is sent as null ids, which selects the component's baselines.
            return GetService(repository).getBaselines(baselineItemIds == null ? null : baselineItemIds.ToArray(), componentItemId, monitor);
        }

        public CreateBaselineResultDTO CreateBaselines(ParmsCreateBaselines parms, IProgressMonitor monitor)
        {
            // Only the first request's workspace URL decides which repository the whole batch goes
            // to.
            String repositoryURL = parms.requests == null || parms.requests.Length == 0 ? null : parms.requests[0].workspace.repositoryUrl;
            // GetRepository throws when that URL is unknown.
            return GetService(GetRepository(repositoryURL)).postCreateBaselines(parms, monitor);
        }

        public void SetVersionablePermissions(ParmsSetVersionablePermissionsRequest parms, IProgressMonitor monitor)
        {
            // The repository comes from the parameters themselves, not from a caller-supplied
            // repository.
            GetService(GetRepository(parms.repositoryUrl)).postVersionablePermissions(parms, monitor);
        }

        /// <summary>
        /// The current flow target of the workspace for the component: its repository, item id
        /// and name, and whether it is in the same repository. False when the workspace has
        /// no flow target for the component.
        /// </summary>
        public bool GetFlowTargetInfo(ITeamRepository repository, String resourcePath, String sandboxPath, String workspaceItemId, String componentItemId,
            out String targetRepositoryURL, out bool sameRepository, out String targetWorkspaceItemId, out String targetWorkspaceName, IProgressMonitor monitor)
        {
            // Every out value is set up front, so each return path, including false, leaves them
            // defined.
            targetRepositoryURL = targetWorkspaceItemId = targetWorkspaceName = null;
            sameRepository = false;
            // With no repository, the answer is false rather than an exception; components are not
            // fetched.
            WorkspaceDetailsDTO details = repository == null ? null : GetWorkspaceDetails(repository, workspaceItemId, false, false, monitor);
            if (details == null || details.FlowEntries == null)
            {
                return false;
            }
            // Keeps entries scoped to no components, or naming this one. It then prefers the
            // current flow, then the default flow, keeping the entries' order on ties. With X
            // (default, unscoped) and Y (current, scoped to the component), Y is chosen.
            WorkspaceFlowEntryDTO entry = details.FlowEntries.Where(e => e.ScopedComponentItemIds == null || e.ScopedComponentItemIds.Length == 0 || e.ScopedComponentItemIds.Contains(componentItemId))
                .OrderByDescending(e => e.CurrentFlow).ThenByDescending(e => e.DefaultFlow).FirstOrDefault();
            if (entry == null)
            {
                return false;
            }
            // An entry without a URL is taken to be in the workspace's own repository.
            targetRepositoryURL = entry.RepositoryURL ?? repository.ConnectionInfo.RepositoryURI;
            targetWorkspaceItemId = entry.WorkspaceItemId;
            // Throws when the target URL belongs to no known repository.
            sameRepository = new RepositoryComparer().Equals(repository, GetRepository(targetRepositoryURL));
            // A second lookup, without components, used only for the target's name; null details
            // leave the name null but still return true.
            WorkspaceDetailsDTO target = GetWorkspaceDetails(GetRepository(targetRepositoryURL), targetWorkspaceItemId, false, false, monitor);
            targetWorkspaceName = target == null ? null : target.Name;
            return true;
        }

        /// <summary>
        /// The versionable at the remote path of the component in the flow target (else in the
        /// workspace): null when nothing is there, as when that workspace doesn't hold the component.
        /// </summary>
        public VersionableDTO GetRemoteItemInfo(ITeamRepository repository, String resourcePath, String sandboxPath, String workspaceItemId, String targetWorkspaceItemId,
            String targetRepositoryURL, String componentItemId, String remotePath, IProgressMonitor monitor)
        {
            // An empty or null target URL means the workspace's own repository.
            ITeamRepository target = String.IsNullOrEmpty(targetRepositoryURL) ? repository : GetRepository(targetRepositoryURL);
            // Without a target workspace, the workspace itself is searched.
            WorkspaceDetailsDTO details = GetWorkspaceDetails(target, targetWorkspaceItemId ?? workspaceItemId, true, false, monitor);
            // Returns null before asking for the path when that workspace does not hold the
            // component.
            if (details == null || details.Components == null || !details.Components.Any(c => c.ItemId == componentItemId))
            {
                return null;
            }
            // Backslashes become slashes and an empty path becomes the root, so "src\a.txt" is
            // asked for as "src/a.txt".
            return ScmClient.DefaultInstance.GetVersionableForPath(target, targetWorkspaceItemId ?? workspaceItemId, componentItemId,
                String.IsNullOrEmpty(remotePath) ? "/" : remotePath.Replace('\\', '/'), monitor);
        }

    }
}
