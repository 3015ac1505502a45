/*
 * Caches, per repository or per project area, the layout and metadata the work item editor needs.
 * This covers tab and section presentations, link types, approval states and types, timelines,
 * scripts, quick information and attribute null values. One instance, built by the static
 * constructor, owns every map and subscribes to project-area refresh events; the refresh handler
 * clears the per-work-item maps and drops the refreshed project areas' entries from the others.
 * Each Fetch or Retrieve method checks its cache unless a refetch is asked for, calls
 * WorkItemClient, turns the DTOs into DetailsAttribute, section and tab objects, and stores them.
 * The Get methods read those maps back and return null when nothing is stored. Timelines are
 * fetched through a non-blocking OperationRunner, so the first request returns null and the cache
 * is filled later by the completion callback.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.process.common.events;
using com.ibm.team.process.common;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.data;
using com.ibm.team.workitem.ui.resources;
using Dispatcher = System.Windows.Threading.Dispatcher;
using com.ibm.team.calm.foundation.rest.dto;
using com.ibm.team.foundation.json;
using System.IO;
using System.Web;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;
using UIItemDTO = com.ibm.team.apt.rest.items.UIItemDTO;
using Property = com.ibm.team.workitem.rest.dto.Property;

namespace com.ibm.team.workitem.ui.editors.presentation
{
    /// <summary> The class got converted b/o re-wiring from Editor <see cref="WorkItemEditorPresentation"/></summary>
    public class WorkItemEditorPresentation
    {
        #region Public Static Members

        /// <summary> The singleton instance of the event handler </summary>
        static public WorkItemEditorPresentation DefaultInstance
        {
            // Returns the single instance created by the static constructor, so every caller reads
            // and fills the same set of maps.
            get { return Instance; }
        }
        #endregion

        #region Public Methods

        /// <summary> This method returns the editor tab presentation fields
        /// for a particular workitemId and repository</summary>
        /// <param name="itemId"></param>
        /// <param name="repository"></param>
        public List<EditorTabPresentationAttribute> GetEditorTabsPresentationFields(string itemId, ITeamRepository repository)
        {
            // The lookup holds LockObject, the lock that
            // FetchEditorPresentationDetailsFromServer(WorkItemWrapper, ...) takes while it writes
            // workItemPresentationMap, so a read does not overlap that final write.
            lock (LockObject)
            {
                // The outer key is the repository URI string, while the writer stores entries
                // under wrapper.RepositoryURL. A hit therefore needs those two strings to be
                // identical, and the inner key is the work item id.
                if (workItemPresentationMap.ContainsKey(repository.ConnectionInfo.RepositoryURI))
                {
                    Dictionary<string, List<EditorTabPresentationAttribute>> tempMap = workItemPresentationMap[repository.ConnectionInfo.RepositoryURI];
                    // Returns the list object held in the cache, not a copy, because List is a
                    // reference type. A caller that changes it changes what later callers get. A
                    // known repository with an unknown item also gives null.
                    return (tempMap.ContainsKey(itemId)) ? tempMap[itemId] : null;
                }
            }
            // Null means the presentation was never fetched for this repository, or a project-area
            // refresh cleared workItemPresentationMap.
            return null;
        }

        /// <summary> For this particular projectareaId and attribute Id, return the NullValue if any </summary>
        public object GetAttributeNullValue(String id, ProjectAreaWorkingCopy projectArea)
        {
            // Reads the map filled by RetrieveNullValueDetailsFromServer. That map is keyed by
            // project area ItemId, then by attribute Id.
            lock (LockObject)
            {
                if (projectAreaToAttributeNullvalueMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    Dictionary<string, AttributeDTO> tempMap = projectAreaToAttributeNullvalueMap[projectArea.DTO.ItemId];
                    // Null comes back both when the attribute is unknown and when its
                    // AttributeDTO.NullValue is itself null, so a caller cannot tell these cases
                    // apart from the return value.
                    return (tempMap.ContainsKey(id)) ? tempMap[id].NullValue : null;
                }
            }
            // Null also when RetrieveNullValueDetailsFromServer has not yet run for this project
            // area, or a refresh event removed its entry.
            return null;
        }

        /// <summary> This method returns the editor tab header tab presentation fields
        /// for a particular workitemId and repository</summary>
        /// <param name="itemId"></param>
        /// <param name="repository"></param>
        public EditorTabPresentationAttribute GetEditorHeaderTabPresentationFields(string itemId, ITeamRepository repository)
        {
            lock (LockObject)
            {
                // workItemEditorTabFieldsDisplayMap holds only pages whose Layout is
                // "internalHeader" and that have at least one section. Any other work item returns
                // null here even after a successful fetch.
                if (workItemEditorTabFieldsDisplayMap.ContainsKey(repository.ConnectionInfo.RepositoryURI))
                {
                    Dictionary<string, EditorTabPresentationAttribute> tempMap = workItemEditorTabFieldsDisplayMap[repository.ConnectionInfo.RepositoryURI];
                    return (tempMap.ContainsKey(itemId)) ? tempMap[itemId] : null;
                }
            }
            return null;
        }

        /// <summary> This method returns the editor tab presentation fields (by calling the
        /// whole bunch of methods resided in this class) for a particular project area and
        /// typeId</summary>
        /// <param name="projectArea"><see cref="ProjectAreaWorkingCopy"/></param>
        /// <param name="typeId"></param>
        public List<EditorTabPresentationAttribute> GetEditorTabsPresentationFields(ProjectAreaWorkingCopy projectArea, string typeId)
        {
            lock (LockObject)
            {
                // Project-area variant of the tab lookup, keyed by project area ItemId and then by
                // the work item type id given to
                // FetchEditorPresentationDetailsFromServer(ProjectAreaWorkingCopy, ...).
                if (projectAreaToOverviewPresentationMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    Dictionary<string, List<EditorTabPresentationAttribute>> tempMap = projectAreaToOverviewPresentationMap[projectArea.DTO.ItemId];
                    // Returns the cached list object itself. An empty list means the fetch ran but
                    // found no non-header page with sections, which differs from null (never
                    // fetched).
                    return (tempMap.ContainsKey(typeId)) ? tempMap[typeId] : null;
                }
            }
            return null;
        }

        /// <summary> This method returns the editor tab header tab presentation fields
        /// for a particular projectArea and typeId</summary>
        /// <param name="projectArea"><see cref="ProjectAreaWorkingCopy"/></param>
        /// <param name="typeId"></param>
        public EditorTabPresentationAttribute GetEditorHeaderTabPresentationFields(ProjectAreaWorkingCopy projectArea, string typeId)
        {
            lock (LockObject)
            {
                // Header-page lookup for a project area and type, filled only from an
                // "internalHeader" page that produced sections during the project-area fetch.
                if (projectAreaToEditorTabFieldsDisplayMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    Dictionary<string, EditorTabPresentationAttribute> tempMap = projectAreaToEditorTabFieldsDisplayMap[projectArea.DTO.ItemId];
                    return (tempMap.ContainsKey(typeId)) ? tempMap[typeId] : null;
                }
            }
            return null;
        }

        /// <summary> Function to get the scripts for the entire ProjectArea </summary>
        public string GetScriptsForProjectArea(ProjectAreaWorkingCopy projectArea)
        {
            // The scripts map is keyed by project area ItemId and holds one script string per
            // project area. It is emptied per project area by the refresh handler.
            if (projectAreaToScriptsMap != null && projectAreaToScriptsMap.ContainsKey(projectArea.DTO.ItemId))
                return projectAreaToScriptsMap[projectArea.DTO.ItemId];
            return null;
        }

        /// <summary> Function to add the scripts for the entire ProjectArea </summary>
        public void AddToScriptsForProjectAreaMap(ProjectAreaWorkingCopy projectArea, string scriptString)
        {
            // The first script string stored for a project area is kept. Later calls with a
            // different string are ignored until a project-area refresh removes the entry, after
            // which the next call stores again.
            if (projectAreaToScriptsMap != null && !projectAreaToScriptsMap.ContainsKey(projectArea.DTO.ItemId))
            {
                projectAreaToScriptsMap.Add(projectArea.DTO.ItemId, scriptString);
            }
        }

        /// <summary>Use this method to get the data in the list of UIItemDTO when called from outside this class
        ///  <para> We need to use this method from the override sections, to show the workitem time lines link.
        /// This data is used to fetch editor presentation</para> </summary>
        public List<UIItemDTO> FetchWorkItemTimeLinesInformation(ProjectAreaWorkingCopy projectArea, bool isRefreshTrue)
        {
            // Without a refresh, a cached timeline list is returned directly. In every other case
            // a background fetch is started and null is returned. Example: the first call with
            // false returns null and starts the fetch; once FetchWorkItemTimeLinesCompleted has
            // stored the list, a second call with false returns it.
            if (!isRefreshTrue)
            {
                if (projectAreaToTimeLinesMap != null && projectAreaToTimeLinesMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    return projectAreaToTimeLinesMap[projectArea.DTO.ItemId];
                }
            }
            // The entry is removed before the new fetch starts. Until the completion callback
            // runs, readers get null, and a repeated call in that window starts another fetch.
            if (projectAreaToTimeLinesMap != null && projectAreaToTimeLinesMap.ContainsKey(projectArea.DTO.ItemId))
            {
                projectAreaToTimeLinesMap.Remove(projectArea.DTO.ItemId);
            }
            // Starts the non-blocking runner and returns at once. The list is only available after
            // the callback stores it, which is why this path returns null.
            FetchWorkItemTimeLinesInformation(projectArea);
            return null;
        }

        /// <summary>This method fetches the header/ addrelated info from the project area
        /// It fetches the headerInfo/addrel info once and then stores it on to a dictionary
        /// This dictionary will be used with the projectArea id.
        /// For each item that is opened this data is fetched rather than each time for each item .</summary>
        internal void FetchWorkItemLinkHeaderInformation(ProjectAreaWorkingCopy projectArea, bool isRefresh, IProgressMonitor monitor)
        {
            // A null project area is ignored, and nothing is fetched or stored.
            if (projectArea == null)
                return;
            // A cache hit needs entries in both the source and target maps. The OSLC map is not
            // checked here because all three are always added together at the end of this method.
            if (!isRefresh)
            {
                if (SourceLinkTypesForprojectArea != null && SourceLinkTypesForprojectArea.ContainsKey(projectArea.DTO.ItemId))
                {
                    if (TargetLinkTypesForprojectArea != null && TargetLinkTypesForprojectArea.ContainsKey(projectArea.DTO.ItemId))
                    {
                        return;
                    }
                }
            }

            // Every entry for this project area is removed before refetching, because the final
            // Add calls would throw ArgumentException if a key were still present. This also runs
            // on a non-refresh call when the cache was only partly filled.
            if (SourceLinkTypesForprojectArea != null && SourceLinkTypesForprojectArea.ContainsKey(projectArea.DTO.ItemId))
            {
                SourceLinkTypesForprojectArea.Remove(projectArea.DTO.ItemId);
            }
            if (TargetLinkTypesForprojectArea != null && TargetLinkTypesForprojectArea.ContainsKey(projectArea.DTO.ItemId))
            {
                TargetLinkTypesForprojectArea.Remove(projectArea.DTO.ItemId);
            }

            if (OslcLinkTypesForprojectArea != null && OslcLinkTypesForprojectArea.ContainsKey(projectArea.DTO.ItemId))
            {
                OslcLinkTypesForprojectArea.Remove(projectArea.DTO.ItemId);
            }
            //Fetching link Type information
            LinkTypeDTO[] result = WorkItemClient.DefaultInstance.GetLinkTypesForProject(projectArea, monitor);
            // The maps are built locally and only stored at the end, so readers never see a
            // half-filled per-project-area dictionary from this method.
            Dictionary<string, EditorLinksDataFields> localSourceLinkTypesForprojectArea = new Dictionary<string, EditorLinksDataFields>();
            Dictionary<string, EditorLinksDataFields> localTargetLinkTypesForprojectArea = new Dictionary<string, EditorLinksDataFields>();
            Dictionary<string, EditorLinksDataFields> localOslcLinkTypesForprojectArea = new Dictionary<string, EditorLinksDataFields>();

            // The three outer maps are assigned once in the constructor. In practice this block
            // always runs and stores all three inner maps together, even when they are empty.
            if (SourceLinkTypesForprojectArea != null && TargetLinkTypesForprojectArea != null && OslcLinkTypesForprojectArea != null)
            {
                // A null or empty result still leads to three empty dictionaries being stored.
                // Later non-refresh calls then treat the project area as cached and skip the
                // server.
                if (result != null && result.Length > 0)
                {
                    foreach (LinkTypeDTO dt in result)
                    {
                        // Link types without a display name are skipped entirely and appear in
                        // none of the three maps.
                        if (!string.IsNullOrEmpty(dt.DisplayName))
                        {
                            EditorLinksDataFields dftemp = new EditorLinksDataFields();
                            dftemp.Id = dt.Id;
                            dftemp.DisplayName = dt.DisplayName.Trim();
                            // Resolves the icon against the project area's parent repository. This
                            // is one call per kept link type, made with the same monitor as the
                            // link-type request.
                            Uri iconUri = ImageLocationFetcher.GetImageLocation(dt.IconUrl, projectArea.Parent, monitor);
                            dftemp.IconUrl = iconUri;
                            dftemp.IsSingleValued = dt.IsSingleValued;
                            dftemp.IsSource = dt.IsSource;
                            dftemp.IsSymmetric = dt.IsSymmetric;
                            dftemp.IsUserDeleteable = dt.IsUserDeleteable;
                            dftemp.IsUserWriteable = dt.IsUserWriteable;
                            dftemp.ItemType = dt.ItemType;
                            dftemp.LinkDataList = null;// should be set to null because this will be set when linkLinesPresentation Editor page is loaded

                            // A link type with service providers goes to the OSLC map whatever its
                            // IsSource or IsUserWriteable flags say. Only types without providers
                            // are split into source and target by those flags.
                            if (dt.CalmServiceProviders != null && dt.CalmServiceProviders.Length > 0)
                            {
                                // The provider array is copied element by element into a new list
                                // owned by this EditorLinksDataFields.
                                dftemp.CalmServiceProviders = new List<ServiceProviderDTO>();
                                foreach (ServiceProviderDTO linktype in dt.CalmServiceProviders)
                                {
                                    dftemp.CalmServiceProviders.Add(linktype);
                                }
                                // If the server returns two link types with the same Id, the first
                                // one is kept and later ones are dropped. The same rule applies in
                                // the source and target maps below.
                                if (!localOslcLinkTypesForprojectArea.ContainsKey(dt.Id))
                                {
                                    localOslcLinkTypesForprojectArea.Add(dt.Id, dftemp);
                                }
                            }
                            else
                            {
                                dftemp.CalmServiceProviders = null;
                                // Source and target entries must also be user writeable. Example:
                                // IsSource true, IsUserWriteable false and no providers means the
                                // type is stored nowhere, while the same flags with providers put
                                // it in the OSLC map.
                                if (dftemp.IsSource)
                                {
                                    //if association is user writeable
                                    if (!localSourceLinkTypesForprojectArea.ContainsKey(dt.Id) && dftemp.IsUserWriteable)
                                        localSourceLinkTypesForprojectArea.Add(dt.Id, dftemp);
                                }
                                //Not Source (but can be symmetric/Asymmetric) association count it as target assocaition but still not editable in the UI from this UI. Hence keeping a filter here to decide whcih association to add.
                                else if (!localTargetLinkTypesForprojectArea.ContainsKey(dt.Id) && dftemp.IsUserWriteable)
                                {
                                    localTargetLinkTypesForprojectArea.Add(dt.Id, dftemp);
                                }
                            }
                        }
                    }
                }
                // Add is used rather than the indexer, so an existing key would throw. The
                // removals at the top of the method are what keep these three calls from failing.
                SourceLinkTypesForprojectArea.Add(projectArea.DTO.ItemId, localSourceLinkTypesForprojectArea);
                TargetLinkTypesForprojectArea.Add(projectArea.DTO.ItemId, localTargetLinkTypesForprojectArea);
                OslcLinkTypesForprojectArea.Add(projectArea.DTO.ItemId, localOslcLinkTypesForprojectArea);
            }
        }

        /// <summary> This function returns the Source LinkTypes .
        /// The function is initally called from HeaderSectionLoadMoreControl for Header page editors
        /// for showing headers lines . It is additionally called from headerLoadedEventhandler to
        /// enable / disable headerPage link creation button.(Only if Link types are available will
        /// the corresponding buttons be enabled or disabled.)</summary>
        internal Dictionary<string, EditorLinksDataFields> GetLinkSourceTypesHeaderInformation(ProjectAreaWorkingCopy projectArea, bool isCachetrue)
        {
            // True reuses cached link types when both source and target are present. False forces
            // a refetch. Either way the fetch runs with a null monitor, so no progress is
            // reported.
            if (isCachetrue)
            {//fetched from cache if available
                FetchWorkItemLinkHeaderInformation(projectArea, false, null);
            }
            else
            {//fetch for the case where there are new LinkType additions from Admin site.
                FetchWorkItemLinkHeaderInformation(projectArea, true, null);
            }
            // Returns the cached dictionary object itself. It is null only when the project area
            // has no entry, for example when the fetch threw.
            if (SourceLinkTypesForprojectArea != null && SourceLinkTypesForprojectArea.ContainsKey(projectArea.DTO.ItemId))
            {
                return SourceLinkTypesForprojectArea[projectArea.DTO.ItemId];
            }
            return null;
        }

        /// <summary> This function returns the Target LinkTypes .
        /// The function is initally called from HeaderSectionLoadMoreControl for Header page editors
        /// for showing additional header lines . It is additionally called from headerLoadedEventhandler
        /// to enable / disable headerPage link creation button.(Only if Link types are available will
        /// the corresponding buttons be enabled or disabled.)</summary>
        internal Dictionary<string, EditorLinksDataFields> GetLinkTargetTypesHeaderInformation(ProjectAreaWorkingCopy projectArea, bool isCachetrue)
        {
            // Same caching rule as the source getter. Calling the source, target and add-related
            // getters each with false causes three separate server fetches.
            if (isCachetrue)
            {//fetched from cache if available
                FetchWorkItemLinkHeaderInformation(projectArea, false, null);
            }
            else
            {//fetch for the case where there are new LinkType additions from Admin site.
                FetchWorkItemLinkHeaderInformation(projectArea, true, null);
            }
            // Returns the target link types: no service providers, not source, and user writeable.
            if (TargetLinkTypesForprojectArea != null && TargetLinkTypesForprojectArea.ContainsKey(projectArea.DTO.ItemId))
            {
                return TargetLinkTypesForprojectArea[projectArea.DTO.ItemId];
            }
            return null;
        }

        /// <summary> This function returns the AddRelated LinkTypes .
        /// The function is initally called from HeaderSectionLoadMoreControl for Header page editors
        /// for showing addrel lines . It is additionally called from headerLoadedEventhandler to
        /// enable / disable headerPage addreleated creation button.(Only if Link types are available
        /// will the corresponding buttons be enabled or disabled.)</summary>
        internal Dictionary<string, EditorLinksDataFields> GetAddRelatedTypesInformation(ProjectAreaWorkingCopy projectArea, bool isCachetrue)
        {
            // Same caching rule as the other link getters. The add-related set is the OSLC map,
            // meaning link types that carry service providers.
            if (isCachetrue)
            {//fetched from cache if available
                FetchWorkItemLinkHeaderInformation(projectArea, false, null);
            }
            else
            {//fetch for the case where there are new LinkType additions from Admin site.
                FetchWorkItemLinkHeaderInformation(projectArea, true, null);
            }
            // Returns the OSLC dictionary for the project area. It can be empty when no link type
            // had service providers.
            if (OslcLinkTypesForprojectArea != null && OslcLinkTypesForprojectArea.ContainsKey(projectArea.DTO.ItemId))
            {
                return OslcLinkTypesForprojectArea[projectArea.DTO.ItemId];
            }
            return null;
        }


        /// <summary>This method fetches the approval info from the project area
        /// It fetches the approval info once and then stores it on to a dictionary
        /// This dictionary will be sued with the projectArea id.
        /// For each item that is opened this data is fetched rather than each time for each item .</summary>
        public void FetchWorkItemApprovalHeaderInformation(ProjectAreaWorkingCopy projectArea, bool isRefreshTrue, IProgressMonitor monitor)
        {
            // A null project area is ignored, and no approval data is fetched.
            if (projectArea == null)
                return;
            // A cache hit needs both the state and the type entries. If only one is present, the
            // code falls through and refetches both.
            if (!isRefreshTrue)
            {
                if (projectAreaToApprovalsStateMap != null && projectAreaToApprovalsStateMap.ContainsKey(projectArea.DTO.ItemId))
                    if (projectAreaToApprovalsTypeMap != null && projectAreaToApprovalsTypeMap.ContainsKey(projectArea.DTO.ItemId))
                        return;
            }
            else
            {
                // On refresh both entries are removed up front. The non-refresh, partly cached
                // path instead relies on the removals just before each Add below.
                if (projectAreaToApprovalsStateMap != null && projectAreaToApprovalsStateMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    projectAreaToApprovalsStateMap.Remove(projectArea.DTO.ItemId);
                }
                if (projectAreaToApprovalsTypeMap != null && projectAreaToApprovalsTypeMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    projectAreaToApprovalsTypeMap.Remove(projectArea.DTO.ItemId);
                }
            }

            // Two server calls, for types and then states, are made before anything is stored. If
            // either throws, nothing for this project area is replaced.
            com.ibm.team.workitem.query.rest.dto.UIItemDTO[] appTypeInfo = WorkItemClient.DefaultInstance.GetApprovalTypes(projectArea, monitor);
            com.ibm.team.workitem.query.rest.dto.UIItemDTO[] appStateInfo = WorkItemClient.DefaultInstance.GetApprovalStates(projectArea, monitor);
            Dictionary<string, ApprovalState> appStateInformationPerProjectArea = new Dictionary<string, ApprovalState>();
            Dictionary<string, ApprovalType> appTypeInformationPerProjectArea = new Dictionary<string, ApprovalType>();

            // Add the fetching data into the maps
            if (projectAreaToApprovalsStateMap != null)
            {
                // A null or empty state array still stores an empty dictionary, which marks the
                // project area as fetched for later non-refresh calls.
                if (appStateInfo != null && appStateInfo.Length > 0)
                {
                    Uri pictureUri;
                    ApprovalState temp;

                    foreach (com.ibm.team.workitem.query.rest.dto.UIItemDTO dt in appStateInfo)
                    {
                        // Each approval state's icon is resolved against the project area's parent
                        // repository before the ApprovalState is built.
                        pictureUri = ImageLocationFetcher.GetImageLocation(dt.IconUrl, projectArea.Parent, monitor);
                        temp = new ApprovalState(dt.Id, dt.Label, pictureUri);
                        // States with duplicate Ids keep the first occurrence.
                        if (!appStateInformationPerProjectArea.ContainsKey(dt.Id))
                        {
                            appStateInformationPerProjectArea.Add(dt.Id, temp);
                        }
                    }
                }

                // Guards the partly cached path, where a state entry can still exist, so that the
                // Add below does not throw on a duplicate key.
                if (projectAreaToApprovalsStateMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    projectAreaToApprovalsStateMap.Remove(projectArea.DTO.ItemId);
                }
                projectAreaToApprovalsStateMap.Add(projectArea.DTO.ItemId, appStateInformationPerProjectArea);
            }

            // Add the fetching data into the maps
            if (projectAreaToApprovalsTypeMap != null)
            {
                // Mirrors the state handling for approval types: empty results store an empty
                // dictionary, and duplicate Ids keep the first.
                if (appTypeInfo != null && appTypeInfo.Length > 0)
                {
                    Uri pictureUri;
                    ApprovalType temp;

                    foreach (com.ibm.team.workitem.query.rest.dto.UIItemDTO dt in appTypeInfo)
                    {
                        pictureUri = ImageLocationFetcher.GetImageLocation(dt.IconUrl, projectArea.Parent, monitor);
                        temp = new ApprovalType(dt.Id, dt.Label, pictureUri);
                        if (!appTypeInformationPerProjectArea.ContainsKey(dt.Id))
                        {
                            appTypeInformationPerProjectArea.Add(dt.Id, temp);
                        }
                    }
                }
                // Removes any leftover type entry so the Add cannot fail on a duplicate key.
                if (projectAreaToApprovalsTypeMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    projectAreaToApprovalsTypeMap.Remove(projectArea.DTO.ItemId);
                }
                projectAreaToApprovalsTypeMap.Add(projectArea.DTO.ItemId, appTypeInformationPerProjectArea);
            }
        }

        /// <summary>This method returns the approval Types information
        /// This will be used for fetching the data only once from the data source.</summary>
        internal Dictionary<string, ApprovalType> GetApprovalTypesInformation(ProjectAreaWorkingCopy projectArea, bool isCachetrue)
        {
            // True uses the cache when both approval maps hold the project area. False forces a
            // refetch with a null monitor.
            if (isCachetrue)
            {//fetched from cache if available
                FetchWorkItemApprovalHeaderInformation(projectArea, false, null);
            }
            else
            {//fetch for the case where there are new Attributes additions\renames happening on the Admin site.
                FetchWorkItemApprovalHeaderInformation(projectArea, true, null);
            }
            // Returns the cached type dictionary object itself, or null if the fetch threw before
            // storing anything.
            if (projectAreaToApprovalsTypeMap != null && projectAreaToApprovalsTypeMap.ContainsKey(projectArea.DTO.ItemId))
            {
                return projectAreaToApprovalsTypeMap[projectArea.DTO.ItemId];
            }
            return null;
        }

        /// <summary> This method returns the approval States information
        /// This will be used for fetching the data only once from the data source.</summary>
        internal Dictionary<string, ApprovalState> GetApprovalStateInformation(ProjectAreaWorkingCopy projectArea, bool isCachetrue)
        {
            // Both approval getters go through the same fetch, so a refetch here also replaces the
            // cached approval types.
            if (isCachetrue)
            {//fetched from cache if available
                FetchWorkItemApprovalHeaderInformation(projectArea, false, null);
            }
            else
            {//fetch for the case where there are new Attributes additions\renames happening on the Admin site.
                FetchWorkItemApprovalHeaderInformation(projectArea, true, null);
            }
            // Returns the cached state dictionary, keyed by state Id.
            if (projectAreaToApprovalsStateMap != null && projectAreaToApprovalsStateMap.ContainsKey(projectArea.DTO.ItemId))
            {
                return projectAreaToApprovalsStateMap[projectArea.DTO.ItemId];
            }
            return null;
        }
        #endregion

        #region Private Parts

        #region Singleton, Constructore, Instance, static members initialization
        /// <summary> This is a singleton </summary>
        private WorkItemEditorPresentation()
        {
            // Every map is created here, so the null checks elsewhere in the class see non-null
            // maps. The constructor is private, so only the static constructor creates an
            // instance.
            workItemEditorTabFieldsDisplayMap = new Dictionary<string, Dictionary<string, EditorTabPresentationAttribute>>();
            SourceLinkTypesForprojectArea = new Dictionary<string, Dictionary<string, EditorLinksDataFields>>();
            TargetLinkTypesForprojectArea = new Dictionary<string, Dictionary<string, EditorLinksDataFields>>();
            OslcLinkTypesForprojectArea = new Dictionary<string, Dictionary<string, EditorLinksDataFields>>();
            projectAreaToOverviewPresentationMap = new Dictionary<string, Dictionary<string, List<EditorTabPresentationAttribute>>>();
            projectAreaToEditorTabFieldsDisplayMap = new Dictionary<string, Dictionary<string, EditorTabPresentationAttribute>>();
            projectAreaToApprovalsStateMap = new Dictionary<string, Dictionary<string, ApprovalState>>();
            projectAreaToApprovalsTypeMap = new Dictionary<string, Dictionary<string, ApprovalType>>();
            workItemPresentationMap = new Dictionary<string, Dictionary<string, List<EditorTabPresentationAttribute>>>();
            projectAreaToTimeLinesMap = new Dictionary<string, List<UIItemDTO>>();
            projectAreaToScriptsMap = new Dictionary<string, string>();
            // The refresh handler is attached for the life of the singleton. Every
            // ProjectAreasRefreshed event clears the caches described in
            // DefaultInstanceProjectAreasRefreshed.
            ProcessEventMediator.DefaultInstance.ProjectAreasRefreshed += DefaultInstanceProjectAreasRefreshed;
            projectAreaToQuickInfoPresentationMap = new Dictionary<string, Dictionary<string, QuickInformationDTO[]>>();
            projectAreaToAttributeNullvalueMap = new Dictionary<string, Dictionary<string, AttributeDTO>>();
        }

        /// <summary>
        /// Runs once, before DefaultInstance is first read, so the instance and its event
        /// subscription exist before any caller uses the cache.
        /// </summary>
        static WorkItemEditorPresentation()
        {
            Instance = new WorkItemEditorPresentation();
        }

        /// <summary> Object to lock thread access over the shared data structures </summary>
        private static readonly object LockObject = new object();

        /// <summary> This hashmap references to the hashmap of hashmap
        /// This hashmap contains the list workitemId as String and Editor presentations
        /// as arraylist (this hashmap itself is placed as the value for the global hashmap </summary>
        private readonly Dictionary<string, Dictionary<string, List<EditorTabPresentationAttribute>>> workItemPresentationMap = null;

        /// <summary> This hashmap references to the hashmap of hashmap
        /// This hashmap contains the list of WorkItemTypeId as String and 
        /// Editor presentations as arraylist  (this hashmap itself is placed
        /// as the value for the global hashmap</summary>
        private readonly Dictionary<string, Dictionary<string, EditorTabPresentationAttribute>> workItemEditorTabFieldsDisplayMap;

        //************* Added for link and approval calls perfomrance improvement addition*****************
        /// <summary> This Hashmap has the projectarea id as the key and 
        /// the editor link presentation fields corresponding to it
        /// as hash map key value pair also (source link types as String and the LinkPresentation
        /// fields as the data for the corresponding key) </summary>
        private readonly Dictionary<string, Dictionary<string, EditorLinksDataFields>> SourceLinkTypesForprojectArea;

        /// <summary> This Hashmap has the projectarea id as the key and 
        /// the editor link presentation fields corresponding to it
        /// as hash map key value pair also (target link types as String and the LinkPresentation
        /// fields as the data for the corresponding key) </summary>
        private readonly Dictionary<string, Dictionary<string, EditorLinksDataFields>> TargetLinkTypesForprojectArea;

        /// <summary> This Hashmap has the projectarea id as the key and 
        /// the editor link presentation fields corresponding to it (oslc link types (i.i
        /// oslc links are the links coming from other rational applications) as String and
        /// the LinkPresentation fields as the data for the corresponding key)</summary>
        private readonly Dictionary<string, Dictionary<string, EditorLinksDataFields>> OslcLinkTypesForprojectArea;

        /// <summary> This hashmap is per projectarea level
        /// This hashmap contains the list of projectarea as String and 
        /// Editor presentations as Tab presentation Attributes  </summary>
        private readonly Dictionary<string, Dictionary<string, List<EditorTabPresentationAttribute>>> projectAreaToOverviewPresentationMap;

        /// <summary> This hashmap is per projectarea level
        /// This hashmap contains the list of projectarea as String and 
        /// Editor presentations as Tab presentation Attributes  </summary>
        private readonly Dictionary<string, Dictionary<string, EditorTabPresentationAttribute>> projectAreaToEditorTabFieldsDisplayMap;

        /// <summary> This hashmap is per projectarea level
        /// This hashmap contains the list of projectarea as String and 
        /// Editor Approval Status information </summary>
        private readonly Dictionary<string, Dictionary<string, ApprovalState>> projectAreaToApprovalsStateMap;

        /// <summary> This hashmap is per projectarea level
        /// This hashmap contains the list of projectarea as String and 
        /// Editor Approval Type information </summary>
        private readonly Dictionary<string, Dictionary<string, ApprovalType>> projectAreaToApprovalsTypeMap;

        /// <summary> This hashmap is per projectarea level
        /// This hashmap contains the list of projectarea as String and 
        /// Editor TimeLines information </summary>
        private readonly Dictionary<string, List<UIItemDTO>> projectAreaToTimeLinesMap;

        /// <summary> This hashmap is per projectarea level
        /// This hashmap contains the list of projectarea as String and 
        /// the list of custom scripts for that project area </summary>
        private readonly Dictionary<string, string> projectAreaToScriptsMap;

        /// <summary> This hashmap is per projectarea level
        /// This hashmap contains the list of projectarea as String and 
        /// Editor Quick Information presentation information </summary>
        private readonly Dictionary<string, Dictionary<string, QuickInformationDTO[]>> projectAreaToQuickInfoPresentationMap;

        /// <summary> This hashmap is per projectarea level
        /// This hashmap contains the list of projectarea as String and 
        /// Editor null_value with respect to attribute id </summary>
        private readonly Dictionary<string, Dictionary<string, AttributeDTO>> projectAreaToAttributeNullvalueMap;

        /// <summary> The constant Instance of type <see cref="WorkItemEditorPresentation"/> </summary>
        private static readonly WorkItemEditorPresentation Instance;
        #endregion
        #region Private Methods

        /// <summary> clean up data for refreshed project area</summary>
        private void DefaultInstanceProjectAreasRefreshed(object sender, ProjectAreaOperationEventArgs e)
        {
            // The event supplies the refreshed project areas, and each is matched to cache entries
            // by its DTO.ItemId.
            List<ProjectAreaWorkingCopy> refreshedProjectAreas = e.GetProjectAreas();
            // The two per-work-item maps are keyed by repository URL, not by project area, so they
            // are cleared completely on any refresh. Every open work item's presentation must then
            // be fetched again.
            workItemPresentationMap.Clear();
            workItemEditorTabFieldsDisplayMap.Clear();
            // For each refreshed project area, its entry is removed from every project-area map.
            // The next Get returns null until the matching Fetch or Retrieve method runs again.
            foreach (ProjectAreaWorkingCopy projectAreaRefreshedWorkingCopy in refreshedProjectAreas)
            {
                if (SourceLinkTypesForprojectArea.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    SourceLinkTypesForprojectArea.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }

                if (TargetLinkTypesForprojectArea.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    TargetLinkTypesForprojectArea.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }

                if (OslcLinkTypesForprojectArea.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    OslcLinkTypesForprojectArea.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }

                if (projectAreaToOverviewPresentationMap.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    projectAreaToOverviewPresentationMap.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }

                if (projectAreaToEditorTabFieldsDisplayMap.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    projectAreaToEditorTabFieldsDisplayMap.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }

                if (projectAreaToApprovalsStateMap.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    projectAreaToApprovalsStateMap.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }

                if (projectAreaToApprovalsTypeMap.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    projectAreaToApprovalsTypeMap.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }

                if (projectAreaToTimeLinesMap.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    projectAreaToTimeLinesMap.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }

                if (projectAreaToScriptsMap.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    projectAreaToScriptsMap.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }
                if (projectAreaToQuickInfoPresentationMap.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    projectAreaToQuickInfoPresentationMap.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }
                if (projectAreaToAttributeNullvalueMap.ContainsKey(projectAreaRefreshedWorkingCopy.DTO.ItemId))
                {
                    projectAreaToAttributeNullvalueMap.Remove(projectAreaRefreshedWorkingCopy.DTO.ItemId);
                }
            }
        }

        /// <summary> Returns detail attribute with all properties and values from json </summary>
        private DetailsAttribute GetAttributeWithProperties(PresentationDTO presentation,
                                              bool iscreation, bool isattributeneeded)
        {

            // Builds the attribute from the presentation and its Attribute, so
            // presentation.Attribute must be non-null. The calls shown pass false for the creation
            // flag and true for IsAttributeNeeded.
            DetailsAttribute detailsattribute = new DetailsAttribute(presentation.AttributeId,
           presentation.AttributeType, presentation.AttributeLabel)
                          {
                              IsListAttributeType = presentation.Attribute.IsMultiValued,
                              IsEnumeration = presentation.Attribute.IsEnumeration,
                              IsBulkEditable = presentation.Attribute.IsBulkEditable,
                              IsCreationAttribute = iscreation,
                              WidgetType = presentation.PartId,
                              PresentationId = presentation.PresentationId,
                              IsAttributeNeeded = isattributeneeded
                          };
            // Each dependent attribute id is registered on the DetailsAttribute, in the order the
            // server sent them.
            if (presentation.Attribute.DependentAttributes != null && presentation.Attribute.DependentAttributes.Length > 0)
            {
                String[] dependentAttributes = presentation.Attribute.DependentAttributes;
                foreach (String attributeId in dependentAttributes)
                {
                    detailsattribute.AddasDependentAttribute(attributeId);
                }
            }
            // Only the first value provider is used. Any further entries in the ValueProvider
            // array are ignored.
            if (presentation.Attribute.ValueProvider != null && presentation.Attribute.ValueProvider.Length > 0)
            {
                ScriptvalueProvider scriptvalue = new ScriptvalueProvider();
                scriptvalue.ScriptClass = presentation.Attribute.ValueProvider[0].ScriptClass;
                scriptvalue.Type = presentation.Attribute.ValueProvider[0].Type;
                // Only the "configuration" property is read from the provider. Other keys pass
                // without effect, and the Properties array must be non-null here.
                foreach (com.ibm.team.workitem.query.rest.dto.Property prop in presentation.Attribute.ValueProvider[0].Properties)
                {
                    switch (prop.Key)
                    {
                        // The configuration value arrives HTML-encoded, for example &quot; for a
                        // double quote, so it is decoded before being parsed as JSON.
                        case "configuration":
                            //prop comes in encoded format from back end, i.e, Instead of ' " ' it is featching '&quot;'
                            //so decode it first
                            var decoded = HttpUtility.HtmlDecode(prop.Value);
                            // The decoded string is parsed as any JSON value. It is kept only when
                            // the result is a JSONObject, so an array or plain value leaves
                            // Configuration unset.
                            object obj = JSONObject.ParseAny(new StringReader(decoded));
                            if (obj is JSONObject) scriptvalue.Configuration = obj as JSONObject;
                            break;
                    }
                }
                // The provider is attached even when it had no usable configuration.
                detailsattribute.AddScriptvalueProvider(scriptvalue);
            }
            // Properties are applied in array order, and a later key can overwrite a flag set by
            // an earlier one. For the keys handled here, Value must be non-null because Equals is
            // called on it.
            if (presentation.Properties != null)
                foreach (Property property in presentation.Properties)
                {
                    switch (property.Key)
                    {
                        case "readonly":
                            // True only when the value equals "True" ignoring case. Example:
                            // "true" or "TRUE" gives true, while "yes" or "1" gives false. The
                            // same test is used for hideIfCreation, hideIfEmpty, allowAnyValue and
                            // labelVisible.
                            detailsattribute.IsReadOnly = property.Value.Equals(bool.TrueString,
                                                                            StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "hideIfCreation":
                            detailsattribute.HideIfCreation = property.Value.Equals(bool.TrueString,
                                                                                StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "hideIfEmpty":
                            detailsattribute.HideIfEmpty = property.Value.Equals(bool.TrueString,
                                                                    StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "allowAnyValue":
                            detailsattribute.AllowAnyValue = property.Value.Equals(bool.TrueString,
                                                                    StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "hideIfInState":
                            detailsattribute.HideIfInState = property.Value;
                            break;
                        case "visible":
                            // Visibility works the other way round: anything except "false"
                            // (ignoring case) counts as visible. Example: "no" or an empty string
                            // keeps the attribute visible.
                            detailsattribute.DisplayVisibility = !property.Value.Equals(bool.FalseString, StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "labelVisible":
                            detailsattribute.IsLabelNeeded = property.Value.Equals(bool.TrueString,
                                                                   StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "text":
                            detailsattribute.StaticTextProperty = property.Value;
                            break;
                        case "itemType":
                            detailsattribute.ItemType = property.Value;
                            break;
                        case "quickinformationConfiguration":
                            // Replaces the WidgetType taken from PartId and turns the label off.
                            // Because order matters, labelVisible=true followed by this key ends
                            // with no label, while the reverse order ends with a label.
                            detailsattribute.WidgetType = property.Value;
                            detailsattribute.IsLabelNeeded = false;
                            break;
                    }
                    // Every property, handled or not, is also stored in the attribute's property
                    // map. The UI can still read keys this switch does not know.
                    detailsattribute.AddToPropertyMap(property.Key, property.Value);
                }
            return detailsattribute;
        }

        /// <summary> Returns detail attribute with all properties and values from json for non attribute
        /// presentation</summary>       
        private List<DetailsAttribute> GetAttributeForNonAttributePresentation(PresentationDTO presentation)
        {
            // Ignored presentation types give null, and the callers check for null before adding
            // anything to a section.
            if (isIgnoredPresentationType(presentation))
                return null;
            List<DetailsAttribute> detailsattributelist = new List<DetailsAttribute>();

            // The kind of non-attribute presentation is chosen by PartId, which
            // isIgnoredPresentationType has already confirmed is non-null.
            switch (presentation.PartId)
            {
                // A team area presentation produces two entries: a team area line and a project
                // area line. Both use this presentation's PartId as widget type and get the same
                // properties.
                case "com.ibm.team.workitem.presentation.teamArea":
                    string label = presentation.AttributeLabel;
                    // An empty or missing label falls back to the resource string for the team
                    // area label.
                    if (string.IsNullOrEmpty(label))
                        label = WorkItemUIResources.Editor_OverviewTab_Teamarea;
                    DetailsAttribute teamarea = new DetailsAttribute("teamArea", "teamArea",
                                                                     label)
                                                    {
                                                        WidgetType = presentation.PartId, 
                                                        PresentationId = presentation.PresentationId
                                                    };
                    // Properties are applied before IsAttributeNeeded is set, so no property can
                    // turn that flag back on.
                    AssignProperties(teamarea, presentation);
                    teamarea.IsAttributeNeeded = false;
                    detailsattributelist.Add(teamarea);
                    var projectareaattribute = new DetailsAttribute("projectArea", "projectArea",
                                                                    WorkItemUIResources.Editor_OverviewTab_Projectarea)
                                                   {
                                                       WidgetType = presentation.PartId, 
                                                       PresentationId = presentation.PresentationId
                                                   };
                    AssignProperties(projectareaattribute, presentation);
                    projectareaattribute.IsAttributeNeeded = false;
                    detailsattributelist.Add(projectareaattribute);
                    break;
                // Quick information uses PartId as both id and type. Its label is switched off
                // after the properties, so a labelVisible property cannot show it.
                case "com.ibm.team.workitem.presentation.quickinformation":
                    string qilabel = presentation.AttributeLabel;
                    var quickinformation = new DetailsAttribute(presentation.PartId, presentation.PartId, qilabel)
                                               {
                                                   WidgetType = presentation.PartId,
                                                   PresentationId = presentation.PresentationId
                                               };
                    AssignProperties(quickinformation, presentation);
                    quickinformation.IsAttributeNeeded = false;
                    quickinformation.IsLabelNeeded = false;
                    
                    detailsattributelist.Add(quickinformation);
                    break;
                // Any other non-ignored PartId becomes one entry whose id and type are the PartId,
                // with the presentation's label, possibly null, and its properties.
                default:
                    var unknown = presentation.AttributeLabel;
                    var newattribute = new DetailsAttribute(presentation.PartId,
                                                            presentation.PartId, unknown)
                                           {
                                               WidgetType = presentation.PartId, 
                                               PresentationId = presentation.PresentationId, 
                                               IsAttributeNeeded = false
                                           };
                    AssignProperties(newattribute, presentation);
                    newattribute.IsAttributeNeeded = false;
                    detailsattributelist.Add(newattribute);
                    break;
            }
            return detailsattributelist;
        }


        /// <summary>this method helps us to retrieve the signle or combined timeline data in a list of UIItemDTO </summary>
        private void FetchWorkItemTimeLinesInformation(ProjectAreaWorkingCopy projectArea)
        {
            // Verbose trace entry and exit markers bracket the start of the asynchronous fetch,
            // not its completion.
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorPresentation: Entering FetchWorkItemTimeLinesInformation");

            // The progress viewer is bound to the dispatcher of the calling thread, so the status
            // bar update is tied to whichever thread starts the fetch.
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.WorkItem_FETCHING_WORKITEMS);
            OperationRunner<ProjectAreaWorkingCopy, UIItemDTO[]> runner = new OperationRunner<ProjectAreaWorkingCopy, UIItemDTO[]>(progressViewer);
            // Non-blocking means Run returns without waiting. The result reaches the cache only
            // through FetchWorkItemTimeLinesCompleted.
            runner.IsBlocking = false;
            // The runner gets the project area as input, FetchWorkItemTimeLinesOperation as the
            // work and FetchWorkItemTimeLinesCompleted as the callback that receives the result,
            // cancellation flag and error.
            runner.Run(FetchWorkItemTimeLinesOperation, projectArea, FetchWorkItemTimeLinesCompleted);

            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorPresentation: Exiting FetchWorkItemTimeLinesInformation");
        }

        /// <summary>This method fetches the data for one level from the data source</summary>
        private UIItemDTO[] FetchWorkItemTimeLinesOperation(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
           // The work delegate simply returns the server's timeline array; filtering and caching
           // happen in the completion callback.
           return WorkItemClient.DefaultInstance.GetWorkItemTimeLines(projectArea, monitor);          
        }

        /// <summary>This method is the complete of the parallel service call</summary>
        private void FetchWorkItemTimeLinesCompleted(ProjectAreaWorkingCopy projectArea, UIItemDTO[] result, bool isCancelled, Exception error)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorPresentation: Entering FetchWorkItemTimeLinesCompleted");
            // On cancellation nothing is stored, so the next FetchWorkItemTimeLinesInformation
            // call starts a fresh fetch.
            if (isCancelled)
            {
                return;
            }
            // An error is only traced, and the cache stays without an entry for the project area.
            if (null != error)
            {
                RTCTrace.Msg(TraceLevel.Error, error.Message);
            }
            else
            {
                List<UIItemDTO> HeaderTimeLineList = new List<UIItemDTO>();
                // With no error, result must be non-null for this loop. Items with a null ItemId
                // are dropped. Example: three DTOs, one without ItemId, store a list of two.
                foreach (UIItemDTO uiDto in result)
                {
                    if (uiDto.ItemId != null)
                        HeaderTimeLineList.Add(uiDto);
                }
                // Any entry stored meanwhile, for example by an overlapping fetch, is replaced by
                // this result.
                if (projectAreaToTimeLinesMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    projectAreaToTimeLinesMap.Remove(projectArea.DTO.ItemId);
                }
                projectAreaToTimeLinesMap.Add(projectArea.DTO.ItemId, HeaderTimeLineList);
            }
            RTCTrace.Msg(TraceLevel.Verbose, "WorkItemEditorPresentation: Exiting FetchWorkItemTimeLinesCompleted");
        }

        #endregion

        #region Retrieval Method

        /// <summary> Assigns each property to attribute </summary>
        private void AssignProperties(DetailsAttribute attribute, PresentationDTO presentation)
        {
            // Applies the same property keys with the same parsing rules as the switch in
            // GetAttributeWithProperties. A change to one switch needs the same change in the
            // other to keep both kinds of presentation consistent.
            if (presentation.Properties != null)
                foreach (Property property in presentation.Properties)
                {
                    switch (property.Key)
                    {
                        case "readonly":
                            // Case-insensitive "True" gives true; any other value gives false.
                            attribute.IsReadOnly = property.Value.Equals(bool.TrueString,
                                                                         StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "hideIfCreation":
                            attribute.HideIfCreation = property.Value.Equals(bool.TrueString,
                                                                             StringComparison.
                                                                                 InvariantCultureIgnoreCase);
                            break;
                        case "hideIfEmpty":
                            attribute.HideIfEmpty = property.Value.Equals(bool.TrueString,
                                                                          StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "allowAnyValue":
                            attribute.AllowAnyValue = property.Value.Equals(bool.TrueString,
                                                                            StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "hideIfInState":
                            attribute.HideIfInState = property.Value;
                            break;
                        case "visible":
                            // Visible unless the value is "false" ignoring case, the same inverted
                            // rule used for attribute presentations.
                            attribute.DisplayVisibility = !property.Value.Equals(bool.FalseString, StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "labelVisible":
                            attribute.IsLabelNeeded = property.Value.Equals(bool.TrueString,
                                                                            StringComparison.InvariantCultureIgnoreCase);
                            break;
                        case "text":
                            attribute.StaticTextProperty = property.Value;
                            break;
                        case "quickinformationConfiguration":
                            // Overrides the widget type set from PartId and hides the label. A
                            // later labelVisible property in the array can still switch the label
                            // back on.
                            attribute.WidgetType = property.Value;
                            attribute.IsLabelNeeded = false;
                            break;
                        case "itemType":
                            attribute.ItemType = property.Value;
                            break;
                    }
                    // All properties, including the recognised ones, are copied into the property
                    // map.
                    attribute.AddToPropertyMap(property.Key, property.Value);
                }
        }

        /// <summary> Checks if the presentation is an ignored type  </summary>
        private bool isIgnoredPresentationType(PresentationDTO presentation)
        {
            // A presentation without a PartId cannot be classified, so it is treated as ignored.
            if (presentation.PartId == null)
                return true;
            // Separator and timesheet-entry parts are ignored. Every other PartId is turned into
            // section entries by GetAttributeForNonAttributePresentation.
            switch (presentation.PartId)
            {
                case "com.ibm.team.workitem.kind.separator":
                    return true;
                case "com.ibm.team.tpt.kind.internal.timesheetEntries":
                    return true;
            }
            return false;
        }

        /// <summary> Function to fetch the editor presentation , called when we are opening 
        /// workitem editor and the first time we open,
        /// we fetch the details of the editor presentation from server
        /// and keep it for later use in case we open another editor of that
        /// same workitem type </summary>
        public void FetchEditorPresentationDetailsFromServer(WorkItemWrapper wrapper, bool isReFetchTrue, IProgressMonitor monitor)
        {
            // Ten work units are reserved. Progress is 1 after the cache check, 2 for the server
            // sub-monitor, 2 after the call and 1 per page with a layout. Example: three such
            // pages report 8.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItem_FETCHING_WORKITEMS, 10);
            EditorPresentationDTO editorPresentationDTO;
            // The repository is looked up from the wrapper's URL. If it is null or not logged in,
            // nothing is fetched or stored and the method ends through the finally block.
            ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
            try
            {
                List<EditorTabPresentationAttribute> allTabPageList = new List<EditorTabPresentationAttribute>();
                //lookup in hash to see if data available for this workitem type
                if (workItemPresentationMap.ContainsKey(wrapper.RepositoryURL))
                {
                    Dictionary<string, List<EditorTabPresentationAttribute>> tempMap = workItemPresentationMap[wrapper.RepositoryURL];
                    if (tempMap.ContainsKey(wrapper.WorkItemItemID))
                    {
                        if (isReFetchTrue)
                        {
                            tempMap.Remove(wrapper.WorkItemItemID);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                // One unit is reported once the cache check has passed and a server fetch may
                // follow.
                monitor.Worked(1);
                if ((null != repo) && (repo.State == TeamRepositoryState.STATE_LOGGED_IN))
                {//MODEL CALL 1:
                    IWorkItemClient workItemClient = WorkItemClient.DefaultInstance;
                    // The server returns the whole editor layout for this work item, with pages,
                    // sections and presentations, which the loop below flattens into tab, section
                    // and attribute objects.
                    editorPresentationDTO = workItemClient.GetEditorPresentation(wrapper.WorkItemItemID, repo,  new SubProgressMonitor(monitor, 2));
                    monitor.Worked(2);
                    // A null DTO or Pages array stores nothing, so the next call tries the server
                    // again.
                    if (null != editorPresentationDTO && null != editorPresentationDTO.Pages)
                    {
                        foreach (PagePresentationDTO pagePresentation in editorPresentationDTO.Pages)
                        {
                            //ignore the pages without the layout
                            if (!string.IsNullOrEmpty(pagePresentation.Layout))
                            {
                                // The page title comes from the first property keyed "title" (an
                                // exact, case-sensitive match), or else from Layout. Example:
                                // Layout "overview" with no title property gives the title
                                // "overview".
                                string title = string.Empty;
                                if (pagePresentation.Properties != null && pagePresentation.Properties.Length > 0)
                                {
                                    foreach (Property property in pagePresentation.Properties)
                                    {
                                        if (property.Key.Equals("title"))
                                        {
                                            title = property.Value;
                                            break;
                                        }
                                    }
                                }
                                if (string.IsNullOrEmpty(title))
                                {
                                    title = pagePresentation.Layout;
                                }
                                EditorTabPresentationAttribute tempTabPresentationAttribute = new EditorTabPresentationAttribute(pagePresentation.Layout, title);
                                // The header page is handled separately. It goes into
                                // workItemEditorTabFieldsDisplayMap and never into allTabPageList,
                                // which holds only the other pages.
                                if (pagePresentation.Layout.Equals("internalHeader"))
                                {
                                    if (pagePresentation.Sections != null)
                                    {
                                        foreach (SectionPresentationDTO sectionPresentation in pagePresentation.Sections)
                                        {
                                            // Section titles follow the same rule as page titles,
                                            // falling back to the section's Slot.
                                            string sectiontitle = string.Empty;
                                            if (sectionPresentation.Properties != null && sectionPresentation.Properties.Length > 0)
                                            {
                                                foreach (Property property in sectionPresentation.Properties)
                                                {
                                                    if (property.Key.Equals("title"))
                                                    {
                                                        sectiontitle = property.Value;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (string.IsNullOrEmpty(sectiontitle))
                                            {
                                                sectiontitle = sectionPresentation.Slot;
                                            }
                                            EditorSectionPresentationAttribute tempSectionPresentationAttribute = new EditorSectionPresentationAttribute(sectionPresentation.Slot, sectiontitle);
                                            if (sectionPresentation.Presentations != null)
                                            {
                                                foreach (PresentationDTO presentation in sectionPresentation.Presentations)
                                                {
                                                    // A presentation with an AttributeId describes a
                                                    // work item attribute and is built with
                                                    // GetAttributeWithProperties. Otherwise it is a part
                                                    // such as team area or quick information.
                                                    if (presentation.AttributeId != null)
                                                    {
                                                        //retrieve each attribute with all its properties
                                                        DetailsAttribute detailsattribute = GetAttributeWithProperties(presentation,
                                                                                                false, true);
                                                        if (detailsattribute != null)
                                                            tempSectionPresentationAttribute.AddSectionAttribute(detailsattribute);
                                                    }
                                                    else
                                                    {
                                                        // for the non attribute presentation directly get all its properties
                                                        List<DetailsAttribute> detailsAttributelist = GetAttributeForNonAttributePresentation(presentation);
                                                        // The non-attribute helper returns null for ignored
                                                        // types and can return two entries for a team area,
                                                        // so each returned entry is added to the section.
                                                        if (detailsAttributelist != null && detailsAttributelist.Count > 0)
                                                            foreach (DetailsAttribute detail in detailsAttributelist)
                                                                tempSectionPresentationAttribute.AddSectionAttribute(detail);
                                                    }
                                                }
                                            }
                                            // Sections are added even when empty; only the page as
                                            // a whole is checked for having sections.
                                            tempTabPresentationAttribute.AddSection(tempSectionPresentationAttribute);
                                        }
                                        // A header page is stored only when it produced at least
                                        // one section. Otherwise any earlier header entry for the
                                        // item stays as it was.
                                        if (tempTabPresentationAttribute.SectionPresentationList != null &&
                                            tempTabPresentationAttribute.SectionPresentationList.Count > 0)
                                        {
                                            // When the repository has no inner map yet, one is
                                            // created holding only this work item's header page.
                                            if (!workItemEditorTabFieldsDisplayMap.ContainsKey(
                                                    wrapper.RepositoryURL))
                                            {
                                                Dictionary<string, EditorTabPresentationAttribute> temp = new
                                                    Dictionary
                                                        <string, EditorTabPresentationAttribute>
                                                    {
                                                        {wrapper.WorkItemItemID, tempTabPresentationAttribute}
                                                    };
                                                workItemEditorTabFieldsDisplayMap.Add(wrapper.RepositoryURL, temp);
                                            }
                                            else
                                            {
                                                Dictionary<string, EditorTabPresentationAttribute> tempMap =
                                                    workItemEditorTabFieldsDisplayMap[wrapper.RepositoryURL];
                                                // An existing header entry for the item is replaced,
                                                // so the latest fetch wins.
                                                if (tempMap.ContainsKey(wrapper.WorkItemItemID))
                                                {
                                                    tempMap.Remove(wrapper.WorkItemItemID);
                                                    tempMap.Add(wrapper.WorkItemItemID, tempTabPresentationAttribute);
                                                }
                                                else
                                                {
                                                    tempMap.Add(wrapper.WorkItemItemID, tempTabPresentationAttribute);
                                                }
                                                // The same inner dictionary object is removed and
                                                // added back under the same key, leaving the outer
                                                // map holding the updated dictionary.
                                                workItemEditorTabFieldsDisplayMap.Remove(wrapper.RepositoryURL);
                                                workItemEditorTabFieldsDisplayMap.Add(wrapper.RepositoryURL, tempMap);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-header pages with sections are built the same way as the
                                    // header page but collected in allTabPageList, in server page
                                    // order.
                                    if (pagePresentation.Sections != null)
                                    {
                                        foreach (SectionPresentationDTO sectionPresentation in pagePresentation.Sections)
                                        {
                                            string sectiontitle = string.Empty;
                                            if (sectionPresentation.Properties != null && sectionPresentation.Properties.Length > 0)
                                            {
                                                foreach (Property property in sectionPresentation.Properties)
                                                {
                                                    if (property.Key.Equals("title"))
                                                    {
                                                        sectiontitle = property.Value;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (string.IsNullOrEmpty(sectiontitle))
                                            {
                                                sectiontitle = sectionPresentation.Slot;
                                            }
                                            EditorSectionPresentationAttribute tempSectionPresentationAttribute = new EditorSectionPresentationAttribute(sectionPresentation.Slot, sectiontitle);

                                            if (sectionPresentation.Presentations != null)
                                            {
                                                foreach (PresentationDTO presentation in sectionPresentation.Presentations)
                                                {
                                                    // Attribute presentations use the same builder as
                                                    // the header path, with the creation flag false and
                                                    // IsAttributeNeeded true.
                                                    if (presentation.AttributeId != null)
                                                    {
                                                        //retrieve each attribute with all its properties
                                                        DetailsAttribute detailsattribute = GetAttributeWithProperties(presentation, false, true);
                                                        if (detailsattribute != null)
                                                            tempSectionPresentationAttribute.AddSectionAttribute(detailsattribute);
                                                    }
                                                    else
                                                    {
                                                        //else block for eg::quickinformations and company logo.For these
                                                        //we directlygetetting the Properites fr the presentation and manipulating it at the UI level
                                                        List<DetailsAttribute> detailsAttributelist = GetAttributeForNonAttributePresentation(presentation);
                                                        if (detailsAttributelist != null && detailsAttributelist.Count > 0)
                                                            foreach (DetailsAttribute detail in detailsAttributelist)
                                                                tempSectionPresentationAttribute.AddSectionAttribute(detail);
                                                    }
                                                }
                                            }
                                            tempTabPresentationAttribute.AddSection(tempSectionPresentationAttribute);
                                        }
                                        // A page with no sections is dropped, so the cached list
                                        // can have fewer tabs than the server sent pages.
                                        if (tempTabPresentationAttribute.SectionPresentationList != null && tempTabPresentationAttribute.SectionPresentationList.Count > 0)
                                            allTabPageList.Add(tempTabPresentationAttribute);
                                    }
                                }
                                // One progress unit per page that had a layout, whichever branch
                                // handled it.
                                monitor.Worked(1);
                            }
                        }
                        // The final store holds LockObject, matching
                        // GetEditorTabsPresentationFields. The list is stored even when empty,
                        // which marks the item as fetched so later non-refetch calls return early.
                        lock (LockObject)
                        {
                            if (!workItemPresentationMap.ContainsKey(wrapper.RepositoryURL))
                            {
                                Dictionary<string, List<EditorTabPresentationAttribute>> temp = new Dictionary<string, List<EditorTabPresentationAttribute>> { { wrapper.WorkItemItemID, allTabPageList } };
                                workItemPresentationMap.Add(wrapper.RepositoryURL, temp);
                            }
                            else
                            {
                                Dictionary<string, List<EditorTabPresentationAttribute>> tempMap = workItemPresentationMap[wrapper.RepositoryURL];
                                // An entry may already exist if another call stored one after the
                                // cache check at the start. It is replaced with this fetch's list.
                                if (tempMap.ContainsKey(wrapper.WorkItemItemID))
                                {
                                    tempMap.Remove(wrapper.WorkItemItemID);
                                    tempMap.Add(wrapper.WorkItemItemID, allTabPageList);
                                }
                                else
                                {
                                    tempMap.Add(wrapper.WorkItemItemID, allTabPageList);
                                }
                                workItemPresentationMap.Remove(wrapper.RepositoryURL);
                                workItemPresentationMap.Add(wrapper.RepositoryURL, tempMap);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Done runs on every exit, including the early cache return, the not-logged-in
                // case and exceptions from the server call.
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Same flow as the work item overload, but the presentation is requested by project area
        /// and work item type. Results are cached by project area ItemId and type id, and header
        /// pages go to projectAreaToEditorTabFieldsDisplayMap.
        /// </summary>
        public void FetchEditorPresentationDetailsFromServer(ProjectAreaWorkingCopy projectArea, string typeId, bool isReFetchTrue, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItem_FETCHING_WORKITEMS, 10);
            EditorPresentationDTO editorPresentationDTO;
            // The repository comes from the project area's parent connection, so projectArea and
            // its Parent must be non-null.
            ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(projectArea.Parent.ConnectionInfo.RepositoryURI);
            try
            {
                List<EditorTabPresentationAttribute> allTabPageList = new List<EditorTabPresentationAttribute>();
                //lookup in hash to see if data available for this workitem type
                if (projectAreaToOverviewPresentationMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    Dictionary<string, List<EditorTabPresentationAttribute>> tempMap = projectAreaToOverviewPresentationMap[projectArea.DTO.ItemId];
                    // With the type already cached and no refetch, the method returns early. On
                    // refetch only this type's list is removed, and other types of the project
                    // area stay cached.
                    if (tempMap.ContainsKey(typeId))
                    {
                        if (isReFetchTrue)
                        {
                            tempMap.Remove(typeId);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                monitor.Worked(1);
                if ((null != repo) && (repo.State == TeamRepositoryState.STATE_LOGGED_IN))
                {//MODEL CALL 1:

                    IWorkItemClient workItemClient = WorkItemClient.DefaultInstance;
                    // Asks the server for the layout of a work item type in this project area
                    // rather than for a specific work item.
                    editorPresentationDTO = workItemClient.GetEditorPresentation(projectArea, typeId, new SubProgressMonitor(monitor, 2));
                    monitor.Worked(2);
                    if (null != editorPresentationDTO && null != editorPresentationDTO.Pages)
                    {
                        foreach (PagePresentationDTO pagePresentation in editorPresentationDTO.Pages)
                        {
                            //ignore the pages without the layout
                            if (!string.IsNullOrEmpty(pagePresentation.Layout))
                            {
                                string title = string.Empty;
                                if (pagePresentation.Properties != null && pagePresentation.Properties.Length > 0)
                                {
                                    foreach (Property property in pagePresentation.Properties)
                                    {
                                        if (property.Key.Equals("title"))
                                        {
                                            title = property.Value;
                                            break;
                                        }
                                    }
                                }
                                if (string.IsNullOrEmpty(title))
                                {
                                    title = pagePresentation.Layout;
                                }
                                EditorTabPresentationAttribute tempTabPresentationAttribute = new EditorTabPresentationAttribute(pagePresentation.Layout, title);
                                // The "internalHeader" page is again kept apart from the tab list,
                                // here keyed by type id inside
                                // projectAreaToEditorTabFieldsDisplayMap.
                                if (pagePresentation.Layout.Equals("internalHeader"))
                                {
                                    if (pagePresentation.Sections != null)
                                    {
                                        foreach (SectionPresentationDTO sectionPresentation in pagePresentation.Sections)
                                        {
                                            string sectiontitle = string.Empty;
                                            if (sectionPresentation.Properties != null && sectionPresentation.Properties.Length > 0)
                                            {
                                                foreach (Property property in sectionPresentation.Properties)
                                                {
                                                    if (property.Key.Equals("title"))
                                                    {
                                                        sectiontitle = property.Value;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (string.IsNullOrEmpty(sectiontitle))
                                            {
                                                sectiontitle = sectionPresentation.Slot;
                                            }
                                            EditorSectionPresentationAttribute tempSectionPresentationAttribute = new EditorSectionPresentationAttribute(sectionPresentation.Slot, sectiontitle);
                                            if (sectionPresentation.Presentations != null)
                                            {
                                                foreach (PresentationDTO presentation in sectionPresentation.Presentations)
                                                {
                                                    if (presentation.AttributeId != null)
                                                    {
                                                        //retrieve each attribute with all its properties
                                                        DetailsAttribute detailsattribute = GetAttributeWithProperties(presentation,
                                                                                                false, true);
                                                        if (detailsattribute != null)
                                                            tempSectionPresentationAttribute.AddSectionAttribute(detailsattribute);
                                                    }
                                                    else
                                                    {
                                                        // for the non attribute presentation directly get all its properties
                                                        List<DetailsAttribute> detailsAttributelist = GetAttributeForNonAttributePresentation(presentation);
                                                        if (detailsAttributelist != null && detailsAttributelist.Count > 0)
                                                            foreach (DetailsAttribute detail in detailsAttributelist)
                                                                tempSectionPresentationAttribute.AddSectionAttribute(detail);
                                                    }
                                                }
                                            }
                                            tempTabPresentationAttribute.AddSection(tempSectionPresentationAttribute);
                                        }
                                        // The header page is stored only if it produced sections.
                                        // A replaced entry follows the same remove-then-add
                                        // pattern as the work item overload.
                                        if (tempTabPresentationAttribute.SectionPresentationList != null &&
                                            tempTabPresentationAttribute.SectionPresentationList.Count > 0)
                                        {
                                            if (!projectAreaToEditorTabFieldsDisplayMap.ContainsKey(
                                                    projectArea.DTO.ItemId))
                                            {
                                                Dictionary<string, EditorTabPresentationAttribute> temp = new
                                                    Dictionary
                                                        <string, EditorTabPresentationAttribute>
                                                    {
                                                        {typeId, tempTabPresentationAttribute}
                                                    };
                                                projectAreaToEditorTabFieldsDisplayMap.Add(projectArea.DTO.ItemId, temp);
                                            }
                                            else
                                            {
                                                Dictionary<string, EditorTabPresentationAttribute> tempMap =
                                                    projectAreaToEditorTabFieldsDisplayMap[projectArea.DTO.ItemId];
                                                // The type's header entry is overwritten, so the
                                                // newest fetch wins.
                                                if (tempMap.ContainsKey(typeId))
                                                {
                                                    tempMap.Remove(typeId);
                                                    tempMap.Add(typeId, tempTabPresentationAttribute);
                                                }
                                                else
                                                {
                                                    tempMap.Add(typeId, tempTabPresentationAttribute);
                                                }
                                                projectAreaToEditorTabFieldsDisplayMap.Remove(projectArea.DTO.ItemId);
                                                projectAreaToEditorTabFieldsDisplayMap.Add(projectArea.DTO.ItemId, tempMap);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (pagePresentation.Sections != null)
                                    {
                                        foreach (SectionPresentationDTO sectionPresentation in pagePresentation.Sections)
                                        {
                                            string sectiontitle = string.Empty;
                                            if (sectionPresentation.Properties != null && sectionPresentation.Properties.Length > 0)
                                            {
                                                foreach (Property property in sectionPresentation.Properties)
                                                {
                                                    if (property.Key.Equals("title"))
                                                    {
                                                        sectiontitle = property.Value;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (string.IsNullOrEmpty(sectiontitle))
                                            {
                                                sectiontitle = sectionPresentation.Slot;
                                            }
                                            EditorSectionPresentationAttribute tempSectionPresentationAttribute = new EditorSectionPresentationAttribute(sectionPresentation.Slot, sectiontitle);

                                            if (sectionPresentation.Presentations != null)
                                            {
                                                foreach (PresentationDTO presentation in sectionPresentation.Presentations)
                                                {
                                                    if (presentation.AttributeId != null)
                                                    {
                                                        //retrieve each attribute with all its properties
                                                        DetailsAttribute detailsattribute = GetAttributeWithProperties(presentation, false, true);
                                                        if (detailsattribute != null)
                                                            tempSectionPresentationAttribute.AddSectionAttribute(detailsattribute);
                                                    }
                                                    else
                                                    {
                                                        //else block for eg::quickinformations and company logo.For these
                                                        //we directlygetetting the Properites fr the presentation and manipulating it at the UI level
                                                        List<DetailsAttribute> detailsAttributelist = GetAttributeForNonAttributePresentation(presentation);
                                                        if (detailsAttributelist != null && detailsAttributelist.Count > 0)
                                                            foreach (DetailsAttribute detail in detailsAttributelist)
                                                                tempSectionPresentationAttribute.AddSectionAttribute(detail);
                                                    }
                                                }
                                            }
                                            tempTabPresentationAttribute.AddSection(tempSectionPresentationAttribute);
                                        }
                                        // Non-header pages without sections are left out of the
                                        // type's tab list.
                                        if (tempTabPresentationAttribute.SectionPresentationList != null && tempTabPresentationAttribute.SectionPresentationList.Count > 0)
                                            allTabPageList.Add(tempTabPresentationAttribute);
                                    }
                                }
                                monitor.Worked(1);
                            }
                        }
                        // Storing happens under LockObject, as does
                        // GetEditorTabsPresentationFields(ProjectAreaWorkingCopy, string). An
                        // empty list still marks the type as fetched.
                        lock (LockObject)
                        {
                            if (!projectAreaToOverviewPresentationMap.ContainsKey(projectArea.DTO.ItemId))
                            {
                                Dictionary<string, List<EditorTabPresentationAttribute>> temp = new Dictionary<string, List<EditorTabPresentationAttribute>> { { typeId, allTabPageList } };
                                projectAreaToOverviewPresentationMap.Add(projectArea.DTO.ItemId, temp);
                            }
                            else
                            {
                                Dictionary<string, List<EditorTabPresentationAttribute>> tempMap = projectAreaToOverviewPresentationMap[projectArea.DTO.ItemId];
                                // An entry stored by an overlapping call after the initial cache
                                // check is replaced by this result.
                                if (tempMap.ContainsKey(typeId))
                                {
                                    tempMap.Remove(typeId);
                                    tempMap.Add(typeId, allTabPageList);
                                }
                                else
                                {
                                    tempMap.Add(typeId, allTabPageList);
                                }
                                projectAreaToOverviewPresentationMap.Remove(projectArea.DTO.ItemId);
                                projectAreaToOverviewPresentationMap.Add(projectArea.DTO.ItemId, tempMap);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Closes the monitor on every path, including the early return for a cached type.
                ProgressMonitorUtil.Done(monitor);
            }
        }


        /// <summary>Function to Retrieve the QuickInfoHover text for the Quick Info attribute .This function is
        /// called for a given projectarea id and qi change id.For each entry wewill be having one QuickInfoDTO
        /// returned with a value named hovertext. Ths hovertext is actually the json we receive from server.
        /// The value is then used for the decoded and amanipulated to get the value to be shown in thehover UI</summary>
        public QuickInformationDTO[] RetrieveQuickInfoPresentationDetailsFromServer(ProjectAreaWorkingCopy projectArea,string changeId,
                                                                   bool isReFetchTrue, IProgressMonitor monitor)
        {
            // Ten work units are reserved, with the same accounting as the presentation fetches
            // minus the per-page units.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItem_FETCHING_WORKITEMS, 10);
            ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(projectArea.Parent.ConnectionInfo.RepositoryURI);
            try
            {
                //lookup in hash to see if data available for this workitem type
                if (projectAreaToQuickInfoPresentationMap.ContainsKey(projectArea.DTO.ItemId))
                {
                  // Quick information is cached per project area ItemId, then per change id, and
                  // each entry holds the server's DTO array.
                  Dictionary<string,QuickInformationDTO[]> tempMap = projectAreaToQuickInfoPresentationMap[projectArea.DTO.ItemId];
                    if (tempMap.ContainsKey(changeId))
                    {
                        if (isReFetchTrue)
                        {
                            tempMap.Remove(changeId);
                        }
                        else
                        {
                            // Without a refetch, the cached array is returned directly, without a
                            // server call.
                            return tempMap[changeId];
                        }
                    }
                }
                monitor.Worked(1);
                // If the repository is missing or not logged in, the method falls through to the
                // final return of null.
                if ((null != repo) && (repo.State == TeamRepositoryState.STATE_LOGGED_IN))
                {//MODEL CALL 1:
                    IWorkItemClient workItemClient = WorkItemClient.DefaultInstance;
                  // One server call fetches the quick information for this change id in the
                  // project area.
                  QuickInformationDTO[] QuickInfoPresentationDTO = workItemClient.GetQuickInformationPresentation(changeId,projectArea, new SubProgressMonitor(monitor, 2));
                    monitor.Worked(2);
                    // A null response is not cached, so a later call asks the server again and
                    // this call returns null.
                    if (null != QuickInfoPresentationDTO)
                    {
                        lock (LockObject)
                        {
                            if (!projectAreaToQuickInfoPresentationMap.ContainsKey(projectArea.DTO.ItemId))
                            {
                                Dictionary<string,QuickInformationDTO[]> temp = new Dictionary<string, QuickInformationDTO[]> { { changeId, QuickInfoPresentationDTO } };
                                projectAreaToQuickInfoPresentationMap.Add(projectArea.DTO.ItemId, temp);
                            }
                            else
                            {
                                Dictionary<string, QuickInformationDTO[]> tempMap = projectAreaToQuickInfoPresentationMap[projectArea.DTO.ItemId];
                                // An entry for the change id may have been stored by another call
                                // meanwhile; it is replaced with this result.
                                if (tempMap.ContainsKey(changeId))
                                {
                                    tempMap.Remove(changeId);
                                    tempMap.Add(changeId, QuickInfoPresentationDTO);
                                }
                                else
                                {
                                    tempMap.Add(changeId, QuickInfoPresentationDTO);
                                }
                                projectAreaToQuickInfoPresentationMap.Remove(projectArea.DTO.ItemId);
                                projectAreaToQuickInfoPresentationMap.Add(projectArea.DTO.ItemId, tempMap);
                            }
                        }
                        // Returns the array just fetched, which is the same object now held in the
                        // cache.
                        return QuickInfoPresentationDTO;
                    }
                }
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
            return null;
        }


        /// <summary>Function to Retrieve the Null Value for a given projectarea id and Attribute. 
        /// For each entry wewill be having one AttributeDTO returned with aNull Value</summary>
        public void RetrieveNullValueDetailsFromServer(ProjectAreaWorkingCopy projectArea,bool isReFetchTrue, IProgressMonitor monitor)
        {
            // Ten work units are reserved, and progress is reported after the cache check and
            // after the attribute request.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItem_FETCHING_WORKITEMS, 10);
            ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(projectArea.Parent.ConnectionInfo.RepositoryURI);
            try
            {
                //lookup in hash to see if data available for this workitem type
                if (projectAreaToAttributeNullvalueMap.ContainsKey(projectArea.DTO.ItemId))
                {
                    // On refetch the project area's whole attribute map is removed before the
                    // request. Without a refetch an existing map ends the method at once.
                    if (isReFetchTrue)
                    {
                        projectAreaToAttributeNullvalueMap.Remove(projectArea.DTO.ItemId);
                    }
                    else
                    {
                        return;
                    }
                }
                monitor.Worked(1);
                if ((null != repo) && (repo.State == TeamRepositoryState.STATE_LOGGED_IN))
                {//MODEL CALL 1:
                    IWorkItemClient workItemClient = WorkItemClient.DefaultInstance;
                    // Fetches the project area's attributes. Each returned AttributeDTO is stored
                    // under its Id so that GetAttributeNullValue can read its NullValue.
                    AttributeDTO[] nullValueDTO = workItemClient.GetAttributeTree(projectArea, null, new SubProgressMonitor(monitor, 2));
                    monitor.Worked(2);
                    if (null != nullValueDTO)
                    {
                        
                        // The dictionary is built and stored under LockObject, the lock
                        // GetAttributeNullValue takes for its read.
                        lock (LockObject)
                        {
                            Dictionary<string, AttributeDTO> temp = new Dictionary<string, AttributeDTO>();
                            if (nullValueDTO != null)
                            {
                                foreach (AttributeDTO attributeDTO in nullValueDTO)
                                {
                                    // Dictionary.Add throws ArgumentException if two attributes
                                    // share an Id. In that case nothing is stored for the project
                                    // area, and the exception leaves through the finally block.
                                    temp.Add(attributeDTO.Id, attributeDTO);
                                }
                            }
                            // An entry stored by another call since the initial check is replaced
                            // by this result.
                            if (!projectAreaToAttributeNullvalueMap.ContainsKey(projectArea.DTO.ItemId))
                            {
                                
                                projectAreaToAttributeNullvalueMap.Add(projectArea.DTO.ItemId, temp);
                            }
                            else
                            {
                                projectAreaToAttributeNullvalueMap.Remove(projectArea.DTO.ItemId);
                                projectAreaToAttributeNullvalueMap.Add(projectArea.DTO.ItemId, temp);
                            }
                        }
                        // Returns once the map is stored. A null response stores nothing, and the
                        // method ends through the finally block.
                        return;
                    }
                }
            }
            finally
            {
                // Done is called on every exit path, matching the BeginWork call at the start.
                ProgressMonitorUtil.Done(monitor);

            }
        }
        #endregion
        #endregion

    }
}
