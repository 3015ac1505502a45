/*
 * Makes the sandbox selected in a tree the current copy file area, then shows it in the sandbox
 * explorer tool window. PerformExecute compares the selection with the current area, asks for
 * confirmation when switching away from another sandbox, and records two flags. RunOperation reads
 * those flags on a blocking operation runner with a progress dialog, and RunCompleted then reports
 * failure or opens the explorer. The flags are instance state, so PerformExecute must set them
 * before RunOperation runs.
 */
using System;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.scm.service.cli;

using com.ibm.team.repository.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.client;
using com.ibm.team.repository.service;
using com.ibm.team.repository.common.transport;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.ui;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class ExploreSandboxCommandHandler : CommandHandler
    {
        private TreeView parent;
        /// <summary>
        /// Set only when the selection is a SandboxWorkingCopy; PerformExecute and ErrorMessage
        /// read sandbox.DisplayName, so the binding must be created with such a selection.
        /// </summary>
        private SandboxWorkingCopy sandbox;
        /// <summary>
        /// Set when the selected sandbox differs from the current copy file area or none is set.
        /// </summary>
        private bool needToChangeSandbox = false;
        /// <summary>
        /// Set only when an existing, different sandbox must be disconnected first.
        /// </summary>
        private bool closeFileAreasAndSolution = false;

        public ExploreSandboxCommandHandler(TreeView parentUI) :
            base(parentUI, SandboxCommands.ExploreCurrentSandbox)
        {
            parent = parentUI;
            TreeItem item = (TreeItem)parent.SelectedItem;
            if (item.Handle is SandboxWorkingCopy)
            {
                sandbox = item.Handle as SandboxWorkingCopy;

            }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            String currentSandbox = SyncCache.Instance.GetCopyFileArea();
            // Reset on every execution so values from an earlier run are not reused.
            needToChangeSandbox = false;
            closeFileAreasAndSolution = false;
            // Three cases, compared case-insensitively: no current area sets the flag without
            // prompting or closing; the same sandbox leaves it false, so RunOperation does nothing
            // but RunCompleted still opens the explorer; a different sandbox sets it and prompts
            // below.
            if ((currentSandbox == null) || (!(String.Equals(currentSandbox, sandbox.DisplayName, StringComparison.OrdinalIgnoreCase))))
            {
                needToChangeSandbox = true;
            }
            if ((currentSandbox != null) && (!(String.Equals(currentSandbox, sandbox.DisplayName, StringComparison.OrdinalIgnoreCase))))
            {
                // Two message variants are used, chosen by whether ScmUtil reports an empty
                // solution directory.
                String messageSuffix = (ScmUtil.GetSolutionDirectory() == String.Empty) ? SandboxExplorerResources.Disonnect_cfa_dialog_message : SandboxExplorerResources.Disconnect_dialog_message;
                MessageBoxResult userAction = MessageDialog.OkCancel(parent, SandboxExplorerResources.SET_SANDBOX_DIALOG_TITLE, messageSuffix, MessageBoxResult.Cancel);
                // Any answer other than OK stops here, before any operation starts.
                if (userAction != MessageBoxResult.OK)
                {
                    return;
                }
            }
            if ((currentSandbox != null) && (needToChangeSandbox))
            {
                closeFileAreasAndSolution = true;
            }
            IProgressViewer progressViewer = new com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog(parent, SandboxExplorerResources.SET_SANDBOX_DIALOG_TITLE);
            OperationRunner<object, object> runner = new OperationRunner<object, object>(progressViewer);
            // Running blocking means no other actions run while the current sandbox is being
            // disconnected.
            runner.IsBlocking = true; //we are disconnecting from the current connected sandbox so we must block any actions until this command ended.
            runner.Run(RunOperation, null, RunCompleted);
           
        }

        #region Operation Handling
        /// <summary>
        /// Progress totals 100, with 20 for closing, 30 for setting the path and 10 for updating
        /// the cache; the rest is never reported before Done.
        /// </summary>
        protected object RunOperation(object arg, IProgressMonitor monitor)
        {
            if (needToChangeSandbox)
            {
                try
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SandboxExplorerResources.SET_SANDBOX_MESSAGE, sandbox.DisplayName), 100);
                    if (closeFileAreasAndSolution)
                    {
                        SandboxUtil.CloseFileAreasAndSolution(new SubProgressMonitor(monitor, 20), SandboxExplorerResources.Operation_disconnecting_sandbox);
                    }
                    // Creates the sandbox folder if it is missing; an existing folder is left as
                    // is.
                    Directory.CreateDirectory(sandbox.DisplayName);
                    FilesystemClient.DefaultInstance.SetSandboxPath(sandbox.DisplayName, new SubProgressMonitor(monitor, 30));
					// The explore event is raised after the filesystem client has the new path and
					// before SyncCache records it as the current area.
					SandboxExplorerEventMediator.DefaultInstance.OnUserInitiatedExplore(ParentControl, sandbox.DisplayName);
                    SyncCache.Instance.SetCurrentCopyFileArea(sandbox.DisplayName, new SubProgressMonitor(monitor, 10));
                    return null;
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Error, "Error exploring sandbox " + e);
                    // Any failure is logged and rethrown as a CoreException with a fixed
                    // daemon-start message, the original exception attached as the cause.
                    throw new CoreException(new Status(Severity.ERROR, SandboxExplorerResources.Error_can_not_start_daemon), e);
                }
                finally
                {
                    monitor.Done();
                }
            }
        // With no change needed there is no work and no progress reporting.
        return null;
        }

        protected void RunCompleted(object arg, object result, bool isCancelled, Exception error)
        {
           
            // Cancellation goes through the same error path, with error possibly null.
            if (isCancelled || error != null)
            {
                ExceptionHandler.Handle(ParentControl, SandboxExplorerResources.EXPLORE_SANDBOX_FAILED_TITLE, ErrorMessage, error);
            }
            else
            {
                // If the provider service is not available, completion does nothing visible.
                ISandboxToolWindowProvider toolWindowProvider = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SSandboxToolWindowProvider)) as ISandboxToolWindowProvider;
                if (toolWindowProvider != null)
                {
                    SandboxExplorerToolWindow toolWindow = toolWindowProvider.GetSandboxExplorerToolWindow();
                    toolWindow.GetSandboxExplorerUserControl(sandbox);
                }
                
            }
        }
        #endregion

         

        public override String ActionTitle
        {
            get { return "ExploreCurrentSandbox"; }
        }


        protected override string ErrorMessage
        {
            get { return String.Format(SandboxExplorerResources.EXPLORE_SANDBOX_FAILED_MESSAGE, sandbox.DisplayName); }
		}
    }

}
