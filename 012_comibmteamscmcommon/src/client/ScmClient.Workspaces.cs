/*
 * Wraps the repository's SCM REST services for workspaces, streams, components and their owners.
 * Each method resolves a modeled service interface for the given repository and makes one call,
 * except the owner lookups, which make up to two. The searches all go through getSearchWorkspaces
 * and differ only in the kind constant and the owner filter. The owner lookups collect distinct
 * ids, query process areas or contributors, and turn the answers into ComponentOwnerWorkingCopy
 * objects. Several methods turn a null service answer into an empty list or array, but
 * GetWorkspace, CreateStream and the detail lookups return the service's answer as it comes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.service.rest;

namespace com.ibm.team.scm.client
{
    /// <summary>
    /// Workspaces, streams, components and their owners.
    /// </summary>
    public partial class ScmClient
    {
        /// <summary>
        /// The item type names and namespace of process areas, as the SCM service names them.
        /// </summary>
        public const string PROJECT_AREA = "ProjectArea";
        /// <summary>
        /// These names go to the service as processAreaItemName in GetProcessAreas, and
        /// CreateStream's ownerType is meant to be one of them.
        /// </summary>
        public const string TEAM_AREA = "TeamArea";
        public const string PROCESS_AREA_NAME_SPACE = "com.ibm.team.process";

        /// <summary>
        /// The kinds of a workspace search.
        /// </summary>
        public const string KIND_WORKSPACE = "workspace";
        /// <summary>
        /// Each kind is sent as the second argument of getSearchWorkspaces and picks workspaces,
        /// streams or both.
        /// </summary>
        public const string KIND_STREAM = "stream";
        public const string KIND_BOTH = "both";

        /// <summary>
        /// The proxy is asked for the interface on every call, so nothing is cached in this class.
        /// </summary>
        private static IScmRestService GetScmRestService(ITeamRepository repository)
        {
            return RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository).GetModeledRestServiceInterface<IScmRestService>();
        }

        /// <summary>
        /// The workspace or stream with its flow targets, null when there is none with the id.
        /// </summary>
        public WorkspaceDTO GetWorkspace(ITeamRepository repository, String workspaceItemId, IProgressMonitor monitor)
        {
            return GetScmRestService(repository).getWorkspace(workspaceItemId, monitor);
        }

        public WorkspaceListDTO GetStreamsBasedOnCriteria(ITeamRepository repository, String nameFilter, int max, IProgressMonitor monitor)
        {
            // A null owner list leaves the search unfiltered by owner; max caps how many entries
            // come back.
            return GetScmRestService(repository).getSearchWorkspaces(nameFilter, KIND_STREAM, null, max, monitor);
        }

        public WorkspaceListDTO GetWorkspacesBasedOnCriteria(ITeamRepository repository, String nameFilter, int max, IProgressMonitor monitor)
        {
            return GetScmRestService(repository).getSearchWorkspaces(nameFilter, KIND_WORKSPACE, null, max, monitor);
        }

        public WorkspaceListDTO GetWorkspacesAndStreamsBasedOnCriteria(ITeamRepository repository, String nameFilter, int max, IProgressMonitor monitor)
        {
            return GetScmRestService(repository).getSearchWorkspaces(nameFilter, KIND_BOTH, null, max, monitor);
        }

        /// <summary>
        /// Every workspace (or, with streams, every stream) that one of the owners owns.
        /// </summary>
        public List<Workspace> GetWorkspacesOwnedBy(ITeamRepository repository, String[] ownerItemIds, bool streams, IProgressMonitor monitor)
        {
            // No name filter, and int.MaxValue so the count is not capped here; only the owner ids
            // and the kind narrow the search.
            WorkspaceListDTO list = GetScmRestService(repository).getSearchWorkspaces(null, streams ? KIND_STREAM : KIND_WORKSPACE, ownerItemIds, int.MaxValue, monitor);
            // A null list or null Items gives an empty list; otherwise each entry is reduced to
            // its Workspace, in the service's order.
            return list == null || list.Items == null ? new List<Workspace>() : list.Items.Select(item => item.Workspace).ToList();
        }

        /// <summary>
        /// Creates a stream owned by the project or team area (ownerType PROJECT_AREA or
        /// TEAM_AREA), holding the components as the seed stream holds them.
        /// </summary>
        public WorkspaceDTO CreateStream(ITeamRepository repository, String ownerItemId, String ownerType, String name, String description, List<String> componentItemIds, Workspace seed, IProgressMonitor monitor)
        {
            // A null component list is sent as an empty array, and a null seed is sent as a null
            // seed id.
            return GetScmRestService(repository).postCreateStream(ownerItemId, ownerType, name, description,
                componentItemIds == null ? new String[0] : componentItemIds.ToArray(), seed == null ? null : seed.ItemId, monitor);
        }

        public ScmContributorList GetUserDetails(ITeamRepository repository, List<String> contributorItemIds, IProgressMonitor monitor)
        {
            // The id list is copied into an array for the parameters; the result's Contributors
            // may be null or hold fewer entries than were asked for.
            return GetScmRichClientRestService(repository).getContributors(new ParmsGetContributors { contributorItemIds = contributorItemIds.ToArray() }, monitor);
        }

        public ScmProcessAreaResult GetProjectAreaDetails(ITeamRepository repository, List<String> projectAreaItemIds, IProgressMonitor monitor)
        {
            return GetProcessAreas(repository, projectAreaItemIds, PROJECT_AREA, monitor);
        }

        public ScmProcessAreaResult GetTeamAreaDetails(ITeamRepository repository, List<String> teamAreaItemIds, IProgressMonitor monitor)
        {
            return GetProcessAreas(repository, teamAreaItemIds, TEAM_AREA, monitor);
        }

        private ScmProcessAreaResult GetProcessAreas(ITeamRepository repository, List<String> itemIds, String itemName, IProgressMonitor monitor)
        {
            // Builds three parallel arrays of the same length, matched by position: for ids [A, B]
            // with TEAM_AREA the names are ["TeamArea", "TeamArea"] and the namespaces are
            // ["com.ibm.team.process", "com.ibm.team.process"].
            ParmsGetProcessAreas parms = new ParmsGetProcessAreas
            {
                processAreaItemIds = itemIds.ToArray(),
                processAreaItemName = itemIds.Select(id => itemName).ToArray(),
                processAreaItemNamespace = itemIds.Select(id => PROCESS_AREA_NAME_SPACE).ToArray()
            };
            return GetScmRichClientRestService(repository).getProcessAreas2(parms, monitor);
        }

        /// <summary>
        /// An owner working copy, with its name, for each project or team area that owns
        /// components; one the server does not know is left out.
        /// </summary>
        public List<ComponentOwnerWorkingCopy> GetProcessAreaDetailsForComponentOwners(ITeamRepository repository, List<ProcessAreaWorkingCopy> processAreas, IProgressMonitor monitor)
        {
            // Two units of work, one per pass. Each pass spends exactly one unit, either through
            // Worked(1) when it has no ids or through a SubProgressMonitor of 1, so the total
            // always matches.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 2);
            try
            {
                List<ComponentOwnerWorkingCopy> owners = new List<ComponentOwnerWorkingCopy>();
                // Project areas are handled first, so their owners come before team area owners in
                // the returned list.
                foreach (bool team in new[] { false, true })
                {
                    // ProcessAreaWorkingCopy's constants match the caller's areas and label each
                    // owner, while this class's constants name the item type to the service.
                    String type = team ? ProcessAreaWorkingCopy.TEAM_AREA : ProcessAreaWorkingCopy.PROJECT_AREA;
                    // Distinct keeps one copy of each id, so [P1, P1, T1] asks for ["P1"] in the
                    // first pass and ["T1"] in the second.
                    List<String> ids = processAreas.Where(area => area.ProcessAreaType == type).Select(area => area.ItemId).Distinct().ToList();
                    if (ids.Count == 0)
                    {
                        monitor.Worked(1);
                        continue;
                    }
                    ScmProcessAreaResult result = GetProcessAreas(repository, ids, team ? TEAM_AREA : PROJECT_AREA, new SubProgressMonitor(monitor, 1));
                    // A null result or null ProcessAreas adds nothing; areas the server leaves out
                    // of its answer get no owner.
                    foreach (ScmProcessArea area in result == null || result.ProcessAreas == null ? new ScmProcessArea[0] : result.ProcessAreas)
                    {
                        owners.Add(new ComponentOwnerWorkingCopy(area.ItemId, area.Name, type));
                    }
                }
                return owners;
            }
            finally
            {
                // Runs even when a service call throws, so the monitor is always closed.
                monitor.Done();
            }
        }

        /// <summary>
        /// An owner working copy, with its name, for each contributor that owns components.
        /// </summary>
        public List<ComponentOwnerWorkingCopy> GetUserDetailsForComponentOwners(ITeamRepository repository, List<String> contributorItemIds, IProgressMonitor monitor)
        {
            List<ComponentOwnerWorkingCopy> owners = new List<ComponentOwnerWorkingCopy>();
            // With no ids, an empty list is returned without calling the service.
            if (contributorItemIds == null || contributorItemIds.Count == 0)
            {
                return owners;
            }
            // Duplicate contributor ids are removed before the call, so each contributor is asked
            // for once.
            ScmContributorList result = GetUserDetails(repository, contributorItemIds.Distinct().ToList(), monitor);
            foreach (ScmContributor contributor in result == null || result.Contributors == null ? new ScmContributor[0] : result.Contributors)
            {
                owners.Add(new ComponentOwnerWorkingCopy(contributor.ItemId, contributor.Name));
            }
            return owners;
        }

        public ScmVersionablePermissionsResult GetVersionablePermissions(ITeamRepository repository, ParmsGetVersionablePermissions parms, IProgressMonitor monitor)
        {
            return GetScmRichClientRestService(repository).getVersionablePermissions(parms, monitor);
        }

        /// <summary>
        /// The ids of the components that the workspace or stream holds.
        /// </summary>
        public List<String> GetComponentIdsByWorkspace(ITeamRepository repository, String workspaceItemId, IProgressMonitor monitor)
        {
            // Each component is reduced to its ItemId, keeping the order GetComponentsByWorkspace
            // returns.
            return GetComponentsByWorkspace(repository, workspaceItemId, monitor).Select(component => component.ItemId).ToList();
        }

        public List<ScmComponent> GetAllComponentsInRepository(ITeamRepository repository, IProgressMonitor monitor)
        {
            return GetComponentsOwnedBy(repository, null, monitor);
        }

        /// <summary>
        /// The components that one of the owners (contributors, project or team areas) owns.
        /// </summary>
        public List<ScmComponent> GetComponentsOwnedBy(ITeamRepository repository, String[] ownerItemIds, IProgressMonitor monitor)
        {
            ScmComponent[] components = GetScmRichClientRestService(repository).getComponents(new ParmsGetComponents { ownerItemIds = ownerItemIds }, monitor);
            // A null answer becomes an empty list, so callers can enumerate the result without a
            // null check.
            return components == null ? new List<ScmComponent>() : components.ToList();
        }

        public ScmComponent2List GetComponentsByIds(ITeamRepository repository, String[] componentItemIds, IProgressMonitor monitor)
        {
            // This is the same getComponents call as GetComponentsOwnedBy, but filtered by
            // component ids instead of owners.
            ScmComponent[] components = GetScmRichClientRestService(repository).getComponents(new ParmsGetComponents { componentItemIds = componentItemIds }, monitor);
            // Each answer keeps only ItemId and Name; a null answer gives an empty Components
            // array, never a null one.
            return new ScmComponent2List
            {
                Components = (components ?? new ScmComponent[0]).Select(c => new ScmComponent2 { ItemId = c.ItemId, Name = c.Name }).ToArray()
            };
        }
    }
}
