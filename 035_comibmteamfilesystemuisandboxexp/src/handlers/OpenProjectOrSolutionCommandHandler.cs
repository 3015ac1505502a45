/*
 * Opens a project or solution from a sandbox chosen in the tree, first making that sandbox the
 * current copy file area if it is not already. PerformExecute compares the current area with the
 * sandbox path and asks for confirmation when another area is active. It then runs RunOperation
 * under a blocking progress dialog. RunCompleted either reports a failure or opens the
 * solution/project dialog on the sandbox path. The two flags carry the decision from
 * PerformExecute into RunOperation.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.service.cli;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class OpenProjectOrSolutionCommandHandler : CommandHandler
    {
        TreeView parent;

        SandboxWorkingCopy sandbox;

        bool needToChangeSandbox;

        bool closeFileAreasAndSolution;

        public OpenProjectOrSolutionCommandHandler(TreeView parentUI) : base(parentUI, SandboxCommands.OpenSolutionOrProjectInSandbox)
        {
            parent = parentUI;
            // The selection is read once, when the handler is built; if the selected item's handle
            // is not a SandboxWorkingCopy, sandbox stays null.
            var item = (TreeItem)parent.SelectedItem;
            if (item.Handle is SandboxWorkingCopy)
            {
                sandbox = item.Handle as SandboxWorkingCopy;
            }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
			string currentSandbox = SyncCache.Instance.GetCopyFileArea();
			needToChangeSandbox = false;
			closeFileAreasAndSolution = false;
			
			// Names compare ignoring case, so a current area "C:\Work" and a sandbox "c:\work"
			// count as the same, and nothing is switched or prompted.
			if(currentSandbox == null || !string.Equals(currentSandbox, sandbox.DisplayName, StringComparison.OrdinalIgnoreCase))
			{
                needToChangeSandbox = true;
            }

			// Only a switch away from an existing area is confirmed. The dialog defaults to
			// Cancel, and any answer but OK ends the command with no work done. The wording
			// depends on whether a solution directory is known.
			if(currentSandbox != null && !string.Equals(currentSandbox, sandbox.DisplayName, StringComparison.OrdinalIgnoreCase))
			{
                string message = ScmUtil.GetSolutionDirectory() == string.Empty ?
                SandboxExplorerResources.Disonnect_cfa_dialog_message : SandboxExplorerResources.Disconnect_dialog_message;
                var cancelConfirmDialog = MessageDialog.OkCancel(parent, 
                                                                SandboxExplorerResources.SET_SANDBOX_DIALOG_TITLE,
                                                                message,
                                                                MessageBoxResult.Cancel);
                if (cancelConfirmDialog != MessageBoxResult.OK)
                {
                     return;
                }
			}

			// Closing is needed exactly when an area is active and differs; with no current area
			// the sandbox is set without closing anything.
			if(currentSandbox != null &&needToChangeSandbox)
			{
                closeFileAreasAndSolution = true;
			}
			
            IProgressViewer progress = new ProgressMonitorDialog(parent, SandboxExplorerResources.SET_SANDBOX_DIALOG_TITLE);
            OperationRunner<object, Object> runner = new OperationRunner<object, Object>(progress);
            runner.IsBlocking = true;
            runner.Run(RunOperation, null, RunCompleted);
        }

        protected object RunOperation(object arg, IProgressMonitor monitor)
        {
            // When the sandbox is already current, this does nothing and RunCompleted goes
            // straight to opening the dialog.
            if (needToChangeSandbox)
            {
                try
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SandboxExplorerResources.SET_SANDBOX_MESSAGE, sandbox.DisplayName), 100);

                    if (closeFileAreasAndSolution)
                    {
                        SandboxUtil.CloseFileAreasAndSolution(new SubProgressMonitor(monitor, 20), SandboxExplorerResources.Operation_disconnecting_sandbox);
                    }

                    // DisplayName serves as the folder path here; CreateDirectory leaves an
                    // existing folder as it is.
                    Directory.CreateDirectory(sandbox.DisplayName);

                    // Of the 100 units begun, the sub-monitors take 20 for closing, 50 here and 2
                    // below: 72 in all, or 52 when nothing is closed.
                    FilesystemClient.DefaultInstance.SetSandboxPath(sandbox.DisplayName, new SubProgressMonitor(monitor, 50));

                    SyncCache.Instance.SetCurrentCopyFileArea(sandbox.DisplayName, new SubProgressMonitor(monitor, 2));

                    return null;
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error opening project/solution from sandbox " + e);
                    // Any failure in the switch, including an IO error from CreateDirectory, is
                    // traced and rethrown with the daemon-start message, keeping the original as
                    // the inner exception. Done still runs in finally.
                    throw new com.ibm.team.foundation.core.exception.CoreException(
                            new com.ibm.team.foundation.core.status.Status(com.ibm.team.foundation.core.status.Severity.ERROR, SandboxExplorerResources.Error_can_not_start_daemon), e);
                }
                finally
                {
                    monitor.Done();
                }
            }            

            return null;
        }

        protected void RunCompleted(Object arg, Object result, bool isCancelled, Exception error)
        {
            if (isCancelled || error != null)
            {
                ExceptionHandler.Handle(ParentControl, SandboxExplorerResources.OPEN_PROJECT_SOLUTION_FAILED_TITLE, ErrorMessage, error);
            }
            else
            {
                ScmUtil.OpenSolutionAndProjectDialog(sandbox.DisplayName);
            }
        }

        public override string ActionTitle
        {
            get { return SandboxCommands.OpenSolutionOrProjectInSandbox.Name; }
        }

        protected override string ErrorMessage
        {
            get { return string.Format(SandboxExplorerResources.OPEN_PROJECT_SOLUTION_FAILED_MESSAGE, sandbox.DisplayName); }
        }
    }
}
