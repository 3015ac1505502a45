/*
 * Opens the remote copy of a file item. CmdExecuted builds FileBrowserArguments from the wrapper
 * and checks them. It then hands OpenRemoteFile to an OperationRunner that shows a progress
 * dialog, with RunCompleted as the callback that receives the result, the cancel flag and any
 * error. OpenRemoteFile resolves the repository, downloads the file at the chosen state to a local
 * path and opens that path. The state id comes from the wrapper's own FileItemStateId when
 * present; otherwise it is taken from the sync DTO that matches the wrapper's context hint.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.exceptions;
using com.ibm.team.scm.ui.handlers;

namespace com.ibm.team.scm.ui.filemenu.handlers
{
    public class FileItemOpenRemoteHandler
    {
        private readonly FileItemWrapper fileItemWrapper;
        private DependencyObject parent;
        /// <summary>
        /// This flag is read only by CmdCanExecute, to keep the command disabled for items that are
        /// not regular files.
        /// </summary>
        private readonly bool isRegularFile;

        public FileItemOpenRemoteHandler(FileItemWrapper fileItemWrapper, DependencyObject parent, bool isRegularFile)
        {
            this.fileItemWrapper = fileItemWrapper;
            this.parent = parent;
            this.isRegularFile = isRegularFile;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            FileBrowserArguments arg = GetRemoteFileArgument();
            // Missing or invalid arguments return early without setting Handled, so the command
            // stays unhandled and no progress dialog appears.
            if (null == arg || !arg.areArgsValid())
            {
                return;
            }

            // The dialog is the progress viewer given to the runner. The runner passes a monitor
            // into OpenRemoteFile and the outcome into RunCompleted.
            IProgressViewer pv = new ProgressMonitorDialog(parent, ScmUILibraryCommonMessages.OpeningRemoteFile);
            try
            {
                OperationRunner<FileBrowserArguments, object> opRunner = new OperationRunner<FileBrowserArguments, object>(pv);
                opRunner.Run(OpenRemoteFile, arg, RunCompleted);
            }
            catch (Exception ex)
            {
                // Any exception that escapes starting the run is reported with the same generic
                // open-file message that RunCompleted uses for operation errors.
                ExceptionHandler.Handle(ScmUILibraryCommonMessages.OpenFile, ScmUILibraryCommonMessages.GenericErrorOpeningFile, ex);
            }

            args.Handled = true;

            return;
        }

        private FileBrowserArguments GetRemoteFileArgument()
        {
            FileBrowserArguments arg = new FileBrowserArguments();
            arg.repositoryURL = fileItemWrapper.RepositoryURL;
            arg.workspaceID = fileItemWrapper.WorkspaceId;
            arg.componentID = fileItemWrapper.ComponentId;
            arg.fileItemID = fileItemWrapper.FileItemId;
            arg.fileName = fileItemWrapper.Name;

            // Precedence for the state id: an explicit FileItemStateId always wins. Otherwise a
            // matching context hint picks a state from the describing DTO. If there is neither,
            // stateID is left unassigned.
            if (null != fileItemWrapper.FileItemStateId)
            {
                arg.stateID = fileItemWrapper.FileItemStateId;
            }
            else if (fileItemWrapper.ContextHint.HasValue)
            {
                switch (fileItemWrapper.ContextHint.Value)
                {
                    // For a local sync change, the file is opened at the change's target state.
                    case WrapperContext.SYNC_LOCAL:
                        {
                            LocalChangeSyncDTO lcs = fileItemWrapper.DescribingDTO as LocalChangeSyncDTO;
                            arg.stateID = lcs.TargetVersionableStateId;
                        }
                        break;
                    // For a conflict, the file is opened at the state proposed by the contributor.
                    case WrapperContext.SYNC_CONFLICT:
                        {
                            ConflictSyncDTO lcs = fileItemWrapper.DescribingDTO as ConflictSyncDTO;
                            arg.stateID = lcs.ProposedContributorVersionableStateId;
                        }
                        break;
                    case WrapperContext.SYNC_REMOTE_CHANGE:
                        {
                            ChangeSyncDTO remoteChange = fileItemWrapper.DescribingDTO as ChangeSyncDTO;

                            // For a remote change, the last merge state is preferred. The before
                            // state is used only when no merge state is recorded.
                            if (remoteChange.LastMergeState == null)
                            {
                                arg.stateID = remoteChange.BeforeStateId;
                            }
                            else
                            {
                                arg.stateID = remoteChange.LastMergeState;
                            }
                        }
                        break;
                    // Incoming and outgoing changes share this branch: both open the after state
                    // of the change.
                    case WrapperContext.SYNC_INCOMING:
                    case WrapperContext.SYNC_OUTGOING:
                        {
                            ChangeSyncDTO csd = fileItemWrapper.DescribingDTO as ChangeSyncDTO;
                            arg.stateID = csd.AfterStateId;
                        }
                        break;
                }
            }

            // return the FileBrowserArguments initialized with enough information to get file
            return arg;
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only for a regular file with a non-empty item id and a
            // non-empty FileItemStateId. Any other case logs a warning trace and disables it.
            if (isRegularFile && !String.IsNullOrEmpty(fileItemWrapper.FileItemId) && !(String.IsNullOrEmpty(fileItemWrapper.FileItemStateId) ))
            {
                e.CanExecute = true;
            }
            else
            {
                RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "FileItemOpenRemoteHandler.CmdCanExecute(): Disabling because either is not a regular file, or invalid item id or state id");
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// This is the work step run by the OperationRunner. It returns null in every case, because
        /// RunCompleted uses only the cancel flag and the error.
        /// </summary>
        private object OpenRemoteFile(FileBrowserArguments arg, IProgressMonitor monitor)
        {
            // With no workspace id, nothing is fetched, and the method returns before any progress
            // work begins.
            if (null == arg.workspaceID)
                return null;

            // Begins a task of 2 work units. One unit is reported once the repository is resolved,
            // and the download reports through a sub-monitor over 2 units.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibraryCommonMessages.OpeningRemoteFile, 2);
            try
            {
                FilesystemClient fsClient = FilesystemClient.DefaultInstance;
                string repoUrl = arg.repositoryURL;
                ITeamRepository currRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoUrl);
                monitor.Worked(1);

                // Checks for cancel after resolving the repository and before the download starts.
                ProgressMonitorUtil.CheckCancel(monitor);

                string fileItemPath = fsClient.GetRemoteFile(currRepo, arg.workspaceID,
                    arg.componentID, arg.fileItemID, arg.stateID, arg.fileName,
                    new SubProgressMonitor(monitor, 2));

                // Checks for cancel again after the download, so a cancel issued during the
                // transfer prevents the editor from opening.
                ProgressMonitorUtil.CheckCancel(monitor);

                // Opens the local path returned by the download with the environment's current
                // file open utility.
                ScmClientUIEnvironment.CurrentFileOpenUtility.OpenFile(fileItemPath);
            }
            finally
            {
                // Done runs in the finally block, so the monitor is closed on success, on cancel
                // and on exception.
                monitor.Done();
            }
            return null;
        }


        /// <summary>
        /// The order of checks matters. A cancelled run reports nothing. A missing default editor
        /// gets an informational dialog instead of an error. Any other error goes to the generic
        /// exception handler, and success needs no action.
        /// </summary>
        private void RunCompleted(FileBrowserArguments arg, object result, bool cancelled, Exception error)
        {
            if (cancelled)
            {
                return;
            }

            if (error is DefaultEditorNotFoundException)
            {
                MessageDialog.Info(ScmUILibraryCommonMessages.OpenFile, ScmUILibraryCommonMessages.DefaultEditorNotFound);
                return;
            }

            if (error != null)
            {
                ExceptionHandler.Handle(ScmUILibraryCommonMessages.OpenFile, ScmUILibraryCommonMessages.GenericErrorOpeningFile, error);
            }
        }

    }
}
