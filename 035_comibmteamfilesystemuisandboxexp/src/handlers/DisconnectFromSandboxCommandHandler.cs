/*
 * Disconnects selected share roots of a sandbox from the repository. Execute puts the full paths
 * of the selected SandboxTreeItems that wrap file system items into DisconnectArguments, together
 * with the copy file area read at construction. It then runs DisconnectOperation through an
 * OperationRunner marked blocking, with a progress dialog. On success, DisconnectCompleted raises
 * a folders-disconnected event through ScmEventMediator with the sandbox and the paths. Errors are
 * shown in a dialog, and cancellation ends silently. The item selected at construction is used
 * only by ErrorMessage.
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
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.util;


namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class DisconnectFromSandboxCommandHandler : CommandHandler
    {

        TreeView parent = null;
        SandboxItemWrapper wrapper = null;

        string sandbox = null;

       /// <summary>
       /// This is set from the construction-time selection. ErrorMessage reads its FullName, so the
       /// field needs to be non-null whenever that message is built.
       /// </summary>
       System.IO.FileSystemInfo fileSystemInfo = null;
       public DisconnectFromSandboxCommandHandler(TreeView parentUI)
            : base(parentUI, SandboxExplorerCommands.DisconnectFromRepository)
        {
            parent = parentUI;
            TreeItem treeItem = (TreeItem)parent.SelectedItem;
            if (treeItem.Handle is SandboxItemWrapper)
            {
                this.wrapper = treeItem.Handle as SandboxItemWrapper;
                this.fileSystemInfo = this.wrapper.Handle;
            }
            this.sandbox = SyncCache.Instance.GetCopyFileArea();
        }
         



        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {

            object obj = e.Parameter;

            // Any other parameter type makes execute do nothing.
            if (obj is CustomTreeView)
            {
                CustomTreeView tree = (CustomTreeView)obj;

                List<string> itemsList = new List<string>();

                foreach (object selected in tree.GetSelectedItems())
                {

                    if (selected is SandboxTreeItem)
                    {

                        SandboxTreeItem item = selected as SandboxTreeItem;
                        object objectHandle = item.Handle;
                        if (objectHandle is SandboxItemWrapper)
                        {

                            System.IO.FileSystemInfo fileSystemInfo = (objectHandle as SandboxItemWrapper).Handle;
                            string path = fileSystemInfo.FullName;
                            // Each selected path is passed as a share root. The code does not
                            // check for an empty selection, so the disconnect also runs with an
                            // empty list.
                            itemsList.Add(path);
                        }

                    }

                }
                DisconnectArguments argument = new DisconnectArguments();
                argument.IncludesSolution = false;
                argument.Sandbox = sandbox;
                argument.ShareRoots = itemsList;
                IProgressViewer progressViewer = new ProgressMonitorDialog(parent, SandboxExplorerResources.DISCONNECT_TITLE);
                OperationRunner<DisconnectArguments, object> runner = new OperationRunner<DisconnectArguments, object>(progressViewer);
                runner.IsBlocking = true;
                runner.Run(new OperationRunner<DisconnectArguments, object>.RunWithProgress(DisconnectOperation),
                                                                             argument,
                               new OperationRunner<DisconnectArguments, object>.RunCompleted(DisconnectCompleted));
            }

        }
        private object DisconnectOperation(DisconnectArguments args, IProgressMonitor monitor)
        {

            try
            {
               
                // Total work is 100 units: 90 go to the disconnect and 10 are reported in finally,
                // whether the disconnect succeeds or throws.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SandboxExplorerResources.DISCONNECTING_PROJECTS, 100);
                // The utility's return value becomes the result handed to DisconnectCompleted,
                // which does not read it.
                return ShareDisconnectUtility.Disconnect(args, new SubProgressMonitor(monitor, 90));
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }
        private void DisconnectCompleted(DisconnectArguments argument, object result, bool iscanceled, Exception exception)
        {
            // A cancelled run neither reports anything nor raises the event.
            if (iscanceled)
            {
                return;
            }
            if (exception != null)
            {

                ExceptionHandler.Handle(SandboxExplorerResources.DISCONNECT_TITLE,
                                        SandboxExplorerResources.COULD_NOT_DISCONNECT,
                                        exception);
                return;

            }

            // The share roots are copied into a new list, so the event receives a separate list
            // from the one held by the arguments.
            List<String> tempList = new List<String>();
            tempList.AddRange(argument.ShareRoots);
            
             com.ibm.team.scm.common.events.ScmEventMediator.DefaultInstance.OnFoldersDisconnected(argument.Sandbox, tempList);
        }

       
        public override string ActionTitle
        {
            get { return SandboxConstants.DISCONNECT_FROM_REPOSITORY_ACTION_NAME; }
        }


        protected override string ErrorMessage
        {
            get { return String.Format(SandboxExplorerResources.DISCONNECT_FROM_REPOSITORY_FAILED_MESSAGE, fileSystemInfo.FullName); }
        }

    }
    
}
