using System;

using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;
using com.ibm.team.apt.rest.dto;
using com.ibm.team.apt.rest.items;
using com.ibm.team.apt.rest;

using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.apt.rest
{
    /// <summary>
    /// Each params class is a plain field bag serialized as request parameters, so its public field
    /// names form part of the wire contract and should not be renamed.
    /// </summary>
    public class ContentParams : IParameterWrapper
    {
        public string handle;
        /// <summary>
        /// The flags field, which recurs across the params classes, is an int bit set whose meaning
        /// is defined by the server.
        /// </summary>
        public int flags;
    }

    public class PutContentParams : IParameterWrapper
    {
        public string projectAreaId;
        public string handle;
        public string content;
        public int flags;
    }

    /// <summary>
    /// This class is shared between fetching items and deleting items.
    /// </summary>
    public class ItemsParams : IParameterWrapper
    {
        public string projectAreaId;
        public string[] handles;
        public int flags;
    }

    public class ItemsOfTypeParams : IParameterWrapper
    {
        public string projectAreaId;
        public string[] types;
        public int flags;
    }

    /// <summary>
    /// The handles and jsonData arrays are parallel: each handle is paired with the JSON at the
    /// same index, so both arrays should have the same length and order.
    /// </summary>
    public class PutItemsParams : IParameterWrapper
    {
        public string projectAreaId;
        public string[] handles;
        public string[] jsonData;
        public int flags;
    }

    public class SearchParams : IParameterWrapper
    {
        public string projectAreaId;

        public string keywords;

        // If relatedItemId is non-null and of length > 0, then filter by plan
        // contents via a relationship with this item id.
        // If relationship is non-null and of length > 0, then filter by a relationship
        // with the designated relationship, otherwise permit any relationship type.
        // otherwise currentOnly determines and specifies whether or not
        // closed item should be returned
        public string relationshipType;
        /// <summary>
        /// This field is declared as System.String rather than the string keyword. The two are the
        /// same type, so the mixed spelling changes nothing.
        /// </summary>
        public String relatedItemId;
        public bool currentOnly;

        // Indicates whether or not to include in the search results work items
        // which are not contained in the iteration plan
        public bool includeBacklog;

        // Do not use startIndex and maxResults to page through a large result set
        // because the server caches results to improve performance. 
        // Instead, use defaults on the first call; then use the search token to
        // retrieve later results with subsequent calls.
        public int startIndex;
        /// <summary>
        /// When the search token is set, it is what selects the cached page, so changing these
        /// values on later calls is not the way to page through results.
        /// </summary>
        public int maxResults;

        // Indicates whether to include team load information in the results
        public bool includeTeamLoad;
        
        // Indicates whether to include a list of other work items referenced by the items found in this search
        // so that links can be properly rendered
        public bool includeReferencedItems;
        
        // The ID of a paged result to retrieve from the server's cache
        public string token;
    }
   
    public class PlannedWorkItemsParams : IParameterWrapper
    {
        public string projectAreaId;
        public string planId;
        public int flags;
    }
    
    public class ModifiedPlanParams : IParameterWrapper
    {   
        public string projectAreaId;
        public string planHandle;
        public int flags;
        public string serializedPlanLinks;
        /// <summary>
        /// When true, problems with links back to the plan are not meant to stop the save. The
        /// serialized links in serializedPlanLinks are still sent.
        /// </summary>
        public bool ignoreBackLinkProblems;
    }
    
    /// <summary>
    /// The planIds field accepts several plans, so team load can be asked for many plans in one
    /// call.
    /// </summary>
    public class TeamLoadParams : IParameterWrapper
    {
        public String projectAreaId;
        public String[] planIds;
    }

    public class WorkItemParams : IParameterWrapper
    {
        public string itemId;
    }

    public class PlanModesParams : IParameterWrapper
    {
        public string projectAreaId;
        public string planId;
        public int flags;
    }

    /// <summary>
    /// The attribute values are requested for each item in handles, limited to the attributes
    /// listed in attributeIds.
    /// </summary>
    public class AttributeValueParams : IParameterWrapper
    {
        public string projectAreaId;
        public string[] attributeIds;
        public string[] handles;
        public int flags;
    }

    public class WorkItemAttributeValueSetsParams : IParameterWrapper
    {
        public string projectAreaId;
        public string[] attributeIds;
        public string planId;
        public int flags;
    }
    
    public class PlanLoadParams : IParameterWrapper
    {
        public string projectAreaId;
        public string planId;
    }
    
    public class CALMServiceProviderParams : IParameterWrapper
    {
        public int flags;
        public string projectAreaId;
        public string planId;

    }
    
    public class PlanEditorConfigurationParams : IParameterWrapper
    {
        public String projectAreaId;
        public String planId;
        public int flags;
    }
    
    public class ProjectConfigurationArgs : IParameterWrapper
    {
        public string projectAreaId;
        public int flags;
    }
    
    public class StateTransitionParams : IParameterWrapper
    {
        public string projectAreaId;
        public string[] handles;
        /// <summary>
        /// This is a numeric state group code rather than a state name. Its meaning comes from the
        /// server side.
        /// </summary>
        public int targetStateGroup;
        public int flags;
    }
    
    public class ResourceAllocationParameter : IParameterWrapper
    {
        public int flags;
        public String projectAreaId;
        public String planId;
    }
    
    /// <summary>
    /// Existing assignments go in assignments, while removals are listed separately by assignment
    /// ID and by contributor ID, all within the plan given by planId.
    /// </summary>
    public class PostResourceAllocationParams : IParameterWrapper
    {
        public string[] assignments;
        public string[] deletedAssignmentsIds;
        public string[] deletedContributorsIds;
        public int flags;
        public String projectAreaId;
        public String planId;
    }
    
    public class AttachedPageSaveParams : IParameterWrapper
    {
        public string projectAreaId;
        public string planId;
        public string pageId;
        /// <summary>
        /// The page state ID goes along with the wiki source on save, presumably so the server can
        /// match the edit to the page state the client loaded.
        /// </summary>
        public string pageStateId;
        public string wikiSource;
    }
    
    /// <summary>
    /// The service name string is what the client uses to address the remote service, so it must
    /// match the server-side registration exactly, independent of this interface's namespace.
    /// </summary>
    [RestServiceName("com.ibm.team.apt.internal.service.rest.IPlanRestService")]
    public interface IPlanRestService : ITeamModelledRestService
    {
        string /*ContentDTO*/ getContent(ContentParams param, IProgressMonitor monitor);

        /**
         * Do not expose current result as the ResultDTO. Return it in a intermediate class so that users can 
         * potentially do future encoding.
         */
        ResultDTO /*WorkItemPutResultDTO*/ postPutContent(PutContentParams param, IProgressMonitor monitor);

        /// <summary>
        /// Several operations return a plain ResultDTO and name the specific result type only in a
        /// trailing comment, so callers must know which payload to expect for each call.
        /// </summary>
        ResultDTO /*ItemsResultDTO*/
        postGetItems(ItemsParams param, IProgressMonitor monitor);

        ResultDTO /*ItemsResultDTO*/
        postGetItemsOfType(ItemsOfTypeParams param, IProgressMonitor monitor);

        ResultDTO /*ItemsPutResultDTO*/
        postPutItems(PutItemsParams param, IProgressMonitor monitor);

        /// <summary>
        /// Deletion reuses ItemsParams, so the items to delete are named by their handles.
        /// </summary>
        ResultDTO /*ItemsPutResultDTO*/
        postDeleteItems(ItemsParams param, IProgressMonitor monitor);
               
        /*** SearchResultDTO that is not really consumable for external clients***/
        SearchResultDTO getPlanSearchResults(SearchParams param, IProgressMonitor monitor);
        
        /// <summary>
        /// The plan is identified by its planId together with projectAreaId.
        /// </summary>
        ResultDTO /*PlanDTO*/ getPlanModel(PlannedWorkItemsParams param, IProgressMonitor monitor);
        
        /// <summary>
        /// The plan is addressed here by planHandle rather than a plan ID.
        /// </summary>
        ResultDTO /*PlanSavedDTO*/ postPlanModel(ModifiedPlanParams param, IProgressMonitor monitor);
        
        /*
         *IterationPlanTeamLoadResultDTO
         */
        IterationPlanTeamLoadResultDTO getTeamLoad(TeamLoadParams param, IProgressMonitor monitor);
        
        /// <summary>
        /// Only a single item ID is taken; there is no project area here.
        /// </summary>
        WorkItemProgressDTO /*ProgressResultDTO*/ getWorkItemProgress(WorkItemParams param, IProgressMonitor monitor);
        
        ResultDTO /*ModesResultDTO*/ getPlanModes(PlanModesParams param, IProgressMonitor monitor);
        
        ResultDTO /*AttributeValueResultDTO*/
        postGetWorkItemAttributeValues(AttributeValueParams param, IProgressMonitor monitor);
        
        ResultDTO /*AttributeValueSetsResultDTO*/
        postGetWorkItemAttributeValueSets(WorkItemAttributeValueSetsParams param, IProgressMonitor monitor);
        
        /*
         *PlanLoadResultDTO
         */
        PlanLoadResultDTO getPlan(PlanLoadParams param, IProgressMonitor monitor);
        
        ResultDTO /*CALMServiceProviderResultDTO*/ getCALMServiceProviders(CALMServiceProviderParams param, IProgressMonitor monitor);
        
        /*
         *   Returns ResultDTO with full plan editor configuration
         *           - string 'projectIURI' returns the IURI (String) of the project
         *           - string 'planIURI' returns the IURI (String) of the requested plan
         *           - DTOList 'features' returns a list of FeatureDescriptorDTOs
         *           - DTOList 'projectTypes' returns a list of ProjectTypeDescriptorDTOs
         *           - DTOList 'attributes' returns a list of AttributeDescriptorDTOs
         *           - DTOList 'columnSet' returns a list of ProgressBarSegmentDTOs
         *           - DTOList 'plannedForValueSets' returns a list of values for use in the UI
         *           - DTOList 'discoverableType' returns a list of PropertyValueDTOs with all known types of Item available from APT search
         */
        ResultDTO /*PlanEditorConfigurationResultDTO*/ getPlanEditorConfiguration(PlanEditorConfigurationParams param, IProgressMonitor monitor);
        
        /*
         *  Returns ResultDTO with the following information
         *  - string 'projectIURI' returns the IURI (String) of the project         
         *  - boolean 'useNewStyleProjectTypes' returns a boolean with the value of the attribute set ProgressBarSegmentDTO from project monitoring configuration
         *  - DTOList 'features' returns a list of FeatureDescriptorDTOs from project monitoring configuration
         *  - DTOList 'projectTypes' returns a list of ProjectTypeDescriptorDTOs from project monitoring configuration
         *  - DTOList 'attributes'returns a list of AttributeDescriptorDTOs from project monitoring configuration
         *  - DTOList 'columnSet' returns a list of ProgressBarSegmentDTOs from project monitoring configuration
         *  - DTOList 'plannedForValueSets' returns a list of PropertyValueDTOs from project monitoring configuration
         *  - DTOList 'discoverableType' returns a list of PropertyValueDTOs from APT extension's search configurations
         */
        ResultDTO /*project monitoring configuration*/ getProjectConfiguration(ProjectConfigurationArgs param, IProgressMonitor monitor);
        
        ResultDTO /*StateGroupResultDTO*/ postGetStateTransition(StateTransitionParams param, IProgressMonitor monitor);
        
        ResultDTO /* ResourceAllocationsResultDTO */ getResourceAllocations(ResourceAllocationParameter args, IProgressMonitor monitor);
        
        ResultDTO /* ResourceAllocationsResultDTO */ postResourceAllocations(PostResourceAllocationParams args, IProgressMonitor monitor);
        
        AttachedPageDTO /* traditional back reference type response*/ postWikiSource(AttachedPageSaveParams param, IProgressMonitor monitor);
    }

}
