/*
 * Refreshes the local state of files and folders selected in the sandbox explorer, then updates
 * the tree. PerformExecute turns the selection into a minimal path list, or notes that the sandbox
 * root itself was picked, and hands the list to RunOperation through an operation runner with a
 * progress dialog. RunOperation asks the filesystem client to refresh, then has the event mediator
 * either re-explore the whole sandbox or refresh just the listed folders. RunCompleted reports
 * errors or signals that the sandbox was repopulated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class RefreshFileOrFolderCommandHandler : CommandHandler
    {
        public override string ActionTitle
        {
            get { return "RefreshFileOrFolder";}       
        }

        /// <summary>
        /// Read once in the constructor; this handler keeps using that area even if the current
        /// copy file area changes afterwards.
        /// </summary>
        private string sandbox;

        /// <summary>
        /// Reset at the start of each run; set when the sandbox root is among the selected items.
        /// </summary>
        private bool isSandboxIncludedInRefresh;

        private TreeView parentTreeView;

        protected override string ErrorMessage
        {
            get { return string.Format(SandboxExplorerResources.REFRESH_SANDBOX_FAILED_MESSAGE, sandbox); }
        }

        public RefreshFileOrFolderCommandHandler(TreeView parentUI) : base(parentUI, SandboxExplorerCommands.Refresh)
        {
            sandbox = SyncCache.Instance.GetCopyFileArea();  
            parentTreeView = parentUI;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var arg = e.Parameter;
            isSandboxIncludedInRefresh = false;

            List<string> resourcesToRefresh = new List<string>();
        
            // Only a CustomTreeView passed as the command parameter triggers work; any other
            // parameter makes the command do nothing.
            if (arg is CustomTreeView)
            {
                CustomTreeView selectedTreeView = (CustomTreeView)arg;
                List<Object> selectedItems = selectedTreeView.GetSelectedItems();

          
                foreach (var selectedItem in selectedItems)
                {
                    if (selectedItem is SandboxTreeItem)
                    {
                        SandboxTreeItem item = selectedItem as SandboxTreeItem;
                        var handle = item.Handle;

                        if (handle is SandboxItemWrapper)
                        {
                            var wrappedItem = (handle as SandboxItemWrapper).Handle;
                            string path = wrappedItem.FullName;

                            // Once the root is selected the per-item list no longer matters, so
                            // the loop stops and later items are not examined.
                            if (sandbox.Equals(path, StringComparison.OrdinalIgnoreCase))
                            {
                                isSandboxIncludedInRefresh = true;// Refresh on entire sandbox;
                                break;
                            }

                            AddPathToRefreshList(ref resourcesToRefresh, path);
                        }
                    }
                }

                IProgressViewer progress = new ProgressMonitorDialog(ParentControl, ActionTitle);
                OperationRunner<string[], Object> runner = new OperationRunner<string[], Object>(progress);
                runner.Run(RunOperation, resourcesToRefresh.ToArray(), RunCompleted);
            }          
        }

        /// <summary>
        /// Merges a path into the list so no entry is nested in another, by case-insensitive
        /// path-prefix test. Example: list ["C:\s\a\b"] plus "C:\s\a" gives ["C:\s\a"]; list
        /// ["C:\s\a"] plus "C:\s\a\b" stays ["C:\s\a"].
        /// </summary>
        private void AddPathToRefreshList(ref List<string> refreshList, string path)
        {
            var count = 0;
            bool isPathAdded = false;

            List<string> sortedList = new List<string>();

            foreach (var refreshPath in refreshList)
            {               
                // The existing entry lies inside the new path, so it is dropped and the new path
                // takes its slot, once only. For ["C:\s\a\x", "C:\s\a\y", "C:\s\b"] plus "C:\s\a",
                // the result is ["C:\s\a", "C:\s\b"].
                if (IsSameOrNested(refreshPath, path))
                {
                    if (!isPathAdded)
                    {
                        isPathAdded = true;
                        sortedList.Add(path);

                    }
                }                   
                else if (!IsSameOrNested(path, refreshPath)) //Not a case of nested resources being refreshed
                {
                    // Neither path contains the other, so the existing entry stays in its place.
                    sortedList.Add(refreshPath);
                }               
                else
                {
                    // The new path is already covered by this entry, so the entry is kept and the
                    // flag stops the new path from being appended at the end.
                    sortedList.Add(refreshPath);
                    isPathAdded = true;
                }

                count++;
            }

            if (!isPathAdded) //This indicates this path is not already included in the refresh
            {
                sortedList.Add(path);
            }

            refreshList.Clear();
            refreshList.AddRange(sortedList);
        }

        private static bool IsSameOrNested(string child, string parent)
        {
            // Trailing separators are trimmed so "C:\s\a\" and "C:\s\a" compare alike. A separator
            // is required after the prefix, so a sibling such as "C:\s\ab" is not treated as
            // inside "C:\s\a". Both separator styles are accepted, and every comparison ignores
            // case.
            string trimmed = parent.TrimEnd('\\', '/');
            return child.Equals(parent, StringComparison.OrdinalIgnoreCase)
                || child.Equals(trimmed, StringComparison.OrdinalIgnoreCase)
                || child.StartsWith(trimmed + "\\", StringComparison.OrdinalIgnoreCase)
                || child.StartsWith(trimmed + "/", StringComparison.OrdinalIgnoreCase);
        }

        protected Object RunOperation(string[] resourcesToRefresh, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SandboxExplorerResources.REFRESH_LOCAL_CHANGES_MESSAGE), 100);

            try
            {
                monitor.Worked(1);
                // When the root was selected, null is passed to the client in place of the list.
                if (isSandboxIncludedInRefresh)
                {
                    resourcesToRefresh = null;
                }
                // Work is split as 1 unit before, 4 here, 4 for the tree update and 1 in finally:
                // 10 of the 100 begun.
                FilesystemClient.DefaultInstance.RefreshResources(sandbox, resourcesToRefresh, new SubProgressMonitor(monitor, 4));

                // The same flag chooses the mediator call. The else branch depends on it, because
                // only there is the array still non-null, which AddRange needs.
                if (isSandboxIncludedInRefresh)
                {

                    SandboxExplorerEventMediator.DefaultInstance.OnExploreSandbox(parentTreeView, SyncCache.Instance.CurrentSandbox, new SubProgressMonitor(monitor, 4));
                }
                else
                {
                    var foldersToRefresh = new List<string>();
                    foldersToRefresh.AddRange(resourcesToRefresh);
                    SandboxExplorerEventMediator.DefaultInstance.OnRefreshFolders(parentTreeView, SyncCache.Instance.CurrentSandbox, foldersToRefresh, new SubProgressMonitor(monitor, 4));
                }
                
                return null;
            }
            finally

            {
                // Runs whether or not the refresh threw, so the monitor is closed in both cases.
                monitor.Worked(1);
                monitor.Done();
            }
        }

        protected void RunCompleted(Object arg, Object result, bool isCancelled, Exception error)
        {
            if (isCancelled || error != null)
            {
                ExceptionHandler.Handle(ParentControl, SandboxExplorerResources.REFRESH_LOCAL_CHANGES_FAILED_TITLE, ErrorMessage, error);
            }
            else if (isSandboxIncludedInRefresh)
            {
                // Only a whole-sandbox refresh raises the populated event; a folder refresh sends
                // no completion event from here.
                SandboxExplorerEventMediator.DefaultInstance.OnSandboxPopulated(parentTreeView, SyncCache.Instance.CurrentSandbox);
            }
        }
        
    }
}
