using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.RTC.NET.diagnostic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Xml;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.process.@internal.common.rest;
namespace com.ibm.team.scm.workitem.util
{
    /// <summary>
    /// utility class
    /// </summary>
    public class ScmWorkItemUtil
    {
        /// <summary>
        /// gets the change set data list 
        /// </summary>
        /// <param name="wrapperList">wrapper list</param>
        /// <returns>change data list</returns>
        public static List<ChangeSetData> GetChangeSetDataList(List<PcWorkItemWrapper> wrapperList)
        {
            // Each wrapper yields exactly one change set entry carrying only its own work item, so
            // the result has the same count and order as the input; a null list throws.
            List<ChangeSetData> changeDataList = new List<ChangeSetData>(wrapperList.Count);
            foreach (PcWorkItemWrapper wrapper in wrapperList)
            {
                // The target workspace is read through the property spelled TargetWorksapceItemID
                // on the wrapper.
                changeDataList.Add(new ChangeSetData(wrapper.RepositoryURL, wrapper.WorkspaceItemID, wrapper.TargetWorksapceItemID, wrapper.ChangeSetWrapper.ChangeSetId, new WorkItemSyncDTO[] { wrapper.WorkItemSyncDTO }));
            }
            return changeDataList;
        }
        /// <summary>
        /// gets the work item data list
        /// </summary>
        /// <param name="wrapperList">wrapper list</param>
        /// <returns>work item data list</returns>
        public static List<WorkItemData> GetWorkItemDataList(List<PcWorkItemWrapper> wrapperList)
        {
            // One entry per wrapper in input order, pairing the wrapper's repository with its work
            // item; duplicates are kept.
            List<WorkItemData> workItemDataList = new List<WorkItemData>(wrapperList.Count);
            foreach (PcWorkItemWrapper wrapper in wrapperList)
            {
                workItemDataList.Add(new WorkItemData(wrapper.RepositoryURL, wrapper.WorkItemSyncDTO));
            }
            return workItemDataList;
        }
        /// <summary>
        /// gets the owner project area
        /// </summary>
        /// <param name="repositoryUrl">repositoryUrl</param>
        /// <param name="targetWorkspaceItemId">targetWorkspaceItemId</param>
        /// <param name="monitor">monitor</param>
        /// <returns>project area wrapper</returns>
        public static ProjectAreaWorkingCopy GetOwnerProjectArea(string repositoryUrl, string targetWorkspaceItemId, IProgressMonitor monitor)
        {
            // Total work is 15 units: 4 for the workspace lookup and 5 for each of the two project
            // area lookups, so the ticks add up only when the fallback lookup runs.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.OperationIsInProgress, 15);
            try
            {
                // The parameter object filled in below is not passed to the lookup call that
                // follows.
                com.ibm.team.filesystem.client.rest.parameters.ParmsGetWorkspace parm = new com.ibm.team.filesystem.client.rest.parameters.ParmsGetWorkspace();
                parm.includeFlowTargets = true;  // we need this to get the Owner, even if the code is throwing error in the server
                parm.workspace = new com.ibm.team.filesystem.client.rest.parameters.ParmsWorkspace();
                parm.workspace.repositoryUrl = repositoryUrl;
                parm.workspace.workspaceItemId = targetWorkspaceItemId;

                com.ibm.team.filesystem.rest.client.core.WorkspaceDetailsDTO workspace = FilesystemClient.DefaultInstance.GetWorkspaceDetails(repositoryUrl, targetWorkspaceItemId, false, false, new SubProgressMonitor(monitor, 4));
                // Only a stream with an owner can lead to a project area; a plain workspace or a
                // missing owner returns null rather than throwing.
                if (workspace == null || workspace.Owner == null || !workspace.Stream)
                {
                    return null;
                }

                // Cancellation is checked before the process client calls, so a cancel here stops
                // before any further server round trips.
                ProgressMonitorUtil.CheckCancel(monitor);

                IProcessClient processClient = ProcessFactory.GetProcessClient();
                ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUrl);

                ProjectAreaWorkingCopy projectArea = processClient.GetProjectAreaForTeamArea(teamRepository, workspace.Owner.ItemId, new SubProgressMonitor(monitor, 5));
                
                // This second attempt is made because a team area might not have an associated project area. But a project area is a team area. 
                // So the owner id might also be the direct project area id.
                if (projectArea == null)
                {
                    // The same owner id is tried as a project area id directly.
                    projectArea = processClient.GetProjectAreaByUUID(teamRepository, workspace.Owner.ItemId, new SubProgressMonitor(monitor, 5));
                }
                return projectArea;
            }
            finally
            {
                // Done runs on every path, including the early null returns and any exception.
                monitor.Done();
            }
        }
        /// <summary>
        /// Adds the workitem to history.
        /// </summary>
        /// <param name="parent">parent</param>
        /// <param name="workItemList">list of workitems</param>
        /// <param name="repositoryURL">repository URL</param>
        public static void AddWorkItemsToHistory(DependencyObject parent, List<WorkItemSummary> workItemList, string repositoryURL)
        {
            // With no repository URL nothing is recorded and no connection is attempted.
            if (repositoryURL != null)
            {
                // This may prompt the user to log in through the parent element; a failed or
                // declined connection quietly skips the whole list.
                ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(parent, repositoryURL);
                if (repository == null)
                {
                    return;
                }
                if (workItemList != null && workItemList.Count > 0)
                {
                    foreach (WorkItemSummary item in workItemList)
                    {
                        // Each item is recorded on its own, so one bad item, for example one
                        // without a project area, is traced and the rest still reach history.
                        try
                        {
                            WorkItemHistoryWrapper workItemWrapper = new WorkItemHistoryWrapper(repositoryURL, item.ItemId, item.Summary, item.Id, repository);
                            // The project area DTO is cast to RepoItemDTO; any other DTO type
                            // throws and is caught below.
                            workItemWrapper.ProjectAreaItemId = item.ProjectArea.DTO.ItemId;
                            workItemWrapper.ProjectArea = item.ProjectArea;
                            workItemWrapper.OwnerItemId = item.OwnerItemId;
                            workItemWrapper.Type = item.Type;
                            workItemWrapper.State = item.State;
                            workItemWrapper.Resolution = item.Resolution;
                            // History is updated by raising an event per item rather than by
                            // writing to a store here.
                            WorkItemEventMediator.DefaultInstance.RaiseOnUpdateWorkItemHistoryEvent(workItemWrapper, new EventArgs());
                        }
                        catch (Exception ex)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "Error responding to AddWorkItemsToHistory" + ex.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds the work items to history, each under the repository of its project area.
        /// </summary>
        public static void AddWorkItemsToHistory(IEnumerable<WorkItemSummary> workItems)
        {
            if (workItems == null)
                return;
            Dictionary<string, List<WorkItemSummary>> byRepository = new Dictionary<string, List<WorkItemSummary>>();
            foreach (WorkItemSummary item in workItems)
            {
                string repositoryURL = item.ProjectArea.Parent.ConnectionInfo.RepositoryURI;
                if (!byRepository.ContainsKey(repositoryURL))
                    byRepository[repositoryURL] = new List<WorkItemSummary>();
                byRepository[repositoryURL].Add(item);
            }
            foreach (KeyValuePair<string, List<WorkItemSummary>> entry in byRepository)
                AddWorkItemsToHistory(null, entry.Value, entry.Key);
        }

        /// <summary>
        /// Adds work items already fetched as history wrappers to history.
        /// </summary>
        public static void AddWorkItemsToHistory(IEnumerable<WorkItemHistoryWrapper> workItems)
        {
            foreach (WorkItemHistoryWrapper item in workItems)
                WorkItemEventMediator.DefaultInstance.RaiseOnUpdateWorkItemHistoryEvent(item, new EventArgs());
        }

        /// <summary>
        /// The work items linked to an outgoing change set, as its sync view gives them.
        /// </summary>
        public static handlers.WorkitemInfo[] GetWorkItemInfos(OutgoingFileSyncInformation outgoing)
        {
            List<handlers.WorkitemInfo> infos = new List<handlers.WorkitemInfo>();
            if (outgoing.changeSetSyncDTO != null && outgoing.changeSetSyncDTO.WorkItems != null)
            {
                foreach (WorkItemSyncDTO workItem in outgoing.changeSetSyncDTO.WorkItems)
                    infos.Add(new handlers.WorkitemInfo(workItem.WorkItemItemId, workItem.Label));
            }
            return infos.ToArray();
        }

        /// <summary>
        /// True when one of the change sets has no work item linked.
        /// </summary>
        public static bool ShouldAskForNewWorkItems(OutgoingFileSyncInformation[] outgoing)
        {
            foreach (OutgoingFileSyncInformation info in outgoing)
            {
                if (info != null && GetWorkItemInfos(info).Length == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Asks, when the options say so, for the work items to link to the change sets, from the
        /// repository of the first one. Closing the dialog without a choice cancels; null means
        /// nothing to link.
        /// </summary>
        public static WorkItemSummary[] GetNewWorkItemsForAssociation(OutgoingFileSyncInformation[] outgoing, util.DeliverWorkItemPreferences options, out bool isCancelled)
        {
            isCancelled = false;
            if (options == null || !options.AskForWorkItems || outgoing.Length == 0 || outgoing[0] == null)
                return null;
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(outgoing[0].sourceRepositoryURI);
            List<WorkItemSummary> workItems = com.ibm.team.workitem.ui.dialogs.workitemselection.WorkItemSelectionDialog.GetWorkItems(null, repository);
            isCancelled = workItems == null;
            return workItems == null ? null : workItems.ToArray();
        }

        /// <summary>
        /// Gets the advice problem id for a given xml advice result.
        /// </summary>
        /// <param name="xmlData">XML data.</param>
        /// <returns>The work item id.</returns>
        internal static string GetAdviceProblemId(string xmlData)
        {
            // Null or empty input returns an empty string without parsing.
            if (!string.IsNullOrEmpty(xmlData))
            {
                XmlDocument result = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external entities or DTDs
                // named in the XML.
                result.XmlResolver = null;
                // Malformed XML throws from here to the caller.
                result.InnerXml = xmlData;
                // Only top-level nodes are scanned; the first element's tag name is the result,
                // and declarations, comments and text nodes are skipped.
                foreach (var item in result.ChildNodes)
                {
                    XmlElement element = item as XmlElement;
                    if (element != null && !string.IsNullOrEmpty(element.Name))
                    {
                        return element.Name;
                    }
                }
            }
            return String.Empty;
        }
    }
}
