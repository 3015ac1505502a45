/*
 * Enables the stop-current-work command only when the selected work item has the same item id and
 * repository URL as the one CurrentWorkItemManager.DefaultInstance holds as current. The selection
 * can come from three kinds of sender: a WorkItemExplorer selection, a MenuItem whose
 * CommandParameter is a TreeView or a WorkItemDisplayWrapper, or a ContributedMenuItem whose Tag
 * is a WorkItemHistoryWrapper. On execution, the same three kinds of sender are turned into a
 * WorkItemHistoryWrapper plus a validated repository. When both exist, an OperationRunner runs
 * SaveWorkItem and then the SetCurrentWorkItem callback, which asks the manager to deactivate that
 * work item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.projectareaselection;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.workitem.ui.workitemhistory.data;

namespace com.ibm.team.workitem.ui.bindings
{
    class StopCurrentWorkItemBinding : CommandBinding
    {
        /// <summary>
        /// Wires the command to its handlers; WPF calls CanExecute to enable or disable the command
        /// and Executed when it is invoked.
        /// </summary>
        public StopCurrentWorkItemBinding() : base()
        {
            Command = WorkItemCommands.StopCurrentWork;
            Executed += StopCurrentWorkItemBinding_Executed;
            CanExecute += StopCurrentWorkItemBinding_CanExecute;
        }


        // 
        // This method checks for the following as the CanExecute condition:
        // Workitem is the currently active workitem
        // Workitem is from the same repository as the currently active workitem
        private void StopCurrentWorkItemBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled, so every early return and every unrecognised sender type leaves the
            // command unavailable.
            e.CanExecute = false;

            if (sender is WorkItemExplorer)
            {
                WorkItemExplorer wie = sender as WorkItemExplorer;
                if (wie != null && wie.GetSelectedItems() != null)
                {
                    List<WorkItemListViewItem> wilvList = wie.GetSelectedItems();
                    if (wilvList != null && wilvList.Count > 0)
                    {
                        // Only the first selected row is compared. If three rows are selected and
                        // the first is the current work item, the command is enabled whatever the
                        // other two are.
                        WorkItemListViewItem item = wilvList[0];

                        WorkItemHistoryWrapper currentWorkItem = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;

                        // Both item id and repository must match. The same item id in a work item
                        // from another repository does not enable the command.
                        if (currentWorkItem != null && item != null && (item.ItemId == currentWorkItem.ItemId && item.ProjectArea.Parent.ConnectionInfo.RepositoryURI == currentWorkItem.RepositoryURL))
                        {
                            e.CanExecute = true;
                        }
                    }
                }
            }
            else if (sender is MenuItem)
            {
                MenuItem mi = sender as MenuItem;
                if (mi == null) return;
                // A TreeView parameter means the command came from the work item history tree; any
                // other parameter is tried as a WorkItemDisplayWrapper.
                TreeView tv = mi.CommandParameter as TreeView;
                if (tv != null)
                {
                    WIHistoryTreeItem historyItem = tv.SelectedItem as WIHistoryTreeItem;
                    if (historyItem == null) return;
                    WorkItemHistoryWrapper wiWrapper = historyItem.Handle as WorkItemHistoryWrapper;
                    if (wiWrapper == null) return;
                    WorkItemHistoryWrapper currentWorkItem = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
                    if (currentWorkItem != null && (wiWrapper.ItemId == currentWorkItem.ItemId && wiWrapper.RepositoryURL == currentWorkItem.RepositoryURL))
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    WorkItemDisplayWrapper wi = mi.CommandParameter as WorkItemDisplayWrapper;
                    if (wi == null) return;

                    e.CanExecute = false;
                    WorkItemHistoryWrapper currentWorkItem = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
                    if (currentWorkItem != null && (wi.WorkItemItemID == currentWorkItem.ItemId && wi.RepositoryURL == currentWorkItem.RepositoryURL))
                    {
                        e.CanExecute = true;
                    }
                }
            }
            else if (sender is ContributedMenuItem)
            {
                ContributedMenuItem cmi = sender as ContributedMenuItem;
                if (cmi == null)
                    return;
                object tag = cmi.Tag;
                if (tag == null)
                    return;
                // Only a WorkItemHistoryWrapper tag can be compared with the current work item;
                // any other tag leaves the command disabled.
                WorkItemHistoryWrapper historyItem = tag as WorkItemHistoryWrapper;
                if (historyItem == null)
                    return;
                WorkItemHistoryWrapper currentWorkItem = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
                if (currentWorkItem != null && (historyItem.ItemId == currentWorkItem.ItemId && historyItem.RepositoryURL == currentWorkItem.RepositoryURL))
                {
                    e.CanExecute = true;
                }
            }
        }

        private void StopCurrentWorkItemBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each sender branch may leave these null; work runs only if both are set by the end.
            WorkItemHistoryWrapper wiw = null;
            com.ibm.team.repository.common.ITeamRepository repo = null;

            if (sender is WorkItemExplorer)
            {
                WorkItemExplorer wie = sender as WorkItemExplorer;
                if (wie == null)
                    return;

                if (wie != null && wie.GetSelectedItems() != null)
                {
                    List<WorkItemListViewItem> wilvList = wie.GetSelectedItems();
                    if (wilvList.Count > 0)
                    {
                        WorkItemListViewItem item = wilvList[0];

                        // Validate repository. 
                        repo = RepositoryConnectionUtils.ValidateRepositoryConnection(wie, item.ProjectArea.Parent.ConnectionInfo.RepositoryURI);
                        // A null result from ValidateRepositoryConnection means no usable
                        // connection, so nothing is stopped.
                        if (repo == null)
                            return;

                        // Builds a new history wrapper from the list row, because explorer rows
                        // are not history wrappers, and copies over the project area, its DTO item
                        // id and the work item type.
                        wiw = new WorkItemHistoryWrapper(repo.ConnectionInfo.RepositoryURI, item.ItemId, item.Summary, item.Id, repo);
                        wiw.ProjectArea = item.ProjectArea;
                        wiw.ProjectAreaItemId = item.ProjectArea.DTO.ItemId;
                        wiw.Type = item.WorkItemType;
                    }
                }
            }
            else if (sender is MenuItem)
            {
                MenuItem mi = sender as MenuItem;
                if (mi == null) return;
                TreeView tv = mi.CommandParameter as TreeView;
                if (tv != null)
                {
                    WIHistoryTreeItem historyItem = tv.SelectedItem as WIHistoryTreeItem;
                    if (historyItem == null) return;
                    wiw = historyItem.Handle as WorkItemHistoryWrapper;
                    if (wiw == null) return;
                    // The repository result is not checked here; a null repo is caught by the
                    // combined check before the operation runs.
                    repo = RepositoryConnectionUtils.ValidateRepositoryConnection(mi, wiw.RepositoryURL);
                }
                else
                {
                    WorkItemDisplayWrapper wi = mi.CommandParameter as WorkItemDisplayWrapper;
                    if (wi == null) return;
                    repo = RepositoryConnectionUtils.ValidateRepositoryConnection(mi, wi.RepositoryURL);
                    if (repo == null) return;

                    // int.TryParse leaves id at 0 when the text is not a number; a WorkItemID
                    // whose text is "123" gives 123.
                    int id = 0;
                    int.TryParse(wi.WorkItemID.ToString(), out id);

                    wiw = new WorkItemHistoryWrapper(wi.WorkItemItemID, wi.Summary, id, repo);
                }
            }

            else if (sender is ContributedMenuItem)
            {
                ContributedMenuItem cmi = sender as ContributedMenuItem;
                if (cmi == null)
                    return;
                object tag = cmi.Tag;
                if (tag == null)
                    return;
                wiw = tag as WorkItemHistoryWrapper;
                if (wiw == null)
                    return;
                repo = RepositoryConnectionUtils.ValidateRepositoryConnection(cmi, wiw.RepositoryURL);
            }

            // Runs the stop operation only when a wrapper was found and its repository connection
            // validated.
            if (wiw != null && repo != null)
            {
                SaveCurrentWorkItemOperation(wiw);
            }
        }

        /// <summary>
        /// Performs a "Stop Working" operation on the current work item.
        /// </summary>
        /// <param name="wiWrapper"></param>
        private void SaveCurrentWorkItemOperation(WorkItemHistoryWrapper wiWrapper)
        {
            // The operation runs with a HiddenProgressViewer rather than a visible progress
            // dialog.
            IProgressViewer viewer = new HiddenProgressViewer();
            OperationRunner<WorkItemHistoryWrapper, WorkItemDTO> runner = new OperationRunner<WorkItemHistoryWrapper, WorkItemDTO>(viewer);
            // SaveWorkItem is the operation body. SetCurrentWorkItem is the completion callback
            // and receives the same wrapper, the returned WorkItemDTO, a cancel flag and any
            // error.
            runner.Run(new OperationRunner<WorkItemHistoryWrapper, WorkItemDTO>.RunWithProgress(SaveWorkItem), wiWrapper, new OperationRunner<WorkItemHistoryWrapper, WorkItemDTO>.RunCompleted(SetCurrentWorkItem));
        }

        private WorkItemDTO SaveWorkItem(WorkItemHistoryWrapper wiWrapper, IProgressMonitor monitor)
        {
            // Opens a progress task of 10 units labelled with the start-working resource string.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.Current_WorkItem_Start_Working, 10);

            // Validate repository. 
            RepositoryConnectionUtils.ValidateRepositoryConnection(null, wiWrapper.RepositoryURL);

            WorkItemDTO wi = null;

            try
            {
            }
            finally
            {
                // The finally block closes the monitor even if the body throws.
                monitor.Done();
            }
            return wi;
        }

        /// <summary>
        /// Returns the stopWorking ActionID. Returns null if the wiWrapper doesn't have this Action.
        /// </summary>
        /// <param name="wiWrapper"></param>
        /// <returns></returns>
        private string GetStopWorkingActionID(WorkItemHistoryWrapper wiWrapper)
        {
            UIItemDTO[] uiItems;
            if (wiWrapper.State != null && wiWrapper.State.Identifier != null)
            {
                // Asks WorkItemClient for the "actionValues" available to this work item type in
                // its current state within its project area.
                uiItems = WorkItemClient.DefaultInstance.GetValues(wiWrapper.ProjectArea, wiWrapper.Type.Identifier, "actionValues", null, null, wiWrapper.State.Identifier, null, null);
                if (uiItems != null && uiItems.Length > 0)
                {
                    foreach (UIItemDTO uiItem in uiItems)
                    {
                        String uiItemId = uiItem.Id;
                        // Returns the first action whose id ends with "StopWorking", ignoring
                        // case. Failing that, an action whose label ends with "Stop Working" is
                        // taken. For example, an id ending in "stopworking" matches on the id test
                        // alone.
                        if (uiItemId.EndsWith("StopWorking", true, null))
                        {
                            return uiItem.Id;
                        }
                        else
                        {
                            if (uiItem.Label.EndsWith("Stop Working", true, null))
                            {
                                return uiItem.Id;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Completion callback: a cancelled or failed operation leaves the current work item
        /// untouched.
        /// </summary>
        private void SetCurrentWorkItem(WorkItemHistoryWrapper wiWrapper, WorkItemDTO workItem, bool isCanceled, Exception error)
        {
            // Make sure everything is ok (connection still there, etc) before proceeding
            if (isCanceled) return;
            else if (error != null) return;

            // Check to see if we are stopping the current workitem
            try
            {
                // The manager validates the wrapper against its current work item before
                // deactivating it.
                CurrentWorkItemManager.DefaultInstance.ValidateAndDeactivateCurrentWork(wiWrapper);
            }
            catch (Exception e)
            {
                // Exceptions are only traced as warnings and not rethrown, so a failed
                // deactivation is not shown to the user.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "StartCurrentWorkItemBinding::SaveCompleted: error " + e);
            }
        }
    }
}
