/*
 * Wraps the work item, query and query editor REST services in client singletons, and caches
 * repository icons as local files. Each call takes either a repository or a
 * ProjectAreaWorkingCopy. For a project area, its Parent serves as the repository and its
 * DTO.ItemId is sent as the project area id. The arguments are copied into a parameter object or
 * passed straight through, and the call runs inside RestServices.Run, which brackets the progress
 * monitor. Service proxies are looked up through RestServices.Get on every call, so the clients
 * keep no state of their own. The bulk edit and resolve methods read each work item first and then
 * save it with the state id they just read, and ImageContentClient writes a downloaded icon to the
 * path that WorkItemPathUtility derives from the icon URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.json;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.workitem.common.rest.internalrest;
using com.ibm.team.workitem.query.rest;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.client
{
    /// <summary>Work items, their values and their editor presentations, from the repository.</summary>
    public interface IWorkItemClient
    {
        WorkItemDTO GetWorkItem(string itemId, ITeamRepository repository, bool fullState, bool resolveToIds, bool resolveToDisplayNames, bool resolveState, IProgressMonitor monitor);
        WorkItemDTO GetWorkItemById(string id, ITeamRepository repository, bool? fullState, bool? resolveToIds, bool? resolveToDisplayNames, bool? resolveState, IProgressMonitor monitor);
        WorkItemDTO GetWorkItemAttributes(string itemId, string id, ITeamRepository repository, string[] attributes, IProgressMonitor monitor);
        WorkItemDTO GetNewWorkItem(ProjectAreaWorkingCopy projectArea, string typeId, IProgressMonitor monitor);
        /// <summary>
        /// The first overload saves an existing work item named by item id and guarded by state id;
        /// the second sends the project area and type instead. internalState defaults to null,
        /// which leaves the action field of the save empty.
        /// </summary>
        OperationReportDTO SaveWorkItem(string itemId, string stateId, ITeamRepository repository, string[] attributes, string[] values, string[] parameters, string[] workItemApprovals, string[] workItemLinks, IProgressMonitor monitor, string internalState = null);
        OperationReportDTO SaveWorkItem(ProjectAreaWorkingCopy projectArea, string typeId, string itemId, string[] attributes, string[] values, string[] parameters, string[] workItemApprovals, string[] workItemLinks, IProgressMonitor monitor, string internalState = null);
        OperationReportDTO[] BulkEditWorkItems(string[] itemIds, string[] attributes, string[] values, ITeamRepository repository, IProgressMonitor monitor);
        List<OperationReportDTO> ResolveWorkItems(List<WorkItemSyncDTO> workItems, ITeamRepository repository, IProgressMonitor monitor);
        UIItemSetDTO[] GetAllValues(ProjectAreaWorkingCopy projectArea, string itemId, string[] attributeIds, bool includeArchived, IProgressMonitor monitor);
        /// <summary>
        /// With queryable false this is the same request as the four-argument overload; with true
        /// it makes one request per attribute id.
        /// </summary>
        UIItemSetDTO[] GetAllValues(ProjectAreaWorkingCopy projectArea, string itemId, string[] attributeIds, bool includeArchived, bool queryable, IProgressMonitor monitor);
        UIItemDTO[] GetValues(string itemId, ITeamRepository repository, string attributeId, string[] dependsOn, string[] dependsOnValues, string stateId, string actionId, IProgressMonitor monitor);
        UIItemDTO[] GetValues(ProjectAreaWorkingCopy projectArea, string typeId, string attributeId, string[] dependsOn, string[] dependsOnValues, string stateId, string actionId, IProgressMonitor monitor);
        UIItemDTO[] GetValues(ProjectAreaWorkingCopy projectArea, string typeId, string attributeId, string[] dependsOn, string[] dependsOnValues, IProgressMonitor monitor);
        ValueSetDTO getValueSet(string attributeId, string itemId, string typeId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        WorkItemEditableProperties GetWorkItemEditableProperties(string itemId, ProjectAreaWorkingCopy projectArea, string typeId, string stateId, string resolutionId, bool includeRequired, IProgressMonitor monitor);
        WorkItemEditableProperties GetWorkItemEditableProperties(string itemId, ITeamRepository repository, string typeId, string stateId, bool includeRequired, IProgressMonitor monitor);
        WorkItemEditableProperties GetWorkItemEditableProperties(ProjectAreaWorkingCopy projectArea, string itemId, string typeId, string stateId, IProgressMonitor monitor);
        EditorPresentationDTO GetEditorPresentation(ProjectAreaWorkingCopy projectArea, string typeId, IProgressMonitor monitor);
        EditorPresentationDTO GetEditorPresentation(string itemId, ITeamRepository repository, IProgressMonitor monitor);
        LinkTypeDTO[] GetLinkTypesForProject(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        QuickInformationDTO[] GetQuickInformationPresentation(string changeId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        UIItemDTO[] GetApprovalStates(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        UIItemDTO[] GetApprovalTypes(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        UIItemDTO[] GetEnumerationValues(string enumerationId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        AttributeDTO[] GetAttributeTree(ProjectAreaWorkingCopy projectArea, string typeId, IProgressMonitor monitor);
        com.ibm.team.apt.rest.items.UIItemDTO[] GetWorkItemTimeLines(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        string GetTime(ITeamRepository repository, IProgressMonitor monitor);
    }

    /// <summary>Stored queries, their results and work item templates.</summary>
    public interface IQueryClient
    {
        QueryDTO GetQuery(string itemId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        QueryDTO GetQuery(string itemId, ITeamRepository repository, IProgressMonitor monitor);
        QueryDTO GetQueryById(string itemId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        QueryDTO[] GetQueriesForLoggedInContributor(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        ScopedQueriesDTO[] GetScopedQueries(ProjectAreaWorkingCopy projectArea, int? scope, bool includeHidden, IProgressMonitor monitor);
        ScopedQueriesDTO[] GetScopedQueries(ProjectAreaWorkingCopy projectArea, int? scope, bool includeHidden, string ownerItemId, bool sharedOnly, IProgressMonitor monitor);
        ScopedQueriesDTO[] GetScopedQueriesForTeamArea(ProjectAreaWorkingCopy projectArea, string teamAreaItemId, bool includeHidden, IProgressMonitor monitor);
        void PostDeleteQuery(string itemId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        ResultSetDTO PostGetResultSetByJsonExpression(int start, int maxResults, JSONObject conditions, ProjectAreaWorkingCopy projectArea, string[] columns, string[] sortColumns, string[] sortDirections, IProgressMonitor monitor);
        ResultSetDTO PostGetResultSetByJsonExpression(int start, int maxResults, string viewId, JSONObject conditions, JSONObject parameterValues, ProjectAreaWorkingCopy projectArea, string[] columns, string[] sortColumns, string[] sortDirections, IProgressMonitor monitor);
        ResultSetDTO PostGetResultSetByQueryItemId(int start, int maxResults, string queryItemId, ProjectAreaWorkingCopy projectArea, string[] columns, string[] sortColumns, string[] sortDirections, JSONObject parameterValues, IProgressMonitor monitor);
        ResultSetDTO PostGetResultSetByQueryItemId(int start, int maxResults, string queryItemId, string[] columns, ITeamRepository repository, IProgressMonitor monitor);
        WorkItemTemplateDTO[] GetWorkItemTemplates(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        OperationReportDTO PostInstantiateWorkItemTemplate(ProjectAreaWorkingCopy projectArea, string templateId, string[] variables, string[] values, IProgressMonitor monitor);
        WorkItemSummaryPage GetResults(int start, int maxResults, string text, ProjectAreaWorkingCopy projectArea, bool currentUserOnly, bool includeResolved, IProgressMonitor monitor);
        /// <summary>
        /// Nullable ids: null entries are dropped before the request goes out.
        /// </summary>
        WorkItemSummaryPage GetResults(int start, int maxResults, int?[] workItemIds, ITeamRepository repository, IProgressMonitor monitor);
    }

    /// <summary>Editable queries, the attributes they use and how each is edited.</summary>
    public interface IQueryEditorClient
    {
        EditableQueryDTO GetEditableQuery(string itemId, ITeamRepository repository, IProgressMonitor monitor);
        PresentationDTO GetPresentation(string attributeId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
        TreeDTO GetAttributeTree(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);
    }
}

namespace com.ibm.team.workitem.client.internalimpl
{
    using com.ibm.team.workitem.client;

    /// <summary>
    /// Shared plumbing for the clients below: looking up a service for a repository, and bracketing
    /// a single call with the progress monitor.
    /// </summary>
    internal static class RestServices
    {
        /// <summary>
        /// Asks the repository's service interface manager for the modelled interface on every
        /// call. Nothing is cached here, so the proxy always comes from the manager of the
        /// repository passed in.
        /// </summary>
        internal static T Get<T>(ITeamRepository repository)
        {
            return RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository).GetModeledRestServiceInterface<T>();
        }

        /// <summary>
        /// Opens the monitor with 100 units of work, runs the call, and closes the monitor in
        /// finally, so it is marked done whether the call returns or throws. The lambdas passed in
        /// capture the caller's own monitor variable, so the service receives the monitor as the
        /// caller passed it, not the one BeginWork returns here.
        /// </summary>
        internal static T Run<T>(IProgressMonitor monitor, Func<T> call)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, 100);
            try
            {
                return call();
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }
    }

    /// <summary>
    /// Stateless singleton over the work item REST service; each call looks up the service for
    /// the given repository (the project area's repository where a project area is given).
    /// </summary>
    public class WorkItemClient : IWorkItemClient
    {
        /// <summary>
        /// Created eagerly; the private constructor below leaves DefaultInstance as the only way to
        /// get a client.
        /// </summary>
        private static readonly WorkItemClient instance = new WorkItemClient();

        private WorkItemClient()
        {
        }

        public static WorkItemClient DefaultInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Resolved per call, so one client instance can serve any number of repositories.
        /// </summary>
        private static IWorkItemRestService Service(ITeamRepository repository)
        {
            return RestServices.Get<IWorkItemRestService>(repository);
        }

        /// <summary>The CALM service of the repository, for OSLC pickers.</summary>
        public static ICALMFoundationRestService GetCALMService(ITeamRepository repository)
        {
            return RestServices.Get<ICALMFoundationRestService>(repository);
        }

        /// <summary>
        /// The work item by item id. fullState asks for its history as well; the resolve flags
        /// are the caller's wishes for the form of the values, which the service always sends as
        /// DTOs with both id and label.
        /// </summary>
        public WorkItemDTO GetWorkItem(string itemId, ITeamRepository repository, bool fullState, bool resolveToIds, bool resolveToDisplayNames, bool resolveState, IProgressMonitor monitor)
        {
            // The numeric id and the attribute filter are sent as null, so the work item is found
            // by item id alone and comes back with all its attributes.
            return RestServices.Run(monitor, () => Service(repository).getWorkItem(itemId, null, fullState, null, monitor));
        }

        public WorkItemDTO GetWorkItemById(string id, ITeamRepository repository, bool? fullState, bool? resolveToIds, bool? resolveToDisplayNames, bool? resolveState, IProgressMonitor monitor)
        {
            // fullState == true maps a null flag to false, so history comes only on an explicit
            // true. itemId is null, so the numeric id selects the work item.
            return RestServices.Run(monitor, () => Service(repository).getWorkItem(null, id, fullState == true, null, monitor));
        }

        /// <summary>Only the given attributes of the work item, by item id or else by id.</summary>
        public WorkItemDTO GetWorkItemAttributes(string itemId, string id, ITeamRepository repository, string[] attributes, IProgressMonitor monitor)
        {
            // History is never requested here. A null attributes array is passed through as is,
            // which by the service's contract means all attributes.
            return RestServices.Run(monitor, () => Service(repository).getWorkItem(itemId, id, false, attributes, monitor));
        }

        public WorkItemDTO GetNewWorkItem(ProjectAreaWorkingCopy projectArea, string typeId, IProgressMonitor monitor)
        {
            // The project area's item id and the type select the defaults; the request goes to the
            // project area's Parent repository.
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getNewWorkItem(projectArea.DTO.ItemId, typeId, monitor));
        }

        /// <summary>
        /// Saves the values of an existing work item; the state id guards against saving over a
        /// newer state, internalState is the workflow action to run.
        /// </summary>
        public OperationReportDTO SaveWorkItem(string itemId, string stateId, ITeamRepository repository, string[] attributes, string[] values, string[] parameters, string[] workItemApprovals, string[] workItemLinks, IProgressMonitor monitor, string internalState = null)
        {
            // Project area and type stay null, so the work item is named by itemId and guarded by
            // stateId alone.
            ParmsSaveWorkItem parms = new ParmsSaveWorkItem
            {
                itemId = itemId, stateId = stateId, attributes = attributes, values = values, parameters = parameters,
                approvals = workItemApprovals, links = workItemLinks, action = internalState
            };
            return RestServices.Run(monitor, () => Service(repository).postSaveWorkItem(parms, monitor));
        }

        /// <summary>Creates a work item of the type in the project area with the given values.</summary>
        public OperationReportDTO SaveWorkItem(ProjectAreaWorkingCopy projectArea, string typeId, string itemId, string[] attributes, string[] values, string[] parameters, string[] workItemApprovals, string[] workItemLinks, IProgressMonitor monitor, string internalState = null)
        {
            // No stateId is set here, unlike the other overload. The project area id and type tell
            // the service which kind of work item to build, and itemId is passed through as given.
            ParmsSaveWorkItem parms = new ParmsSaveWorkItem
            {
                itemId = itemId, projectAreaItemId = projectArea.DTO.ItemId, typeId = typeId, attributes = attributes, values = values,
                parameters = parameters, approvals = workItemApprovals, links = workItemLinks, action = internalState
            };
            return RestServices.Run(monitor, () => Service(projectArea.Parent).postSaveWorkItem(parms, monitor));
        }

        /// <summary>Sets the same values on each work item; one report per work item, in order.</summary>
        public OperationReportDTO[] BulkEditWorkItems(string[] itemIds, string[] attributes, string[] values, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Opens one unit of work per item, and each save below gets a one-unit sub-monitor, so
            // progress advances item by item. A null itemIds throws here, before the try block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, itemIds.Length);
            try
            {
                OperationReportDTO[] reports = new OperationReportDTO[itemIds.Length];
                for (int i = 0; i < itemIds.Length; i++)
                {
                    // Checked before each item, so a cancellation takes effect between saves;
                    // saves already made stay in the repository.
                    ProgressMonitorUtil.CheckCancel(monitor);
                    // The read supplies the current state id for the save. It is given a null
                    // monitor, so only the save reports progress.
                    WorkItemDTO workItem = GetWorkItem(itemIds[i], repository, false, false, false, false, null);
                    // Every item gets the same attributes and values; parameters, approvals and
                    // links are null and no action is sent. For three item ids this makes three
                    // reads and three saves, with reports[0..2] in input order.
                    reports[i] = SaveWorkItem(itemIds[i], workItem.StateId, repository, attributes, values, null, null, null, new SubProgressMonitor(monitor, 1));
                }
                return reports;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>Runs the resolve action on each work item of the change sets; one report each.</summary>
        public List<OperationReportDTO> ResolveWorkItems(List<WorkItemSyncDTO> workItems, ITeamRepository repository, IProgressMonitor monitor)
        {
            // One unit of work per work item; a null list throws here, before the try block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Empty, workItems.Count);
            try
            {
                List<OperationReportDTO> reports = new List<OperationReportDTO>();
                foreach (WorkItemSyncDTO workItem in workItems)
                {
                    ProgressMonitorUtil.CheckCancel(monitor);
                    // The item id from the sync DTO is used only to fetch. The save below uses the
                    // ids of the fetched DTO, including its current state id.
                    WorkItemDTO dto = GetWorkItem(workItem.WorkItemItemId, repository, false, false, false, false, null);
                    // Attributes and values are empty arrays, not null, so no value changes are
                    // sent. The only change requested is the workflow action "resolve".
                    reports.Add(SaveWorkItem(dto.ItemId, dto.StateId, repository, new string[0], new string[0], null, null, null, new SubProgressMonitor(monitor, 1), "resolve"));
                }
                return reports;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        public UIItemSetDTO[] GetAllValues(ProjectAreaWorkingCopy projectArea, string itemId, string[] attributeIds, bool includeArchived, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getAllValues(projectArea.DTO.ItemId, itemId, attributeIds, includeArchived, monitor));
        }

        /// <summary>With queryable, the values a query condition may use, one set per attribute.</summary>
        public UIItemSetDTO[] GetAllValues(ProjectAreaWorkingCopy projectArea, string itemId, string[] attributeIds, bool includeArchived, bool queryable, IProgressMonitor monitor)
        {
            // With queryable false, itemId is used and the request matches the four-argument
            // overload exactly.
            if (!queryable)
            {
                return GetAllValues(projectArea, itemId, attributeIds, includeArchived, monitor);
            }
            // The whole loop runs inside one Run bracket, with one request per attribute id. The
            // result holds one set per entry of attributeIds, in the same order: two ids give two
            // calls and an array of length 2. A null attributeIds throws inside the bracket, and
            // the finally in Run still closes the monitor.
            return RestServices.Run(monitor, () =>
            {
                List<UIItemSetDTO> sets = new List<UIItemSetDTO>();
                foreach (string attributeId in attributeIds)
                {
                    // The service is looked up again on each pass.
                    sets.Add(Service(projectArea.Parent).getAllQueryableValues(new ParmsGetAllQueryableValues
                    {
                        attributeId = attributeId, projectAreaItemId = projectArea.DTO.ItemId, includeArchived = includeArchived
                    }, monitor));
                }
                return sets.ToArray();
            });
        }

        public UIItemDTO[] GetValues(string itemId, ITeamRepository repository, string attributeId, string[] dependsOn, string[] dependsOnValues, string stateId, string actionId, IProgressMonitor monitor)
        {
            // The context is named by itemId alone, the work item form of ParmsGetValues; project
            // area and type stay null.
            ParmsGetValues parms = new ParmsGetValues { itemId = itemId, attributeId = attributeId, dependsOn = dependsOn, dependsOnValues = dependsOnValues, stateId = stateId, actionId = actionId };
            return RestServices.Run(monitor, () => Service(repository).getValues(parms, monitor));
        }

        public UIItemDTO[] GetValues(ProjectAreaWorkingCopy projectArea, string typeId, string attributeId, string[] dependsOn, string[] dependsOnValues, string stateId, string actionId, IProgressMonitor monitor)
        {
            // The project area and type form: itemId stays null, and the state and action narrow
            // the values when given.
            ParmsGetValues parms = new ParmsGetValues
            {
                projectAreaItemId = projectArea.DTO.ItemId, typeId = typeId, attributeId = attributeId, dependsOn = dependsOn,
                dependsOnValues = dependsOnValues, stateId = stateId, actionId = actionId
            };
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getValues(parms, monitor));
        }

        public UIItemDTO[] GetValues(ProjectAreaWorkingCopy projectArea, string typeId, string attributeId, string[] dependsOn, string[] dependsOnValues, IProgressMonitor monitor)
        {
            // Passes null state and action, so the values are not tied to a state or a workflow
            // action.
            return GetValues(projectArea, typeId, attributeId, dependsOn, dependsOnValues, null, null, monitor);
        }

        public ValueSetDTO getValueSet(string attributeId, string itemId, string typeId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // The project area id goes last in the service call, after the attribute, item and
            // type ids.
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getValueSet(attributeId, itemId, typeId, projectArea.DTO.ItemId, monitor));
        }

        public WorkItemEditableProperties GetWorkItemEditableProperties(string itemId, ProjectAreaWorkingCopy projectArea, string typeId, string stateId, string resolutionId, bool includeRequired, IProgressMonitor monitor)
        {
            // The only overload that sends a resolution id; includeRequired is passed through
            // unchanged.
            ParmsGetValues parms = new ParmsGetValues
            {
                itemId = itemId, projectAreaItemId = projectArea.DTO.ItemId, typeId = typeId, stateId = stateId, resolutionId = resolutionId, includeRequired = includeRequired
            };
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getEditableProperties(parms, monitor));
        }

        public WorkItemEditableProperties GetWorkItemEditableProperties(string itemId, ITeamRepository repository, string typeId, string stateId, bool includeRequired, IProgressMonitor monitor)
        {
            // No project area or resolution is sent; the work item id names the context.
            ParmsGetValues parms = new ParmsGetValues { itemId = itemId, typeId = typeId, stateId = stateId, includeRequired = includeRequired };
            return RestServices.Run(monitor, () => Service(repository).getEditableProperties(parms, monitor));
        }

        /// <summary>The editable properties of a new work item of the type in the project area.</summary>
        public WorkItemEditableProperties GetWorkItemEditableProperties(ProjectAreaWorkingCopy projectArea, string itemId, string typeId, string stateId, IProgressMonitor monitor)
        {
            // Fixes resolutionId to null and includeRequired to true. The project area comes first
            // in this overload, so the call picks the seven-argument overload by its argument
            // types.
            return GetWorkItemEditableProperties(itemId, projectArea, typeId, stateId, null, true, monitor);
        }

        public EditorPresentationDTO GetEditorPresentation(ProjectAreaWorkingCopy projectArea, string typeId, IProgressMonitor monitor)
        {
            // With itemId null, the presentation is chosen by project area and type.
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getEditorPresentation(projectArea.DTO.ItemId, typeId, null, monitor));
        }

        public EditorPresentationDTO GetEditorPresentation(string itemId, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Project area and type are null, so the work item's item id alone selects the
            // presentation.
            return RestServices.Run(monitor, () => Service(repository).getEditorPresentation(null, null, itemId, monitor));
        }

        public LinkTypeDTO[] GetLinkTypesForProject(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // This and the lookups below send only the project area's item id, plus the named id
            // where there is one, to the service of the project area's repository.
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getLinkTypes(projectArea.DTO.ItemId, monitor));
        }

        public QuickInformationDTO[] GetQuickInformationPresentation(string changeId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getQuickInformation(projectArea.DTO.ItemId, changeId, monitor));
        }

        public UIItemDTO[] GetApprovalStates(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getApprovalStates(projectArea.DTO.ItemId, monitor));
        }

        public UIItemDTO[] GetApprovalTypes(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getApprovalTypes(projectArea.DTO.ItemId, monitor));
        }

        public UIItemDTO[] GetEnumerationValues(string enumerationId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getEnumerationValues(projectArea.DTO.ItemId, enumerationId, monitor));
        }

        /// <summary>The attributes of the type (all types when null), with their null values.</summary>
        public AttributeDTO[] GetAttributeTree(ProjectAreaWorkingCopy projectArea, string typeId, IProgressMonitor monitor)
        {
            // A null typeId is passed through unchanged.
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getAttributes(projectArea.DTO.ItemId, typeId, monitor));
        }

        public com.ibm.team.apt.rest.items.UIItemDTO[] GetWorkItemTimeLines(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getTimelines(projectArea.DTO.ItemId, monitor));
        }

        public string GetTime(ITeamRepository repository, IProgressMonitor monitor)
        {
            // The time comes back as the text the service sends; nothing here parses it.
            return RestServices.Run(monitor, () => Service(repository).getTime(monitor));
        }
    }

    /// <summary>Stateless singleton over the query REST service.</summary>
    public class QueryClient : IQueryClient
    {
        /// <summary>
        /// Same single-instance pattern as WorkItemClient.
        /// </summary>
        private static readonly QueryClient instance = new QueryClient();

        private QueryClient()
        {
        }

        public static QueryClient DefaultInstance
        {
            get { return instance; }
        }

        private static IQueryRestService Service(ITeamRepository repository)
        {
            return RestServices.Get<IQueryRestService>(repository);
        }

        public QueryDTO GetQuery(string itemId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // includeCount and includeExpression keep their default false, so neither a count nor
            // the expression is requested.
            ParmsGetQuery parms = new ParmsGetQuery { itemId = itemId, projectAreaItemId = projectArea.DTO.ItemId };
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getQuery(parms, monitor));
        }

        public QueryDTO GetQuery(string itemId, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Without a project area only the item id is sent; the flags again stay false.
            ParmsGetQuery parms = new ParmsGetQuery { itemId = itemId };
            return RestServices.Run(monitor, () => Service(repository).getQuery(parms, monitor));
        }

        public QueryDTO GetQueryById(string itemId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // The same request as GetQuery with a project area; the argument goes out as the
            // query's item id.
            return GetQuery(itemId, projectArea, monitor);
        }

        /// <summary>The queries the logged-in contributor owns in the project area.</summary>
        public QueryDTO[] GetQueriesForLoggedInContributor(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            List<QueryDTO> queries = new List<QueryDTO>();
            // Asks for scope 0 without hidden queries. A null result, or a null Queries array in
            // any scope, counts as empty, so the method returns an empty array rather than null.
            // Queries keep the order of their scopes and then their order within each scope.
            foreach (ScopedQueriesDTO scope in GetScopedQueries(projectArea, 0, false, monitor) ?? new ScopedQueriesDTO[0])
            {
                queries.AddRange(scope.Queries ?? new QueryDTO[0]);
            }
            return queries.ToArray();
        }

        /// <summary>
        /// The queries of the scope (0 mine, 1 other contributors', 2 team areas', 3 the project
        /// area's; all scopes when null).
        /// </summary>
        public ScopedQueriesDTO[] GetScopedQueries(ProjectAreaWorkingCopy projectArea, int? scope, bool includeHidden, IProgressMonitor monitor)
        {
            // Forwards with no owner and sharedOnly false.
            return GetScopedQueries(projectArea, scope, includeHidden, null, false, monitor);
        }

        /// <summary>
        /// The queries of the scope owned by the contributor; with sharedOnly, only those the owner
        /// shares with others.
        /// </summary>
        public ScopedQueriesDTO[] GetScopedQueries(ProjectAreaWorkingCopy projectArea, int? scope, bool includeHidden, string ownerItemId, bool sharedOnly, IProgressMonitor monitor)
        {
            // The team area is always null here; GetScopedQueriesForTeamArea is the path that
            // sends one.
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getScopedQueries(projectArea.DTO.ItemId, scope, null, ownerItemId, includeHidden, sharedOnly, monitor));
        }

        public ScopedQueriesDTO[] GetScopedQueriesForTeamArea(ProjectAreaWorkingCopy projectArea, string teamAreaItemId, bool includeHidden, IProgressMonitor monitor)
        {
            // Scope is pinned to 2, the team areas' scope, with no owner and sharedOnly false.
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getScopedQueries(projectArea.DTO.ItemId, 2, teamAreaItemId, null, includeHidden, false, monitor));
        }

        public void PostDeleteQuery(string itemId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // postDeleteQuery returns nothing, so the lambda returns null to fit Run's Func<T>; T
            // is object and the result is discarded.
            RestServices.Run<object>(monitor, () => { Service(projectArea.Parent).postDeleteQuery(itemId, projectArea.DTO.ItemId, monitor); return null; });
        }

        /// <summary>
        /// Shared by the three result set methods; fields left unset in the parameters go out as
        /// null.
        /// </summary>
        private static ResultSetDTO ResultSet(ITeamRepository repository, ParmsGetResultSet parms, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(repository).postResultSet(parms, monitor));
        }

        public ResultSetDTO PostGetResultSetByJsonExpression(int start, int maxResults, JSONObject conditions, ProjectAreaWorkingCopy projectArea, string[] columns, string[] sortColumns, string[] sortDirections, IProgressMonitor monitor)
        {
            // Forwards with viewId and parameterValues null.
            return PostGetResultSetByJsonExpression(start, maxResults, null, conditions, null, projectArea, columns, sortColumns, sortDirections, monitor);
        }

        public ResultSetDTO PostGetResultSetByJsonExpression(int start, int maxResults, string viewId, JSONObject conditions, JSONObject parameterValues, ProjectAreaWorkingCopy projectArea, string[] columns, string[] sortColumns, string[] sortDirections, IProgressMonitor monitor)
        {
            // JSON objects go out as their ToString text. A null conditions or parameterValues
            // object is sent as a null string, because ToString is never called on it.
            return ResultSet(projectArea.Parent, new ParmsGetResultSet
            {
                startIndex = start, maxResults = maxResults, viewId = viewId, projectAreaItemId = projectArea.DTO.ItemId,
                expression = conditions != null ? conditions.ToString() : null,
                parameterValues = parameterValues != null ? parameterValues.ToString() : null,
                columns = columns, sortColumns = sortColumns, sortDirections = sortDirections
            }, monitor);
        }

        public ResultSetDTO PostGetResultSetByQueryItemId(int start, int maxResults, string queryItemId, ProjectAreaWorkingCopy projectArea, string[] columns, string[] sortColumns, string[] sortDirections, JSONObject parameterValues, IProgressMonitor monitor)
        {
            // No expression is set, so the stored query supplies the conditions; viewId stays
            // null.
            return ResultSet(projectArea.Parent, new ParmsGetResultSet
            {
                startIndex = start, maxResults = maxResults, queryItemId = queryItemId, projectAreaItemId = projectArea.DTO.ItemId,
                parameterValues = parameterValues != null ? parameterValues.ToString() : null,
                columns = columns, sortColumns = sortColumns, sortDirections = sortDirections
            }, monitor);
        }

        public ResultSetDTO PostGetResultSetByQueryItemId(int start, int maxResults, string queryItemId, string[] columns, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Only the page, the query and the columns are sent; there is no project area, sorting
            // or parameter values.
            return ResultSet(repository, new ParmsGetResultSet { startIndex = start, maxResults = maxResults, queryItemId = queryItemId, columns = columns }, monitor);
        }

        public WorkItemTemplateDTO[] GetWorkItemTemplates(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getWorkItemTemplates(projectArea.DTO.ItemId, monitor));
        }

        /// <summary>
        /// The work items the text finds in the project area (in the summary, or the number);
        /// currentUserOnly: only those the logged-in user owns; includeResolved: resolved ones too.
        /// </summary>
        public WorkItemSummaryPage GetResults(int start, int maxResults, string text, ProjectAreaWorkingCopy projectArea, bool currentUserOnly, bool includeResolved, IProgressMonitor monitor)
        {
            // ids stays null here, so the text drives the search.
            ParmsGetWorkItemSummaries parms = new ParmsGetWorkItemSummaries
            {
                startIndex = start, maxResults = maxResults, text = text, projectAreaItemId = projectArea.DTO.ItemId,
                currentUserOnly = currentUserOnly, includeResolved = includeResolved
            };
            return RestServices.Run(monitor, () => Service(projectArea.Parent).postWorkItemSummaries(parms, monitor));
        }

        /// <summary>The summaries of the work items with these numbers (nulls are skipped).</summary>
        public WorkItemSummaryPage GetResults(int start, int maxResults, int?[] workItemIds, ITeamRepository repository, IProgressMonitor monitor)
        {
            List<int> ids = new List<int>();
            // A null array counts as empty and null entries are skipped, so [3, null, 7] becomes
            // [3, 7].
            foreach (int? id in workItemIds ?? new int?[0])
            {
                if (id.HasValue)
                {
                    ids.Add(id.Value);
                }
            }
            // maxResults is raised to at least the number of ids so one page can hold every
            // requested work item. With maxResults 1 and ids [3, 7] the request asks for 2; with
            // 50 it stays 50. No project area or text is sent.
            ParmsGetWorkItemSummaries parms = new ParmsGetWorkItemSummaries { startIndex = start, maxResults = Math.Max(maxResults, ids.Count), ids = ids.ToArray() };
            return RestServices.Run(monitor, () => Service(repository).postWorkItemSummaries(parms, monitor));
        }

        /// <summary>Creates the work items of the template; the report's query finds them.</summary>
        public OperationReportDTO PostInstantiateWorkItemTemplate(ProjectAreaWorkingCopy projectArea, string templateId, string[] variables, string[] values, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).postInstantiateTemplate(projectArea.DTO.ItemId, templateId, variables, values, monitor));
        }
    }

    /// <summary>Stateless singleton over the query editor REST service.</summary>
    public class QueryEditorClient : IQueryEditorClient
    {
        /// <summary>
        /// Same single-instance pattern as the other clients.
        /// </summary>
        private static readonly QueryEditorClient instance = new QueryEditorClient();

        private QueryEditorClient()
        {
        }

        public static QueryEditorClient DefaultInstance
        {
            get { return instance; }
        }

        private static IQueryEditorRestService Service(ITeamRepository repository)
        {
            return RestServices.Get<IQueryEditorRestService>(repository);
        }

        public EditableQueryDTO GetEditableQuery(string itemId, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Each method here looks up the query editor service of the repository on every call.
            return RestServices.Run(monitor, () => Service(repository).getEditableQuery(itemId, monitor));
        }

        public PresentationDTO GetPresentation(string attributeId, ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getPresentation(attributeId, projectArea.DTO.ItemId, monitor));
        }

        public TreeDTO GetAttributeTree(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            return RestServices.Run(monitor, () => Service(projectArea.Parent).getAttributeTree(projectArea.DTO.ItemId, monitor));
        }
    }

    /// <summary>Where the icons of work items are kept on this machine.</summary>
    public static class WorkItemPathUtility
    {
        /// <summary>
        /// The cache file of an icon URL: a file named after a hash of the URL (keeping its
        /// extension) in the client's "icons" folder under the user's application data.
        /// </summary>
        public static string GetFilePathFromIconURL(string iconURL)
        {
            // Builds the cache folder from the per-user application data directory, the client's
            // relative application directory and "icons". Backslashes in the relative directory
            // become the platform's separator, so the path nests correctly on any OS.
            string folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                EnvironmentUtil.GetRelativeApplicationDirectory().Replace('\\', Path.DirectorySeparatorChar)), "icons");
            StringBuilder name = new StringBuilder();
            // The file name is the SHA-1 of the whole URL's UTF-8 bytes, query included, as
            // lowercase hex with two digits per byte: 20 bytes give 40 characters. The same URL
            // always maps to the same file, while URLs that differ only in their query map to
            // different files.
            using (SHA1 sha = SHA1.Create())
            {
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(iconURL)))
                {
                    name.Append(b.ToString("x2"));
                }
            }
            // The extension comes from the last path segment with the query cut off. For a URL
            // ending in /img/bug.gif?v=2 the segment is bug.gif, so the name is the 40-hex hash
            // plus ".gif". With no slash, LastIndexOf gives -1 and the whole path is used; a
            // segment without a dot gives no extension.
            string path = iconURL.Split('?')[0];
            string extension = Path.GetExtension(path.Substring(path.LastIndexOf('/') + 1));
            return Path.Combine(folder, name + extension);
        }
    }

    /// <summary>Fetches icons from the repository into the local icon cache.</summary>
    public class ImageContentClient
    {
        private static readonly ImageContentClient instance = new ImageContentClient();

        private ImageContentClient()
        {
        }

        public static ImageContentClient DefaultInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Reads the icon from the repository (an icon URL of the repository is read by its path
        /// below the repository URI), stores it in the cache and returns the cached file's path;
        /// null when the server sends nothing.
        /// </summary>
        public string GetImageLocation(string iconURL, ITeamRepository repository, IProgressMonitor monitor)
        {
            // Trims every trailing slash and adds exactly one. A repository URI ending in "/ccm//"
            // becomes ".../ccm/", so an icon URL ".../ccm/web/x.gif" yields the path "web/x.gif".
            string repositoryUri = repository.ConnectionInfo.RepositoryURI.TrimEnd('/') + "/";
            // The prefix test ignores case. A URL outside the repository is used as the path with
            // its leading slashes removed.
            string path = iconURL.StartsWith(repositoryUri, StringComparison.OrdinalIgnoreCase) ? iconURL.Substring(repositoryUri.Length) : iconURL.TrimStart('/');
            // The content service is a resource interface rather than a modelled one, and it is
            // looked up on every call.
            IRepositoryContentService service = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository)
                .GetResourceRestServiceInterface<IRepositoryContentService>();
            // Run brackets only the download; the file is written after the monitor is done.
            byte[] content = RestServices.Run(monitor, () => service.getContent(path, monitor));
            // An empty body counts as nothing too. No file is written, so an icon cached earlier
            // under the same name stays as it was.
            if (content == null || content.Length == 0)
            {
                return null;
            }
            string file = WorkItemPathUtility.GetFilePathFromIconURL(iconURL);
            // Creates the icons folder and any missing parents on first use, and does nothing if
            // they exist. WriteAllBytes then replaces any earlier file at that path.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
            return file;
        }
    }
}
