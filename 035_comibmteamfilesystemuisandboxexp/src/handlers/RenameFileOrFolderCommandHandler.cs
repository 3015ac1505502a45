/*
 * Renames a sandbox file or folder. A top-level folder is renamed in the repository by its
 * resource properties; any other item goes through the client's Rename. The item is fixed from the
 * tree selection at construction. Execute only checks that the current selection is still a
 * wrapped sandbox item, then asks for a new name in a modal dialog that starts with the current
 * name. A non-empty answer is stored for ErrorMessage and passed to RunOperation on a background
 * runner. RunCompleted traces any error and shows cancellations and errors.
 */
using System;
using System.Diagnostics;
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
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.RTC.NET.diagnostic;


namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class RenameFileOrFolderCommandHandler : CommandHandler
    {

        TreeView parent = null;
        SandboxItemWrapper wrapper = null;

        string sandbox = null;

        System.IO.FileSystemInfo fileSystemInfo = null;

        string newFileOrFolderName = string.Empty;


        public RenameFileOrFolderCommandHandler(TreeView parentUI)
            : base(parentUI, SandboxExplorerCommands.RenameInRepository)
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

            if (obj is CustomTreeView)
            {
                CustomTreeView tree = (CustomTreeView)obj;

                SandboxTreeItem selected = tree.SelectedItem as SandboxTreeItem;
                if (selected != null)
                {

                    object o = selected.Handle;
                    if (o is SandboxItemWrapper)

                    {
                        string RenameTitle = SandboxExplorerResources.RENAME_FILE_TITLE;
                        // The dialog title and the rename both use the construction-time
                        // fileSystemInfo, not the selection checked just above.
                        if (fileSystemInfo is DirectoryInfo)
                        {
                            RenameTitle = SandboxExplorerResources.RENAME_FOLDER_TITLE;
                        }

                        InputDialog renameDialog = new InputDialog(base.ParentControl, RenameTitle, SandboxExplorerResources.NEW_NAME_MESSAGE, @fileSystemInfo.Name);
                        WPFUtil.ShowModalDialog(renameDialog);

                        // A null or empty result ends the command without any rename.
                        if (!string.IsNullOrEmpty(renameDialog.Result))
                        {

                            // Stored in a field so ErrorMessage can name both the old and the new
                            // name.
                            newFileOrFolderName = renameDialog.Result;

                            IProgressViewer progressViewer = new ProgressMonitorDialog(parent, ActionTitle);
                            OperationRunner<string, object> runner = new OperationRunner<string, object>(progressViewer);
                            runner.Run(new OperationRunner<string, object>.RunWithProgress(RunOperation),
                                                                   renameDialog.Result,
                                                                   new OperationRunner<string, object>.RunCompleted(RunCompleted));
                        }
                    }
                }
            }
        }


        protected object RunOperation(string newName, IProgressMonitor monitor)
        {
            try
            {
                // Of 100 units, 10 are reported first, then 20 + 50 for a top-level folder or 70
                // otherwise, then 10 in finally. Either path reaches 90 when nothing fails.
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SandboxExplorerResources.RENAME_IN_REPOSITORY_MESSAGE, fileSystemInfo.Name, newName), 100);
                monitor.Worked(10);
                // The destination is the new name joined to the item's parent folder. For example,
                // C:\sb\proj\a.txt renamed to b.txt targets C:\sb\proj\b.txt.
                DirectoryInfo parent = Directory.GetParent(fileSystemInfo.FullName);
                string destination = ResilientPath.Combine(parent.FullName, newName);

                // On this path the repository rename uses the fetched resource properties and the
                // old name; the destination computed above is not used.
                if (SandboxUtil.IsTopLevelFolder(fileSystemInfo))
                {
                    ResourcePropertiesDTO resourceProperty = FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, wrapper.Handle.FullName, false, new SubProgressMonitor(monitor, 20));
                    FilesystemClient.DefaultInstance.RenameInRepository(sandbox, resourceProperty, newName, @fileSystemInfo.Name, new SubProgressMonitor(monitor, 50));

                }
                else
                {
                    // Other items are renamed from their full path to the destination in the same
                    // parent folder.
                    FilesystemClient.DefaultInstance.Rename(sandbox,@fileSystemInfo.FullName, destination, new SubProgressMonitor(monitor, 70));
                }
                return null;

            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }

        }
        protected void RunCompleted(string newName,object result, bool isCancelled, Exception error)
        {

                // Nothing further happens in this method after a successful rename.
                if (isCancelled || error != null)
                {
                    if (error != null)
                    {
                        // The error is also written to the trace at warning level before it is
                        // shown to the user.
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, @"Error renaming file or folder " + error);
                    }
                    ExceptionHandler.Handle(ParentControl, SandboxExplorerResources.RENAME_IN_REPOSITORY_FAILED_TITLE, ErrorMessage, error);
                }

        }
        public override string ActionTitle
        {
            get { return "MoveSandboxFileOrFolder"; }
        }


        protected override string ErrorMessage
        {
            // Names the old item and the last name entered. Before any name is entered, the new
            // name is the empty string.
            get { return String.Format(SandboxExplorerResources.RENAME_IN_REPOSITORY_FAILED_MESSAGE, fileSystemInfo.Name, newFileOrFolderName); }
        }

    }
}
