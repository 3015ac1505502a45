/*
 * Links every given work item to every given change set, one repository call per pair, inside a
 * progress scope that checks for cancellation after each call and always closes the monitor.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.workitem.ui.explorer.attributes;
using System.Collections.Generic;
namespace com.ibm.team.scm.workitem.operations
{
	/// <summary>
	/// Add WorkItems Operation
	/// </summary>
	public class AddWorkItemsOperation : AbstractOperation
	{		
        private readonly List<ChangeSetData> changeSetDataList;
        private readonly List<WorkItemSummary> workItemSummaryList;

		/// <summary>
		/// constructor
		/// </summary>
        /// <param name="changeSetDataList">changeSetDataList</param>
        /// <param name="workItemSummaryList">workItemSummaryList</param>
		public AddWorkItemsOperation(List<ChangeSetData> changeSetDataList, List<WorkItemSummary> workItemSummaryList)
		{
            this.changeSetDataList = changeSetDataList;
            this.workItemSummaryList = workItemSummaryList;
		}
		/// <summary>
        /// Run the operation
		/// </summary>
        /// <param name="monitor">monitor</param>
        /// <returns>return bool</returns>
        public override bool Run(IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.AssociateWorkItems, 100);
			try
			{
                // Pairs each change set with each work item: 3 change sets and 2 work items make 6
                // calls, each reporting 1 of the 100 units.
                foreach (var item in this.changeSetDataList)
				{
                    foreach (var item1 in this.workItemSummaryList)
					{
                        FilesystemWorkItemClient.DefaultInstance.AddWorkItem(item.RepositoryURL, item.WorkspaceItemID, item.ChangeSetItemID, item1.ItemId, monitor);
						monitor.Worked(1);
						// Checked after each call, so a cancel stops before the next link while
						// links already added remain.
						ProgressMonitorUtil.CheckCancel(monitor);
					}
				}
				return true;
			}
			finally
			{
				monitor.Done();
			}
		}
	}
}
