/*
 * Opens a remote version of a file from a change set. The handler is bound to OpenChangeSetFile
 * and builds an operation that resolves the file's repository, decides which state to fetch and
 * under what name, and asks the filesystem client for a local copy. On success the handler opens
 * that copy through the client UI's file open utility. The state is either an id given at
 * construction or, when that id is null or empty, the after state of this file's change in the
 * change set. A test entry point runs the operation synchronously and returns the file name and
 * the error instead of opening the file or reporting.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class OpenChangeSetFileHandler : OperationCommandHandler
    {
        private readonly HistoryView historyView;

        private readonly FileItemWrapper input;

        private readonly string changeSetItemId;

        /// <summary>
        /// Optional; when it is null or empty, the operation resolves the state from the change
        /// set.
        /// </summary>
        private readonly string changeSetStateId;

        /// <summary>
        /// Set by TestHandler; it makes RunCompleted record results instead of reporting errors or
        /// opening the file.
        /// </summary>
        private bool isTestContext = false;

        /// <summary>
        /// Results stored by RunCompleted for TestHandler to return.
        /// </summary>
        private Exception exception;
        private string fileName;

        /// <summary>
        /// Chains to the three-argument constructor and then adds the explicit state id.
        /// </summary>
        public OpenChangeSetFileHandler(HistoryView historyView, FileItemWrapper input, string changeSetItemId, string changeSetStateId)
            : this(historyView, input, changeSetItemId)
        {
            this.changeSetStateId = changeSetStateId;
        }

        public OpenChangeSetFileHandler(HistoryView historyView, FileItemWrapper input, string changeSetItemId)
            : base(historyView, HistoryCommands.OpenChangeSetFile)
        {
            this.historyView = historyView;
            this.input = input;
            this.changeSetItemId = changeSetItemId;
        }

        public override string ActionTitle
        {
            get { return ScmUIHistoryViewResources.OpenChangeSetFileBinding_title; }
        }

        protected override String ErrorMessage
        {
            get { return ScmUIHistoryViewResources.OpenChangeSetFileBinding_error; }
        }

        protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea)
        {
            return new OpenRemoteFileOperation(input, changeSetItemId, changeSetStateId);
        }

        /// <summary>
        /// Called with the operation's outcome. On cancel or error, the base class reports it
        /// outside tests, and in tests the error is only stored. Otherwise the loaded file name is
        /// read from the operation and, outside tests, opened. A failure to open is reported with
        /// the file name in the message rather than thrown.
        /// </summary>
        protected override void RunCompleted(AbstractOperation operation, Boolean result, Boolean cancelled, Exception error)
        {
            if (cancelled || error != null)
            {
                if (!this.isTestContext)
                {
                    base.RunCompleted(operation, result, cancelled, error);
                }
                else
                {
                    this.exception = error;
                }
            }
            else
            {
                // The cast holds because CreateOperation and TestHandler in this class create only
                // this operation type.
                fileName = ((OpenRemoteFileOperation)operation).LoadedFileName;

                try
                {
                    if (!this.isTestContext)
                    {
                        ScmClientUIEnvironment.CurrentFileOpenUtility.OpenFile(fileName);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.Handle(ParentControl, ActionTitle, string.Format(ScmUIHistoryViewResources.OpenChangeSetFileBinding_error_failed_to_open, fileName), e);
                }
            }
        }

        /// <summary>
        /// Runs the operation on the calling thread with a no-op monitor and passes its outcome to
        /// RunCompleted as not cancelled. The out values are whatever RunCompleted stored, so on
        /// error the file name is the value the handler held before.
        /// </summary>
        public void TestHandler(object sender, out string fileName, out Exception exception)
        {
            this.isTestContext = true;

            var operation = new OpenRemoteFileOperation(input, changeSetItemId, changeSetStateId);

            bool result = false;
            Exception error = null;
            try
            {
                result = operation.Run(new NullProgressMonitor());
            }
            catch (Exception e)
            {
                error = e;
            }

            RunCompleted(operation, result, false, error);
            fileName = this.fileName;
            exception = this.exception;
        }
    }

    /// <summary>
    /// Retrieves a remote version of a file, displaying the file from the sandbox cache.
    /// </summary>
    internal class OpenRemoteFileOperation : AbstractOperation
    {
        private readonly FileItemWrapper fileItem;

        private readonly string changeSetItemId;

        private readonly string changeSetStateId;

        public OpenRemoteFileOperation(FileItemWrapper fileItem, String changeSetItemId, string changeSetStateId)
        {
            this.fileItem = fileItem;
            this.changeSetItemId = changeSetItemId;
            this.changeSetStateId = changeSetStateId;
        }

        /// <summary>
        /// Local path returned by the filesystem client; it is set only when Run reaches the fetch.
        /// </summary>
        public String LoadedFileName { get; private set; }

        public override Boolean Run(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.OpenChangeSetFileBinding_operation_description, 8);
            try
            {
                FilesystemClient fsClient = FilesystemClient.DefaultInstance;
                String repositoryUrl = fileItem.RepositoryURL;
                ITeamRepository rep = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUrl);
                if (rep == null)
                {
                    throw new UnknownRepositoryException(repositoryUrl, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
                }
                monitor.Worked(1);

                string fileName;
                string state = null;
                // For example, with no state id, change set C is fetched in the file's workspace;
                // the file name comes from the change's path hint and the state from its after
                // state. With state id S, the wrapper's name and S are used directly.
                if (string.IsNullOrEmpty(changeSetStateId))
                {
                    var changeSet = fsClient.GetChangeSetInWorkspace(rep, fileItem.WorkspaceId, changeSetItemId, new SubProgressMonitor(monitor, 3));
                    ProgressMonitorUtil.CheckCancel(monitor);

                    ChangeSyncDTO change = null;
                    if (changeSet != null)
                    {
                        // Uses the client's own change lookup, not a local helper.
                        change = fsClient.FindChangeForFile(changeSet, fileItem.FileItemId);
                    }
                    if (change == null)
                    {
                        throw new Exception(ScmUIHistoryViewResources.OpenChangeSetFileBinding_no_state);
                    }

                    fileName = PathUtil.GetFileNameFromWorkspacePath(change.PathHint);
                    state = change.AfterStateId;
                }
                else
                {
                    fileName = fileItem.Name;
                    state = changeSetStateId;
                }
                // The fetch uses the workspace, component, file item and chosen state; the
                // returned name is what the handler later opens.
                this.LoadedFileName = fsClient.GetRemoteFile(rep, fileItem.WorkspaceId, fileItem.ComponentId, fileItem.FileItemId, state, fileName, new SubProgressMonitor(monitor, 2));
            }
            finally
            {
                monitor.Done();
            }
            return true;
        }
    }
}
