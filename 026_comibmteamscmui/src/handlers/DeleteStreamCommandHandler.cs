/*
 * Deletes the stream selected in a tree after the user confirms. PerformExecute asks for
 * confirmation and has MoveOrphanedSnapshotUtil deal with the stream's snapshots first. Only if
 * that returns true does DeleteStream ask whether to pick a peer workspace, then run the delete on
 * a blocking runner with a progress dialog. DeleteComplete reports failures, or tells the SCM
 * event mediator and the pending changes synchronizer that the stream is gone. The isCancellable
 * flag, set by the worker and read on completion, links the two.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.repository;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.ui.util;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.common.events;

namespace com.ibm.team.scm.ui.handlers
{
    class DeleteStreamCommandHandler : CommandHandler
    {
        #region Fields
        private TreeView parent;
        private StreamWorkingCopy stream;
        private ITeamRepository repository;
        
        /// <summary>
        /// Cleared by the worker once the server delete has returned, so a cancel reported after
        /// that point is not treated as a cancel in DeleteComplete.
        /// </summary>
        private Boolean isCancellable = true;
        #endregion

        #region Constructors

        public DeleteStreamCommandHandler(TreeView parentUI)
            : base(parentUI, SCMUILibraryCommands.DeleteStream)
        {
            parent = parentUI;
            TreeItem selectedItem = (TreeItem)parent.SelectedItem;
            Object o = selectedItem.Handle;
            // The stream and repository stay null unless the selected item's handle is a
            // StreamWorkingCopy.
            if (o is StreamWorkingCopy)
            {
                stream = o as StreamWorkingCopy;
                repository = stream.Repository;
            }
        }
        #endregion

        #region CommandHandler Members
        public override String ActionTitle
        {
            get { return SCMUIConstants.DELETE_STREAM_ACTION_NAME; }
        }

        protected override String ErrorMessage
        {
            get { return String.Format(SCMUILibraryResources.DELETE_STREAM_FAILED_MESSAGE, stream.DTO.Name); }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            //Ask if the user really wants to delete it
            System.Windows.MessageBoxResult result = MessageDialog.OkCancel(SCMUILibraryResources.CONFIRM_DELETE_TITLE, String.Format(SCMUILibraryResources.CONFIRM_DELETE_STREAM_MESSAGE, stream.DTO.Name), System.Windows.MessageBoxResult.Cancel);
            // The confirmation defaults to Cancel. The delete goes on only on OK, and only if
            // moving orphaned snapshots returns true.
            if (result == System.Windows.MessageBoxResult.OK)
            {
                MoveOrphanedSnapshotUtil moveSnapshotUtil = new MoveOrphanedSnapshotUtil(parent, repository, stream.DTO);
                Boolean returnValue = moveSnapshotUtil.MoveOrphanedSnapshots();
                if (returnValue == true)
                {
                    //Delete the workspace
                    DeleteStream();
                }
            }
        }

        private void DeleteStream()
        {
            // On Yes the user must pick a peer workspace, and closing the picker without OK
            // abandons the delete. On No the peer id stays empty.
            System.Windows.MessageBoxResult safeToDelete = MessageDialog.YesNo(SCMUILibraryResources.SAFELY_DELETE_STREAM_TITLE, SCMUILibraryResources.SAFELY_DELETE_STREAM_MESSAGE,
            System.Windows.MessageBoxResult.Yes);
            String peerWorkspaceId = String.Empty;
            if (safeToDelete == System.Windows.MessageBoxResult.Yes)
            {
                WorkspaceStreamPickerDataContext datacontext = new WorkspaceStreamPickerDataContext(repository);
                WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(parent, datacontext);
                WPFUtil.ShowModalDialog(dialog);
                if(dialog.DialogResult==true)
                {
                    // Picking the stream being deleted as its own peer is turned into no peer, an
                    // empty id.
                    peerWorkspaceId = dialog.SelectedWorkspace.ItemId;
                    //Check to make sure they did not choose to delete this component
                    if (peerWorkspaceId.Equals(stream.DTO.ItemId))
                    {
                        peerWorkspaceId = String.Empty;
                    }
                }
                else
                {
                  return;
                }
            }

            ProgressMonitorDialog viewer = new ProgressMonitorDialog(parent, SCMUILibraryResources.DELETE_STREAM_TITLE);
            OperationRunner<StreamWorkingCopy, object> runner = new OperationRunner<StreamWorkingCopy, object>(viewer);
            runner.IsBlocking = true;
            
            runner.Run(
                 delegate(StreamWorkingCopy streamWorkingCopy, IProgressMonitor monitor)
                 {
                     // 12 units of work: 1 before the cancel check, 10 for the server delete and 1
                     // in the finally block.
                     monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.DELETE_STREAM_TITLE, 12);
                     try
                     {
                         monitor.Worked(1);
                         // This is the only cancel check in the worker, and it comes before the
                         // delete call.
                         if (monitor.Canceled)
                         {
                             throw new OperationCanceledException();
                         }
                         FilesystemClient.DefaultInstance.DeleteWorkspace(repository, stream.DTO.ItemId, stream.DTO.Name, peerWorkspaceId, true, new SubProgressMonitor(monitor, 10));
                         isCancellable = false;
                         return stream;
                     }
                     finally
                     {
                         monitor.Worked(1);
                         monitor.Done();
                     }
                 }, stream, DeleteComplete
             );
        }

        private void DeleteComplete(StreamWorkingCopy streamWC, Object result, bool isCancelled, Exception error)
        {
            // A cancel is ignored once isCancellable is false, so a stream already deleted on the
            // server is still reported as deleted. Any exception from the reporting or
            // notifications is caught and traced as a warning instead of being rethrown.
            try
            {
                //If it was cancelled, do nothing
                if (isCancelled && isCancellable) 
                {
                    return;
                }

                //if it was an error, let the user known about it and continue
                if (error != null)
                {
                    ExceptionHandler.Handle(parent, SCMUILibraryResources.DELETE_STREAM_FAILED_TITLE, String.Format(SCMUILibraryResources.DELETE_STREAM_FAILED_MESSAGE, streamWC.DTO.Name), error);
                }
                else
                {
                    // The mediator takes a list, so the single deleted stream is wrapped in one,
                    // and the sync cache event follows.
                    List<StreamWorkingCopy> deletedStreams = new List<StreamWorkingCopy>();
                    deletedStreams.Add(streamWC);

                    //Tell the mediator that the stream was deleted
                    ScmEventMediator.DefaultInstance.OnStreamDeleted(parent, deletedStreams);
                    PendingChangesSynchronizer.RaiseSyncCacheEvent();
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "DeleteStreamCommandHandler::DeleteComplete error " + e);
            }
        }
        #endregion
    }
}
