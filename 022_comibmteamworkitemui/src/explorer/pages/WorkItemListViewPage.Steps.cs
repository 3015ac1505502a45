using System;
using System.Diagnostics;
using System.Windows.Input;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.explorer.pages
{
    /// <summary>
    /// The steps that follow the background work of the result list: after the columns' details
    /// are fetched, the columns are built and the rows fetched; after the rows, the status line
    /// shows the count and the state and resolution menus are prepared.
    /// </summary>
    public partial class WorkItemListViewPage
    {
        private void AddColumns(WorkItemInput workItemInput, object result, bool isCanceled, Exception error)
        {
            isUpdateColumnsRunnerBusy = false;
            CommandManager.InvalidateRequerySuggested();
            if (isCanceled)
            {
                return;
            }
            if (error != null)
            {
                ReportError(error);
                return;
            }
            try
            {
                UpdateViewColumns();
                CreateRows(workItemInput);
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "WorkItemListViewPage::AddColumns: error " + e);
            }
        }

        private void ShowResult(WorkItemInput workItemInput, object result, bool isCanceled, Exception error)
        {
            isCreateRowsRunnerBusy = false;
            CommandManager.InvalidateRequerySuggested();
            if (isCanceled)
            {
                // CancelExecutingQuery has already reported the rows received so far.
                return;
            }
            if (error != null)
            {
                ReportError(error);
                return;
            }
            // The rows shown (ExistingWorkItems is a new list when the cache is not used).
            WorkItemListViewItems items = workItemListView.DataContext as WorkItemListViewItems;
            if (Input != null && items != null)
            {
                control.SetRetrievalFinishedLabelContent(items.Count, items.TotalSize, Input.Name);
            }
            RetrieveAndDisplayStateResolutionContextMenus(workItemInput);
        }

        /// <summary>
        /// The state and resolution values are there now (the context menu offers them); the
        /// status line, which showed the fetch, shows the count again.
        /// </summary>
        private void DisplayStateResolutionContextMenusInfos(WorkItemInput workItemInput, object result, bool isCanceled, Exception error)
        {
            isUpdateColumnsRunnerBusy = false;
            CommandManager.InvalidateRequerySuggested();
            if (error != null)
            {
                RTCTrace.Msg(TraceLevel.Warning, "WorkItemListViewPage: the state and resolution values could not be fetched: " + error.Message);
            }
            // The rows shown (ExistingWorkItems is a new list when the cache is not used).
            WorkItemListViewItems items = workItemListView.DataContext as WorkItemListViewItems;
            if (!isCanceled && Input != null && items != null)
            {
                control.SetRetrievalFinishedLabelContent(items.Count, items.TotalSize, Input.Name);
            }
        }

        private void ReportError(Exception error)
        {
            string message = error.InnerException != null ? error.InnerException.Message : error.Message;
            control.SetLabelContent(message);
            RTCTrace.Msg(TraceLevel.Warning, WorkItemUIResources.WorkItemExplorer_ErrorExecutingQuery);
            RTCTrace.Msg(TraceLevel.Warning, error.Message);
        }
    }
}
