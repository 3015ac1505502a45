/*
 * Builds web URIs for a list of work items and collects their numeric IDs. Run walks the entries
 * in order. Entries holding a sync DTO are fetched from their repository to get the numeric ID,
 * and entries holding only a location string are used directly. Both paths append to WorkItemUri
 * and, where a number can be found, to WorkItemIdList, which keeps each ID once. Run returns false
 * at the first entry it can't resolve, and the lists keep what was added before it.
 */
using System.Collections.Generic;
using System;

using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.common.wrappers;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;

using com.ibm.team.repository.common;
using com.ibm.team.repository.client;

using com.ibm.team.scm.rest.dto;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.client.internalimpl;


namespace com.ibm.team.scm.workitem.operations
{
    internal class CreateWorkItemURIOperation : AbstractOperation
    {
        /// <summary>
        /// No separator is inserted before these parts, so the repository URI has to supply any
        /// trailing slash.
        /// </summary>
        private const String RESOURCE = "resource/";
        private const String WORK_ITEM_PATH = "itemName/com.ibm.team.workitem.WorkItem/";

        private readonly List<WorkItemData> workItemDataList;

        /// <summary>
        /// The workitem URLs of the workitems associated with the change set. 
        /// </summary>
        public List<Uri> WorkItemUri { get; private set; }

        /// <summary>
        /// The workitem IDs of the workitems associated with the change set. 
        /// </summary>
        public List<int> WorkItemIdList { get; private set; }

        public CreateWorkItemURIOperation(List<WorkItemData> workItemDataList)
        {
            this.workItemDataList = workItemDataList;
            // Two is only a starting capacity; the lists grow as entries are added.
            WorkItemUri = new List<Uri>(2);
            WorkItemIdList = new List<int>(2);
        }

        /// <summary>
        /// Create the workitem URLs from the sync DTOs or location
        /// </summary>
        /// <see cref="AbstractOperation#Run(IProgressMonitor)"/>
        public override bool Run(IProgressMonitor monitor)
        {
            // Ten units are reserved per entry, and only the sync DTO path hands five of them to
            // the fetch.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.OperationIsInProgress, workItemDataList.Count * 10);
            try
            {
                foreach (WorkItemData data in workItemDataList)
                {
                    // The repository is looked up per entry, so entries may come from different
                    // repositories.
                    ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(data.RepositoryURL);

                    if (data.WorkItemSyncDTO != null)
                    {
                        var workItemDTO = WorkItemClient.DefaultInstance.GetWorkItem(data.WorkItemSyncDTO.WorkItemItemId, repo, false, false, false, false, new SubProgressMonitor(monitor, 5));
                        if (workItemDTO == null)
                        {
                            // A work item that can't be fetched fails the whole run; the finally
                            // block still closes the monitor.
                            return (false);
                        }
                        CreateWorkItemURI(repo.ConnectionInfo.RepositoryURI, workItemDTO.Id, data.WorkItemSyncDTO);
                    }
                    else if (!String.IsNullOrEmpty(data.WorkItemLocation))
                    {
                        CreateWorkItemURI(repo.ConnectionInfo.RepositoryURI, data.WorkItemLocation);
                    }
                    else
                    {
                        // An entry with neither a sync DTO nor a non-empty location counts as a
                        // failure.
                        return (false);
                    }
                }
                return (true);
            }
            finally
            {
                monitor.Done();
            }
        }

        private void CreateWorkItemURI(String repositoryURI, int workItemID, WorkItemSyncDTO wiSyncDTO)
        {
            // An ID of zero is treated as unknown, and the URI is then taken from the sync DTO's
            // label instead.
            if (workItemID != 0 )
            {
                this.WorkItemUri.Add(GetViewWorkItemWebUrl(repositoryURI, workItemID));
            }
            else 
            {
                this.WorkItemUri.Add(GetViewWorkItemWebUrl(repositoryURI, wiSyncDTO));
            }
        }

		private void CreateWorkItemURI(String repositoryURI, String workItemLocation)
		{
			if (!String.IsNullOrEmpty(workItemLocation))
			{
				// store work Id. It's needed in CSE
				int lastIndexOf = workItemLocation.LastIndexOf('/');
				// Example: for the location "abc/123", lastIndexOf is 3 and the text after the
				// slash is "123". That parses to 123, which is added to the ID list.
				if (lastIndexOf != -1 && lastIndexOf < workItemLocation.Length)
				{
					String itemId = workItemLocation.Substring(lastIndexOf + 1);
					int workItemId;
					// If the last segment isn't a number, no ID is recorded, but the URI below is
					// still added.
					if (Int32.TryParse(itemId, out workItemId) && !this.WorkItemIdList.Contains(workItemId))
					{
						this.WorkItemIdList.Add(workItemId);
					}
				}

				this.WorkItemUri.Add(GetViewWorkItemWebUrl(repositoryURI, workItemLocation));
			}
		}
		
		private static Uri GetViewWorkItemWebUrl(String repositoryURL, String workItemLocation)
		{
			// The location is appended after "resource/" as it stands.
			return (new Uri(repositoryURL + RESOURCE + workItemLocation));
		}

        private Uri GetViewWorkItemWebUrl(String repositoryURL, int workItemID)
        {
            if (!this.WorkItemIdList.Contains(workItemID))
            {
                this.WorkItemIdList.Add(workItemID);
            }
            // Example: the ID 42 gives the repository URI followed by
            // "resource/itemName/com.ibm.team.workitem.WorkItem/42".
            return (new Uri(repositoryURL + RESOURCE + WORK_ITEM_PATH + workItemID));
        }

        private Uri GetViewWorkItemWebUrl(String repositoryURL, WorkItemSyncDTO wiSyncDTO)
        {
            if (!String.IsNullOrEmpty(wiSyncDTO.Label) && wiSyncDTO.Label.Contains(":"))
            {
                // For a label such as "123: Fix build", toks is "123". The text before the first
                // colon goes into the URI even when it doesn't parse as a number.
                var toks = wiSyncDTO.Label.Substring(0, wiSyncDTO.Label.IndexOf(":"));
                int workItemID;
                if (Int32.TryParse(toks , out workItemID) && !this.WorkItemIdList.Contains(workItemID))
                {
                    this.WorkItemIdList.Add(workItemID);
                }
                return (new Uri(repositoryURL + RESOURCE + WORK_ITEM_PATH + toks));
            }
            // A label that is empty or has no colon yields no URI.
            return (null);
        }
    }
}
