/*
 * Command handler for editing a change set comment in place. Executing it only asks the parent
 * PendingChangesControl to start in-place editing. SaveComment, called with the new text, then
 * runs the update on a background OperationRunner with a status bar progress viewer, and
 * OperationCompleted refreshes the views. The worker stores the change set DTO it finds in a
 * field, so the completion callback can read its repository URL and item ID.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.filesystem.ui.resources;
using System.Diagnostics;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.common;
using com.ibm.team.repository.client;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.rest.client.conflict;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class EditInPlaceChangeSetCommnetHandler : CommandHandler
    {
        private readonly String repositoryURL;
        private readonly ChangeSetWrapper wrapper;
        private readonly TreeItem changeset;
        /// <summary>
        /// Set by the worker in SaveComment and read in OperationCompleted; it is non-null whenever
        /// the worker returned true.
        /// </summary>
        private ChangeSetSyncDTO changeSetSyncDTO;

        public EditInPlaceChangeSetCommnetHandler(DependencyObject parentControl, String repositoryURL, ChangeSetWrapper wrapper)
            : base(parentControl, PendingChangesCommands.EditInPlaceChangeSetComment)
        {
            this.repositoryURL = repositoryURL;
            this.wrapper = wrapper;
        }

        /// <summary>
        /// Tree item form used by SaveComment; the worker looks up the change set DTO from this
        /// item.
        /// </summary>
        public EditInPlaceChangeSetCommnetHandler(DependencyObject parentControl, TreeItem changeset)
            : base(parentControl, PendingChangesCommands.EditInPlaceChangeSetComment)
        {
            this.changeset = changeset;
        }

        #region CommandHandler overrides

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.EditCommentTitle;
            }
        }
        
        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.EditCommentFailed;
            }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // Does nothing when the parent is not a PendingChangesControl.
            if (ParentControl != null && ParentControl is PendingChangesControl)
            { 
                (ParentControl as PendingChangesControl).EditCommentInPlace(); 
            }
        }
        
        public void SaveComment(String newComment)
        {
            RTCTrace.Msg(TraceLevel.Info, "Executing EditInPlaceChangeSetCommnetHandler.SaveComment()...");
           
            IProgressViewer progressViewer = null;
            // Without a parent control the runner gets a null progress viewer.
            if (ParentControl != null)
            {
                progressViewer = new VsStatusbarProgressViewer(ParentControl, FilesystemUIResources.EditCommentTitle);
            }

            OperationRunner<string, bool> runner = new OperationRunner<string, bool>(progressViewer);
            runner.Run(delegate(string comment, IProgressMonitor monitor) {
                // Returns false without a server call when there is no tree item, no change set
                // DTO, or the comment equals the current one, for example when an unchanged
                // comment is saved. It returns true only after SetChangeSetComment completes.
                if (changeset == null) return false;
                changeSetSyncDTO = changeset.FindHandleOfType<ChangeSetSyncDTO>();
                if (changeSetSyncDTO == null) return false;
                if (comment.Equals(changeSetSyncDTO.ChangeSetComment)) return false;

                FilesystemClient.DefaultInstance.SetChangeSetComment(changeSetSyncDTO.RepositoryUrl, changeSetSyncDTO.ChangeSetItemId, comment, monitor);
                return true;
            }, newComment, OperationCompleted);
        }

        private void OperationCompleted(string comment, bool result, bool isCanceled, Exception exception)
        {
            try
            {
                // The cancel and error paths return early, but the finally block still runs for
                // them.
                if (isCanceled) return;
                if (exception != null)
                {
                    ExceptionHandler.HandleException(ParentControl, FilesystemUIResources.EditCommentTitle, FilesystemUIResources.EditCommentFailed, exception);
                    return;
                }
            }
            finally 
            {
                // A true result raises a change set refresh for the one edited change set; any
                // other outcome, including an unchanged comment, only raises a sync view event.
                if (result)
                {
                    ScmEventMediator.DefaultInstance.OnChangeSetsRefreshed(ParentControl, changeSetSyncDTO.RepositoryUrl, new List<string>() { changeSetSyncDTO.ChangeSetItemId });
                }
                else
                {
                    SyncCache.Instance.RaiseSyncViewEvent();
                }
            }
        }
 
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Always enabled; availability is not checked here.
            return true;
        }

        #endregion
    }
}
