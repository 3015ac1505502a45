/*
 * Shares the selected sandbox files or folders into the repository. PerformExecute gathers the
 * paths of the selected sandbox items from the CustomTreeView parameter and feeds them to the
 * share wizard. If the wizard is confirmed, it builds ShareArguments from the wizard output and
 * runs ShareOperation behind a progress dialog. ShareOperation calls ShareDisconnectUtility.Share,
 * whose out parameters fill fields recording whether a new workspace or component was created.
 * ShareCompleted reads those fields to raise the matching refresh event, reports any error, and
 * announces the shared folders through the SCM event mediator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.scm.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.util;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.common.events;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers {
    class ShareFromSandboxCommandHandler : CommandHandler {
        private System.Windows.Controls.TreeView parent;
        SandboxItemWrapper wrapper;
        private String sandbox;

        /// <summary>
        /// Holds the last selected item seen in PerformExecute; only ErrorMessage reads it.
        /// </summary>
        private FileSystemInfo fileSystemInfo;
        /// <summary>
        /// ShareOperation sets this and the next two fields through out parameters; ShareCompleted
        /// reads them afterwards, so they pass state from the operation to its completion callback.
        /// </summary>
        private bool newComponentCreated;
        private bool newWorkspaceCreated;

        private WorkspaceWorkingCopy shareToNewComponentWorkspace;

        public ShareFromSandboxCommandHandler(System.Windows.Controls.TreeView parentUI)
                : base(parentUI, SandboxExplorerCommands.ShareInRepository) {
            this.parent = parentUI;
            // The current sandbox is captured when the handler is built, not when the command
            // runs.
            sandbox = FilesystemClient.DefaultInstance.CurrentSandbox;
        }


        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e) {
            Object obj = e.Parameter;

            if (obj is CustomTreeView) {
                List<string> fileNames = new List<string>();
                CustomTreeView tree = (CustomTreeView)obj;
                List<Object> selectedItems = tree.GetSelectedItems();
                // Stays empty and is handed to the wizard as its default ignore list.
                List<Pattern> ignoreList = new List<Pattern>();

                foreach (Object selectedItem in selectedItems) {
                    if (selectedItem is SandboxTreeItem) {
                        SandboxTreeItem item = (SandboxTreeItem)selectedItem;
                        Object bindingHandle = item.Handle;
                        if (bindingHandle is SandboxItemWrapper) {
                            FileSystemInfo info = (bindingHandle as SandboxItemWrapper).Handle;
                            // Overwritten for each item, so after the loop it holds the last
                            // qualifying selection.
                            fileSystemInfo = info;
                            string bindingPath = info.FullName;
                            fileNames.Add(bindingPath);
                        }
                    }
                }


                WizardInput data = new WizardInput();
                data.Sandbox = sandbox;
                data.ShareRoots = fileNames;
                // The selection serves as both the candidate and the preselected share roots.
                data.SelectedShareRoots = fileNames;
                // Ignores are offered for review only when nothing shareable was selected.
                data.ReviewIgnores = fileNames.Count == 0;
                data.DefaultIgnoreList = ignoreList;


                WizardDialogBox dialog = new WizardDialogBox(null, data);
                bool? result = WPFUtil.ShowModalDialog(dialog);

                // Unless the wizard is confirmed, the command returns without sharing.
                if (!result.Value) {
                    return;
                }

                WizardOutput output = dialog.WizardOutput;

                // now run the operation
                ShareArguments args = new ShareArguments();
                args.Output = output;
                args.Sandbox = sandbox;
                // Only the chosen roots are shared, not a whole solution.
                args.ShareSolution = false;
                // The roots come from the wizard output rather than the original selection, so any
                // changes made in the wizard apply.
                args.ShareRoots = output.ShareRoots;

                IProgressViewer progressDialog = new ProgressMonitorDialog(parent, SandboxExplorerResources.SHARE_TITLE);
                OperationRunner<ShareArguments, ShareResultDTO> runner = new OperationRunner<ShareArguments, ShareResultDTO>(progressDialog);
                runner.IsBlocking = true;
                runner.Run(ShareOperation, args, ShareCompleted);
            }
        }

        ShareResultDTO ShareOperation(ShareArguments args, IProgressMonitor monitor) {
            try {
                monitor = ProgressMonitorUtil.BeginWork(monitor, SandboxExplorerResources.SHARING_SELECTED, 100);
                // Share gets 90 of the 100 work units; the remaining 10 are reported in finally.
                return ShareDisconnectUtility.Share(args,out newComponentCreated, out newWorkspaceCreated, out shareToNewComponentWorkspace, new SubProgressMonitor(monitor, 90));

            }
            finally {
                // Runs even when Share throws, so the monitor still reaches its total and is
                // closed.
                monitor.Worked(10);
                monitor.Done();
            }
        }

        private void ShareCompleted(ShareArguments args, ShareResultDTO result, bool isCancelled, Exception error) {
            // A new workspace takes precedence: all workspace groups are refreshed. Only when no
            // new workspace was created does a new component refresh just its own workspace.
            if (newWorkspaceCreated) {
                RefreshMyWorkspaces();
            }
            else {
                if (newComponentCreated) {
                    RefreshWorkspaceWithNewComponent(shareToNewComponentWorkspace);
                }
            }

            // Only an actual error is shown; a cancellation or a missing result without an error
            // shows nothing.
            if (isCancelled || ((args.Output != null && result == null) || error != null)) {
                if (error != null) {
                    ExceptionHandler.Handle(SandboxExplorerResources.SHARE_TITLE, SandboxExplorerResources.ERROR_SHARING, error);
                }
            }
            List<String> listOfFolders = new List<String>();
            listOfFolders.AddRange(args.ShareRoots);
            // The folders-shared event is raised in every case, including after an error or
            // cancellation, with the roots from the wizard output.
            ScmEventMediator.DefaultInstance.OnFoldersShared(args.Sandbox, listOfFolders);

        }

        private void RefreshWorkspaceWithNewComponent(WorkspaceWorkingCopy shareToNewComponentWorkspace) {
            ScmEventMediator.DefaultInstance.OnWorkspaceRefreshed(shareToNewComponentWorkspace);
        }

        private void RefreshMyWorkspaces() {
            ScmEventMediator.DefaultInstance.OnWorkspaceGroupsRefreshed();
        }

        public override string ActionTitle {
            get { return "ShareSandboxFileOrFolder"; }
        }

        protected override string ErrorMessage {
            get {
                // fileSystemInfo holds the last selected item; the sandbox is named when nothing was selected.
                return String.Format(SandboxExplorerResources.SHARE_IN_REPOSITORY_FAILED_MESSAGE, fileSystemInfo != null ? fileSystemInfo.FullName : sandbox);
            }
        }


    }
}
