/*
 * Moves a file or folder selected in a sandbox tree to another folder in the repository. The
 * constructor reads the tree's current selection and the copy file area into fields.
 * PerformExecute then picks one of two paths: a top-level folder goes straight to
 * MoveInRepositoryUtility, and anything else asks the user for a destination and runs RunOperation
 * in the background with a progress dialog. RunCompleted reports a failure or cancellation.
 * RunOperation and ErrorMessage read the fields set at construction, so the item that is moved is
 * whatever was selected when the handler was built.
 */
using System;

using System.Windows;
using System.Windows.Input;

using System.Windows.Controls;

using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.handlers;

using com.ibm.team.filesystem.ui.sandboxexplorer.resources;

using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.sandboxexplorer.dialogs;

using com.ibm.team.foundation.ui;

using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.operationrunner;

using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.rest.client.resource;

using com.ibm.team.scm.ui.util;


namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers {
    class MoveInRepositoryCommandHandler : CommandHandler {

        private TreeView parent;
        private SandboxItemWrapper wrapper;
        private string sandbox;
        private string fileOrFolderFullName;
        private bool isTopLevelFolder;

        /// <summary>
        /// Starts empty and is only set once the dialog is confirmed, so an error message formatted
        /// before that shows an empty destination.
        /// </summary>
        private string moveDestination = "";

        public MoveInRepositoryCommandHandler(TreeView parentUI): base(parentUI, SandboxExplorerCommands.MoveTopLevelInRepository)
        {
            this.parent = parentUI;

            // The cast needs SelectedItem to be a TreeItem. If its Handle is not a
            // SandboxItemWrapper, wrapper and fileOrFolderFullName stay null and isTopLevelFolder
            // stays false.
            TreeItem ti = (TreeItem)this.parent.SelectedItem;
            if (ti.Handle is SandboxItemWrapper)
            {
                wrapper = ti.Handle as SandboxItemWrapper;
                fileOrFolderFullName = wrapper.Handle.FullName;
                isTopLevelFolder = SandboxUtil.IsTopLevelFolder(wrapper.Handle);
            }

            sandbox = SyncCache.Instance.GetCopyFileArea();
       }



    /// <summary>
    /// Does nothing unless the parameter is a CustomTreeView whose selected SandboxTreeItem holds a
    /// SandboxItemWrapper.
    /// </summary>
    protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e) {

        object param = e.Parameter;
        if (param is CustomTreeView)
        {
            CustomTreeView browseTreeView = (CustomTreeView)param;
            SandboxTreeItem parentItem = browseTreeView.SelectedItem as SandboxTreeItem;

            if (parentItem != null)
            {
                object handle = parentItem.Handle;
                if (handle is SandboxItemWrapper)
                {
                    if (isTopLevelFolder)
                    {
                        // This path takes the full name from the browse tree's selection, not from
                        // the constructor's fields. It shows no dialog and no progress runner.
                        MoveInRepositoryUtility.MoveResourcesInRepository(sandbox, ((SandboxItemWrapper)handle).Handle.FullName);
                    }
                    else
                    {
                        MoveInSandboxDialog dialog = new MoveInSandboxDialog(ParentControl, sandbox);
                        WPFUtil.ShowModalDialog(dialog);

                        // DialogResult is a nullable bool, so comparing with true skips both an
                        // explicit cancel (false) and a closed dialog (null).
                        if (dialog.DialogResult == true)
                        {
                            moveDestination = dialog.DestinationFolder;


                            IProgressViewer viewer = new ProgressMonitorDialog(parent, ActionTitle);
                            OperationRunner<String, ResourcePropertiesDTO> opRunner = new OperationRunner<String, ResourcePropertiesDTO>(viewer);

                            // The destination folder is passed to RunOperation. RunCompleted then
                            // receives that same folder together with the result, the cancel flag
                            // or the error.
                            opRunner.Run(RunOperation, dialog.DestinationFolder, RunCompleted);

                        }
                    }
                }
            }
        }
    }

        protected ResourcePropertiesDTO RunOperation (String destinatinFolder, IProgressMonitor monitor)
        {
            try
            {
                // Progress is charged as 10 units here, 20 to each of the three client calls, and
                // 10 in the finally block.
                monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SandboxExplorerResources.MOVE_IN_REPOSITORY_MESSAGE, fileOrFolderFullName, destinatinFolder), 100);

                monitor.Worked(10);
                int workedUnits = 20;
                
                //get the sandbox relative path and its itemId
                ResourcePropertiesDTO source    = FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, fileOrFolderFullName, false, new SubProgressMonitor(monitor, workedUnits));
                // Records the source's item id and path as a prospective move victim before the
                // move is requested.
                SandboxInformatonCache.DefaultInstance.AddProspectiveMoveVictims(source.ItemId, fileOrFolderFullName);
                
                //get the sandbox root component itemId
                ResourcePropertiesDTO destination       = FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, destinatinFolder, false, new SubProgressMonitor(monitor, workedUnits));
                // The component id and name come from the destination's share, so the target is
                // the component that contains the destination folder.
                String componentId  = destination.Share.ComponentItemId;
                
                String destItemId   = destination.ItemId;

                FilesystemClient.DefaultInstance.MoveInRepository(sandbox, source,
                                                                  componentId, destination.Share.ComponentName, destItemId,
                                                                  new PendingChangesDilemma().Instruction, new OutOfSyncDilemma().Instruction,
                                                                  new SubProgressMonitor(monitor, workedUnits));

                return source;
            } finally {
                monitor.Worked(10);
                monitor.Done();
            }
        }



        protected void RunCompleted (string destinationFolder, ResourcePropertiesDTO sourceProperties, bool isCancelled, Exception error)
        {
            // A successful move does nothing here. A cancellation with no error still reaches
            // HandleException, with a null error.
            if (isCancelled || error != null)
            {
                if (error != null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error moving folder " + error);
                }
                ExceptionHandler.HandleException (ParentControl, SandboxExplorerResources.MOVE_IN_REPOSITORY_FAILED_TITLE, ErrorMessage, error);
            } 
        }






        public override string ActionTitle
        {
            // Used as the title of the progress dialog.
            get { return "MoveSandboxFileOrFolder"; }
        }

        protected override string ErrorMessage {
            get
            {
                return string.Format(SandboxExplorerResources.MOVE_IN_REPOSITORY_FAILED_MESSAGE, fileOrFolderFullName, moveDestination);
            }
        }
    }
}
