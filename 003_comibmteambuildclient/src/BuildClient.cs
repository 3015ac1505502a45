/*
 * Turns the build services of a connected repository into wrapper objects that the client layer
 * works with, and sends build commands back to those services. Each public call resolves the
 * needed service proxy for the repository, fills a parameter object, makes one or more remote
 * calls and maps the returned DTOs onto wrappers through shared helpers such as FillResultWrapper
 * and CreateBuildResultContributionWrapper. The class keeps no state except its single instance,
 * so calls can come in any order. The one order that matters is for compile data:
 * UpdateCompileContributionWrappers fills in the package ids that the package lookups read later.
 * Long-running calls split an IProgressMonitor into sub-monitors and call Done in a finally block.
 */
namespace com.ibm.team.build.client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using com.ibm.team.build.client.wrappers;
    using com.ibm.team.build.client.wrappers.tests;
    using com.ibm.team.build.service.rest;
    using com.ibm.team.repository.common;
    using com.ibm.team.repository.service.rest;
    using com.ibm.team.repository.service.rest.internalimpl;
    using com.ibm.team.build.rest;
    using System.Collections;
    using com.ibm.team.repository;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.repository.service;
    using System.Resources;
    using com.ibm.team.scm;
    using com.ibm.team.build.client.wrappers.compilation;
    public class BuildClient
    {
        /// <summary>
        /// Created once in the static constructor and never replaced, so every caller of
        /// DefaultInstance gets the same object.
        /// </summary>
        private static readonly BuildClient instance;
        public static BuildClient DefaultInstance
        {
            get
            {
                return instance;
            }
        }

        static BuildClient()
        {
            instance = new BuildClient();
        }

        /// <summary>
        /// Private, so DefaultInstance is the only way to get an instance. The instance holds no
        /// fields, so instance methods act only on their arguments.
        /// </summary>
        private BuildClient()
        {
        }



        #region services
        /// <summary>
        /// Each service getter looks up the repository's ServiceInterfaceManager again on every
        /// call and asks it for one typed proxy. Nothing is cached in this class, so a proxy always
        /// comes from the repository passed in.
        /// </summary>
        private static IBuildSystemRestService GetBuildService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetBuildRestServiceInterface<IBuildSystemRestService>();
        }

        private static IBuildResultPutService GetBuildResultPutService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetBuildResultPutServiceInterface<IBuildResultPutService>();
        }

        private static IBuildResultDeleteService GetBuildResultDeleteService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetBuildResultDeleteServiceInterface<IBuildResultDeleteService>();
        }

        private static IBuildRequestCheckService GetBuildRequestCheckService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetBuildRequestCheckServiceInterface<IBuildRequestCheckService>();
        }

        /// <summary>
        /// Unlike the other getters, this one asks for a content download proxy. Its getcontent
        /// reports bytes through a monitor and reporter instead of returning a byte array.
        /// </summary>
        private static IBuildFileContentRestService GetBuildContentService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetContentDownloadProxy<IBuildFileContentRestService>();
        }

        private static IBuildResultContributionService GetBuildResultContributionService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetBuildResultContributionServiceInterface<IBuildResultContributionService>();
        }

        private static IBuildSystemUrlService GetBuildURLService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetBuildUrlServiceInterface<IBuildSystemUrlService>();
        }

        /// <summary>
        /// Returns the proxy whose getcontent hands back the raw bytes that GetContent and
        /// GetContentString decode as UTF-8.
        /// </summary>
        private static IBuildContentRestService GetContentService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetResourceContentInterface<IBuildContentRestService>();
        }
        #endregion
        #region public methods
        ///<summary>
        /// Cancel a running build and stop progressing
        ///</summary> 
        public void CancelBuild(ITeamRepository repository, string resultUUID)
        {
            // The service is asked to set the result to a fixed state string. AbandonBuild uses
            // the same call with a different state, so the two methods differ only in that string.
            IBuildResultPutService service = GetBuildResultPutService(repository);
            service.putBuildResult(resultUUID, "CANCELED"); 
        }

        ///<summary>
        /// Abandon a running build and stop progressing
        ///</summary> 
        public void AbandonBuild(ITeamRepository repository, string resultUUID)
        {
            IBuildResultPutService service = GetBuildResultPutService(repository);
            service.putBuildResult(resultUUID, "INCOMPLETE");
        }

        ///<summary>
        /// Deletes a build result
        ///</summary> 
        public void DeleteBuildResult(ITeamRepository repository, string resultUUID)
        {
            // The result is removed on the service side in a single call. No local wrapper is told
            // about it, so callers must drop any cached BuildResultWrapper for this UUID
            // themselves.
            IBuildResultDeleteService service = GetBuildResultDeleteService(repository);
            service.deleteBuildResult(resultUUID);
        }

        ///<summary>
        ///Runs a request check for a build definition
        ///</summary> 
        public BuildRequestCheckingResultDTO BuildRequestCheck(ITeamRepository repository, string definitionUUID)
        {
            // Returns the service's DTO unchanged; no wrapper is built for request checks.
            IBuildRequestCheckService service = GetBuildRequestCheckService(repository);
            return service.getRequestCheck(definitionUUID);
        }

        ///<summary>
        /// Tags the build result with the given tags
        ///</summary> 
        public void TagBuildResult(ITeamRepository repository, string resultUUID, string tags)
        {
            // Passes false for deleteAllowed, so plain tagging goes through the same put call as
            // UpdateBuildResult with deletion turned off.
            UpdateBuildResult(repository, resultUUID, tags, false);
        }

        ///<summary>
        /// Tags the build result with the given tags
        ///</summary> 
        public void UpdateBuildResult(ITeamRepository repository, string resultUUID, string tags, bool deleteAllowed)
        {
            // The whole tags string and the deleteAllowed flag go to the put service as they are;
            // this class does not split or merge tags.
            IBuildResultPutService service = GetBuildResultPutService(repository);
            service.putBuildTag(resultUUID, tags, deleteAllowed);
        }

        public List<BuildDefinitionWrapper> GetDefinitions(ITeamRepository repository)
        {
            // Stays null unless the service returns at least one definition, so callers must
            // handle a null list as well as a filled one.
            List<BuildDefinitionWrapper> build_definitionList = null;
            string repoUri = repository.ConnectionInfo.RepositoryURI;
            IBuildSystemRestService service = GetBuildService(repository);
            BuildDefinitionArray bdArray = service.getdefinitions();

            if (bdArray != null && bdArray.BuildDefinitions != null && bdArray.BuildDefinitions.Length > 0)
            {
                build_definitionList = new List<BuildDefinitionWrapper>(bdArray.BuildDefinitions.Length);
                foreach (BuildDefinition bd in bdArray.BuildDefinitions)
                {
                    // Here the wrapper's context comes from each definition's own ContextId. The
                    // project-area overload below uses the UUID the caller passed instead.
                    BuildDefinitionWrapper definition = new BuildDefinitionWrapper(repoUri, bd.Id, bd.ItemId, bd.ContextId);
                    build_definitionList.Add(definition);
                }
            }            
            return build_definitionList;            
        }

        /// <summary>
        /// Asks for the REDUCED profile so the service can return lighter status records. The
        /// mapping below is the same as for the full profile.
        /// </summary>
        public List<BuildDefinitionWrapper> GetDefinitionsWithReducedProfile(ITeamRepository repository, String projectAreaUUID)
        {
            return GetDefinitions(repository, projectAreaUUID, "REDUCED");
        }

        public List<BuildDefinitionWrapper> GetDefinitions(ITeamRepository repository, String projectAreaUUID)
        {
            // A null profile is passed to the service as it is; GetDefinitionsWithReducedProfile
            // is the only shown caller that supplies one.
            return GetDefinitions(repository, projectAreaUUID, null);
        }

        public List<BuildDefinitionWrapper> GetDefinitions(ITeamRepository repository, String projectAreaUUID, String profile)
        {
            List<BuildDefinitionWrapper> build_definitionList = null;
            string repoUri = repository.ConnectionInfo.RepositoryURI;
            IBuildSystemRestService service = GetBuildService(repository);
            BuildDefinitionStatusRecordParm var = new BuildDefinitionStatusRecordParm();
            var.projectAreaUUID = projectAreaUUID;
            // Child team areas are always included, so definitions owned by team areas under the
            // project area come back too. Their wrappers still carry the parent projectAreaUUID as
            // context.
            var.includeChildTeamAreas = true;
            var.profile = profile;
            BuildDefinitionStatusRecordDTOArray bdArray = service.getdefinitionstatusrecords(var);

            if (bdArray != null
                    && bdArray.StatusRecords != null
                    && bdArray.StatusRecords.Length > 0)
            {
                build_definitionList = new List<BuildDefinitionWrapper>(bdArray.StatusRecords.Length);
                foreach (BuildDefinitionStatusRecordDTO bdSR in bdArray.StatusRecords)
                {
                    BuildDefinitionWrapper definition = new BuildDefinitionWrapper(repoUri, bdSR.BuildDefinition.Id, bdSR.BuildDefinition.ItemId, projectAreaUUID);
                    definition.Properties = bdSR.BuildDefinition.Properties;
                    // The definition counts as SCM-backed if any of its configuration elements has
                    // the SCM element id that IsBuildScmConfiguration checks.
                    definition.HasScmConfiguration = IsBuildScmConfiguration(bdSR.BuildDefinition.ConfigurationElements);
                    // The last completed build's status string is turned into the wrapper's enum,
                    // so a definition's state reflects its most recent finished build and not one
                    // still running.
                    definition.LastStatus = BuildDefinitionWrapper.GetStatusInEnum((bdSR.LastCompletedBuildStatus));
                    build_definitionList.Add(definition);
                }
            }
            return build_definitionList;
        }

        public List<BuildEngineWrapper> GetEngines(ITeamRepository repository, String projectAreaUUID)
        {
            // As with definitions, the list is null when the service returns no records. It can
            // also come back empty but not null, when every record lacks a BuildEngine.
            List<BuildEngineWrapper> engineWrapperList = null;
            String repoUri = repository.ConnectionInfo.RepositoryURI;

            IBuildSystemRestService buildSystemService = GetBuildService(repository);
            BuildEngineStatusRecordsParm var = new BuildEngineStatusRecordsParm();
            var.projectAreaUUID = projectAreaUUID;
            var.profile = "REDUCED";
            BuildEngineStatusRecordsDTO engines = buildSystemService.getenginestatusrecords(var);

            if (engines != null && engines.EngineStatusRecords != null && engines.EngineStatusRecords.Length > 0)
            {
                engineWrapperList = new List<BuildEngineWrapper>(engines.EngineStatusRecords.Length);
                foreach (BuildEngineStatusRecordDTO egREc in engines.EngineStatusRecords)
                {
                    // Records without an engine are skipped, so the list can be shorter than
                    // EngineStatusRecords.
                    if (egREc.BuildEngine != null)
                    {
                        BuildEngineWrapper bew = new BuildEngineWrapper(repoUri);
                        bew.OwningProjectArea = projectAreaUUID;
                        bew.Id = egREc.BuildEngine.Id;
                        bew.ItemId = egREc.BuildEngine.ItemId;
                        // determine engine state;
                        if (egREc.BuildEngine.Active == false)
                        {
                            bew.EngineStatus = BuildEngineStatusType.INACTIVE;
                        }
                        else
                        {
                            if (egREc.MonitoringThresholdExceeded == true)
                            {
                                bew.EngineStatus = BuildEngineStatusType.WARNING;
                            }
                            else if (null != egREc.InProgressBuilds && egREc.InProgressBuilds.Length > 0)
                            {
                                bew.EngineStatus = BuildEngineStatusType.BUSY;
                            }
                        }
                        engineWrapperList.Add(bew);
                    }
                }
            }
            return engineWrapperList;
        }

        public List<BuildResultWrapper> GetBuildResultsWithReducedProfile(ITeamRepository repository, String uuId, bool isDefintion)
        {
            // The flag picks the path. Definition results go through the record query that also
            // links each result to its previous build; engine results get no PreviousBuild.
            return isDefintion ? GetBuildResultsRecordeForDefinition(repository, uuId, "REDUCED") : GetBuildResultsRecordsForEngine(repository, uuId, "REDUCED");            
        }

        public List<BuildResultWrapper> GetBuildResultsWithReducedProfile(ITeamRepository repository, String uuId, String[] resultuuids)
        {
            return GetBuildResultsWithReducedProfile(repository, uuId, resultuuids, true);
        }

        public List<BuildResultWrapper> GetBuildResultsWithReducedProfile(ITeamRepository repository, String uuId, String[] resultuuids, bool isDefintion)
        {
            // A null or empty id array returns null without calling the service. It never falls
            // back to fetching every result of the definition or engine.
            if (resultuuids != null && resultuuids.Length > 0)
            {
                return GetBuildResults(repository, uuId, resultuuids, "REDUCED", isDefintion);
            }
            return null;
        }

        /// <summary>
        /// Despite the parameter name, uuId is an engine UUID when isDefintion is false. Only
        /// ItemId is filled on the returned wrappers.
        /// </summary>
        public List<BuildResultWrapper> GetBuildResultItemIds(ITeamRepository repository, String definitionUUID, bool isDefintion)
        {            
            if (isDefintion)
            {
                return GetBuildResultsForDefinition(repository, definitionUUID, "REDUCED");
            }
            else
            {
                return GetBuildResultsForEngine(repository, definitionUUID, "REDUCED");
            }
        }

        private static List<BuildResultWrapper> GetBuildResultsForDefinition(ITeamRepository repository, String definitionUUID, string profileType)
        {
            List<BuildResultWrapper> build_resultList = null;

            IBuildSystemRestService service = GetBuildService(repository);

            BuildResultsParms var = new BuildResultsParms();
            var.definitionUUID = definitionUUID;
            var.profile = profileType;
            // Uses the lighter getresults query, not getresultrecords, so apart from ItemId each
            // wrapper keeps the values it was constructed with.
            BuildResultArray resultArray = service.getresults(var);

            if (resultArray != null && resultArray.BuildResults != null && resultArray.BuildResults.Length > 0)
            {
                build_resultList = new List<BuildResultWrapper>(resultArray.BuildResults.Length);

                foreach (BuildResult br in resultArray.BuildResults)
                {
                    BuildResultWrapper bldResultWrapper = new BuildResultWrapper(repository.ConnectionInfo.RepositoryURI);
                    bldResultWrapper.ItemId = br.ItemId;
                    build_resultList.Add(bldResultWrapper);
                }
            }
            return build_resultList;
        }

        private static List<BuildResultWrapper> GetBuildResultsForEngine(ITeamRepository repository, String engineUUID, string profileType)
        {
            List<BuildResultWrapper> build_resultList = null;

            IBuildSystemRestService service = GetBuildService(repository);
            BuildResultsParms var = new BuildResultsParms();
            var.engineUUID = engineUUID;
            var.profile = profileType;
            // Same as the definition variant, except the query is keyed by engineUUID.
            BuildResultArray resultArray = service.getresults(var);

            if (resultArray != null && resultArray.BuildResults != null && resultArray.BuildResults.Length > 0)
            {
                build_resultList = new List<BuildResultWrapper>(resultArray.BuildResults.Length);

                foreach (BuildResult br in resultArray.BuildResults)
                {
                    BuildResultWrapper bldResultWrapper = new BuildResultWrapper(repository.ConnectionInfo.RepositoryURI);
                    bldResultWrapper.ItemId = br.ItemId;
                    build_resultList.Add(bldResultWrapper);
                }
            }
            return build_resultList;
        }

        /// <summary>
        /// Each result's previous build is the next older completed result of the definition.
        /// </summary>
        private static List<BuildResultWrapper> GetBuildResultsRecordeForDefinition(ITeamRepository repository, String definitionUUID, String profileType)
        {
            // A null resultuuids asks for the definition's results without filtering by result
            // UUID.
            List<BuildResultWrapper> results = GetBuildResults(repository, definitionUUID, null, profileType);
            // The null-coalescing fallback makes the loop a no-op when the service returned
            // nothing, and the method then returns null.
            foreach (BuildResultWrapper result in results ?? new List<BuildResultWrapper>())
            {
                // Takes completed results that started strictly earlier, sorts them by start time
                // and keeps the latest. Example with start times 10, 20 and 30, all completed: the
                // result at 30 gets the item at 20, the result at 10 gets the default (no earlier
                // build), and a result sharing the exact start time of another does not link to
                // it.
                result.PreviousBuild = results.Where(r => BuildResultWrapper.IsCompleted(r) && r.StartTime < result.StartTime).OrderBy(r => r.StartTime).Select(r => r.ItemId).LastOrDefault();
            }
            return results;
        }

        private static List<BuildResultWrapper> GetBuildResultsRecordsForEngine(ITeamRepository repository, String engineUUID, String profileType)
        {
            // Passes false so the uuId goes into engineUUID. Unlike the definition path, no
            // previous-build linking is done.
            return GetBuildResults(repository, engineUUID, null, profileType, false); 
        }

        public static List<BuildResultWrapper> GetBuildResults(ITeamRepository repository, String definitionUUID, String[] resultuuids, String profileType)
        {
            // Keeps the older four-argument signature working by treating the uuId as a definition
            // UUID.
            return GetBuildResults(repository, definitionUUID, resultuuids, profileType, true);
        }

        /// <param name="isDefitinion">true if passed uuId is from defintion, false if it is from engine</param>
        public static List<BuildResultWrapper> GetBuildResults(ITeamRepository repository, String uuId, String[] resultuuids, String profileType, bool isDefitinion)
        {
            List<BuildResultWrapper> build_resultList = null;
            BuildResultsRecordsParms parms = new BuildResultsRecordsParms();
            // Exactly one of definitionUUID or engineUUID is set, so the query is scoped by either
            // the definition or the engine, never both.
            if (isDefitinion)
            {
                parms.definitionUUID = uuId;
            }
            else
            {
                parms.engineUUID = uuId;
            }
            parms.uuid = resultuuids;
            parms.profile = profileType;
            BuildResultRecordDTOArray resultArray = GetBuildService(repository).getresultrecords(parms);

            if (resultArray != null && resultArray.ResultRecords != null && resultArray.ResultRecords.Length > 0)
            {
                // Null when the service returns no records; otherwise one wrapper per record, in
                // the order the service sent them.
                build_resultList = new List<BuildResultWrapper>(resultArray.ResultRecords.Length);

                foreach (BuildResultRecordDTO brRec in resultArray.ResultRecords)
                {
                    BuildResultWrapper bldResultWrapper = new BuildResultWrapper(repository.ConnectionInfo.RepositoryURI);
                    build_resultList.Add(FillResultWrapper(bldResultWrapper, brRec));
                }
            }
            return build_resultList;
        }

        public static List<BuildResultContributionWrapper> GetBuildResultContributions(ITeamRepository repository, BuildResultContributionDTO[] contributions)
        {
            // Unlike the result queries, this always returns a list, empty when contributions is
            // null. Null entries are skipped.
            List<BuildResultContributionWrapper> contribWrappers = new List<BuildResultContributionWrapper>();
            if (contributions != null)
            {
                foreach (BuildResultContributionDTO contribDTO in contributions)
                {
                    if (contribDTO != null)
                    {
                        ContributionProperty[] contribProperties = contribDTO.Contribution.ExtendedContributionProperties;
                        // The type id comes from the contribution's ExtendedContributionTypeId, so
                        // wrappers built from presentation data carry their own type.
                        BuildResultContributionWrapper brContbWrapper = CreateBuildResultContributionWrapper(repository.ConnectionInfo.RepositoryURI, contribDTO.Contribution.ExtendedContributionTypeId, contribDTO.Contribution);

                        // ContentURI is set only on this path, from the DTO's ContentUri. Wrappers
                        // built in GetBuildContribution and in the contribution fetch of
                        // FillResultWrapper get none.
                        brContbWrapper.ContentURI = contribDTO.ContentUri;
                        contribWrappers.Add(brContbWrapper);
                    }
                }
            }
            return contribWrappers;
        }

        public List<BuildResultContributionWrapper> FilterBuildResultContributions(IEnumerable<BuildResultContributionWrapper> br_contribWrappersFrom, string contributionTypeId, IProgressMonitor monitor)
        {
            try
            {
                // The 100 units are reported as 10 per input element, matched or not, so a
                // 10-element input reports the full amount. The finally block calls Done however
                // the loop ends.
                monitor = ProgressMonitorUtil.BeginWork(monitor, "Filtering contributions...", 100);
                List<BuildResultContributionWrapper> result = new List<BuildResultContributionWrapper>();
                if (br_contribWrappersFrom != null)
                {
                    foreach (BuildResultContributionWrapper contribWrapper in br_contribWrappersFrom)
                    {
                        if (contribWrapper != null)
                        {
                            // Uses the string equality operator, so a null contributionTypeId
                            // matches only wrappers whose type id is also null.
                            if (contribWrapper.ContributionTypeId == contributionTypeId)
                            {
                                result.Add(contribWrapper);
                            }
                        }
                        monitor.Worked(10);
                    }
                }
                return result;
            }
            finally
            {
                monitor.Done();
            }
        }
        /// <summary>
        /// contributionItemId names the contributions container of a result, not a single
        /// contribution. The first contribution of the given type in that container is returned, or
        /// null.
        /// </summary>
        public BuildResultContributionWrapper GetBuildContribution(ITeamRepository repository, String contributionItemId, String contributionTypeID)
        {
            IBuildSystemUrlService urlService = GetBuildURLService(repository);
            BuildResultContributionParms var = new BuildResultContributionParms();
            var.contributionsID = contributionItemId;

            BuildResultContributions contributions = urlService.getBuildResultContributions(var);

            BuildResultContributionWrapper contribWrapper = null;
            if (contributions != null)
            {
                BuildResultContribution contribution = GetBuildResultContribution(contributions.Contributions, contributionTypeID);
                if (contribution != null)
                {
                    contribWrapper = CreateBuildResultContributionWrapper(repository.ConnectionInfo.RepositoryURI, contributionTypeID, contribution);
                }
            }
            return contribWrapper;
        }

        private static BuildResultContributionWrapper CreateBuildResultContributionWrapper(String RepositoryURI, String contributionTypeID, BuildResultContribution contribution)
        {
            // Missing parts become defaults: no extended contribution gives a null item id, no
            // extended data gives a null content id and length 0, and a null ComponentName becomes
            // the empty string. GetBuildResultJUnitTestComponents calls ComponentName.Equals on
            // these wrappers, so that string must not be null.
            BuildResultContributionWrapper brContbWrapper = new BuildResultContributionWrapper(RepositoryURI, contributionTypeID,
            contribution.ExtendedContribution != null ? contribution.ExtendedContribution.ItemId : null,
            contribution.ExtendedContributionData != null ? contribution.ExtendedContributionData.ContentId : null,
            contribution.ExtendedContributionData != null ? contribution.ExtendedContributionData.ContentLength : 0,
             contribution.Label, contribution.ComponentName != null ? contribution.ComponentName : string.Empty, contribution.ExtendedContributionProperties);
            return brContbWrapper;
        }

        public BuildSnapshotWrapper GetBuildSnapshotWrapper(ITeamRepository repository, String itemId)
        {
            IBuildSystemUrlService urlService = GetBuildURLService(repository);
            BuildResultContributionParms var = new BuildResultContributionParms();
            var.contributionsID = itemId;
            BuildResultContributions contributions = urlService.getBuildResultContributions(var);

            BuildSnapshotWrapper sc = null;
            if (contributions != null)
            {
                // Only the first snapshot contribution is used, and it is wrapped without
                // component name or properties.
                BuildResultContribution contribution = GetBuildResultContribution(contributions.Contributions, BuildResultContributionType.SNAPSHOT);
                if (contribution != null)
                {
                    sc = new BuildSnapshotWrapper(repository.ConnectionInfo.RepositoryURI, BuildResultContributionType.SNAPSHOT,
            contribution.ExtendedContribution != null ? contribution.ExtendedContribution.ItemId : null,
            contribution.ExtendedContributionData != null ? contribution.ExtendedContributionData.ContentId : null,
            contribution.ExtendedContributionData != null ? contribution.ExtendedContributionData.ContentLength : 0,
             contribution.Label);
                }
                // get workspaceItemId
                contribution = GetBuildResultContribution(contributions.Contributions, BuildResultContributionType.BUILD_WORKSPACE);
                // The workspace id is attached only when a snapshot was found. A build-workspace
                // contribution on its own still gives a null result.
                if (contribution != null &&  contribution.ExtendedContribution != null && sc != null)
                {
                    sc.OwningWorkspaceItemId = contribution.ExtendedContribution.ItemId;
                }
            }
            return sc;
        }

        public BuildSnapshotWrapper GetBuildSnapshotWrapper(ITeamRepository repository, IEnumerable<BuildResultContributionWrapper> contributions, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, "Fetching build snapshot...", 100);
                BuildSnapshotWrapper scWrapper = null;

                // Progress is split 80 for the snapshot filter, 10 for the workspace filter and 10
                // after both. With no snapshot the last 20 are never reported before Done.
                List<BuildResultContributionWrapper> wrappers = FilterBuildResultContributions(contributions,
                    BuildResultContributionType.SNAPSHOT,
                    new SubProgressMonitor(monitor, 80));
                // As in the item-id overload, only the first snapshot wrapper counts, and the
                // workspace lookup runs only after a snapshot was found.
                if (wrappers != null && wrappers.Count >= 1 && wrappers[0] != null)
                {
                    scWrapper = new BuildSnapshotWrapper(repository.ConnectionInfo.RepositoryURI, BuildResultContributionType.SNAPSHOT,
                    wrappers[0].ItemId, wrappers[0].ContentId,
                                wrappers[0].ContentLength, wrappers[0].Label);
                    wrappers = FilterBuildResultContributions(contributions, BuildResultContributionType.BUILD_WORKSPACE, new SubProgressMonitor(monitor, 10));
                    if (wrappers != null && wrappers.Count >= 1 && wrappers[0] != null)
                    {
                        scWrapper.OwningWorkspaceItemId = wrappers[0].ItemId;
                    }
                    monitor.Worked(10);
                }
                return scWrapper;
            }
            finally
            {
                monitor.Done();
            }
        }


        public BuildResultWrapper GetBuildResultWrapper(ITeamRepository repository, String itemId, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                // A null repository returns null. Because BeginWork has already run, the finally
                // block still closes the monitor.
                if (repository == null)
                {
                    return null;
                }
                // 85 of the 100 units go to the presentation fetch and 15 to filling the wrapper,
                // which can make further calls for contributions.
                BuildResultPresentationDTO resultPresentation = DefaultInstance.GetResultPresentation(repository, itemId, new SubProgressMonitor(monitor, 85));
            
                BuildResultWrapper wrapper = new BuildResultWrapper(repository.ConnectionInfo.RepositoryURI);
                FillResultWrapper(repository, wrapper, resultPresentation, new SubProgressMonitor(monitor, 15));
                return wrapper;
            }
            finally
            {
                monitor.Done();
            }
        }

        public String GetBuildWorkspace(ITeamRepository repository, String itemId)
        {
            String workspaceItemId = null;
            IBuildSystemUrlService urlService = GetBuildURLService(repository);
            BuildResultContributionParms var = new BuildResultContributionParms();
            var.contributionsID = itemId;

            BuildResultContributions contributions = urlService.getBuildResultContributions(var);

            // Only the first build-workspace contribution is read. Null comes back when there is
            // none or it has no extended contribution.
            if (contributions != null)
            {
                // getWorkspaceItemId
                BuildResultContribution contribution = GetBuildResultContribution(contributions.Contributions, BuildResultContributionType.BUILD_WORKSPACE);
                if (contribution != null && contribution.ExtendedContribution != null)
                {
                    workspaceItemId = contribution.ExtendedContribution.ItemId;
                }
            }
            return workspaceItemId;
        }

        public BaselineSet GetBuildSnapshot(ITeamRepository repository, String snapshotItemID)
        {
            IBuildSystemUrlService urlService = GetBuildURLService(repository);
            BuildSnapshotParms var = new BuildSnapshotParms();
            var.snapshotItemID = snapshotItemID;
            // Returns the service's BaselineSet as it is, with no wrapper.
            return urlService.getBuildSnapshot(var);
        }

        public void PostBuildRequest(ITeamRepository repository, String buildDefinitionId, bool personalBuild, List<BuildPropertyData> newModifiedProperties, List<BuildPropertyData> removedProperties)
        {
            // Both property lists are required, because GetProperties reads their Count; pass
            // empty lists to send no changes.
            GetBuildService(repository).postrequests(GetBuildRequestParms(buildDefinitionId, personalBuild, newModifiedProperties, removedProperties));
        }

        private static BuildRequestParms GetBuildRequestParms(String definitionID, bool personalBuild, List<BuildPropertyData> newModifiedProperties, List<BuildPropertyData> removedProperties)
        {
            BuildRequestParms request = new BuildRequestParms();
            request.requestData = new BuildRequestData
            {
                definition = definitionID,
                allowDuplicateRequests = true,
                personalBuild = personalBuild,
                newOrModifiedProperties = GetProperties(newModifiedProperties),
                deletedProperties = GetProperties(removedProperties)
            };
            return request;
        }

        /// returns a list of property data for a build definition instance
        public List<BuildPropertyData> getBuildPropertiesFromDefinition(ITeamRepository repository, String buildDefUUID)
        {
            // Fetches the full definition by UUID; the definition and its Properties must be
            // non-null for the loop below.
            BuildDefinition defintion = DefaultInstance.GetDefinition(repository, buildDefUUID);
            BuildProperty[] bProperties = defintion.Properties;
            List<BuildPropertyData> buildProperties = new List<BuildPropertyData>();
            foreach (BuildProperty bProp in bProperties)
            {
                BuildPropertyData bPropData = new BuildPropertyData(bProp.Name, bProp.Value, bProp.Description, bProp.Kind, bProp.GenericEditAllowed, bProp.Required);
                buildProperties.Add(bPropData);
            }
            return buildProperties;

        }

        /// returns a list of property data for a build result.
        public List<BuildPropertyData> GetBuildPropertiesFromResult(ITeamRepository repository, String buildResultUUID, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                // Only 80 units go to the fetch; the remaining 20 are covered by Done in the
                // finally block. The presentation DTO is passed to the record-based overload, so
                // one extraction serves both DTO shapes.
                BuildResultPresentationDTO presentationDto = DefaultInstance.GetResultPresentation(repository, buildResultUUID, new SubProgressMonitor(monitor, 80));
                return GetBuildPropertiesFromResult(presentationDto);
            
            }
            finally
            {
                monitor.Done();
            }
        }

        public static List<BuildPropertyData> GetBuildPropertiesFromResult(BuildResultRecordDTO resultDTO)
        {
            List<BuildPropertyData> buildProperties = new List<BuildPropertyData>();
            // No requests gives an empty list, not null, which FillResultWrapper relies on when it
            // assigns BuildResultProperties.
            if (resultDTO.BuildRequests == null) 
            {
                return buildProperties;
            }
            // Properties from every request are appended in request order. A property that appears
            // in two requests appears twice, since nothing removes duplicates.
            foreach (BuildRequest buildReq in resultDTO.BuildRequests)
            {
                if (buildReq != null && buildReq.BuildDefinitionInstance != null) {
                    BuildProperty[] bProperties = buildReq.BuildDefinitionInstance.Properties;
                    if (bProperties != null) {
                        foreach (BuildProperty bProp in bProperties)
                        {
                            BuildPropertyData bPropData = new BuildPropertyData(bProp.Name, bProp.Value, bProp.Description, bProp.Kind, bProp.GenericEditAllowed, bProp.Required);
                            buildProperties.Add(bPropData);
                        }
                    }
                }
            }
            return buildProperties;
        }

        private static BuildReqPropertyData[] GetProperties(List<BuildPropertyData> properties)
        {
            // The array matches the list one to one. InternalValue is sent rather than the display
            // value, so the request carries the property's stored form.
            BuildReqPropertyData[] props = new BuildReqPropertyData[properties.Count];
            for (int i = 0; i < properties.Count; i++)
            {
                props[i] = new BuildReqPropertyData
                {
                    name = properties[i].Name,
                    value = properties[i].InternalValue,
                    description = properties[i].Description,
                    genericEditAllowed = properties[i].GenericEditAllowed,
                    kind = properties[i].Kind,
                    required = properties[i].Required
                };
            }
            return props;
        }

        public List<BuildResultWrapper> GetBuildQueue(ITeamRepository repository, String projectAreaUUID)
        {
            List<BuildResultWrapper> buildQueue = null;
            IBuildSystemRestService buildSystemService = GetBuildService(repository);
            BuildQueueParm var = new BuildQueueParm();
            var.projectAreaUUID = projectAreaUUID;
            // Queue and engine activity both use the REDUCED profile and the same getqueue call.
            // They differ only in the parameter type, project area here and engine in
            // GetBuildActivity.
            var.profile = "REDUCED";
            BuildResultRecordDTOArray buildActivity = buildSystemService.getqueue(var);
            if (buildActivity != null 
                && buildActivity.ResultRecords != null 
                && buildActivity.ResultRecords.Length > 0)
            {
                // Null when the queue is empty, so callers must treat null as "nothing queued".
                buildQueue = new List<BuildResultWrapper>(buildActivity.ResultRecords.Length);
                foreach (BuildResultRecordDTO bStatus in buildActivity.ResultRecords)
                {                    
                    BuildResultWrapper queueBuildResult = new BuildResultWrapper(repository.ConnectionInfo.RepositoryURI);
                    buildQueue.Add(FillResultWrapper(queueBuildResult, bStatus));
                }
            }
            return buildQueue;
        }

        public List<BuildResultWrapper> GetBuildActivity(ITeamRepository repository, String buildEngineUUID)
        {
            List<BuildResultWrapper> buildActivityList = null;
            IBuildSystemRestService buildSystemService = GetBuildService(repository);
            BuildActivityParm var = new BuildActivityParm();
            var.engineUUID = buildEngineUUID;
            var.profile = "REDUCED";
            // The engine-scoped parameter selects the getqueue overload that returns that engine's
            // current and queued results.
            BuildResultRecordDTOArray buildActivity = buildSystemService.getqueue(var);
            if (buildActivity != null
                && buildActivity.ResultRecords != null
                && buildActivity.ResultRecords.Length > 0)
            {
                buildActivityList = new List<BuildResultWrapper>(buildActivity.ResultRecords.Length);
                foreach (BuildResultRecordDTO bStatus in buildActivity.ResultRecords)
                {
                    BuildResultWrapper activityBR = new BuildResultWrapper(repository.ConnectionInfo.RepositoryURI);
                    buildActivityList.Add(FillResultWrapper(activityBR, bStatus));
                }
            }
            return buildActivityList;
        }


        public BuildResultPresentationDTO GetResultPresentation(ITeamRepository repository, String resultUUID, IProgressMonitor monitor)
        {
            try
            {
                // The whole 100 units are covered by Done; the single remote call does not report
                // progress on its own.
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                IBuildSystemUrlService urlService = GetBuildURLService(repository);
                BuildResultPresentationParms var = new BuildResultPresentationParms();
                var.buildResultUUID = resultUUID;
                BuildResultPresentationDTO presentation = urlService.getBuildResultPresentation(var);
                
                return presentation;
            }
            finally
            {
                monitor.Done();
            }
        }

        public BuildDefinition GetDefinition(ITeamRepository repository, String definitionUUID)
        {
            IBuildSystemUrlService urlService = GetBuildURLService(repository);
            BuildDefintionParms var = new BuildDefintionParms();
            var.defintionUUID = definitionUUID;
            // Returns the service's definition directly; getBuildPropertiesFromDefinition depends
            // on this call.
            return urlService.getDefiniton(var);
        }

        public List<String> GetWorkItemsIncludedInBuild(ITeamRepository repository, String resultUUID, IProgressMonitor monitor)
        {
            try
            {
                // Always returns a list, empty when the presentation or its contributions are
                // missing.
                List<String> workitems = new List<string>(1);
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                BuildResultPresentationDTO resultPresentation = GetResultPresentation(repository, resultUUID, new SubProgressMonitor(monitor, 95));
                
                if (resultPresentation != null)
                {
                    if (resultPresentation.Contributions != null)
                    {
                        // Collects the URL property of every included-work-items contribution.
                        // Several contributions or several URL properties each add an entry, and
                        // duplicates are kept.
                        workitems.AddRange(GetBuildResultContribution(resultPresentation.Contributions, IBuildResultContribution.INCLUDED_WORKITEMS, IBuildResultContribution.URL));
                    }
                }
                return workitems;
            }
            finally
            {
                monitor.Done();
            }
        }

        public List<String> GetWorkItemsReportedInBuild(ITeamRepository repository, String resultUUID, IProgressMonitor monitor)
        {
            try
            {
                List<String> workitems = new List<string>(1);
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                // Same as the included variant but takes the reported-work-items contribution
                // type, with 90 units for the fetch.
                BuildResultPresentationDTO resultPresentation = GetResultPresentation(repository, resultUUID, new SubProgressMonitor(monitor, 90));
                
                if (resultPresentation != null)
                {
                    if (resultPresentation.Contributions != null)
                    {
                        workitems.AddRange(GetBuildResultContribution(resultPresentation.Contributions, IBuildResultContribution.REPORTED_WORKITEMS, IBuildResultContribution.URL));
                    }
                }
                return workitems;
            }
            finally
            {
                monitor.Done();
            }
        }


        // returns null if the content is empty or null
        public String[] GetContent(ITeamRepository repository, String contentItemId)
        {
            IBuildContentRestService service = GetContentService(repository);
            // Decodes the bytes as UTF-8 and splits only on newline. For example "a\r\nb\n" gives
            // "a\r", "b" and a trailing empty string. Null or zero-length content returns null
            // rather than an empty array.
            byte[] content = service.getcontent(contentItemId);
            String contentstring = null;
            if (content != null && content.Length > 0)
            {
                contentstring = Encoding.UTF8.GetString(content);
            }
            if (!String.IsNullOrEmpty(contentstring))
            {
                return contentstring.Split('\n');
            }
            return null;
        }
        public void GetContent(ITeamRepository repository, String contentId, IProgressMonitor monitor, IBytesReporter reporter)
        {
            // Streams content through the download proxy. Progress and byte counts go to the
            // monitor and reporter, and nothing is returned here.
            IBuildFileContentRestService service = GetBuildContentService(repository);
            service.getcontent(contentId, monitor, reporter);
        }
        /// <summary>
        /// Unlike GetContent, missing or empty content gives String.Empty, never null, so callers
        /// can use the result directly as text.
        /// </summary>
        public String GetContentString(ITeamRepository repository, String contentItemId)
        {
            IBuildContentRestService service = GetContentService(repository);
            byte[] content = service.getcontent(contentItemId);
            String contentstring = String.Empty;
            if (content != null && content.Length > 0)
            {
                contentstring = Encoding.UTF8.GetString(content);
            }


            return contentstring;
        }
        #endregion

        #region private helper routines

        /// <summary>
        /// Returns true on the first element whose ElementId equals the fixed SCM element id, using
        /// an exact, case-sensitive match. A null sequence or no match gives false.
        /// </summary>
        private static bool IsBuildScmConfiguration(IEnumerable<BuildConfigurationElement> param)
        {
            if (param != null)
            {
                foreach (BuildConfigurationElement bConfig in param)
                {
                    if (bConfig.ElementId != null
                        && bConfig.ElementId.Equals("com.ibm.team.build.jazzscm"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static BuildResultWrapper FillResultWrapper(BuildResultWrapper bldResultWrapper,  BuildResultRecordDTO resultRecord)
        {
            // Fields of the build result are copied only when the record has one. Without it the
            // wrapper keeps its constructed values for state, status, label, times and ids.
            if (resultRecord.BuildResult != null)
            {
                bldResultWrapper.BuildState = resultRecord.BuildResult.BuildState;
                bldResultWrapper.BuildStatus = resultRecord.BuildResult.BuildStatus;
                bldResultWrapper.Label = resultRecord.BuildResult.Label;
                bldResultWrapper.Tags = resultRecord.BuildResult.Tags;
                bldResultWrapper.StartTime = resultRecord.BuildResult.BuildStartTime;
                // A record without average data (no completed builds to average) leaves the
                // estimate untouched, as for the other absent sections.
                if (resultRecord.BuildAverageData != null)
                {
                    bldResultWrapper.EstimatedCompletion = resultRecord.BuildAverageData.AverageBuildTimeTaken;
                }
                // Duration is the time the service reports as taken; EstimatedCompletion above is
                // the definition's average, so the two can be compared to estimate what remains.
                bldResultWrapper.Duration = resultRecord.BuildResult.BuildTimeTaken;
                bldResultWrapper.ItemId = resultRecord.BuildResult.ItemId;
                bldResultWrapper.PersonalBuild = resultRecord.BuildResult.PersonalBuild;
                if (resultRecord.BuildResult.BuildResultContributions != null)
                {
                    // Keeps only the item ids of the contributions and activities containers.
                    // Later calls such as GetBuildResultActivityWrappers or the JUnit and compile
                    // lookups take these ids to fetch the details.
                    bldResultWrapper.BuildResultContributionsItemId = resultRecord.BuildResult.BuildResultContributions.ItemId;
                }
                if (resultRecord.BuildResult.BuildActivities != null)
                {
                    bldResultWrapper.BuildActivityId = resultRecord.BuildResult.BuildActivities.ItemId;
                }
            }
            if (resultRecord.BuildDefinition != null)
            {
                bldResultWrapper.BuildDefinitonItemId = resultRecord.BuildDefinition.ItemId;
                bldResultWrapper.BuildDefinitonId = resultRecord.BuildDefinition.Id;
                // The owning project area comes from the definition's context first.
                bldResultWrapper.OwningProjectAreaUUID = resultRecord.BuildDefinition.ContextId;
            }
            if (resultRecord.BuildEngine != null)
            {
                bldResultWrapper.BuildEngineItemId = resultRecord.BuildEngine.ItemId;
                bldResultWrapper.BuildEngineId = resultRecord.BuildEngine.Id;
                // The engine's context is used only when the definition gave none, null or empty,
                // so a result with both keeps the definition's project area.
                if (String.IsNullOrEmpty(bldResultWrapper.OwningProjectAreaUUID))
                {
                    bldResultWrapper.OwningProjectAreaUUID = resultRecord.BuildEngine.ContextId;
                }
            }
            bldResultWrapper.IsScheduledBuild = resultRecord.ScheduledBuild;
            if (resultRecord.Requestor != null)
            {
                bldResultWrapper.Requestor = resultRecord.Requestor.Name;
            }

            // Negative percentages are raised to zero, for example -1 becomes 0; values above 100
            // pass through as they are.
            bldResultWrapper.PercentComplete = Math.Max(resultRecord.PercentComplete, 0);

            if (resultRecord.CurrentBuildActivities != null)
            {
                // The label of the activity that started most recently is shown as the current
                // activity.
                bldResultWrapper.CurrentActivity = GetCurrentActivity(resultRecord.CurrentBuildActivities);
            }

            if (resultRecord.BuildResult != null)
            {
                bldResultWrapper.DeleteAllowed = resultRecord.BuildResult.DeleteAllowed;
            }
            // History takes the record's BuildCount, and the build properties are rebuilt from the
            // record's requests on every fill.
            bldResultWrapper.History = resultRecord.BuildCount;
            bldResultWrapper.BuildResultProperties = BuildClient.GetBuildPropertiesFromResult(resultRecord);

            return bldResultWrapper;
        }

        private static BuildResultWrapper FillResultWrapper(ITeamRepository repository,BuildResultWrapper bldResultWrapper, BuildResultPresentationDTO resultRecord, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                // The presentation DTO is filled through the record-based overload first,
                // reporting 20 units. The contribution lists are attached afterwards.
                FillResultWrapper(bldResultWrapper, resultRecord);
                monitor.Worked(20);
                // Two lists are kept. This one comes from the contributions carried in the
                // presentation DTO and includes ContentURI. The one below is fetched separately
                // from the result's contributions container.
                bldResultWrapper.PresentationBuildResultContributionWrappers = BuildClient.GetBuildResultContributions(repository, resultRecord.Contributions);

                // get the build result contributions
                if (resultRecord.BuildResult != null
                    && resultRecord.BuildResult.BuildResultContributions != null
                    && resultRecord.BuildResult.BuildResultContributions.ItemId !=  null && !String.IsNullOrEmpty(resultRecord.BuildResult.BuildResultContributions.ItemId))
                {

                    IBuildSystemUrlService urlService = GetBuildURLService(repository);
                    BuildResultContributionParms var = new BuildResultContributionParms();
                    var.contributionsID = resultRecord.BuildResult.BuildResultContributions.ItemId;
                    BuildResultContributions contributions = urlService.getBuildResultContributions(var);

                    // A fresh list replaces any earlier one, so after a fetch the wrapper holds
                    // only this call's contributions. The list stays empty when the service
                    // returns nothing.
                    bldResultWrapper.BuildResultContributionWrappers = new List<BuildResultContributionWrapper>();
                    if (contributions != null && contributions.Contributions != null)
                    {
                        foreach (BuildResultContribution contribDTO in contributions.Contributions)
                        {
                            if (contribDTO != null)
                            {
                                BuildResultContributionWrapper brContbWrapper = CreateBuildResultContributionWrapper(repository.ConnectionInfo.RepositoryURI, contribDTO.ExtendedContributionTypeId, contribDTO);
                                bldResultWrapper.BuildResultContributionWrappers.Add(brContbWrapper);
                                // Each contribution reports 5 units, so with more than 16
                                // contributions the work already exceeds the 80 left after the
                                // first 20.
                                monitor.Worked(5);

                            }
                        }
                    }
                }
                return bldResultWrapper;
            }
            finally
            {
                monitor.Done();
            }
        }

        private static string GetCurrentActivity(IEnumerable<BuildActivity> activities)
        {
            // Starting at -1 means an activity is picked only if its StartTime is above -1. If
            // none is, the label stays null.
            long time = -1;
            string label = null;
            if (activities != null)
            {
                foreach (BuildActivity bact in activities)
                {
                    // Strict comparison keeps the first of equal start times. For starts 5, 9 and
                    // 9 the label of the first activity at 9 wins.
                    if (time < bact.StartTime)
                    {
                        time = bact.StartTime;
                        label = bact.Label;
                    }
                }
            }
            return label;
        }

        private static BuildResultContribution GetBuildResultContribution(IEnumerable<BuildResultContribution> contributions, String id)
        {
            if (contributions != null)
            {
                foreach (BuildResultContribution contrib in contributions)
                {
                    // id must be non-null; the first contribution whose type id equals it is
                    // returned, and later ones of the same type are ignored.
                    if (id.Equals(contrib.ExtendedContributionTypeId))
                    {
                        return contrib;
                    }
                }
            }
            return null;
        }

        private static List<String> GetBuildResultContribution(IEnumerable<BuildResultContributionDTO> contributions, String id, String propId)
        {
            List<String> contribProp = new List<string>(1);
            if (contributions != null)
            {
                foreach (BuildResultContributionDTO contrib in contributions)
                {
                    // Contributions without properties are skipped. Within a matching contribution
                    // every property named propId is added, so one contribution can add several
                    // values.
                    if (contrib.Contribution != null
                        && contrib.Contribution.ExtendedContributionProperties != null
                        && id.Equals(contrib.Contribution.ExtendedContributionTypeId))
                    {
                        foreach (ContributionProperty cProp in contrib.Contribution.ExtendedContributionProperties)
                        {
                            if (propId.Equals(cProp.Name))
                            {
                                contribProp.Add(cProp.Value);
                            }
                        }
                    }
                }
            }
            return contribProp;
        }

        #endregion
        #region Build Activity
        public List<BuildActivityWrapper> GetBuildResultActivityWrappers(ITeamRepository repository, string buildResultActivitiesUUID, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, "Fetching activity data", 100);
                IBuildSystemUrlService urlService = GetBuildURLService(repository);
                BuildResultActivitiesParams parms = new BuildResultActivitiesParams();
                parms.buildResultActivitiesUUID = buildResultActivitiesUUID;
                BuildActivities activities = urlService.getBuildActivities(parms);
                List<BuildActivityWrapper> wrappers = new List<BuildActivityWrapper>();
                if (activities != null && activities.Activities != null)
                {
                    // The fallback of 5 applies only when there are no activities, in which case
                    // the loop does not run.
                    int workAmount = 5;
                    if (activities.Activities.Length > 0)
                    {
                        // Integer division spreads 100 units over the activities. For example 3
                        // activities report 33 each and 99 in total, and with more than 100
                        // activities each reports 0.
                        workAmount = 100 / activities.Activities.Length;
                    }

                    foreach (BuildActivity activity in activities.Activities)
                    {
                        // Only the activity's own fields and child ids are copied. The tree is not
                        // built here, so callers link parents to children through
                        // ChildActivityIds.
                        BuildActivityWrapper wrapper = new BuildActivityWrapper(activity.UniqueId,
                            activity.Label,
                            activity.StartTime,
                            activity.TimeTaken,
                            activity.ChildActivityIds);
                        wrappers.Add(wrapper);
                        monitor.Worked(workAmount);
                    }

                }
                return wrappers;
            }
            finally
            {
                monitor.Done();
            }
        }
        #endregion
        #region JUnit

        public List<JUnitTestComponentWrapper> GetBuildResultJUnitTestComponents(ITeamRepository repository, String buildResultContributionId, List<BuildResultContributionWrapper> wrappers, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                List<JUnitTestComponentWrapper> componentWrappers = new List<JUnitTestComponentWrapper>();
                // A null contribution id returns an empty list without calling the service.
                if (buildResultContributionId == null)
                {
                    return componentWrappers;
                }
                IBuildResultContributionService client = GetBuildResultContributionService(repository);
                BuildTestComponentDTOArray components = client.getComponents(buildResultContributionId);
                if (components == null)
                {
                    return componentWrappers;
                }
                foreach (JUnitComponentDTO component in components.Components)
                {
                    // Components without a BuildResult are skipped entirely, so they do not appear
                    // in the result even with test counts.
                    if (component.BuildResult != null)
                    {
                        List<String> contributionId = new List<string>();
                        // Links the component to every JUnit test suite contribution whose
                        // ComponentName equals the component's name. The wrappers list must be
                        // non-null for this loop.
                        foreach (BuildResultContributionWrapper wrapper in wrappers)
                        {
                            if (wrapper.ComponentName.Equals(component.Name) && wrapper.ContributionTypeId.Equals(IBuildResultContribution.JUNITTESTSUITE))
                            {
                                contributionId.Add(wrapper.ItemId);
                            }
                        }
                        monitor.Worked(5) ;
                        String name = component.Name;
                        // Null and empty names both show as the fixed placeholder. This happens
                        // after matching, so the placeholder is never used to match contributions.
                        if (name == null)
                        {
                            name = "no component";
                        }
                        else if (name.Equals(string.Empty))
                        {
                            name = "no component";
                        }
                        // Counts are passed in the order test, error, failure; the suite wrapper
                        // below takes failure before error.
                        JUnitTestComponentWrapper cmpWrapper = new JUnitTestComponentWrapper(contributionId, name, component.TestCount, component.ErrorCount, component.FailureCount);
                        componentWrappers.Add(cmpWrapper);
                    }
                }
                return componentWrappers;
            }
            finally
            {
                monitor.Done();
            }
        }

        public List<JUnitTestContributionWrapper> GetBuildResultJUnitTestContributions(ITeamRepository repository, List<String> junitTestContributionIds, IProgressMonitor monitor)
        {
            try
            {
                List<JUnitTestContributionWrapper> jUnitTestContributions = new List<JUnitTestContributionWrapper>();
                if (junitTestContributionIds == null)
                {
                    return jUnitTestContributions;
                }
                // The total work is 100, or the id count when that is larger, so with 250 ids each
                // id reports 1 of 250.
                int monitorWork = junitTestContributionIds.Count > 100 ? junitTestContributionIds.Count : 100;
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, monitorWork);

                int subWork = 1;
                if (junitTestContributionIds.Count < 100)
                {
                    // Below 100 ids each one reports 100 divided by the count, for example 3 ids
                    // report 33 each. The 5 is used only when the list is empty and the loop does
                    // not run.
                    subWork = junitTestContributionIds.Count > 0 ? 100 / junitTestContributionIds.Count : 5;
                    if (subWork == 0)
                        subWork = 1;
                }
                else
                {
                    subWork = 1;
                }
                foreach (String testContributionId in junitTestContributionIds)
                {
                    if (testContributionId != null)
                    {
                        IBuildSystemUrlService urlService = GetBuildURLService(repository);
                        BuildResultJUnitContributionParams parms = new BuildResultJUnitContributionParams();
                        parms.JUnitContributionUUID = testContributionId;
                        JUnitTestSuiteContribution suiteContribution = urlService.getJUnitTestSuiteContribution(parms);
                        // Progress is reported after the fetch even when the service returns no
                        // suite, so missing suites still advance the monitor.
                        monitor.Worked(subWork);
                        if (suiteContribution != null)
                        {
                            List<String> testClassIds = new List<string>();
                            if (suiteContribution.TestClasses != null)
                            {
                                foreach (IJUnitTestClassHandle testClass in suiteContribution.TestClasses)
                                {
                                    // Only the item ids of the test classes are kept.
                                    // GetBuildResultJUnitTestClassWrappers fetches the class
                                    // details from these ids.
                                    testClassIds.Add(testClass.ItemId);
                                }

                            }
                            // don't use CompilationGroup;
                            JUnitTestContributionWrapper wrapper = new JUnitTestContributionWrapper(testContributionId, suiteContribution.TestSuiteClassName,
                                string.Empty, suiteContribution.TestCount, suiteContribution.FailureCount, suiteContribution.ErrorCount, string.Empty, testClassIds);
                            jUnitTestContributions.Add(wrapper);
                        }


                    }
                }
                return jUnitTestContributions;
            }
            finally
            {
                monitor.Done();
            }
        }

        public List<JUnitTestClassWrapper> GetBuildResultJUnitTestClassWrappers(ITeamRepository repository, List<String> testClassItemIds, IProgressMonitor monitor)
        {
            List<JUnitTestClassWrapper> testClasses = new List<JUnitTestClassWrapper>();
            try
            {
                if (testClassItemIds == null)
                {
                    return testClasses;
                }

                // Uses the same work scheme as the suite lookup: 100 total below 100 ids,
                // otherwise one unit per id.
                int monitorWork = testClassItemIds.Count > 100 ? testClassItemIds.Count : 100;
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, monitorWork);

                int subWork = 1;
                if (testClassItemIds.Count < 100)
                {
                    subWork = testClassItemIds.Count > 0 ? 100 / testClassItemIds.Count : 5;
                    if (subWork == 0)
                        subWork = 1;
                }
                else
                {
                    subWork = 1;
                }
                foreach (String testClass in testClassItemIds)
                {
                    if (testClass != null)
                    {
                        IBuildSystemUrlService urlService = GetBuildURLService(repository);
                        BuildResultJUnitTestClassParams parms = new BuildResultJUnitTestClassParams();
                        parms.JUnitTestClassUUID = testClass;
                        JUnitTestClass testClassDetails = urlService.getJUnitTestClass(parms);

                        if (testClassDetails != null)
                        {
                            List<JUnitTestCaseWrapper> testCaseWrappers = new List<JUnitTestCaseWrapper>();
                            if (testClassDetails.TestCases != null)
                            {
                                foreach (JUnitTestCase testCase in testClassDetails.TestCases)
                                {
                                    // An empty id, not null, marks a test case with no failure or
                                    // error data, so callers can test with IsNullOrEmpty before
                                    // fetching content.
                                    String failureId = testCase.FailureData != null ? testCase.FailureData.ContentId : String.Empty;

                                    String errorId = testCase.ErrorData != null ? testCase.ErrorData.ContentId : String.Empty;

                                    JUnitTestCaseWrapper testCaseWrapper = new JUnitTestCaseWrapper(
                                        testCase.Name, testCase.ClassName, testCase.Failure, testCase.Error, failureId, errorId);

                                    testCaseWrappers.Add(testCaseWrapper);
                                }
                            }
                            JUnitTestClassWrapper testClassWrapper = new JUnitTestClassWrapper(testClassDetails.ItemId, testClassDetails.ClassName,
                                testClassDetails.TestCount, testClassDetails.FailureCount, testClassDetails.ErrorCount, testCaseWrappers);
                            testClasses.Add(testClassWrapper);
                            // Unlike the suite lookup, progress is reported only for classes the
                            // service returned.
                            monitor.Worked(subWork);
                        }

                    }
                }
            }
            finally
            {
                monitor.Done();
            }
            // Returned after the finally block, so an empty list is returned for null ids and a
            // partial list is never returned when a fetch throws.
            return testClasses;
        }

        #endregion

        #region Build Compile

        public List<CompileComponentWrapper> GetBuildResultCompileContributionWrappers(ITeamRepository repository, String buildResultContributionId, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, "Fetching compile contributions...", 100);
                List<CompileComponentWrapper> wrappers = new List<CompileComponentWrapper>();
                // A null repository or contribution id gives an empty list without calling the
                // service; the monitor is still closed in finally.
                if (repository == null || buildResultContributionId == null)
                {
                    return wrappers;
                }
                Dictionary<String, CompileComponentWrapper> compCompileMap = new Dictionary<string, CompileComponentWrapper>();

                IBuildResultContributionService client = GetBuildResultContributionService(repository);
                BuildCompileContributionDTOArray contributionArray = client.getContributions(buildResultContributionId);
                // Half the work is reported once the contributions arrive, and the other 50 units
                // are shared among them below.
                monitor.Worked(50);
                if (contributionArray == null)
                {
                    return wrappers;
                }
                CompileContributionDTO[] contributions = contributionArray.Contributions;
                if (contributions == null)
                {
                    return wrappers;
                }
                int subWork = 1;
                if (contributions.Length > 0)
                {
                    // 50 is split by integer division, for example 4 contributions report 12 each,
                    // 48 in total.
                    subWork = 50 / contributions.Length;
                }
                foreach (CompileContributionDTO contributionDTO in contributions)
                {
                    if (contributionDTO != null)
                    {
                        CompileComponentWrapper componentWrapper = null;
                        string componentName = string.Empty;
                        // Null and empty component names both fall under the one placeholder name,
                        // so such contributions are grouped together.
                        if (contributionDTO.ComponentName == null)
                        {
                            componentName = "no component";
                        }
                        else if (contributionDTO.ComponentName.Equals(string.Empty))
                        {
                            componentName = "no component";
                        }
                        else
                        {
                            componentName = contributionDTO.ComponentName;
                        }

                        // The contribution's item id comes from CompileContribution, which must be
                        // present for every non-null DTO.
                        CompileContributionWrapper contributionWrapper = new CompileContributionWrapper(contributionDTO.CompileContribution.ItemId,
                            contributionDTO.Label,
                            contributionDTO.ErrorCount,
                            contributionDTO.WarningCount,
                            contributionDTO.HasErrorData,
                            contributionDTO.HasWarningData);
                        // Contributions are grouped by component name and their counts added up.
                        // Two contributions for the same component with 2 and 3 errors give one
                        // component wrapper with 5 errors that lists both.
                        if (compCompileMap.TryGetValue(componentName, out componentWrapper))
                        {
                            componentWrapper.ErrorCount += contributionDTO.ErrorCount;
                            componentWrapper.WarningCount += contributionDTO.WarningCount;
                            componentWrapper.CompileContributionWrappers.Add(contributionWrapper);
                        }
                        else
                        {
                            List<CompileContributionWrapper> contribWrapper = new List<CompileContributionWrapper>();
                            contribWrapper.Add(contributionWrapper);
                            componentWrapper = new CompileComponentWrapper(contribWrapper, componentName, contributionDTO.ErrorCount, contributionDTO.WarningCount);
                            compCompileMap.Add(componentName, componentWrapper);
                        }
                        monitor.Worked(subWork);

                    }
                }
                // The result has one wrapper per distinct component name, taken from the
                // dictionary.
                foreach (CompileComponentWrapper cpWrapper in compCompileMap.Values)
                {
                    wrappers.Add(cpWrapper);
                }
                return wrappers;
            }
            finally
            {
                monitor.Done();
            }
        }
        public List<CompilePackageWrapper> GetBuildResultCompilePackagesFromContributions(ITeamRepository repository, List<CompileContributionWrapper> compileContributionWrappers, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                List<CompilePackageWrapper> compileWrappers = new List<CompilePackageWrapper>();
                if (repository == null || compileContributionWrappers == null)
                {
                    return compileWrappers;
                }
                
                // Each contribution gets a sub-monitor of 5 of the 100 units. The package ids it
                // reads are empty until UpdateCompileContributionWrappers has passed them through
                // Update, because the wrappers built in GetBuildResultCompileContributionWrappers
                // get none at construction.
                foreach (CompileContributionWrapper contribWrapper in compileContributionWrappers)
                {
                    List<CompilePackageWrapper> wrappers = GetBuildResultCompilePackages(repository, contribWrapper.CompilePackageItemIds, new SubProgressMonitor(monitor, 5));
                    compileWrappers.AddRange(wrappers);
                }
                return compileWrappers;
            }
            finally
            {
                monitor.Done();
            }
        }
        public void UpdateCompileContributionWrappers(ITeamRepository repository, List<CompileContributionWrapper> compileContributionWrappers, IProgressMonitor monitor)
        {
            try
            {
                // No point in updating if the list is null.
                if (compileContributionWrappers == null)
                {
                    return;
                }
                // Below 100 wrappers each reports 100 divided by the count, for example 4 wrappers
                // report 25 each. From 101 wrappers on the division gives 0 and the guard raises
                // it to 1.
                int subWork = compileContributionWrappers.Count > 0 ? 100 / compileContributionWrappers.Count : 5;
                if (subWork == 0)
                    subWork = 1;

                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
                foreach (CompileContributionWrapper contribWrapper in compileContributionWrappers)
                {
                    IBuildSystemUrlService urlService = GetBuildURLService(repository);
                    BuildResultCompileContributionParams parms = new BuildResultCompileContributionParams();
                    // One remote call per wrapper, keyed by the wrapper's item id. A new URL
                    // service proxy is resolved for each wrapper.
                    parms.CompilationContributionUUID = contribWrapper.ItemId;
                    CompileContribution contribution = urlService.getCompileContribution(parms);
                    monitor.Worked(subWork);
                    if (contribution != null)
                    {
                        List<String> compilePackageIds = GetCompilePackageItemIds(contribution.CompilePackages);
                        String errorContent = string.Empty;
                        String warningContent = string.Empty;
                        // Error and warning text is downloaded only when both the wrapper's flag
                        // and the fetched contribution say the data exists. Otherwise the empty
                        // string is passed to Update.
                        if (contribWrapper.HasErrorData && contribution.Errors != null)
                        {
                            errorContent = GetContentString(repository, contribution.Errors.ContentId);
                        }
                        if (contribWrapper.HasWarningData && contribution.Warnings != null)
                        {
                            warningContent = GetContentString(repository, contribution.Warnings.ContentId);
                        }
                        // Update puts the package ids and log text on the existing wrapper in
                        // place, so callers keep their own references and nothing new is returned.
                        contribWrapper.Update(compilePackageIds, errorContent, warningContent);
                    }
                }
            }
            finally
            {
                monitor.Done();
            }
        }

        public List<CompilePackageWrapper> GetBuildResultCompilePackages(ITeamRepository repository, List<String> compilePackageIds, IProgressMonitor monitor)
        {
            try
            {
                List<CompilePackageWrapper> compilePackages = new List<CompilePackageWrapper>();
                // A null id list returns before BeginWork, giving an empty list.
                if (compilePackageIds == null)
                {
                    return compilePackages;
                }
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);

                foreach (String compilePackageId in compilePackageIds)
                {
                    if (compilePackageId != null)
                    {
                        IBuildSystemUrlService urlService = GetBuildURLService(repository);
                        BuildResultCompilePackageParams parms = new BuildResultCompilePackageParams();
                        parms.CompilePackageUUID = compilePackageId;
                        CompilePackage package = urlService.getCompilePackage(parms);
                        if (package != null)
                        {
                            // Only the ids of sub-packages are collected. They are not fetched
                            // here, so callers pass them back to this method to go one level
                            // deeper.
                            CompilePackageWrapper wrapper = new CompilePackageWrapper(package.ErrorCount, package.WarningCount,
                                package.PackageName, package.CompileSources, GetCompilePackageItemIds(package.SubCompilePackages));
                            compilePackages.Add(wrapper);
                            // Each package found reports 5 units, so the 100 total is reached
                            // after 20 packages.
                            monitor.Worked(5);
                        }
                    }

                }
                return compilePackages;
            }
            finally
            {
                monitor.Done();
            }
        }
        /// <summary>
        /// Null handles and handles with a null ItemId are skipped, and a null array gives an empty
        /// list, so callers never receive null ids or a null list.
        /// </summary>
        private List<String> GetCompilePackageItemIds(ICompilePackageHandle[] handles)
        {
            List<String> ids = new List<string>();
            if (handles == null)
            {
                return ids;
            }
            foreach (ICompilePackageHandle handle in handles)
            {
                if (handle != null && handle.ItemId != null)
                {
                    ids.Add(handle.ItemId);
                }                
            }
            return ids;
        }
        #endregion
    }

}
