/*
 * Resolves favorites whose type is "workitemquery" into an icon, a query wrapper, a drag object
 * and a double-click action that shows the query. UpdateTreeItems starts one background operation
 * for each tree item whose repository is logged in, rather than batching by repository. WorkerRun
 * rebuilds the wrapper from the tree item's handle and asks the query REST service for that query.
 * WorkerCompleted renames the tree item to the name the server returned.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.process.ui.favorites;
using com.ibm.team.foundation.ui.dragdrop;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;

using TreeItem = com.ibm.team.foundation.ui.TreeItem;

using com.ibm.team.repository.service.rest;
using com.ibm.team.workitem.rest;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.teamartifact
{
    public class WorkitemQueryFavoritesObjectsResolver : IFavoriteObjectResolver
    {
        public Uri GetIconUri(WrapperData wrapperData)
        {
            switch (wrapperData.TypeId)
            {
                case "workitemquery":
                    return WorkItemImagePool.GetImageUri("wrkitmqurs_obj.gif", "Navigator/");
            }
            return null;
        }

        public Wrapper GetWrapperObject(WrapperData wrapperData)
        {
            switch (wrapperData.TypeId)
            {
                case "workitemquery":
                    // A new wrapper is built on each call from the stored repository URL, item id,
                    // name and owning project area, marked for tree display and editable.
                    WorkItemQueryWrapper wrapper = new WorkItemQueryWrapper(wrapperData.RepoURL, wrapperData.ItemId, wrapperData.Name, wrapperData.OwiningPA);
                    wrapper.ViewHint = WrapperViewContext.TREE_ITEM;
                    wrapper.IsEditable = true;
                    return wrapper;
            }
            return null;
        }

        public RTCDragObject GetDragObject(WrapperData wrapperData)
        {
            switch (wrapperData.TypeId)
            {
                case "workitemquery":
                    return new WorkItemQueryDragObject(wrapperData.ItemId, wrapperData.RepoURL, wrapperData.Name);
            }
            return null;
        }

        public void ExecuteDblClickAction(WrapperData wrapperData)
        {
            // The wrapper is passed straight to ShowQuery; it is null when the favorite is not of
            // type "workitemquery".
            WorkItemsUIUtil.ShowQuery(GetWrapperObject(wrapperData) as WorkItemQueryWrapper);
        }

        #region Implementation of IObjectResolver
        public void UpdateTreeItems(List<TreeItem> tList)
        {
            if (tList != null)
            {
                //filter list so null & wrong wrapper list is removed
                foreach (com.ibm.team.foundation.ui.TreeItem treeItem in tList)
                {
                    WrapperData wrapperData = treeItem.Handle as WrapperData;
                    WorkItemQueryWrapper wrapper = wrapperData != null ? GetWrapperObject(wrapperData) as WorkItemQueryWrapper : null;
                    // Tree items that are not query favorites, or whose repository is missing or
                    // not logged in, are skipped and keep their current name.
                    if (wrapper != null)
                    {
                        ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                        if (repo != null && repo.State == TeamRepositoryState.STATE_LOGGED_IN)
                        {
                            this.RefreshQueryOperation(treeItem);
                        }
                    }
                }
            }
        }

        private void RefreshQueryOperation(TreeItem treeItem)
        {
            IProgressViewer iProgressViewer = new HiddenProgressViewer();

            OperationRunner<TreeItem, QueryDTO> operationRunner = new OperationRunner<TreeItem, QueryDTO>(iProgressViewer);
            operationRunner.Run(WorkerRun, treeItem, WorkerCompleted);
        }

        private QueryDTO WorkerRun(TreeItem argument, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);
            try
            {
                // The wrapper is rebuilt from the tree item's handle instead of being passed in,
                // so the operation needs only the tree item.
                WorkItemQueryWrapper wrapper = GetWrapperObject(argument.Handle as WrapperData) as com.ibm.team.workitem.common.wrapper.WorkItemQueryWrapper;
                if (wrapper != null)
                {
                    ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                    // The login state is checked again here because it may have changed since
                    // UpdateTreeItems queued this operation.
                    if (repo != null && repo.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repo);
                        IQueryRestService service =  manager.GetModeledRestServiceInterface<IQueryRestService>();

                        ParmsGetQuery parms = new ParmsGetQuery();
                        parms.itemId = wrapper.ItemId;
                        parms.projectAreaItemId = wrapper.ProjectAreaUUID;
                        // Only the query's metadata is needed for renaming, so its result count
                        // and expression are not requested.
                        parms.includeCount = false;
                        parms.includeExpression = false;

                        return service.getQuery(parms, monitor);
                    }
                }
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }

            return null;
        }

        private void WorkerCompleted(TreeItem argument, QueryDTO result, bool iscanceled, Exception exception)
        {
            // The tree item keeps its old name if the run was cancelled, failed or returned
            // nothing.
            if (!iscanceled && exception == null && result != null && argument != null)
            {
                argument.Name = result.Name;
            }
        }
        #endregion
    }
}
