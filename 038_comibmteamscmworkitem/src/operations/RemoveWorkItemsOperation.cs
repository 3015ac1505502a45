/*
 * Detaches work items from change sets in one of two modes. The one-argument constructor removes
 * every linked work item. The two-argument constructor removes only the ids found in its list.
 * ShouldRemoveWorkItem makes that choice for each candidate. Run visits each ChangeSetData in
 * turn. When the change set lists WorkItems, Run removes them directly by item id. Otherwise it
 * reads ReasonDTOs, takes the text after the last slash of each location as a work-item id, looks
 * that work item up in the change set's repository, and removes it by the returned item id.
 */
namespace com.ibm.team.scm.workitem.operations
{
    using System.Collections.Generic;

    using com.ibm.team.foundation.core.operations;
    using com.ibm.team.foundation.core.operationrunner;

    using com.ibm.team.filesystem.client;
    using com.ibm.team.filesystem.ui.util;
    using com.ibm.team.filesystem.rest.client.sync;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.scm.rest.dto;
    using com.ibm.team.workitem.client.internalimpl;
    using com.ibm.team.workitem.rest.dto;

    internal class RemoveWorkItemsOperation : AbstractOperation
    {
        private readonly List<ChangeSetData> changeSetDataList;

        /// <summary>
        /// This flag selects the mode. workitemsToRemove is null when every work item is to be
        /// removed.
        /// </summary>
        private readonly bool removeAllWorkitems;
        private readonly List<string> workitemsToRemove;

        public RemoveWorkItemsOperation(List<ChangeSetData> changeSetDataList)
        {
            this.changeSetDataList = changeSetDataList;
            this.removeAllWorkitems = true;
            this.workitemsToRemove = null;
        }

        public RemoveWorkItemsOperation(List<ChangeSetData> changeSetDataList, List<string> workitemsToRemove)
        {
            this.changeSetDataList = changeSetDataList;
            this.removeAllWorkitems = false;
            this.workitemsToRemove = workitemsToRemove;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            // Progress is reported against 100 units. Each lookup by id claims 5 units through a
            // sub-monitor, while the remove calls report through the parent monitor itself.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.RemoveWorkItems, 100);

            try
            {
                foreach (ChangeSetData csData in this.changeSetDataList)
                {
                    // The repository is resolved once per change set. It is used only by the id
                    // lookup in the reason branch.
                    ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(csData.RepositoryURL);
                    
                    // A non-null WorkItems list takes precedence, even when it is empty; in that
                    // case ReasonDTOs are not examined.
                    if (csData.WorkItems != null)
                    {
                        foreach (WorkItemSyncDTO workitem in csData.WorkItems)
                        {
                            if (this.ShouldRemoveWorkItem(workitem.WorkItemItemId))
                            {
                                FilesystemWorkItemClient.DefaultInstance.RemoveWorkItem(csData.RepositoryURL, csData.WorkspaceItemID, csData.ChangeSetItemID, workitem.WorkItemItemId, monitor);
                            }
                        }
                    }
                    else if (csData.ReasonDTOs != null)
                    {
                        foreach (ReasonDTO reasonDTO in csData.ReasonDTOs)
                        {
                            string location = reasonDTO.Location;
                            // ShouldRemoveWorkItem receives the whole location string here. In
                            // selective mode, a reason matches only if workitemsToRemove contains
                            // that location.
                            if (location != null && location.Contains("/") && this.ShouldRemoveWorkItem(location))
                            {
                                // For a location of "a/b/42", the id is "42". A location ending in
                                // a slash gives an empty id, and the check below skips it.
                                string workItemID = location.Substring(location.LastIndexOf("/") + 1);
                                if (!string.IsNullOrEmpty(workItemID))
                                {
                                    WorkItemDTO workItemDTO = WorkItemClient.DefaultInstance.GetWorkItemById(workItemID, repo, false, false, false, false, new SubProgressMonitor(monitor, 5));
                                    // A lookup that returns nothing, or a work item without an
                                    // item id, is passed over without removing anything.
                                    if (workItemDTO != null && workItemDTO.ItemId != null)
                                    {
                                        FilesystemWorkItemClient.DefaultInstance.RemoveWorkItem(csData.RepositoryURL, csData.WorkspaceItemID, csData.ChangeSetItemID, workItemDTO.ItemId, monitor);
                                    }
                                }
                            }
                        }
                    }
                }
                
                // The method returns true whenever no exception is thrown. Any exception still
                // passes through the finally block, so the monitor is completed.
                return true;
            }
            finally
            {
                monitor.Done();
            }
        }

        private bool ShouldRemoveWorkItem(string itemID)
        {
            if (this.removeAllWorkitems)
            {
                return true;
            }
            else
            {
                // A null list removes nothing. Duplicate ids in the list make no difference,
                // because only Contains is used.
                return this.workitemsToRemove != null && this.workitemsToRemove.Contains(itemID);
            }
           
        }
    }
}
