/*
 * Deletes the selected sandbox items from the repository in a background operation with a progress
 * dialog, then refreshes the explorer. Execute turns each selected SandboxTreeItem that wraps a
 * file system item into a path relative to the copy file area read at construction. It hands that
 * list to an OperationRunner. RunOperation performs the repository delete and then re-explores the
 * current sandbox under the same monitor. RunCompleted reports a cancellation or error; on success
 * it raises the sandbox-populated event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.io;

using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;




namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
        class DeleteTopLevelFolderCommandHandler : CommandHandler
        {

            TreeView parent = null;
        string sandbox = null;
        public DeleteTopLevelFolderCommandHandler(TreeView parentUI) : base(parentUI, SandboxExplorerCommands.DeleteFromRepository)
            {
                parent = parentUI;
                this.sandbox = SyncCache.Instance.GetCopyFileArea();
            }

            protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
            {
                // This is a direct cast, so a parameter of any other type throws here.
                CustomTreeView tree = (CustomTreeView)args.Parameter;

                List<object> itemsList = tree.GetSelectedItems();
                List<string> itemList = new List<string>();
                foreach (object selected in itemsList)
                {

                    if (selected is SandboxTreeItem)
                    {

                        SandboxTreeItem item = selected as SandboxTreeItem;
                        object objectHandle = item.Handle;
                        if (objectHandle is SandboxItemWrapper)
                        {

                            System.IO.FileSystemInfo fileSystemInfo = (objectHandle as SandboxItemWrapper).Handle;
                            string path = fileSystemInfo.FullName;
                           // The repository delete takes paths relative to the copy file area
                           // rather than full paths.
                           string relativePath=ResilientPath.GetRelativePath(path, sandbox);
                            itemList.Add(relativePath);
                        }

                    }

                }

                // The progress dialog is owned by the tree and titled with ActionTitle.
                IProgressViewer progressViewer = new ProgressMonitorDialog(parent, ActionTitle);
                OperationRunner<List<string>, object> runner = new OperationRunner<List<string>,object>(progressViewer);
                runner.Run(new OperationRunner<List<string>, object>.RunWithProgress(RunOperation),
                                                                               itemList,
                               new OperationRunner<List<string>, object>.RunCompleted(RunCompleted));
                                                                   
                                                                  
            }
            protected object RunOperation(List<string> folders,IProgressMonitor monitor)
            {
                try
                {
                    
                    // Total work is 100 units. The delete is given 70 and the explore step 4, so
                    // 26 units are never reported before Done.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SandboxExplorerResources.DELETING_FOLDERS), 100);
                    
                    FilesystemClient.DefaultInstance.DeleteInRepository(this.sandbox, folders, new SubProgressMonitor(monitor, 70));
                    // The explore runs only after DeleteInRepository returns without throwing.
                    SandboxExplorerEventMediator.DefaultInstance.OnExploreSandbox(parent, SyncCache.Instance.CurrentSandbox, new SubProgressMonitor(monitor, 4));
                    return null;
                   
                }
                catch (Exception e)
                {
                    // Any exception from the delete or the explore is rethrown as a CoreException
                    // that keeps the original as its inner exception. The status text is the
                    // resource named for a daemon start failure.
                    throw new CoreException(new Status(Severity.ERROR, SandboxExplorerResources.Error_can_not_start_daemon), e);
                }
                finally
                {
                    // Done runs whether the operation succeeds or fails.
                    monitor.Done();
                }

             }
            protected void RunCompleted(Object arg,object result, bool isCancelled, Exception error)
            {

                // Cancellation and errors share one reporting path. On cancellation the error
                // passed to the handler can be null.
                if (isCancelled || error != null)
                {
                    
                    ExceptionHandler.HandleException(base.ParentControl, SandboxExplorerResources.DELETE_FROM_REPOSITORY_FAILED_TITLE, ErrorMessage, error);
                    return;
                }
               
                  // This line is reached only when the run was neither cancelled nor failed.
                  SandboxExplorerEventMediator.DefaultInstance.OnSandboxPopulated(parent, SyncCache.Instance.CurrentSandbox);
                

            }
              public override string ActionTitle
        {
            get {  return "DeleteSandboxFileOrFolder";  }
        }


            protected override string ErrorMessage
            {
                get {  return String.Format(SandboxExplorerResources.DELETE_FROM_REPOSITORY_FAILED_MESSAGE);  }
            }

        }

    }
