/*
 * Refreshes the local copy file area contents for the selected workspace and component tree items
 * while a progress dialog is shown. Refresh hands the selection to an OperationRunner, which calls
 * WorkerRun with a progress monitor and then WorkerCompleted with the outcome. WorkerRun resolves
 * the repository for each item and calls RefreshComponent once per component involved.
 * RefreshComponent lists the component's root entries from the repository and refreshes each one
 * by name in the item's copy file area.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using System.Windows;

namespace com.ibm.team.filesystem.ui
{
    public class RefreshWorkspace
    {
        /// <summary>
        /// Owner passed to the progress dialog that each Refresh call creates.
        /// </summary>
        private readonly DependencyObject parentControl;

        public RefreshWorkspace(DependencyObject parentControl)
        {
            this.parentControl = parentControl;

        }

        public void Refresh(List<TreeItem> selectedTreeItems)
        {
            RTCTrace.Msg(TraceLevel.Info, "Executing RefreshWorkspace.Refresh()...");

            // A new dialog and runner are built on every call; between calls the class keeps only
            // the parent control.
            IProgressViewer progressViewer = new com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog(parentControl, FilesystemUIResources.RefreshWorkspace);
            
            OperationRunner<List<TreeItem>, Object> runner = new OperationRunner<List<TreeItem>, Object>(progressViewer);
            
            runner.Run(WorkerRun,
                       selectedTreeItems,
                       WorkerCompleted);
        }

        private Object WorkerRun(List<TreeItem> selectedTreeItems, IProgressMonitor monitor)
        {
            // Ten units per selected item: one before the refresh, eight for the refresh work and
            // one after it. For three items the total is 30. Items that are neither workspaces nor
            // components use only the two single units.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.RefreshingWorkspace, 10 * selectedTreeItems.Count);

            try
            {
                // execute 
                foreach (TreeItem item in selectedTreeItems)
                {
                    monitor.Worked(1);

                    if (item.Type == TreeItemType.WORKSPACE)
                    {
                        WorkspaceSyncDTO workspace = item.Handle as WorkspaceSyncDTO;

                        // A workspace without components is skipped, and the continue also skips
                        // this item's closing unit and the cancel check below.
                        if (workspace.Components == null)
                            continue;

                        // get the team repository object
                        ITeamRepository teamRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(workspace.RepositoryUrl);

                        // An unknown repository URL is logged as a warning and only this item is
                        // skipped, so the remaining items still run.
                        if (teamRepo == null)
                        {
                            RTCTrace.Msg(TraceLevel.Warning, "Cound not get ITeamRepository instance for " + workspace.RepositoryUrl);
                            continue;
                        }

                        // The eight units for the workspace are split into one share per
                        // component. With four components, each component gets two of the eight.
                        SubProgressMonitor subMonitor = new SubProgressMonitor(monitor, 8);
                        subMonitor.BeginWork(FilesystemUIResources.RefreshingWorkspace, workspace.Components.Length);

                        // go through all the flow targets/components and refresh them
                        foreach (ComponentSyncDTO component in workspace.Components)
                        {
                            // Each component is refreshed against the workspace's own id, using
                            // the repository taken from the workspace.
                            RefreshComponent(teamRepo, item.CFA, workspace.WorkspaceItemId, component.ComponentItemId, component.ComponentName, 
                                new SubProgressMonitor(subMonitor, 1));
                        }
                    }
                    else if (item.Type == TreeItemType.COMPONENT)
                    {
                        ComponentSyncDTO component = item.Handle as ComponentSyncDTO;

                        // get the team repository object
                        ITeamRepository teamRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(component.TargetRepositoryUrl);

                        if (teamRepo == null)
                        {
                            RTCTrace.Msg(TraceLevel.Warning, "Cound not get ITeamRepository instance for " + component.TargetRepositoryUrl);
                            continue;
                        }

                        // A component item carries its own target workspace id and repository URL,
                        // and it gets all eight units directly.
                        RefreshComponent(teamRepo, item.CFA, component.TargetWorkspaceItemId, component.ComponentItemId, component.ComponentName, 
                            new SubProgressMonitor(monitor, 8));
                    }

                    monitor.Worked(1);
                    // Cancellation is checked once per item, after that item's refresh has
                    // finished.
                    ProgressMonitorUtil.CheckCancel(monitor);
                }

            }
            finally
            {
                // Done runs even when a refresh call or the cancel check throws.
                monitor.Done();
            }

            // No result is produced, and WorkerCompleted does not read it.
            return null;
        }

        /// <summary>
        /// A cancelled run ends silently. Any other error is reported through ExceptionHandler with
        /// the refresh title and problem message, and a success needs no follow-up.
        /// </summary>
        private void WorkerCompleted(List<TreeItem> workspace, Object result, bool isCancelled, Exception error)
        {
            if (isCancelled) return;
            if (error != null)
                ExceptionHandler.Handle(FilesystemUIResources.RefreshWorkspace, FilesystemUIResources.ProblemRefreshingWorkspace, error);
        }

        private void RefreshComponent(ITeamRepository repository, string cfa, string workspaceId, string componentId, string componentName, IProgressMonitor monitor)
        {
            // Ten units: four for reading the component root, then six for each child refresh.
            monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(FilesystemUIResources.RefreshingComponent, componentName), 10);

            // Reads the versionable at path "/" in the given workspace and component; its children
            // are the component's top-level entries.
            VersionableDTO versionable = ScmClient.DefaultInstance.GetVersionableForPath(repository, workspaceId, componentId, "/", new SubProgressMonitor(monitor, 4));

            // A missing root, or a root with no children, ends the method after the lookup without
            // refreshing anything locally.
            if (versionable == null || versionable.Children == null)
                return;

            foreach (Versionable child in versionable.Children) {
                // Each top-level child is refreshed by passing the copy file area and the child's
                // name.
                FilesystemClient.DefaultInstance.RefreshResource(cfa, child.Name, new SubProgressMonitor(monitor, 6));
            }            
        }

    }
}
