/*
 * Removes sandboxes that are selected in the explorer tree. Selected sandboxes other than the
 * current one are dropped at once from the tree and the history file. The current sandbox, matched
 * by display name without regard to case, is removed only after the user confirms and a blocking
 * OperationRunner disconnects it. RunOperation runs under a progress dialog. It either closes the
 * file areas and the open solution or only unsets the sandbox, depending on a flag that
 * PerformExecute sets. RunCompleted then removes the history entry or reports the error.
 */
using System;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.service.cli;

using System.Linq;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    /// <summary>command Handler for remove sandbox command</summary>
    class RemoveSandboxCommandHandler : CommandHandler
    {
        private System.Windows.Controls.TreeView parent;
        /// <summary>
        /// Taken from SyncCache when the handler is built; RunOperation uses only its DisplayName,
        /// for the progress text.
        /// </summary>
        private SandboxWorkingCopy sandbox;
        /// <summary>
        /// Written in PerformExecute before the runner starts and read in RunOperation, so it must
        /// be set on every path that reaches runner.Run.
        /// </summary>
        private bool closeFileAreasAndSolution;
        
        public RemoveSandboxCommandHandler(System.Windows.Controls.TreeView parentUI)
            : base(parentUI, SandboxCommands.RemoveSandbox)
        {
            parent = parentUI;
            sandbox = SyncCache.Instance.CurrentSandbox;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {
            object parameter = e.Parameter;
            if (parameter is CustomTreeView)
            {
                CustomTreeView treeView = (CustomTreeView)parameter;
                List<object> selectedTreeItems = treeView.GetSelectedItems();

                bool found = false;
                TreeItem treeItemToRemove = null;

                // Example: with "Dev" current, selecting "dev" and "Test" removes "Test" here at
                // once, while "dev" waits for confirmation below; if several entries match, the
                // last one wins.
                foreach (object item in selectedTreeItems)
                {
                    if (item is TreeItem)
                    {
                        TreeItem treeItem = item as TreeItem;
                        if (treeItem.Handle is SandboxWorkingCopy)
                        {
                            SandboxWorkingCopy sbWorkingCopy = treeItem.Handle as SandboxWorkingCopy;

                            
                            // Comparison is OrdinalIgnoreCase against the client's current sandbox
                            // name, so a display name differing only in case still counts as
                            // current.
                            if (sbWorkingCopy.DisplayName.Equals(com.ibm.team.filesystem.client.FilesystemClient.DefaultInstance.CurrentSandbox, StringComparison.OrdinalIgnoreCase))
                            {
                                found = true;
                                treeItemToRemove = treeItem;
                                continue;
                            }

                            // Non-current sandboxes need no disconnect, so their removal skips the
                            // dialog and the progress runner.
                            RemoveSandboxFromHistory(treeItem);

                        }
                    }
                }

                // Removing the current sandbox closes the sandbox's solution automatically
                if (found && treeItemToRemove != null)
                {
                    //Ask user before performing remove sandbox operation
                    string dialogMessage = ScmUtil.GetSolutionDirectory() == string.Empty ? SandboxExplorerResources.Remove_cfa_dialog_message : SandboxExplorerResources.Remove_dialog_message;

                    // Cancel is the default result, so dismissing the dialog leaves the sandbox in
                    // place after the non-current ones are already gone.
                    MessageBoxResult confirmResult = MessageDialog.OkCancel(parent, SandboxExplorerResources.REMOVE_SANDBOX_DIALOG_TITLE, dialogMessage, MessageBoxResult.Cancel);
                    
                    // The flag is set before the confirmation result is checked, from whether a
                    // solution is open now.
                    closeFileAreasAndSolution = false;
                    if (!string.IsNullOrEmpty(ScmUtil.GetSolutionDirectory()))
                    {
                        closeFileAreasAndSolution = true;
                    }

                    if (confirmResult != MessageBoxResult.OK)
                    {
                        return;
                    }

                    ProgressMonitorDialog monitor = new ProgressMonitorDialog(parent, SandboxExplorerResources.REMOVE_SANDBOX_DIALOG_TITLE);
                    OperationRunner<TreeItem, object> runner = new OperationRunner<TreeItem, object>(monitor);
                    // Blocking means the runner does not return until the operation ends;
                    // RunCompleted then gets the same tree item passed here.
                    runner.IsBlocking = true;

                    runner.Run(new OperationRunner<TreeItem, object>.RunWithProgress(RunOperation),
                        treeItemToRemove,
                        new OperationRunner<TreeItem, object>.RunCompleted(RunCompleted));

                }
            }
        }

        private void RemoveSandboxFromHistory(TreeItem treeItem)
        {
            //remove the tree item and remove the entry from the file
            treeItem.Parent.Remove(treeItem);
            // Tree removal happens before the history update; the handle cast yields null if the
            // handle is not a SandboxWorkingCopy.
            SandboxHistoryManager.DefaultInstance.RemoveHistoryEntry(treeItem.Handle as SandboxWorkingCopy);
        }

        protected object RunOperation(TreeItem treeItem, IProgressMonitor monitor)
        {
            try
            {
                // Work is declared as 100 units, and the disconnect sub-monitor below consumes 20
                // of them.
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SandboxExplorerResources.REMOVE_SANDBOX_MESSAGE, sandbox.DisplayName), 100);

                if (closeFileAreasAndSolution)
                {
                    SandboxUtil.CloseFileAreasAndSolution(new SubProgressMonitor(monitor, 20), SandboxExplorerResources.Operation_disconnecting_sandbox);
                }
                else
                {
                    SandboxUtil.UnsetSandbox(new SubProgressMonitor(monitor, 20), SandboxExplorerResources.Operation_disconnecting_sandbox);
                }

                return null;
            }
            catch (Exception e)
            {
                // Any failure is wrapped in a CoreException with an error Status, which then
                // surfaces in RunCompleted as the error argument.
                throw new CoreException(new Status(Severity.ERROR, SandboxExplorerResources.Error_Removing_Sandbox), e);
            }
            finally
            {
                // Runs on success and on failure, so the progress dialog always finishes.
                monitor.Done();
            }
        }

        protected void RunCompleted(TreeItem treeItem, object result, bool isCancelled, Exception error)
        {
            // Cancellation also goes to the error handler, even when error is null, and the
            // history entry is then kept.
            if (isCancelled || error != null)
            {
                ExceptionHandler.Handle(ParentControl, SandboxExplorerResources.REMOVE_SANDBOX_FAILED_TITLE, ErrorMessage, error);
            }
            else
            {
                // The current sandbox leaves the tree and history only after a clean disconnect,
                // followed by the mediator's notification.
                RemoveSandboxFromHistory(treeItem);
                SandboxExplorerEventMediator.DefaultInstance.OnRemoveCurrentSandbox(ParentControl);
            }
        }

        public override string ActionTitle
        {
            get { return "RemoveSandbox"; }
        }

        protected override string ErrorMessage
        {
            // string.Format with no arguments still parses braces, so a literal brace in the
            // resource must be doubled or it raises FormatException.
            get { return string.Format(SandboxExplorerResources.REMOVE_SANDBOX_FAILED_MESSAGE); }
        }
    }
}
