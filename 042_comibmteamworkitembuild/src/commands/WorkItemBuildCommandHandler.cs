using System;
using System.Collections.Generic;
using System.Windows.Threading;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.events;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.build.resources;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.web.handler;
using Newtonsoft.Json;

namespace com.ibm.team.workitem.build.commands
{
    /// <summary>
    /// The work item actions of the build result editor: its included and reported work items
    /// shown in the work item explorer, and a chosen work item associated with the build result
    /// (reported against it). The server work runs in the background; the views are told on the
    /// thread that started it.
    /// </summary>
    public static class WorkItemBuildCommandHandler
    {
        /// <summary>
        /// The numbers of the work items a build result links under a link type, and the project
        /// area that the explorer shows them in (the owner of the result's definition).
        /// </summary>
        internal class BuildWorkItems
        {
            public List<string> Ids = new List<string>();

            public ProjectAreaWorkingCopy ProjectArea;
        }

        public static void Run_ShowReportedWorkItems(BuildResultWrapper wrapper)
        {
            ShowWorkItems(wrapper, IBuildResultContribution.REPORTED_WORKITEMS, WorkItemBuildResources.WorkItemsReported);
        }

        public static void Run_ShowIncludedWorkItems(BuildResultWrapper wrapper)
        {
            ShowWorkItems(wrapper, IBuildResultContribution.INCLUDED_WORKITEMS, WorkItemBuildResources.WorkItemsIncluded);
        }

        /// <summary>
        /// Asks for a work item of the result's repository and links it to the result as reported
        /// against it; the editors showing the result then read it again.
        /// </summary>
        public static void Run_AssociateWorkItem(BuildResultWrapper wrapper)
        {
            if (wrapper == null)
                return;

            WorkItemSummary workItem = WorkItemSelectionDialog.GetWorkItem(null, Repository(wrapper));
            if (workItem == null)
                return;

            OperationRunner<BuildResultWrapper, object> runner = new OperationRunner<BuildResultWrapper, object>(
                new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemBuildResources.AssociateWorkItem));
            runner.Run((result, monitor) =>
                {
                    AssociateWorkItem(result, workItem.ItemId, monitor);
                    return null;
                }, wrapper,
                (result, none, cancelled, error) =>
                {
                    if (error != null)
                    {
                        ExceptionHandler.Handle(WorkItemBuildResources.AssociateWorkItem, String.Format(WorkItemBuildResources.AssociateWorkItemError, result.Label), error);
                    }
                    else if (!cancelled)
                    {
                        BuildsEventMediator.DefaultInstance.RaiseAssociatedWorkItemEvent(typeof(WorkItemBuildCommandHandler), new BuildResultEditorClickEventArgs(result));
                    }
                });
        }

        private static void ShowWorkItems(BuildResultWrapper wrapper, string linkType, string titleFormat)
        {
            if (wrapper == null)
                return;

            string title = String.Format(titleFormat, wrapper.Label);
            OperationRunner<BuildResultWrapper, BuildWorkItems> runner = new OperationRunner<BuildResultWrapper, BuildWorkItems>(
                new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemBuildResources.FetchingWorkItems));
            runner.Run((result, monitor) => GetWorkItems(result, linkType, monitor), wrapper,
                (result, workItems, cancelled, error) =>
                {
                    if (error != null)
                    {
                        ExceptionHandler.Handle(title, String.Format(WorkItemBuildResources.FetchingWorkItemsError, result.Label), error);
                    }
                    else if (!cancelled && workItems.Ids.Count == 0)
                    {
                        MessageDialog.Info(title, String.Format(WorkItemBuildResources.NoWorkItems, result.Label));
                    }
                    else if (!cancelled)
                    {
                        WorkItemsUIUtil.ShowWorkItems(title, workItems.Ids, workItems.ProjectArea);
                    }
                });
        }

        /// <summary>
        /// Reads the work item links of the type from the result's presentation and takes the
        /// number out of each link's URL; a URL that names no work item number is left out.
        /// </summary>
        internal static BuildWorkItems GetWorkItems(BuildResultWrapper wrapper, string linkType, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemBuildResources.FetchingWorkItems, 100);
            try
            {
                ITeamRepository repository = Repository(wrapper);
                List<string> urls = IBuildResultContribution.REPORTED_WORKITEMS.Equals(linkType)
                    ? BuildClient.DefaultInstance.GetWorkItemsReportedInBuild(repository, wrapper.ItemId, new SubProgressMonitor(monitor, 60))
                    : BuildClient.DefaultInstance.GetWorkItemsIncludedInBuild(repository, wrapper.ItemId, new SubProgressMonitor(monitor, 60));
                BuildWorkItems workItems = new BuildWorkItems();
                foreach (string url in urls)
                {
                    int? id = WorkItemURIUtil.GetId(url);
                    if (id.HasValue && !workItems.Ids.Contains(id.Value.ToString()))
                    {
                        workItems.Ids.Add(id.Value.ToString());
                    }
                }
                ProgressMonitorUtil.CheckCancel(monitor);
                if (workItems.Ids.Count > 0)
                {
                    workItems.ProjectArea = ProcessFactory.GetProcessClient().GetProjectAreaByUUID(repository, wrapper.OwningProjectAreaUUID, new SubProgressMonitor(monitor, 40));
                }
                return workItems;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Saves on the work item (as it stands now) a link to the build result, which stands at
        /// the source end of a reported work items link.
        /// </summary>
        internal static void AssociateWorkItem(BuildResultWrapper wrapper, string workItemItemId, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemBuildResources.AssociateWorkItem, 100);
            try
            {
                ITeamRepository repository = Repository(wrapper);
                WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetWorkItem(workItemItemId, repository, false, false, false, false, new SubProgressMonitor(monitor, 40));
                Dictionary<string, string> link = new Dictionary<string, string>
                {
                    { WorkItemUIConstants.JsonCmd, WorkItemUIConstants.AddLink },
                    { WorkItemUIConstants.JsonType, IBuildResultContribution.REPORTED_WORKITEMS },
                    { WorkItemUIConstants.JsonEnd, WorkItemUIConstants.EndSource },
                    { WorkItemUIConstants.JsonName, wrapper.Label },
                    { WorkItemUIConstants.JsonItemId, wrapper.ItemId },
                };
                OperationReportDTO report = WorkItemClient.DefaultInstance.SaveWorkItem(workItem.ItemId, workItem.StateId, repository,
                    new string[0], new string[0], null, null, new[] { JsonConvert.SerializeObject(link) }, new SubProgressMonitor(monitor, 60));
                if (report == null || report.Severity != 0)
                {
                    throw new InvalidOperationException(report != null ? report.Message : null);
                }
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        private static ITeamRepository Repository(BuildResultWrapper wrapper)
        {
            return TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wrapper.RepositoryURL);
        }
    }
}
