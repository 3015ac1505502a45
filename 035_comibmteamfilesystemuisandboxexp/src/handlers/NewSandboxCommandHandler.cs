/*
 * Runs the New Sandbox command. It asks for a folder and confirms that the user wants to
 * disconnect from a different previous sandbox. Then it switches the client to that folder in a
 * blocking operation that shows progress. PerformExecute stores the chosen path and the close flag
 * in fields. RunOperation and RunCompleted read those fields later, so they depend on
 * PerformExecute setting them first.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.dialogs;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.service.cli;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class NewSandboxCommandHandler : CommandHandler
    {
        private TreeView parent;
        private bool closeFileAreasAndSolution;
        private string chosenSandbox;

        public NewSandboxCommandHandler(TreeView parentUI)
            : base(parentUI, SandboxCommands.NewSandbox)
        {
            parent = parentUI;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // A cancelled dialog returns false, and nothing else happens.
            bool chooseSandboxResult = ChooseASandbox();
            bool sandboxChanged = false;

            if (chooseSandboxResult)
            {
                string previousSandbox = SyncCache.Instance.GetCopyFileArea();
                // Paths are compared ignoring case. For example, "C:\Work" against "c:\work"
                // counts as the same sandbox, so there is no prompt and sandboxChanged stays
                // false.
                if (previousSandbox != null && !string.Equals(previousSandbox, chosenSandbox, System.StringComparison.OrdinalIgnoreCase))
                {

                    // The wording depends on whether a solution directory is currently known.
                    string message = ScmUtil.GetSolutionDirectory() == string.Empty ? SandboxExplorerResources.Disonnect_cfa_dialog_message : 
                        SandboxExplorerResources.Disconnect_dialog_message;

                    // Cancel is the default button. Anything other than OK leaves the current
                    // sandbox untouched.
                    MessageBoxResult result = MessageDialog.OkCancel(parent,
                        SandboxExplorerResources.SET_SANDBOX_DIALOG_TITLE, message, MessageBoxResult.Cancel);

                    if (result != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                // With no previous sandbox there is no prompt, but the path still counts as
                // changed, so the operation runs.
                if (previousSandbox == null || !string.Equals(previousSandbox, chosenSandbox, System.StringComparison.OrdinalIgnoreCase))
                {
                    sandboxChanged = true;
                }

                // Open file areas and the solution are closed only when a previous sandbox
                // existed.
                if (previousSandbox != null)
                {
                    closeFileAreasAndSolution = true;
                }

                if (sandboxChanged)
                {
                    var dialog = new ProgressMonitorDialog(parent, SandboxExplorerResources.SET_SANDBOX_DIALOG_TITLE);
                    var runner = new OperationRunner<object, object>(dialog);
                    // Blocking makes the command wait for the operation to finish. RunCompleted
                    // then runs with the outcome.
                    runner.IsBlocking = true;

                    runner.Run(RunOperation, null, RunCompleted);
                }
            }
        }

        private bool ChooseASandbox()
        {
            NewSandboxDialog dialog = new NewSandboxDialog(parent);
            WPFUtil.ShowModalDialog(dialog);
            if (dialog.DialogResult == true)
            {
                chosenSandbox = dialog.SelectedPath;
                return true;
            }

            return false;
        }

        protected object RunOperation(object arg, IProgressMonitor monitor)
        {
            try
            {
                // Of the 100 work units, the sub-monitors below take 20, 50 and 2.
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SandboxExplorerResources.SET_SANDBOX_MESSAGE, chosenSandbox), 100);

                if (closeFileAreasAndSolution)
                {
                    SandboxUtil.CloseFileAreasAndSolution(
                        new SubProgressMonitor(monitor, 20),
                        SandboxExplorerResources.Operation_disconnecting_sandbox);
                }

                // Create the target directory if it doesn't exist
                Directory.CreateDirectory(chosenSandbox);

                // this will start the daemon, our main goal            
                FilesystemClient.DefaultInstance.SetSandboxPath(chosenSandbox, new SubProgressMonitor(monitor, 50));

                // The cache is updated only after SetSandboxPath returns. A failure before this
                // point leaves the cache on the old sandbox.
                SyncCache.Instance.SetCurrentCopyFileArea(chosenSandbox, new SubProgressMonitor(monitor, 2));
                return null;
            }
            catch (System.Exception e)
            {
                // Any failure at any step is reported as the daemon start error, and the original
                // exception is kept as the cause.
                throw new CoreException(new Status(Severity.ERROR, SandboxExplorerResources.Error_can_not_start_daemon), e);
            }
            finally
            {
                // This runs on both success and failure, so the progress monitor is always closed.
                monitor.Done();
            }
        }

        protected void RunCompleted(object arg, object result, bool isCancelled, System.Exception error)
        {
            // A cancelled run shows no error, even when an error is present.
            if (error != null && !isCancelled)
            {
                ExceptionHandler.Handle(ParentControl, SandboxExplorerResources.SET_SANDBOX_FAILED_TITLE, ErrorMessage, error);
            }

            if (isCancelled || (error != null))
            {
                return;
            }

            // The open-solution prompt appears only after a successful switch and only when the
            // preference is on.
            if (ScmPreferences.Instance.PromptUserForSolutionOpen)
            {
                string title = SandboxExplorerResources.OPEN_PROJECT_SOLUTION_TITLE;
                string msg = SandboxExplorerResources.open_multiple_solution_dialog_message;
                MessageBoxResult msgResult = MessageDialog.YesNo(title, msg, MessageBoxResult.Yes);
                if (msgResult == MessageBoxResult.Yes)
                {
                    ScmUtil.OpenSolutionAndProjectDialog(chosenSandbox);
                }
            }
        }

        public override string ActionTitle
        {
            get { return "NewSandbox"; }
        }

        protected override string ErrorMessage
        {
            // Uses the current chosenSandbox, so the message names the path from the latest
            // dialog.
            get { return string.Format(SandboxExplorerResources.SET_SANDBOX_FAILED_MESSAGE, chosenSandbox); ; }
        }
    }
}
