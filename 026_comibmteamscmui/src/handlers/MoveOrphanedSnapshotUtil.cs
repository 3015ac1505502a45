/*
 * Moves the snapshots of a workspace or stream to a new owner before it is deleted. The work
 * happens in one method, in a fixed order: fetch the snapshots with progress, ask whether to move
 * them, let the user pick the new owner, then promote each snapshot to it. Every step can stop the
 * method with false. The two blocking operations pass their results out through completion
 * callbacks into local variables, which the method reads after Run returns. True means the delete
 * may go on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// Before a workspace or stream is deleted, its snapshots would be left without an owner:
    /// the user picks another workspace or stream and they are moved (promoted) there.
    /// </summary>
    public class MoveOrphanedSnapshotUtil
    {
        /// <summary>
        /// Owner of every dialog and progress window shown here.
        /// </summary>
        private readonly DependencyObject parent;
        private readonly ITeamRepository repository;
        private readonly com.ibm.team.scm.Workspace workspace;

        public MoveOrphanedSnapshotUtil(DependencyObject parent, ITeamRepository repository, com.ibm.team.scm.Workspace workspace)
        {
            this.parent = parent;
            this.repository = repository;
            this.workspace = workspace;
        }

        /// <summary>
        /// True when the workspace has no snapshots or they were moved; false when fetching or
        /// moving them failed or the user chose no new owner, so the delete must not go on.
        /// </summary>
        public bool MoveOrphanedSnapshots()
        {
            // The callback writes these. If it leaves them unchanged, failed stays false and
            // snapshots stays null, which is treated below as nothing to move.
            List<BaselineSetWorkingCopy> snapshots = null;
            bool failed = false;
            OperationRunner<object, List<BaselineSetWorkingCopy>> fetch = new OperationRunner<object, List<BaselineSetWorkingCopy>>(
                new ProgressMonitorDialog(parent, SCMUILibraryResources.FETCHING_SNAPSHOTS));
            fetch.IsBlocking = true;
            // The runner's monitor is passed straight to GetSnapshots; no task is begun here for
            // the fetch.
            fetch.Run((input, monitor) => FilesystemClient.DefaultInstance.GetSnapshots(repository, workspace, monitor), null,
                delegate(object input, List<BaselineSetWorkingCopy> result, bool isCancelled, Exception error)
                {
                    if (error != null)
                    {
                        ExceptionHandler.Handle(parent, SCMUILibraryResources.ORPHANED_SNAPSHOTS_TITLE, SCMUILibraryResources.FETCHING_SNAPSHOTS_ERROR, error);
                    }
                    // A cancel counts as failure just like an error, so a cancelled fetch stops
                    // the delete. Only errors are reported to the user.
                    failed = isCancelled || error != null;
                    snapshots = result;
                });
            if (failed)
            {
                return false;
            }
            // A null or empty list means nothing would be left without an owner, so the method
            // returns true without asking.
            if (snapshots == null || snapshots.Count == 0)
            {
                return true;
            }

            // The question is formatted with the workspace name and the snapshot count, and OK is
            // the default.
            BasicMessageDialog question = new BasicMessageDialog(parent, SCMUILibraryResources.ORPHANED_SNAPSHOTS_TITLE,
                String.Format(SCMUILibraryResources.ORPHANED_SNAPSHOTS_MESSAGE, workspace.Name, snapshots.Count),
                SystemIcons.Question, MessageBoxButton.OKCancel, MessageBoxResult.OK);
            WPFUtil.ShowModalDialog(question);
            if (question.Result != MessageBoxResult.OK)
            {
                return false;
            }
            WorkspaceStreamPickerDialog picker = new WorkspaceStreamPickerDialog(parent, new WorkspaceStreamPickerDataContext(repository));
            WPFUtil.ShowModalDialog(picker);
            // Stops on a cancelled picker, no selection, or picking the same workspace by item id,
            // since the snapshots would then stay with the item being deleted.
            if (picker.DialogResult != true || picker.SelectedWorkspace == null || picker.SelectedWorkspace.ItemId == workspace.ItemId)
            {
                return false;
            }
            string newOwnerItemId = picker.SelectedWorkspace.ItemId;

            OperationRunner<object, object> move = new OperationRunner<object, object>(
                new ProgressMonitorDialog(parent, SCMUILibraryResources.ORPHANED_SNAPSHOTS_TITLE));
            move.IsBlocking = true;
            move.Run(delegate(object input, IProgressMonitor monitor)
            {
                // One unit per snapshot. With 4 snapshots, the task has 4 units and each promote
                // gets a sub-monitor of 1.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ORPHANED_SNAPSHOTS_TITLE, snapshots.Count);
                try
                {
                    foreach (BaselineSetWorkingCopy snapshot in snapshots)
                    {
                        // Snapshots are promoted one at a time. An exception leaves the loop, so
                        // later snapshots are not promoted, and earlier ones are not undone here.
                        FilesystemClient.DefaultInstance.PromoteSnapshot(repository, snapshot.ItemId, newOwnerItemId, new SubProgressMonitor(monitor, 1));
                    }
                    return null;
                }
                finally
                {
                    monitor.Done();
                }
            }, null, delegate(object input, object result, bool isCancelled, Exception error)
            {
                if (error != null)
                {
                    // The error is reported under the orphaned-snapshots title and message text.
                    ExceptionHandler.Handle(parent, SCMUILibraryResources.ORPHANED_SNAPSHOTS_TITLE, SCMUILibraryResources.ORPHANED_SNAPSHOTS_MESSAGE, error);
                }
                // Reuses the flag set by the fetch. It was false on reaching this point, so the
                // result now depends only on the move.
                failed = isCancelled || error != null;
            });
            return !failed;
        }
    }
}
