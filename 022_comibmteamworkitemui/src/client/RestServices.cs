using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.rest
{
    /// <summary>The work item service: work items, their values and editor presentations.</summary>
    [RestServiceName("com.ibm.team.workitem.common.internal.rest.IWorkItemRestService")]
    public interface IWorkItemRestService : ITeamModelledRestService
    {
        /// <summary>A work item by item id, or else by numeric id; only the given attributes when any.</summary>
        WorkItemDTO getWorkItem(string itemId, string id, bool includeHistory, string[] attributes, IProgressMonitor monitor);

        /// <summary>A new work item of the type, with its default values.</summary>
        WorkItemDTO getNewWorkItem(string projectAreaItemId, string typeId, IProgressMonitor monitor);

        /// <summary>Saves the attribute values (and links, approvals, state action) of a work item.</summary>
        OperationReportDTO postSaveWorkItem(ParmsSaveWorkItem parms, IProgressMonitor monitor);

        UIItemSetDTO[] getAllValues(string projectAreaItemId, string itemId, string[] attributeIds, bool includeArchived, IProgressMonitor monitor);

        UIItemSetDTO getAllQueryableValues(ParmsGetAllQueryableValues parms, IProgressMonitor monitor);

        /// <summary>The values of an attribute for a work item, a type and state, or dependent values.</summary>
        UIItemDTO[] getValues(ParmsGetValues parms, IProgressMonitor monitor);

        ValueSetDTO getValueSet(string attributeId, string itemId, string typeId, string projectAreaItemId, IProgressMonitor monitor);

        WorkItemEditableProperties getEditableProperties(ParmsGetValues parms, IProgressMonitor monitor);

        EditorPresentationDTO getEditorPresentation(string projectAreaItemId, string typeId, string itemId, IProgressMonitor monitor);

        LinkTypeDTO[] getLinkTypes(string projectAreaItemId, IProgressMonitor monitor);

        QuickInformationDTO[] getQuickInformation(string projectAreaItemId, string changeId, IProgressMonitor monitor);

        UIItemDTO[] getApprovalStates(string projectAreaItemId, IProgressMonitor monitor);

        UIItemDTO[] getApprovalTypes(string projectAreaItemId, IProgressMonitor monitor);

        UIItemDTO[] getEnumerationValues(string projectAreaItemId, string enumerationId, IProgressMonitor monitor);

        AttributeDTO[] getAttributes(string projectAreaItemId, string typeId, IProgressMonitor monitor);

        com.ibm.team.apt.rest.items.UIItemDTO[] getTimelines(string projectAreaItemId, IProgressMonitor monitor);

        /// <summary>The server's current time, as text.</summary>
        string getTime(IProgressMonitor monitor);
    }

    /// <summary>The query service: stored queries, their results and work item templates.</summary>
    [RestServiceName("com.ibm.team.workitem.common.internal.rest.IQueryRestService")]
    public interface IQueryRestService : ITeamModelledRestService
    {
        QueryDTO getQuery(ParmsGetQuery parms, IProgressMonitor monitor);

        /// <summary>
        /// The queries of the project area by scope (0 mine, 1 other contributors', 2 team areas',
        /// 3 the project area's), of a team area or an owner, shared ones only when sharedOnly.
        /// </summary>
        ScopedQueriesDTO[] getScopedQueries(string projectAreaItemId, int? scope, string teamAreaItemId, string ownerItemId, bool includeHidden, bool sharedOnly, IProgressMonitor monitor);

        void postDeleteQuery(string itemId, string projectAreaItemId, IProgressMonitor monitor);

        ResultSetDTO postResultSet(ParmsGetResultSet parms, IProgressMonitor monitor);

        WorkItemTemplateDTO[] getWorkItemTemplates(string projectAreaItemId, IProgressMonitor monitor);

        /// <summary>Summaries of work items: those whose numbers are given, or those the text finds.</summary>
        WorkItemSummaryPage postWorkItemSummaries(ParmsGetWorkItemSummaries parms, IProgressMonitor monitor);

        OperationReportDTO postInstantiateTemplate(string projectAreaItemId, string templateId, string[] variables, string[] values, IProgressMonitor monitor);
    }

    /// <summary>Parameters of one stored query.</summary>
    public class ParmsGetQuery : IParameterWrapper
    {
        public string itemId;
        public string projectAreaItemId;
        public bool includeCount;
        public bool includeExpression;
    }

    /// <summary>Parameters of the values a query condition may take for an attribute.</summary>
    public class ParmsGetAllQueryableValues : IParameterWrapper
    {
        public string attributeId;
        public string projectAreaItemId;
        public bool includeArchived;
    }

    /// <summary>
    /// Parameters of the values of an attribute: for a work item (itemId) or for a project area,
    /// type and state; dependsOn/dependsOnValues name the attributes the values depend on.
    /// </summary>
    public class ParmsGetValues : IParameterWrapper
    {
        public string itemId;
        public string projectAreaItemId;
        public string typeId;
        public string attributeId;
        public string stateId;
        public string resolutionId;
        public string actionId;
        public string[] dependsOn;
        public string[] dependsOnValues;
        public bool includeRequired;
    }

    /// <summary>
    /// A save: the work item (or a new one of typeId in the project area), the attribute values,
    /// links and approvals as "key:value" texts, extra save parameters and the state action.
    /// </summary>
    public class ParmsSaveWorkItem : IParameterWrapper
    {
        public string itemId;
        public string stateId;
        public string projectAreaItemId;
        public string typeId;
        public string[] attributes;
        public string[] values;
        public string[] parameters;
        public string[] approvals;
        public string[] links;
        public string action;
    }

    /// <summary>
    /// A search for work item summaries: by work item numbers (ids), or by text in the project
    /// area (the summary or the number; currentUserOnly: owned by the logged-in user;
    /// includeResolved: resolved work items too); the page.
    /// </summary>
    public class ParmsGetWorkItemSummaries : IParameterWrapper
    {
        public int startIndex;
        public int maxResults;
        public int[] ids;
        public string text;
        public string projectAreaItemId;
        public bool currentUserOnly;
        public bool includeResolved;
    }

    /// <summary>
    /// A result set: by stored query, or by conditions (JSON in the shape of a TermDTO) with
    /// parameter values; the columns, sorting and page.
    /// </summary>
    public class ParmsGetResultSet : IParameterWrapper
    {
        public int startIndex;
        public int maxResults;
        public string queryItemId;
        public string viewId;
        public string projectAreaItemId;
        public string expression;
        public string parameterValues;
        public string[] columns;
        public string[] sortColumns;
        public string[] sortDirections;
    }
}

namespace com.ibm.team.workitem.query.rest
{
    /// <summary>The query editor service: editable queries, attributes and their presentations.</summary>
    [RestServiceName("com.ibm.team.workitem.common.internal.rest.IQueryEditorRestService")]
    public interface IQueryEditorRestService : ITeamModelledRestService
    {
        EditableQueryDTO getEditableQuery(string itemId, IProgressMonitor monitor);

        PresentationDTO getPresentation(string attributeId, string projectAreaItemId, IProgressMonitor monitor);

        TreeDTO getAttributeTree(string projectAreaItemId, IProgressMonitor monitor);

        OperationReportDTO postSaveQuery(ParametersSaveQuery parms, IProgressMonitor monitor);
    }

    /// <summary>A query to save: its item and state (when it exists), project area, type, name and conditions.</summary>
    public class ParametersSaveQuery : IParameterWrapper
    {
        public string itemId;
        public string stateId;
        public string projectAreaItemId;
        public string queryType;
        public string name;
        /// <summary>The conditions as JSON in the shape of a TermDTO.</summary>
        public string jsonExpression;
    }
}

namespace com.ibm.team.workitem.common.rest.internalrest
{
    /// <summary>The attachment service: the content of an attachment.</summary>
    [RestServiceName("com.ibm.team.workitem.common.internal.rest.IAttachmentRestService")]
    public interface IAttachmentRestService : ITeamModelledRestService
    {
        byte[] getFile(Attachmentparams parms, IProgressMonitor monitor);

        /// <summary>The content at a URL of the repository (an attachment's or an export's address).</summary>
        byte[] getFile(string url, IProgressMonitor monitor);
    }

    public class Attachmentparams : IParameterWrapper
    {
        public string itemId;
    }

    /// <summary>The CALM service: the pickers an OSLC service provider offers.</summary>
    [RestServiceName("com.ibm.team.calm.foundation.common.internal.rest.ICALMFoundationRestService")]
    public interface ICALMFoundationRestService : ITeamModelledRestService
    {
        PickerDescriptionDTO[] getAllPickerDescriptions(ParmsGetCALMPickerDescription parms);
    }

    /// <summary>The service document and link type to pick for, with the OAuth answer when one came back.</summary>
    public class ParmsGetCALMPickerDescription : IParameterWrapper
    {
        public string projectAreaItemId;
        public string serviceDocumentUrl;
        public string itemLinkType;
        public string oauth_token;
        public string oauth_provider;
        public string request_token_secret;
    }
}
