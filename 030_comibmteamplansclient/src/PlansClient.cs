/*
 * Turns plan searches and process-area queries against a repository into trees of PlanWrapper
 * nodes: iteration nodes keyed by item id, with plan nodes attached beneath them. Public methods
 * get plans through IterationPlanSearchResults or the plan REST service, and get development lines
 * and iterations from ProcessClient. They then match each plan's IterationItemId against the
 * iteration nodes, and plans whose iteration is not found are left out. The class keeps no state
 * beyond its one shared instance, and the plan REST service is looked up for the given repository
 * on each call rather than held. Several methods split their progress monitor into sub-monitors
 * and call Done in a finally block.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.plans.client.wrappers;
using com.ibm.team.apt.rest;
using com.ibm.team.repository.common;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.apt.rest.vsclient;
using com.ibm.team.process.client.internalimpl;

namespace com.ibm.team.plans.client
{

    /// <summary>
    /// The static constructor creates the single instance, which is reached through
    /// DefaultInstance, and the private constructor stops other code from making more; no instance
    /// fields exist, so every caller shares the same stateless object.
    /// </summary>
    public class PlansClient
    {
        private static readonly PlansClient instance;

        public static PlansClient DefaultInstance
        {
            get { return instance; }
        }

        private PlansClient()
        {
        }

        static PlansClient()
        {
            instance = new PlansClient();
        }

        private static IVSClientPlanRestService GetPlansRestService(ITeamRepository repository)
        {
            // Nothing is cached: the manager and the modeled IVSClientPlanRestService proxy are
            // fetched again for whichever repository is passed in.
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetModeledRestServiceInterface<IVSClientPlanRestService>();
        }


        // --- API from PlanClient

        /// Get all active iterations from active dev lines with plans registered against it.
        /// ITeamRepository
        /// Project Area ItemId
        /// List of current plans in each iteration
        public ICollection<PlanWrapper> GetCurrentPlans(ITeamRepository repository, String projectAreaId, IProgressMonitor monitor)
        {
            // The 110-unit budget gives 50 units to the plan search and 50 to the iteration
            // lookup; each is handed out as a sub-monitor and then reported again with Worked.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 110);

            try
            {
                // get all associated plans, identify iteration Id
                IDictionary<String, PlanWrapper> iterMap = new Dictionary<String, PlanWrapper>();
                // Asks for at most 200 current plans, backlogs included, with no relation filter
                // and no keywords.
                PlanSearchResultDTO searchResults = IterationPlanSearchResults(repository, 200, projectAreaId, null, null, null, true, true,
                        new SubProgressMonitor(monitor, 50));
                monitor.Worked(50);
                // When the search returns nothing, the iteration lookup is skipped and the empty
                // map's Values come back, not null.
                if (searchResults != null && searchResults.Results != null)
                {
                    // Loads every iteration of every development line, so iterations without any
                    // plan also appear in the result.
                    iterMap = GetAllIterations(repository, projectAreaId, new SubProgressMonitor(monitor, 50));
                    monitor.Worked(50);

                    // iterate plans
                    String repoUrl = repository.ConnectionInfo.RepositoryURI;
                    foreach (PlanDTO planDTO in searchResults.Results)
                    {
                        // A plan whose iteration is not among the collected iterations is skipped;
                        // a kept plan records its iteration id as OwnerIterationID.
                        if (iterMap.ContainsKey(planDTO.IterationItemId))
                        {
                            PlanWrapper plan = new PlanWrapper(repoUrl, planDTO.Label, planDTO.ItemId,
                                    PlanWrapper.GetPlanType(planDTO.PlanType), projectAreaId, planDTO.IterationItemId, planDTO.WebURL);
                            PlanWrapper iter = iterMap[planDTO.IterationItemId];
                            iter.AddChild(plan);
                        }
                    }

                }

                // This is the dictionary's Values collection, so its order comes from the
                // dictionary and not from the search results.
                return iterMap.Values;
            }
            finally
            {
                monitor.Done();
            }
        }
        
        /// Get all active iterations from active dev lines with plans registered against it for my current plans.
        /// ITeamRepository
        /// Contributor's UUID
        /// Project Area ItemId
        /// List of current plans in each iteration
        public ICollection<PlanWrapper> GetMyCurrentPlans(ITeamRepository repository, String contributorUUID, String projectAreaId, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 110);

            try
            {
                // get all associated plans, identify iteration Id
                IDictionary<String, PlanWrapper> iterMap = new Dictionary<String, PlanWrapper>();
                // Same flow as GetCurrentPlans, but the search is limited to plans related to the
                // contributor, and which iterations are loaded depends on who owns those plans.
                PlanSearchResultDTO searchResults = IterationPlanSearchResults(repository, 200, projectAreaId, "relatedToContributor", contributorUUID, null, true, true,
                        new SubProgressMonitor(monitor, 50));
                monitor.Worked(50);
                if (searchResults != null && searchResults.Results != null)
                {
                    iterMap = GetIterations(repository, projectAreaId, searchResults.Results, new SubProgressMonitor(monitor, 50));
                    monitor.Worked(50);

                    // iterate plans
                    String repoUrl = repository.ConnectionInfo.RepositoryURI;
                    foreach (PlanDTO planDTO in searchResults.Results)
                    {
                        if (iterMap.ContainsKey(planDTO.IterationItemId))
                        {
                            PlanWrapper plan = new PlanWrapper(repoUrl, planDTO.Label, planDTO.ItemId,
                                    PlanWrapper.GetPlanType(planDTO.PlanType), projectAreaId, planDTO.IterationItemId, planDTO.WebURL);
                            PlanWrapper iter = iterMap[planDTO.IterationItemId];
                            iter.AddChild(plan);
                        }
                    }
                }

                return iterMap.Values;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Chooses which iterations to load from the owners of the found plans. If any plan is
        /// owned by the project area itself, the loop stops and all development-line iterations are
        /// loaded; otherwise the distinct owner ids are treated as team areas and only their
        /// iterations are loaded. Example: owners T1, T2, T1 give the team list T1, T2, while
        /// owners T1 and P, with P equal to projectAreaId, give all iterations. An empty planDtos
        /// gives an empty map.
        /// </summary>
        private IDictionary<String, PlanWrapper> GetIterations(ITeamRepository repository, String projectAreaId, IEnumerable<PlanDTO> planDtos, IProgressMonitor monitor)
        {

            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 110);
            try
            {

                List<String> teamAreaIds = new List<String>();
                Boolean matched = false;
                foreach (PlanDTO plan in planDtos)
                {
                    // if owner is project area, then it means project team that doens't have project area attached
                    if (String.Equals(projectAreaId, plan.Owner))
                    {
                        // Stopping here throws away the team ids gathered so far; they are not
                        // needed once the whole project is loaded.
                        matched = true;
                        break;
                    }
                    else if (!teamAreaIds.Contains(plan.Owner))
                    {
                        teamAreaIds.Add(plan.Owner);
                    };
                }

                IDictionary<String, PlanWrapper> iterMap;
                if (matched)
                {
                    iterMap = GetAllIterations(repository, projectAreaId, new SubProgressMonitor(monitor, 50));
                }
                else
                {
                    iterMap = GetTeamAreaIterations(repository, projectAreaId, teamAreaIds, new SubProgressMonitor(monitor, 50));
                }

                return iterMap;
            }
            finally
            {
                monitor.Done();
            }

        }

        /// <summary>
        /// Collects the iterations of all the project's development lines into one map keyed by
        /// iteration item id, with nested iterations flattened through AddIterations. The map is
        /// empty when the project has no development lines.
        /// </summary>
        private IDictionary<String, PlanWrapper> GetAllIterations(ITeamRepository repository, String projectAreaId, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 150);
            try
            {
                DevelopmentLineDTO[] dtos = ProcessClient.DefaultInstance.GetProjectDevLines(repository, projectAreaId, true, new SubProgressMonitor(monitor, 50));
                monitor.Worked(50);

                String repourl = repository.ConnectionInfo.RepositoryURI;
                Dictionary<String, PlanWrapper> avatars = new Dictionary<String, PlanWrapper>();
                if (dtos != null && dtos.Length > 0)
                {

                    // Splits 100 of the 150 units over the lines by integer division, so 3 lines
                    // get 33 each; with more than 100 lines the quotient is 0 and is raised to 1.
                    int workPerDevLine = 100 / dtos.Length;
                    if (workPerDevLine <= 0)
                    {
                        workPerDevLine = 1;
                    }
                    foreach (DevelopmentLineDTO dto in dtos)
                    {
                        IterationDTO[] itrDtos = ProcessClient.DefaultInstance.GetDevLineIterations(repository, dto.ItemId, true, new SubProgressMonitor(monitor, workPerDevLine));
                        monitor.Worked(workPerDevLine);
                        AddIterations(itrDtos, repourl, avatars, projectAreaId);

                    }
                }

                return avatars;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Works like GetAllIterations but gathers iterations team area by team area; an iteration
        /// reachable from several teams is stored once because AddIterations skips ids it already
        /// holds.
        /// </summary>
        private IDictionary<String, PlanWrapper> GetTeamAreaIterations(ITeamRepository repository, String projectAreaId, List<String> teamAreaIds, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 150);
            try
            {
                String repourl = repository.ConnectionInfo.RepositoryURI;
                Dictionary<String, PlanWrapper> avatars = new Dictionary<String, PlanWrapper>();
                if(teamAreaIds != null && teamAreaIds.Count > 0) {
                    // Integer share of 100 units per team, so 4 teams get 25 each.
                    int workPerTeam = 100 / teamAreaIds.Count;
                    foreach (String teamAreaId in teamAreaIds)
                    {
                        IterationDTO[] itrDtos = ProcessClient.DefaultInstance.GetTeamAreaIterations(repository, teamAreaId, true, new SubProgressMonitor(monitor, workPerTeam));
                        monitor.Worked(workPerTeam);
                        AddIterations(itrDtos, repourl, avatars, projectAreaId);

                    }
                }
                
                return avatars;

            }
            finally
            {
                monitor.Done();
            }


        }

        /// <summary>
        /// Recursively flattens an iteration tree into iterMap keyed by item id, so nested
        /// iterations become top-level entries. The first wrapper made for an id is kept, yet the
        /// children of a repeated iteration are still walked. A null array ends the recursion.
        /// </summary>
        private void AddIterations(IterationDTO[] iterations, String rURL, IDictionary<String, PlanWrapper> iterMap, String projectAreaId)
        {
            if (iterations != null)
            {
                foreach (IterationDTO itrDto in iterations)
                {
                    if (!iterMap.ContainsKey(itrDto.ItemId))
                    {
                        iterMap[itrDto.ItemId] = new PlanWrapper(rURL, itrDto.Label, itrDto.ItemId, PlanType.ITERATION, projectAreaId);
                    }

                    if (itrDto.Iterations != null)
                    {
                        AddIterations(itrDto.Iterations, rURL, iterMap, projectAreaId);
                    }

                }

            }
        }

        /// <summary>
        /// Returns one DEVELOPMENT_LINE node per development line, without iterations: null when
        /// the process service returns no array, and an empty list for an empty one. The monitor is
        /// passed straight through.
        /// </summary>
        public List<PlanWrapper> GetDevelopmentLines(ITeamRepository repository, String projectAreaId, IProgressMonitor monitor)
        {

            List<PlanWrapper> avatar = null;
            DevelopmentLineDTO[] dDevDtos = ProcessClient.DefaultInstance.GetProjectDevLines(repository, projectAreaId, true, monitor);
            if (dDevDtos != null)
            {
                avatar = new List<PlanWrapper>(dDevDtos.Length);
                String repourl = repository.ConnectionInfo.RepositoryURI;
                foreach (DevelopmentLineDTO dto in dDevDtos)
                {
                    avatar.Add(new PlanWrapper(repourl, dto.Label, dto.ItemId, PlanType.DEVELOPMENT_LINE, projectAreaId));
                }
            }

            return avatar;
        }

        /// <summary>
        /// Builds a two-level tree with the development line as root and only its top-level
        /// iterations as children, because nested Iterations are not read. Returns null when no
        /// iteration array comes back.
        /// </summary>
        public PlanWrapper GetIterationTreeForDevLine(ITeamRepository repository, String projectAreaId, String devLineLabel, String devLineItemId, Boolean includeArchive, IProgressMonitor monitor)
        {
            PlanWrapper avatar = null;

            IterationDTO[] itDtos = ProcessClient.DefaultInstance.GetDevLineIterations(repository, devLineItemId, includeArchive, monitor);

            if (itDtos != null)
            {
                String repourl = repository.ConnectionInfo.RepositoryURI;

                avatar = new PlanWrapper(repourl, devLineLabel, devLineItemId, PlanType.DEVELOPMENT_LINE, projectAreaId);
                foreach (IterationDTO dto in itDtos)
                {
                    avatar.AddChild(new PlanWrapper(repourl, dto.Label, dto.ItemId, PlanType.ITERATION, projectAreaId));
                }
            }

            return avatar;
        }

        /// <summary>
        /// Returns an iteration node holding the plans of iterItemId within one development line,
        /// followed by that iteration's direct child iterations. The search also includes past
        /// plans (currentOnly false) and uses iterName as keywords, so the id check below does the
        /// exact filtering.
        /// </summary>
        public PlanWrapper GetIterationPlans(ITeamRepository repository, int maxPlans, String projectAreaId, String devLineItemId, String iterName, String iterItemId, IProgressMonitor monitor)
        {

            PlanSearchResultDTO searchResults = IterationPlanSearchResults(repository, maxPlans, projectAreaId, "relatedToDevLine", devLineItemId, iterName, false, true, monitor);

            String repourl = repository.ConnectionInfo.RepositoryURI;

            // The node uses iterItemId as both its label and its id.
            PlanWrapper iter = new PlanWrapper(repourl, iterItemId, iterItemId, PlanType.ITERATION, projectAreaId);

            if (searchResults != null && searchResults.Results != null)
            {
                foreach (PlanDTO planDTO in searchResults.Results)
                {
                    // IterationItemId is called on directly, so each result must carry one.
                    if (planDTO.IterationItemId.Equals(iterItemId))
                    {
                        PlanWrapper plan = new PlanWrapper(repourl, planDTO.Label, planDTO.ItemId,
                                PlanWrapper.GetPlanType(planDTO.PlanType), projectAreaId, iter.ItemID, planDTO.WebURL);
                        iter.AddChild(plan);
                    }
                }
            }

            // get all children and add child iteration to the tree
            GetChildIterations(repository, devLineItemId, iter);

            return iter;
        }

        /// <summary>
        /// Fetches the line's whole iteration tree again, with no progress monitor, and hands it to
        /// IterateIterations to find topIter.
        /// </summary>
        private void GetChildIterations(ITeamRepository repository, String devLineItemId, PlanWrapper topIter)
        {
            IterationDTO[] itDtos = ProcessClient.DefaultInstance.GetDevLineIterations(repository, devLineItemId, true, null);
            String repourl = repository.ConnectionInfo.RepositoryURI;

            IterateIterations(itDtos, repourl, topIter);
        }

        /// <summary>
        /// Depth-first search for the iteration whose id equals topIter.ItemID. When it is found,
        /// only its direct children are added as ITERATION nodes. The break ends only the loop at
        /// the current level, so outer levels keep scanning their remaining siblings. If nothing
        /// matches, nothing is added.
        /// </summary>
        private void IterateIterations(IterationDTO[] iterations, String rUrl, PlanWrapper topIter)
        {
            if (iterations != null)
            {
                foreach (IterationDTO itr in iterations)
                {
                    if (itr.ItemId.Equals(topIter.ItemID))
                    {
                        if (itr.Iterations != null)
                        {
                            foreach (IterationDTO child in itr.Iterations)
                            {
                                topIter.AddChild(new PlanWrapper(rUrl, child.Label, child.ItemId, PlanType.ITERATION, topIter.ProjectAreaID));
                            }
                        }
                        break;
                    }

                    if (itr.Iterations != null)
                    {
                        IterateIterations(itr.Iterations, rUrl, topIter);
                    }
                }
            }
        }

        /// <summary>
        /// Like GetIterationPlans, but limited to current plans and without child iterations; the
        /// search asks for at most 200 results, and iterName is both the keyword and the node
        /// label.
        /// </summary>
        public PlanWrapper GetCurrentIterationPlans(ITeamRepository repository, int maxPlans, String projectAreaId, String iterName, String iterItemId, IProgressMonitor monitor)
        {

            PlanSearchResultDTO searchResults = IterationPlanSearchResults(repository, 200, projectAreaId, null, null, iterName, true, true, monitor);

            String repourl = repository.ConnectionInfo.RepositoryURI;
            PlanWrapper iter = new PlanWrapper(repourl, iterName, iterItemId, PlanType.ITERATION, projectAreaId);

            if (searchResults != null && searchResults.Results != null)
            {
                // Only results that belong to iterItemId are attached.
                foreach (PlanDTO planDTO in searchResults.Results)
                {
                    // String.Equals tolerates a null id on either side.
                    if (String.Equals(iterItemId, planDTO.IterationItemId))
                    {
                        PlanWrapper plan = new PlanWrapper(repourl, planDTO.Label, planDTO.ItemId,
                                PlanWrapper.GetPlanType(planDTO.PlanType), projectAreaId, iter.ItemID, planDTO.WebURL);
                        iter.AddChild(plan);
                    }
                }
            }

            return iter;
        }

        /// <summary>
        /// Every plan search in this class passes through here: the arguments are packed into
        /// SearchParams and sent to the VS client plan service, and the call gets the whole
        /// 100-unit budget. relationshipType names a relation such as relatedToContributor,
        /// relatedToDevLine or relatedToTeam, and relatedItemId is the id on its other side;
        /// callers pass null for both to search the whole project area. Whatever the service
        /// returns is passed back, null included.
        /// </summary>
        public PlanSearchResultDTO IterationPlanSearchResults(ITeamRepository repository, int maxPlans, String projectAreaId, string relationshipType, string relatedItemId, string keywords, bool currentPlansOnly, bool includeBackLog, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);

            try
            {
                IVSClientPlanRestService service = GetPlansRestService(repository);
                PlanSearchResultDTO results = service.getPlanSearchResults(new SearchParams { maxResults = (maxPlans),
                    projectAreaId = projectAreaId,
                    relationshipType = relationshipType,
                    relatedItemId = relatedItemId,
                    keywords = keywords,
                    currentOnly = currentPlansOnly,
                    includeBacklog = includeBackLog }, new SubProgressMonitor(monitor, 100));

                return results;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Searches up to 25 plans of a team area that match searchString, with backlog and past
        /// plans included, and returns a wrapper for the first one whose iteration is iterationId,
        /// or null. iterationId is dereferenced, so it must not be null.
        /// </summary>
        public PlanWrapper GetWorkItemInPlan(ITeamRepository repository, String projectAreaItemId, String searchString, String teamAreaId, String iterationId, IProgressMonitor monitor)
        {

            IVSClientPlanRestService service = GetPlansRestService(repository);

            SearchParams searchparam = new SearchParams{ projectAreaId = projectAreaItemId,
					keywords = searchString,
					relatedItemId = teamAreaId,
					relationshipType = "relatedToTeam",
					currentOnly = false,
					includeBacklog = true,
					maxResults = 25
            };

            PlanSearchResultDTO iterationResults = service.getPlanSearchResults(searchparam, monitor);
            if (iterationResults != null && iterationResults.Results != null)
            {
                foreach (PlanDTO plan in iterationResults.Results)
                {
                    if (iterationId.Equals(plan.IterationItemId)) {
                        return new PlanWrapper(repository.ConnectionInfo.RepositoryURI, plan.Label, plan.ItemId, PlanWrapper.GetPlanType(plan.PlanType), projectAreaItemId, plan.Owner, plan.WebURL);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lists the ids of the work items planned in planItemId for the given owner, converted to
        /// strings; the list is empty when the service returns nothing.
        /// </summary>
        public List<String> GetPlannedItems(ITeamRepository repo, String planItemId, String projectAreaId, String ownerItemId, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
            try
            {
                IVSClientPlanRestService service = GetPlansRestService(repo);
                GetPlanItemsParams param = new GetPlanItemsParams();
                param.owner = ownerItemId;
                param.planItemId = planItemId;
                PlanItemSearchResultDTO dto = service.getPlanItems(param, new SubProgressMonitor(monitor, 100));
                List<String> relPlanItemIds = new List<string>();
                if (dto != null)
                {
                    foreach (WorkItemInfoDTO item in dto.Results)
                    {
                        relPlanItemIds.Add(item.Id.ToString());
                    }
                }
                return relPlanItemIds;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The planning configuration of the project area, as the work item editor reads it.
        /// </summary>
        public ProjectConfigurationDTO GetProjectConfiguration(ITeamRepository repository, String projectAreaId, IProgressMonitor monitor)
        {
            IVSClientPlanRestService service = GetPlansRestService(repository);
            GetProjectConfigurationParams param = new GetProjectConfigurationParams();
            param.projectAreaId = projectAreaId;
            return service.getProjectConfiguration(param, monitor);
        }

        /// <summary>
        /// The progress of the work item's plan items in hours and item counts, or null when the
        /// server has none.
        /// </summary>
        public WorkItemProgressWrapper GetWorkItemProgress(ITeamRepository repository, String itemId, IProgressMonitor monitor)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            WorkItemParams param = new WorkItemParams();
            param.itemId = itemId;
            // Progress comes from IPlanRestService, not from the VS client plan service used by
            // the other methods here.
            com.ibm.team.apt.rest.dto.WorkItemProgressDTO dto = manager.GetModeledRestServiceInterface<IPlanRestService>().getWorkItemProgress(param, monitor);
            return dto != null ? new WorkItemProgressWrapper(dto) : null;
        }
        
    }
}
