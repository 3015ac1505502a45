/*
 * Resolves favorites whose type is "workitem" into an icon, a display wrapper, a drag object and a
 * double-click action, and refreshes their tree items from the server. Each favorite's stored name
 * and its work item number are parsed the same way in GetWrapperObject and GetDragObject.
 * UpdateTreeItems groups tree items by repository URL, keeping only repositories that are logged
 * in, and starts one OperationRunner per repository. WorkerRun fetches summaries for all IDs in
 * that group and writes icons and summaries into the shared UpdateData entries. WorkerCompleted
 * then copies those values onto the tree items.
 */
using System;
using System.Collections.Generic;
using System.Web;

using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.dragdrop;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.process.ui.favorites;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.foundation.ui;

using TreeItem = com.ibm.team.foundation.ui.TreeItem;
using com.ibm.team.workitem.rest.dto;

using com.ibm.team.repository.service.rest;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.wrapper;

namespace com.ibm.team.workitem.ui.teamartifact
{
    public class WorkitemFavoritesObjectsResolver : IFavoriteObjectResolver
    {

        /// <summary>
        /// Carries one tree item and its wrapper from UpdateTreeItems through WorkerRun to
        /// WorkerCompleted; IconUri starts null and stays null when no returned summary matches the
        /// item.
        /// </summary>
        private class UpdateData{
            public TreeItem treeitem;
            public WorkItemDisplayWrapper wrapper;
            public Uri IconUri;
        }

        /// <summary>
        /// Only the "workitem" type gets the generic work item icon; any other type id returns
        /// null.
        /// </summary>
        public Uri GetIconUri(WrapperData wrapperData)
        {
            switch (wrapperData.TypeId)
            {
                case "workitem":
                    return WorkItemImagePool.GetImageUri("wi_general.gif", "EnabledIcons/");
            }
            return null;
        }

        public Wrapper GetWrapperObject(WrapperData wrapperData)
        {
            switch (wrapperData.TypeId)
            {
                case "workitem":
                    {
                        // Everything up to and including the first colon is dropped and the rest
                        // trimmed, so "123: Crash on save" becomes "Crash on save"; a name without
                        // a colon is kept as it is.
                        string name = wrapperData.Name;

                        //Remove id prefix if we have one (new saved data doesn't)
                        if (!String.IsNullOrEmpty(name) && name.IndexOf(':') != -1)
                        {
                            name = name.Substring(name.IndexOf(':') + 1).Trim();
                        }

                        int workItemID;
                        string itemID;
                        // The work item number comes from the second value that GetItemIds gives
                        // back; if that call fails, or the value is empty or not an integer, the
                        // method falls through and returns null.
                        if (WrapperData.GetItemIds(wrapperData.ItemId, out itemID, out String id_string)
                            && !String.IsNullOrEmpty(id_string) && int.TryParse(id_string, out workItemID))
                        {
                            return new WorkItemDisplayWrapper(wrapperData.RepoURL, itemID, name, workItemID);
                        }
                        break;
                    }
            }
            return null;
        }

        public RTCDragObject GetDragObject(WrapperData wrapperData)
        {
            switch (wrapperData.TypeId)
            {
                case "workitem":
                    {
                        // Same name and ID parsing as GetWrapperObject, but it builds a drag
                        // object instead of a display wrapper.
                        string name = wrapperData.Name;

                        //Remove id prefix if we have one (new saved data doesn't)
                        if (!String.IsNullOrEmpty(name) && name.IndexOf(':') != -1)
                        {
                            name = name.Substring(name.IndexOf(':') + 1).Trim();
                        }
                        int workItemID;
                        string itemID;
                        if (WrapperData.GetItemIds(wrapperData.ItemId, out itemID, out String id_string)
                            && !String.IsNullOrEmpty(id_string) && int.TryParse(id_string, out workItemID))
                        {
                            return new WorkItemDragObject(itemID, wrapperData.RepoURL, name, workItemID);
                        }
                        break;
                    }
            }
            return null;
        }

        public void ExecuteDblClickAction(WrapperData wrapperData)
        {
            // Does nothing unless the favorite resolves to a work item wrapper and its repository
            // URL maps to a known repository.
            WorkItemDisplayWrapper workitemWrapper = GetWrapperObject(wrapperData) as WorkItemDisplayWrapper;
            if (workitemWrapper != null)
            {
                ITeamRepository iTeamRepository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(workitemWrapper.RepositoryURL);
                if (iTeamRepository != null)
                    WorkItemEditorProviderUtil.OpenWorkIteminEditor(null, iTeamRepository, workitemWrapper.WorkItemItemID);
            }
        }

        #region Implementation of IObjectResolver

        /// <summary>
        /// Items whose handle is not WrapperData, that do not resolve to a work item, or whose
        /// repository is missing or not logged in are skipped and keep their current name and icon.
        /// </summary>
        public void UpdateTreeItems(List<TreeItem> tList)
        {
            if (tList != null)
            {
                // get/populate map of repo urls to lists of update data
                IDictionary<string, List<UpdateData>> repoToDataMap = new Dictionary<string, List<UpdateData>>();
                foreach(com.ibm.team.foundation.ui.TreeItem treeItem in tList)
                {
                    WrapperData wrapperData = treeItem.Handle as WrapperData;
                    WorkItemDisplayWrapper workitemWrapper = wrapperData != null ? GetWrapperObject(wrapperData) as WorkItemDisplayWrapper : null;
                    if(workitemWrapper != null)
                    {
                        ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(workitemWrapper.RepositoryURL);			
					    if (repo != null && repo.State == TeamRepositoryState.STATE_LOGGED_IN)
                        {
						    // Creating the list first means the TryGetValue below always finds an
						    // entry, so each item is added to its repository's list.
						    if(!repoToDataMap.ContainsKey(workitemWrapper.RepositoryURL)){
							    repoToDataMap[workitemWrapper.RepositoryURL] = new List<UpdateData>();
						    }
						    List<UpdateData> updateDataList = null;
						    if(repoToDataMap.TryGetValue(workitemWrapper.RepositoryURL, out updateDataList)){
							    updateDataList.Add(new UpdateData(){
                                    treeitem = treeItem,
                                    wrapper = workitemWrapper,
                                    IconUri = null
							    });
						    } 
                        }
                    }
                }
                List<UpdateData> data;

                // iterate over update data of by repo and run update workers, use repoToData map to get data for each repo
                foreach(string repoURL in repoToDataMap.Keys){
                    if(repoToDataMap.TryGetValue(repoURL, out data) && data.Count > 0)
                    {
                        UpdateWorkItemTreeNodesOperation(data);
                    }
				
                }                
            }
        }

        private void UpdateWorkItemTreeNodesOperation(List<UpdateData> data)
        {
            // The HiddenProgressViewer shows no progress UI; WorkerRun does the fetch and
            // WorkerCompleted receives the same list along with its result.
            IProgressViewer iProgressViewer = new HiddenProgressViewer();

            OperationRunner<List<UpdateData>, WorkItemSummaryDTO[]> operationRunner = new OperationRunner<List<UpdateData>, WorkItemSummaryDTO[]>(iProgressViewer);
            operationRunner.Run(WorkerRun, data, WorkerCompleted);
        }

        private WorkItemSummaryDTO[] WorkerRun(List<UpdateData> data, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 10);
            try
            {
                if (data != null)
                {
                    // Because the list was grouped by URL, the first entry's repository stands for
                    // all entries in this batch.
                    ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(data[0].wrapper.RepositoryURL);
                    QueryClient queryClient = QueryClient.DefaultInstance;
                    if (repo != null)
                    {
                        // Every item in the batch is requested in one query by its work item ID.
                        int?[] workItemIds = this.GetWorkItemsId(data);
                        // get query results based on the ids
                        WorkItemSummaryPage summaryPage = queryClient.GetResults(0, 5, workItemIds, repo,
                            new SubProgressMonitor(monitor, 5));
                        monitor.Worked(50);
                        ProgressMonitorUtil.CheckCancel(monitor);

                        if (summaryPage != null && summaryPage.WorkItemSummaryDTOs != null)
                        {
                            // Each returned summary is matched against every entry, so two
                            // favorites of the same work item both get the icon and summary.
                            foreach (WorkItemSummaryDTO dto in summaryPage.WorkItemSummaryDTOs)
                            {
                                foreach (UpdateData workItem in data)
                                {
                                    if (workItem.wrapper.WorkItemID == dto.Id)
                                    {
                                        workItem.IconUri = ImageLocationFetcher.GetImageLocation(dto.TypeIconURL,
                                            repo, new SubProgressMonitor(monitor, 3));
                                        // The summary is converted from HTML to text and then
                                        // HTML-decoded, so entities such as "&amp;" become plain
                                        // characters before display.
                                        workItem.wrapper.Summary = HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(dto.Summary));
                                    }
                                }
                            }
                            // A null return, such as when the repository or the results are
                            // missing, makes WorkerCompleted leave every tree item unchanged.
                            return summaryPage.WorkItemSummaryDTOs;
                        }
                    }
                }
            }
            finally
            {
                // Runs on every path, including cancellation raised by CheckCancel, so the monitor
                // is always finished.
                ProgressMonitorUtil.Done(monitor);
            }
            return null;
        }

        private int?[] GetWorkItemsId(IEnumerable<UpdateData> data)
        {
            List<int?> ids = new List<int?>();

            if (data != null)
            {
                foreach (UpdateData d in data)
                {
                    ids.Add(d.wrapper.WorkItemID);
                }
            }

            return ids.ToArray();
        }

        private void WorkerCompleted(List<UpdateData> argument, WorkItemSummaryDTO[] result, bool iscanceled, Exception exception)
        {
            // Tree items change only after a successful, uncancelled run that returned results.
            if (argument != null && exception == null && !iscanceled && result != null)
            {
                foreach (UpdateData workItem in argument)
                {
                    if (workItem.IconUri != null)
                    {
                        workItem.treeitem.Icon = workItem.IconUri;
                    }
                    if (!string.IsNullOrEmpty(workItem.wrapper.Summary))
                    {
                        int? id = workItem.wrapper.WorkItemID;
                        if (id != null)
                        {
                            // The new label is the work item ID, the COLON resource and the
                            // summary; for ID 42 with summary "Crash", it is 42, then COLON, then
                            // "Crash".
                            workItem.treeitem.Name = workItem.wrapper.WorkItemID + WorkItemUIResources.COLON + workItem.wrapper.Summary;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
