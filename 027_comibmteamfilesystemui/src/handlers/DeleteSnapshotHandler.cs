/*
 * Deletes a snapshot after a Yes/No confirmation, then refreshes the snapshot search for the
 * snapshot's workspace. CreateOperation asks first and produces no operation when the user
 * declines. RunCompleted runs after the operation. When it succeeds, it re-runs the snapshot
 * search before handing completion to the base class. When it is cancelled or fails, it passes
 * straight to the base class with no refresh.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class DeleteSnapshotHandler : OperationCommandHandler
    {
        public override string ActionTitle
        {
            get { return FilesystemUIResources.SnapshotDeleteTitle; }
        }
        protected override string ErrorMessage { get { return FilesystemUIResources.GeneralFailedMessage; } }

        private readonly SnapshotWrapper wrapper;

        private readonly ISearchViewProvider searchViewProvider;

        public DeleteSnapshotHandler(DependencyObject parent, SnapshotWrapper wrapper, ISearchViewProvider searchViewProvider)
            :base(parent, PendingChangesCommands.DeleteSnapshot)
        {
            this.wrapper = wrapper;
            this.searchViewProvider = searchViewProvider;
        }

        #region handling 

        protected override AbstractOperation CreateOperation( object sender, ExecutedRoutedEventArgs ea)
        {
            if (ConfirmDeleteOnce())
            {
                return new DeleteSnapshotOperation(wrapper);
            } else
            {
                return null;
            }
        }

        protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error)
        {
            if (cancelled || error != null)
            {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }
            // A failure while refreshing the results is reported on its own. The base completion
            // below still runs, so the operation's outcome is handled either way.
            try {
                if (wrapper != null)
                {
                    ShowSnapshotsHandler handler = new ShowSnapshotsHandler(wrapper.WorkspaceWrapper, searchViewProvider);
                    handler.SearchSnapShots();
                }
            } catch (Exception e)
            {
                ExceptionHandler.Handle(ParentControl, ActionTitle, ErrorMessage, e);
            }
            base.RunCompleted(operation, result, cancelled, error);
        }

        #endregion

        /// <summary>
        /// Reads wrapper's name and workspace name. It relies on EvaluateCanExecute, which keeps
        /// the command disabled while wrapper is null.
        /// </summary>
        private bool ConfirmDeleteOnce()
        {
            // No is the default answer, so pressing Enter without choosing keeps the snapshot.
            MessageBoxResult answer = MessageDialog.YesNo(
                ActionTitle,
                String.Format(FilesystemUIResources.SnapshotDeleteWarningMessage, wrapper.Name, wrapper.WorkspaceWrapper.Name),
                MessageBoxResult.No
                );
            if (answer == MessageBoxResult.Yes)
            {
                return true;
            } else
            {
                return false;
            }
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if( wrapper == null)
            {
                return false;
            }
            return true;
        }

    }
}
