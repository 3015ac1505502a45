/*
 * Holds the shared steps for deleting workspaces from a tree view: the selection count that picks
 * singular or plural confirmation texts, the dialogs that ask the user, and two blocking
 * operations that each run behind a progress dialog. UnloadAndDeleteWorkspace unloads the
 * workspace's loaded components from a sandbox. Only if that neither failed nor was cancelled does
 * it announce the unload and call DeleteWorkspace. DeleteWorkspace removes the workspace in the
 * repository and, on success, raises the workspace-deleted event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.filesystem.common.events;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// What the delete workspace handlers share: the counts of the selection, the
    /// confirmations, and the unload and delete operations.
    /// </summary>
    public class DeleteWorkspaceFunctions
    {
        /// <summary>
        /// The tree view given to the constructor. It is the owner of every progress dialog and
        /// error report raised here.
        /// </summary>
        protected DependencyObject parent;

        /// <summary>
        /// Chooses between texts: above 1 picks the plural message, 0 or 1 the singular one.
        /// Nothing in this class assigns these counts, so they stay 0 until something sets them.
        /// </summary>
        protected int numberOfSelectedWorkspaces;
        protected int numberOfWorkspacesPendingChanges;
        protected int numberOfWorkspacesOutgoingChanges;

        /// <summary>
        /// The warning shown with the confirmation when a loaded workspace is to be deleted.
        /// </summary>
        protected string DeleteLoadedWorkspaceMessage = SCMUILibraryResources.UNLOAD_DELETE_WORKSPACE_MESSAGE;

        public DeleteWorkspaceFunctions(TreeView parentUI)
        {
            parent = parentUI;
        }

        /// <summary>
        /// True when the current sandbox has components of the workspace loaded.
        /// </summary>
        protected bool IsWorkspaceTracked(WorkspaceWorkingCopy workspace)
        {
            // Compares item ids, not object references, so a different working-copy instance of
            // the same workspace still counts as loaded.
            return SyncCache.Instance.GetLoadedWorkspaces().Any(w => workspace.DTO.ItemId.Equals(w.ItemId));
        }

        protected bool ConfirmUnloadAndDeleteWorkspace(CustomTreeView parentControl)
        {
            // With 3 selected, the plural text is formatted with 3. With 1 or 0, the singular text
            // is used unformatted.
            string message = numberOfSelectedWorkspaces > 1
                ? string.Format(SCMUILibraryResources.CONFIRM_DELETE_WORKSPACES_MESSAGE, numberOfSelectedWorkspaces)
                : SCMUILibraryResources.CONFIRM_DELETE_WORKSPACE_MESSAGE;
            // No is the default choice. The method returns true only for Yes, so any other result,
            // including a dialog closed without an answer, counts as a refusal.
            BasicMessageDialog dialog = new BasicMessageDialog(parentControl, SCMUILibraryResources.CONFIRM_DELETE_TITLE, message,
                SystemIcons.Question, BasicMessageDialog.Yes_No, MessageBoxResult.No);
            // The loaded-workspace warning sits below the question as wrapping text. The field is
            // protected and not readonly, so a subclass can replace the text before this runs.
            dialog.SetDialogContent(new TextBlock { Text = DeleteLoadedWorkspaceMessage, TextWrapping = TextWrapping.Wrap });
            WPFUtil.ShowModalDialog(dialog);
            return dialog.Result == MessageBoxResult.Yes;
        }

        protected bool ConfirmLoseUnresolvedChanges()
        {
            string message = numberOfSelectedWorkspaces > 1
                ? SCMUILibraryResources.CONFIRM_DELETE_WORKSPACES_PENDING_CHANGES
                : SCMUILibraryResources.CONFIRM_DELETE_REPOSITORY_WORKSPACE_PENDING_CHANGES;
            // Cancel is the default, and only OK confirms. Every other result returns false.
            return MessageDialog.OkCancel(SCMUILibraryResources.CONFIRM_DELETE_TITLE, message, MessageBoxResult.Cancel) == MessageBoxResult.OK;
        }

        protected bool ConfirmLoseOutgoingChanges()
        {
            string message = numberOfSelectedWorkspaces > 1
                ? SCMUILibraryResources.CONFIRM_DELETE_WORKSPACES_OUTGOING_CHANGES
                : SCMUILibraryResources.CONFIRM_DELETE_WORKSPACE_OUTGOING_CHANGES_MESSAGE;
            return MessageDialog.OkCancel(SCMUILibraryResources.CONFIRM_DELETE_TITLE, message, MessageBoxResult.Cancel) == MessageBoxResult.OK;
        }

        /// <summary>
        /// Unloads the workspace's components from the sandbox (their files go too), then
        /// deletes the workspace.
        /// </summary>
        protected void UnloadAndDeleteWorkspace(string sandbox, WorkspaceWorkingCopy workspace)
        {
            OperationRunner<object, object> run = new OperationRunner<object, object>(new ProgressMonitorDialog(parent, SCMUILibraryResources.UNLOAD_WORKSPACE_TITLE));
            run.IsBlocking = true;
            run.Run(delegate(object input, IProgressMonitor monitor)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.UNLOAD_WORKSPACE_TITLE, 10);
                try
                {
                    // Only components whose workspace id matches this workspace are unloaded. If
                    // none are loaded, an empty array is passed on.
                    string[] componentItemIds = SyncCache.Instance.GetLoadedComponents()
                        .Where(c => workspace.DTO.ItemId.Equals(c.workspaceItemId))
                        .Select(c => c.componentItemId).ToArray();
                    // All 10 units of the begun task are handed to the sub-monitor for the unload
                    // call.
                    FilesystemClient.DefaultInstance.UnloadComponents(sandbox, workspace.Parent, workspace.DTO.ItemId, componentItemIds, true, new SubProgressMonitor(monitor, 10));
                    return null;
                }
                finally
                {
                    // Done is called in finally, so the monitor is finished whether unloading
                    // returns or throws.
                    monitor.Done();
                }
            }, null, delegate(object input, object result, bool isCancelled, Exception error)
            {
                // On failure the error is reported and the method returns, so this path never
                // deletes a workspace whose unload failed.
                if (error != null)
                {
                    ExceptionHandler.Handle(parent, SCMUILibraryResources.UNLOAD_WORKSPACE_TITLE, string.Format(SCMUILibraryResources.UNLOAD_WORKSPACE_FAILED_MESSAGE, workspace.DTO.Name), error);
                    return;
                }
                if (!isCancelled)
                {
                    // Views are told about the unload before the delete starts. A cancelled run
                    // does neither step.
                    FilesystemEventMediator.DefaultInstance.OnElementsLoadedUnloaded(this, sandbox);
                    DeleteWorkspace(workspace);
                }
            });
        }

        protected void DeleteWorkspace(WorkspaceWorkingCopy workspace)
        {
            OperationRunner<object, object> run = new OperationRunner<object, object>(new ProgressMonitorDialog(parent, SCMUILibraryResources.DELETE_WORKSPACE_TITLE));
            run.IsBlocking = true;
            run.Run(delegate(object input, IProgressMonitor monitor)
            {
                // The task text names the workspace being deleted, formatted into the delete
                // message.
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SCMUILibraryResources.DELETE_WORKSPACE_MESSAGE, workspace.DTO.Name), 10);
                try
                {
                    FilesystemClient.DefaultInstance.DeleteWorkspace(workspace.Parent, workspace.DTO.ItemId, workspace.DTO.Name, null, false, new SubProgressMonitor(monitor, 10));
                    return null;
                }
                finally
                {
                    monitor.Done();
                }
            }, null, delegate(object input, object result, bool isCancelled, Exception error)
            {
                // A failed delete is reported with the workspace name, and no event is raised.
                if (error != null)
                {
                    ExceptionHandler.Handle(parent, SCMUILibraryResources.DELETE_WORKSPACE_FAILED_TITLE, string.Format(SCMUILibraryResources.DELETE_WORKSPACE_FAILED_MESSAGE, workspace.DTO.Name), error);
                    return;
                }
                if (!isCancelled)
                {
                    // Raised only when the delete neither failed nor was cancelled, with this
                    // instance as the sender.
                    ScmEventMediator.DefaultInstance.OnWorkspaceDeleted(this, workspace);
                }
            });
        }
    }
}
