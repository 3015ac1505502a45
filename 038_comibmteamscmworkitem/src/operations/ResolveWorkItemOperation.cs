/*
 * Resolves a group of work items in one call to the work item client, keeping the reports it
 * returns in Result. All wrappers must come from one repository; a mismatch, or a missing
 * repository or client, makes Run return false without resolving anything. Progress is split into
 * 2 units for preparation and 8 for the resolve call, and the monitor is closed in every case.
 */
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using System.Collections.Generic;
using System.Windows;
namespace com.ibm.team.scm.workitem.operations
{
    /// <summary>
    /// resolve work item operation
    /// </summary>
    public class ResolveWorkItemOperation : AbstractOperation
    {
        private readonly List<PcWorkItemWrapper> workItemWrappers;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="workItemWrappers">workitem list</param>
        public ResolveWorkItemOperation(List<PcWorkItemWrapper> workItemWrappers)
        {
            this.workItemWrappers = workItemWrappers;
        }
        /// <summary>
        /// get and set resolve workitem operation result
        /// </summary>
        public List<OperationReportDTO> Result { get; set; }
        /// <summary>
        /// run the operation
        /// </summary>
        /// <param name="monitor">monitor</param>
        /// <returns>success or not</returns>
        public override bool Run(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.ResolvingWorkitems, 10);
            List<WorkItemSyncDTO> workItemSyncList = new List<WorkItemSyncDTO>(this.workItemWrappers.Count);
            try
            {
                string repositoryURl = null;
                foreach (var item in this.workItemWrappers)
                {
                    string wRepoURL = item.RepositoryURL;
                    // The first wrapper's repository becomes the one every later wrapper must
                    // match.
                    if (repositoryURl == null)
                    {
                        repositoryURl = wRepoURL;
                    }
                    else if (!repositoryURl.Equals(wRepoURL))
                    {
                        // Returns before any work item is resolved, so a mixed list changes
                        // nothing.
                        return false;
                    }
                    workItemSyncList.Add(item.WorkItemSyncDTO);
                }
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURl);
                IWorkItemClient client = WorkItemClient.DefaultInstance;

                if (repository == null || client == null)
                {
                    return false;
                }
                monitor.Worked(2);
                ProgressMonitorUtil.CheckCancel(monitor);
                // Gets the remaining 8 of the 10 units, so the monitor reaches its total when the
                // client reports all of its work.
                Result = client.ResolveWorkItems(workItemSyncList, repository, new SubProgressMonitor(monitor, 8));
                return true;
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
