/*
 * Deletes a saved work item query from the work item tree. The command is enabled only when the
 * repository is logged in and the query is reported as editable. Execution asks for a Yes/No
 * confirmation and then starts a non-blocking operation, with status-bar progress, that posts the
 * delete to the server. On success the completion callback refreshes the tree node; for a
 * transient query inside a query folder, it refreshes the folder instead. The query id, project
 * area and tree item travel to the worker and callback as a three-element object array, read back
 * by index.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Threading;
using com.ibm.team.workitem.client.internalimpl;

namespace com.ibm.team.workitem.ui.bindings {
    internal class DeleteQueryBinding : CommandBinding {
        public DeleteQueryBinding() {
            this.Command = WorkItemCommands.DeleteQuery;
            CanExecute += new CanExecuteRoutedEventHandler(DeleteQueryBinding_CanExecute);
            Executed += new ExecutedRoutedEventHandler(DeleteQueryBinding_Executed);
        }

        private void DeleteQueryBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            // The query id and project area are read before the dialog, from the same sender whose
            // tree item is used afterwards.
            string QueryId = CommandHandlersUtil.GetQueryItemId(sender);

            MessageBoxResult result = MessageDialog.YesNo(WorkItemUIResources.WorkItemFolder_Delete_QUERY, WorkItemUIResources.WorkItemExplorer_DeleteQuery_Message, MessageBoxResult.No);
            // Only an explicit Yes proceeds; any other answer leaves the query in place and still
            // marks the event handled.
            if (result == MessageBoxResult.Yes) {
                TreeItem treeVItem = CommandHandlersUtil.GetTreeItem(sender);
                // If the tree item is not a WorkItemTreeViewItem, the as-cast yields null; the
                // delete still runs, but the completion callback skips the refresh.
                DeleteQueryOperation(QueryId, projectArea, treeVItem as WorkItemTreeViewItem);
            }
            e.Handled = true;
        }

        private void DeleteQueryBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            // Short-circuits, so GetQueryIsEditable is consulted only once a logged-in repository
            // is confirmed.
            e.CanExecute = ((projectArea != null) && projectArea.Parent != null && projectArea.Parent.State == TeamRepositoryState.STATE_LOGGED_IN) ? CommandHandlersUtil.GetQueryIsEditable(sender) : false;
        }

        private static void DeleteQueryOperation(String QueryId, ProjectAreaWorkingCopy projectArea, WorkItemTreeViewItem treeViewItem) {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "DeleteQueryBinding: Entering DeleteQueryOperation");
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, WorkItemUIResources.WorkItemFolder_Delete_QUERY);
            // IsBlocking is false, so the UI stays usable while the delete runs; progress appears
            // in the status bar of the calling thread's dispatcher.
            OperationRunner<object[], Object> operation = new OperationRunner<object[], Object>(progressViewer) { IsBlocking = false };
            // Positions 0, 1 and 2 must stay in step with par[0], par[1] and argument[2] in the
            // callbacks.
            operation.Run(DeleteQueryOperationRun, new object[3] { QueryId, projectArea, treeViewItem }, DeleteQueryOperationCompleted);
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "DeleteQueryBinding: Exiting DeleteQueryOperation");
        }

        private static object DeleteQueryOperationRun(object[] par, IProgressMonitor monitor) {
            // The 40 units are split as 30 for the server post's sub-monitor plus a final
            // Worked(40); the finally block closes the monitor even if the post throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemFolder_Delete_QUERY, 40);
            try {
                string QueryId = par[0] as string;
                ProjectAreaWorkingCopy projectArea = par[1] as ProjectAreaWorkingCopy;

                QueryClient.DefaultInstance.PostDeleteQuery(QueryId, projectArea, new SubProgressMonitor(monitor, 30));
                monitor.Worked(40);
            } finally {
                monitor.Done();
            }
            return null;
        }

        private static void DeleteQueryOperationCompleted(object[] argument, Object result, bool isCanceled, Exception exception) {
            // A cancelled run returns silently. A failed run is reported and skips the refresh, so
            // the tree still shows the query.
            if (isCanceled) {
                return;
            }
            if (exception != null) {
                ExceptionHandler.Handle(WorkItemUIResources.WorkItemFolder_Delete_QUERY, WorkItemUIResources.Error_Deleting_Queries_Message1, exception);
                return;
            }
            try {
                WorkItemTreeViewItem treeItem = argument[2] as WorkItemTreeViewItem;
                if (treeItem != null) {
                    // The dispatcher is taken from the clicked item before treeItem may be
                    // replaced by its parent.
                    Dispatcher viewDispatcher = CommandHandlersUtil.GetDispatcher(treeItem);
                    // Example: for a transient query whose parent is a My Queries node, the
                    // refresh targets that My Queries node rather than the query item. Any other
                    // parent type leaves the item itself as the target.
                    if (WorkItemTreeItemType.TRANSIENT_QUERY.Equals(treeItem.Type)) {
                        WorkItemTreeViewItem treeViewItem = treeItem.Parent as WorkItemTreeViewItem;
                        if (treeViewItem != null) {
                            if (WorkItemTreeItemType.MY_QUERIES.Equals(treeViewItem.Type) ||
                                    WorkItemTreeItemType.TEAM_QUERIES.Equals(treeViewItem.Type) ||
                                    WorkItemTreeItemType.PRIVATE_QUERIES.Equals(treeViewItem.Type) ||
                                    WorkItemTreeItemType.PUBLIC_QUERIES.Equals(treeViewItem.Type) ||
                                    WorkItemTreeItemType.TEAM_QUERIES_CONTAINER.Equals(treeViewItem.Type) ||
                                    WorkItemTreeItemType.PRIVATE_QUERIES_CONTAINER.Equals(treeViewItem.Type) ||
                                    WorkItemTreeItemType.PUBLIC_QUERIES_CONTAINER.Equals(treeViewItem.Type)) {
                                treeItem = treeViewItem;
                            }
                        }
                    }
                    WorkItemTeamArtifactsMenuManager.RefreshWorkItemTreeItem(treeItem, viewDispatcher);

                }
            } catch (Exception e) {
                // Refresh failures are reported with the same message as a failed delete.
                ExceptionHandler.Handle(WorkItemUIResources.WorkItemFolder_Delete_QUERY, WorkItemUIResources.Error_Deleting_Queries_Message1, e);
            }
        }        
    }
}
