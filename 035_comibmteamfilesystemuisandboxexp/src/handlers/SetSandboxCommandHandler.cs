/*
 * Makes the sandbox selected in the tree the current one. PerformExecute compares the current copy
 * file area with the selected sandbox's DisplayName, ignoring case. When a different sandbox is
 * active it asks the user to confirm the disconnect, then records its decision in two flags. It
 * next runs RunOperation on an operation runner behind a progress dialog. That step closes the old
 * file areas and solution when required, creates the sandbox folder, and points the filesystem
 * client and SyncCache at it. RunCompleted reports failure or cancellation; otherwise, depending
 * on a preference, it may offer to open a solution from the new sandbox.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.exception;
using System.IO;
using System.Windows;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.service.cli;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers {
    class SetSandboxCommandHandler : CommandHandler {
        private System.Windows.Controls.TreeView parent;
        private SandboxWorkingCopy sandbox;
        //whether or not we have to close the existing file areas and the active solution in the workspace
        private bool closeFileAreasAndSolution;
        /// <summary>
        /// True when no copy file area is set or it differs from the selected sandbox; RunOperation
        /// does nothing unless it is set.
        /// </summary>
        private bool needToChangeSandbox;
        // Contains a list of projects under the sandbox, that need to be opened in a new workspace.
        private List<FileInfo> solutionsToOpenInNewSandbox = new List<FileInfo>();

        public SetSandboxCommandHandler(System.Windows.Controls.TreeView parentUI)
                : base(parentUI, SandboxCommands.SetCurrentSandbox) {
            this.parent = parentUI;
            // The selection is read when the handler is built. If its handle is not a
            // SandboxWorkingCopy, the sandbox field stays null.
            TreeItem selected = (TreeItem)parent.SelectedItem;
            if (selected.Handle is SandboxWorkingCopy)
                sandbox = selected.Handle as SandboxWorkingCopy;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e) {
            string currentFileArea = SyncCache.Instance.GetCopyFileArea();
            // Both flags are reset on every execution, so values from an earlier run do not carry
            // over.
            needToChangeSandbox = false;
            closeFileAreasAndSolution = false;
            // The comparison ignores case. For example, "C:\Work\Sb" and "c:\work\sb" count as the
            // same sandbox, so nothing is changed.
            if (currentFileArea == null || !(string.Equals(currentFileArea, sandbox.DisplayName, StringComparison.OrdinalIgnoreCase))) {
                needToChangeSandbox = true;
            }
            // The user is prompted only when another sandbox is active; when none is set yet, the
            // new one is applied without asking.
            if (currentFileArea != null && !(string.Equals(currentFileArea, sandbox.DisplayName, StringComparison.OrdinalIgnoreCase))) {
                //prompt to disconnect and change
                string msg = ScmUtil.GetSolutionDirectory() == string.Empty ? SandboxExplorerResources.Disonnect_cfa_dialog_message : SandboxExplorerResources.Disconnect_dialog_message;
                // Cancel is the default, and any answer except OK returns before any flag that
                // triggers closing is set.
                MessageBoxResult result = MessageDialog.OkCancel(parent, SandboxExplorerResources.SET_SANDBOX_DIALOG_TITLE, msg, MessageBoxResult.Cancel);
                if (result != MessageBoxResult.OK) {
                    //nothing to do
                    return;
                }
            }
            // The old file areas and solution are closed only when one is open and a different
            // sandbox was chosen.
            if (currentFileArea != null) {
                if (needToChangeSandbox) {
                    closeFileAreasAndSolution = true;
                }
            }
            IProgressViewer dialog = new ProgressMonitorDialog(parent, SandboxExplorerResources.SET_SANDBOX_DIALOG_TITLE);
            OperationRunner<object, object> runner = new OperationRunner<object, object>(dialog);
            runner.IsBlocking = true;
            runner.Run(RunOperation, null, RunCompleted);

        }
        protected object RunOperation(object arg, IProgressMonitor monitor) {
            if (needToChangeSandbox) {
                try {
                    // Of 100 work units, 20 go to closing, 50 to setting the sandbox path and 2 to
                    // updating the cache.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SandboxExplorerResources.SET_SANDBOX_MESSAGE, sandbox.DisplayName), 100);
                    /*
                     * First close the file areas and the solution. This needs ot be done
                     * since the next file area we open may or may not have the open solution.
                     */
                    if (closeFileAreasAndSolution) {
                        SandboxUtil.CloseFileAreasAndSolution(new SubProgressMonitor(monitor, 20), SandboxExplorerResources.Operation_disconnecting_sandbox);
                    }
                    // first make the folder
                    Directory.CreateDirectory(sandbox.DisplayName);
                    // The folder is created before the client is pointed at it;
                    // Directory.CreateDirectory leaves an existing folder as it is.
                    FilesystemClient.DefaultInstance.SetSandboxPath(sandbox.DisplayName, new SubProgressMonitor(monitor, 50));
                    // The cache is updated last, so if an earlier step throws, the cached current
                    // area keeps its old value.
                    SyncCache.Instance.SetCurrentCopyFileArea(sandbox.DisplayName, new SubProgressMonitor(monitor, 2));

                    return null;
                }
                catch (Exception e) {
                    // Any failure is wrapped in a CoreException with an error status, with the
                    // original kept as the inner exception.
                    throw new CoreException(
                            new com.ibm.team.foundation.core.status.Status(
                                    com.ibm.team.foundation.core.status.Severity.ERROR, SandboxExplorerResources.Error_Setting_Sandbox), e);
                }
                finally {
                    // Called in finally, so the monitor is closed on both success and failure.
                    monitor.Done();
                }
            }
            // When the selected sandbox is already current, no work is done.
            return null;
        }
        protected void RunCompleted(object arg, Object result, bool isCancelled, Exception error) {
            // A cancellation and an error both show the failure message; on a cancellation the
            // error may be null.
            if (isCancelled || error != null) {
                ExceptionHandler.Handle(ParentControl, SandboxExplorerResources.SET_SANDBOX_FAILED_TITLE, ErrorMessage, error);
                return; 
            }
            // The offer to open a solution depends only on the user preference, after a successful
            // run.
            if (ScmPreferences.Instance.PromptUserForSolutionOpen)
            {
                string title = SandboxExplorerResources.LoadWizardData_load_dialog_title;
                string message= SandboxExplorerResources.open_multiple_solution_dialog_message;
                MessageBoxResult answer  = MessageDialog.YesNo(title, message, MessageBoxResult.Yes);
                if (answer == MessageBoxResult.Yes)
                {
                    ScmUtil.OpenSolutionAndProjectDialog(sandbox.DisplayName);
                }
            }
        }

        public override string ActionTitle {
            get { return "SetCurrentSandbox"; }
        }

        protected override string ErrorMessage {
            get {
                // Uses sandbox.DisplayName, so the message names the sandbox the user tried to
                // set.
                return String.Format(SandboxExplorerResources.SET_SANDBOX_FAILED_MESSAGE, sandbox.DisplayName);
            }
        }
    }
}
