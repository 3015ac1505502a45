/*
 * Refreshes local changes in the copy file area reported by SyncCache. PerformExecute looks up
 * that sandbox and asks the user in RefreshSandboxDialog which files and folders to refresh. It
 * then runs WorkerRun through an OperationRunner with a progress dialog, and WorkerCompleted
 * reports any error. The sandbox field is set in PerformExecute and read later by ActionTitle and
 * WorkerRun, so it has to be assigned before the runner starts.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.uiutil;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class RefreshLocalChangesHandler : CommandHandler
    {
        private readonly PendingChangesControl control;
        /// <summary>
        /// Assigned on each execution. Before the first one it is null, which string.Format turns
        /// into an empty slot in ActionTitle.
        /// </summary>
        private string sandbox;

        public RefreshLocalChangesHandler(PendingChangesControl parentControl)
            : base(parentControl, PendingChangesCommands.RefreshLocalChanges)
        {
            control = parentControl;
        }

        public override string ActionTitle
        {
            get
            {
                return string.Format(FilesystemUIResources.RefreshLocalChanges_Title, sandbox);
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.RefreshLocalChanges_Failed;
            }
        }

        #region ICommandHandler methods
        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs ea)
        {
            // get the sandbox that we'll be refreshing
            sandbox = SyncCache.Instance.GetCopyFileArea();

            // An empty path, or a sandbox directory that no longer exists, ends the command
            // silently, with no dialog and no message.
            if (string.IsNullOrEmpty(sandbox) || !Directory.Exists(sandbox))
            {
                return;
            }

            RefreshSandboxDialog dialog = new RefreshSandboxDialog(base.ParentControl, sandbox);
            WPFUtil.ShowModalDialog(dialog);

            // check the passed resources
            if (!dialog.DialogResult.HasValue)
            {
                return;
            }

            bool? dialogResult = dialog.DialogResult;
            // Only an explicit true continues, and both false and null stop here.
            if (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue)
            {
                return;
            }

            // get the list of resources (a list of files/folders the user wants to refresh
            String[] dialogResults = dialog.GetSelectedPathList();

            // create the progress viewer
            IProgressViewer progressViewer = new ProgressMonitorDialog(control, ActionTitle);

            OperationRunner<String[], object> runner = new OperationRunner<string[], object>(progressViewer);
            runner.Run(WorkerRun, dialogResults, WorkerCompleted);
        }

        private object WorkerRun(string[] resourcesToRefresh, IProgressMonitor monitor)
        {
            // The work is split into ten units: one before the refresh, eight for
            // RefreshResources, and one in finally. That last unit is recorded even if the refresh
            // throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor,
                FilesystemUIResources.RefreshLocalChanges_Progress, 10);

            try
            {
                monitor.Worked(1);

                // The sandbox comes from the field set in PerformExecute, not from the runner
                // argument.
                FilesystemClient.DefaultInstance.RefreshResources(sandbox, resourcesToRefresh, new SubProgressMonitor(monitor, 8));

            }
            finally
            {
                monitor.Worked(1);
                monitor.Done();
            }

            return null;
        }

        private void WorkerCompleted(string[] resourcesToRefresh, object result, bool isCancelled, Exception error)
        {
            // Cancellation is silent, and only a non-null error reaches the exception handler.
            if (isCancelled)
            {
                return;
            }

            if (error != null)
            {
                ExceptionHandler.HandleException(control, ActionTitle, ErrorMessage, error);
            }
        }

        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            // The command is always enabled. A missing sandbox is only detected when it runs.
            return true;
        }
        #endregion
    }
}
