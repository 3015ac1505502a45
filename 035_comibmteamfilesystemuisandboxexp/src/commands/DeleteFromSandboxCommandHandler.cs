/*
 * Deletes the files and folders selected in a sandbox tree view after a yes/no confirmation, then
 * refreshes the affected folders. PerformExecute gathers the selected paths through
 * AddPathToDeleteList, which drops entries already covered by a selected ancestor. It then hands
 * the array to an OperationRunner with a progress dialog. RunOperation deletes in the background,
 * refreshes the client and the explorer for each parent folder, and RunCompleted reports
 * cancellation or errors. The copy file area read at construction feeds both the refresh and the
 * failure message.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;


namespace com.ibm.team.filesystem.ui.sandboxexplorer.commands
{
    class DeleteFromSandboxCommandHandler : CommandHandler
    {
        private string sandbox;
        private TreeView parentTreeView;
        public DeleteFromSandboxCommandHandler(TreeView parentUI)
            : base(parentUI, SandboxExplorerCommands.DeleteFromSandbox)
        {
            // Captured once when the handler is built, so later refreshes and the error text use
            // this area rather than one read at execution time.
            this.sandbox = SyncCache.Instance.GetCopyFileArea();
            this.parentTreeView = parentUI;
        }
        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {
            object parameter = e.Parameter;
            
            // No is the default answer, and a No response returns before any path is collected.
            MessageBoxResult response = MessageDialog.YesNo(this.parentTreeView, SandboxExplorerResources.DELETE_QUESTION_TITLE, SandboxExplorerResources.DELETE_QUESTION, MessageBoxResult.No);
            if (response.Equals(MessageBoxResult.No))
            {
                return;
            }
            System.Collections.Generic.List<FileSystemInfo> deleteList = new System.Collections.Generic.List<FileSystemInfo>();

            // Nothing is deleted unless the command parameter is a CustomTreeView. Only selected
            // SandboxTreeItems whose handle is a SandboxItemWrapper contribute a path.
            if (parameter is CustomTreeView)
            {
                List<object> items = (parameter as CustomTreeView).GetSelectedItems();

                foreach (object item in items)
                {
                    if (item is SandboxTreeItem)
                    {
                        SandboxTreeItem sti = item as SandboxTreeItem;
                        object handle = sti.Handle;
                        if (handle is SandboxItemWrapper)
                        {
                            FileSystemInfo path = (handle as SandboxItemWrapper).Handle;
                            AddPathToDeleteList(ref deleteList, path);
                        }
                    }
                }
                IProgressViewer viewer = new ProgressMonitorDialog(this.ParentControl, this.ActionTitle);
                OperationRunner<FileSystemInfo[], object> runner = new OperationRunner<FileSystemInfo[], object>(viewer);
                runner.Run(RunOperation, deleteList.ToArray(), RunCompleted);
            }
        }

        /// <summary>
        /// Merges path into the list so that no entry lies inside another. Example: with
        /// C:\s\a\x.txt and C:\s\a\y.txt listed, adding C:\s\a replaces both with a single C:\s\a;
        /// adding C:\s\a\b.txt afterwards keeps C:\s\a and adds nothing. Unrelated entries keep
        /// their order and a new path goes last.
        /// </summary>
        private void AddPathToDeleteList(ref List<FileSystemInfo> deleteList, FileSystemInfo path)
        {
            int index = 0;
            bool alreadyAdded = false;
            List<FileSystemInfo> newList = new List<FileSystemInfo>();
            foreach (FileSystemInfo tempPath in deleteList)
            {
                // An existing entry equal to or under the new path is dropped, and the new path
                // takes the place of the first such entry only.
                if (IsSameOrInside(tempPath.FullName, path.FullName))
                {
                    if (!alreadyAdded)
                    {
                        alreadyAdded = true;
                        newList.Add(path);
                    }
                }
                else
                {
                    // The new path is already covered by this ancestor, so the ancestor stays and
                    // alreadyAdded stops the new path from being appended at the end.
                    if (IsSameOrInside(path.FullName, tempPath.FullName))
                    {
                        newList.Add(tempPath);
                        alreadyAdded = true;
                    }
                    else
                    {
                        newList.Add(tempPath);
                    }
                }
                index++;
            }
            if (!alreadyAdded)
            {
                newList.Add(path);
            }
            deleteList.Clear();
            deleteList.AddRange(newList);
        }

        /// <summary>
        /// Compares lowercased paths with trailing separators removed. A separator must follow the
        /// container prefix, so C:\s\ab is not treated as inside C:\s\a, while C:\s\a\ and C:\s\a
        /// count as the same.
        /// </summary>
        private static bool IsSameOrInside(string candidate, string container)
        {
            string candidatePath = candidate.ToLower().TrimEnd(Path.DirectorySeparatorChar);
            string containerPath = container.ToLower().TrimEnd(Path.DirectorySeparatorChar);
            return candidatePath == containerPath || candidatePath.StartsWith(containerPath + Path.DirectorySeparatorChar);
        }

        protected object RunOperation(System.IO.FileSystemInfo[] resourcesToDelete, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SandboxExplorerResources.DELETE_FROM_SANDBOX_MESSAGE), 100);
            try
            {
                List<FileSystemInfo> fileInfosToDelete = new List<FileSystemInfo>();
                fileInfosToDelete.AddRange(resourcesToDelete);

                // Parent folders are collected before anything is deleted, lowercased and without
                // duplicates, because the deleted entries themselves can no longer be refreshed.
                List<string> parentsOfDeletedResources = new List<string>();
                foreach (FileSystemInfo fileInfo in fileInfosToDelete)
                {
                    string parentPath = ResilientPath.GetDirectoryName(fileInfo.FullName);
                    if (!parentsOfDeletedResources.Contains(parentPath.ToLower()))
                    {
                        parentsOfDeletedResources.Add(parentPath.ToLower());
                    }
                }

                foreach (System.IO.FileSystemInfo fileInfo in fileInfosToDelete)
                {
                    // Directories are removed recursively with their contents. The merged list
                    // means no entry is also listed under an ancestor that is deleted in the same
                    // run.
                    if (fileInfo is System.IO.DirectoryInfo)
                    {
                        (fileInfo as System.IO.DirectoryInfo).Delete(true);
                    }
                    else
                    {
                        fileInfo.Delete();
                    }
                }
                monitor.Worked(1);

                // The client rescans the parent folders, then the explorer tree is told to refresh
                // them. Each of these two steps gets a sub-monitor worth 4 of the 100 units
                // started above.
                FilesystemClient.DefaultInstance.RefreshResources(sandbox, parentsOfDeletedResources.ToArray(), new SubProgressMonitor(monitor, 4));
                if (parentsOfDeletedResources.Count != 0)
                {
                    SandboxExplorerEventMediator.DefaultInstance.OnRefreshFolders(this.parentTreeView, SyncCache.Instance.CurrentSandbox, parentsOfDeletedResources, new SubProgressMonitor(monitor, 4));
                }
                return null;
            }
            finally
            {
                // Runs on success and on exceptions, so the progress monitor gets its final unit
                // and Done either way.
                monitor.Worked(1);
                monitor.Done();
            }
        }
        protected void RunCompleted(Object arg, object result, Boolean isCancelled, Exception error)
        {
            // Cancellation is also passed to ExceptionHandler, with a null error. The trace
            // warning is written only when an exception exists.
            if (isCancelled || error != null)
            {
                if (error != null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error deleting from sandbox " + error);
                }
                ExceptionHandler.Handle(this.ParentControl, SandboxExplorerResources.DELETE_FROM_SANDBOX_FAILED_TITLE, this.ErrorMessage, error);
            }
        }
        public override string ActionTitle
        {
            get { return "DeleteFromSandbox"; }
        }
        protected override String ErrorMessage
        {
            get { return String.Format(SandboxExplorerResources.DELETE_FROM_SANDBOX_FAILED_MESSAGE, sandbox); }
        }
    }
}
