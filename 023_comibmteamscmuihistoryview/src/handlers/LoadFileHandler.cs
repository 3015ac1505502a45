/*
 * Loads a chosen version of a file into a copy file area. The handler is bound to the LoadFile
 * command and builds an operation from the parent control's dispatcher, the file, and a provider
 * that decides which file state to load. The operation resolves the repository, asks the provider
 * for a state id, picks the work path, and calls the filesystem client to load the file. An error
 * status, a missing state or a missing path is thrown; a warning or info status is shown in a
 * message dialog through the dispatcher. A test entry point runs the same operation synchronously
 * with a given sandbox path.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.scm.ui.historyview.commands;
using System.Windows.Threading;

using FileItemWrapper = com.ibm.team.filesystem.common.wrappers.FileItemWrapper;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class LoadFileHandler : OperationCommandHandler
    {
        private readonly FileItemWrapper input;

        /// <summary>
        /// Decides which state of the file is loaded, for example a fixed state id or the after
        /// state of a change set.
        /// </summary>
        private readonly IFileStateProvider fileStateProvider;

        /// <summary>
        /// Set only by TestHandler.
        /// </summary>
        private bool isTestContext = false;

        public LoadFileHandler(DependencyObject parent, FileItemWrapper input, IFileStateProvider fileStateProvider)
            : base(parent, HistoryCommands.LoadFile)
        {
            this.input = input;
            this.fileStateProvider = fileStateProvider;
        }

        public override string ActionTitle
        {
            get { return ScmUIHistoryViewResources.LoadFileBinding_title; }
        }

        protected override String ErrorMessage
        {
            get { return ScmUIHistoryViewResources.LoadFileBinding_error; }
        }

        protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea)
        {
            // The parent control's dispatcher is captured so that the operation can later show a
            // dialog on that control's thread.
            return new LoadFileOperation(ParentControl.Dispatcher, input, fileStateProvider);
        }

        /// <summary>
        /// Runs the operation on the calling thread with a no-op progress monitor and the given
        /// sandbox as copy file area. It passes the result or the caught exception to RunCompleted
        /// as not cancelled, then returns the exception through the out parameter.
        /// </summary>
        public void TestHandler(object sender, string sandbox, out Exception exception)
        {
            this.isTestContext = true;

            var operation = new LoadFileOperation(Dispatcher.CurrentDispatcher, input, fileStateProvider);
            operation.CopyFileArea = sandbox;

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
            exception = error;
        }
    }

    /// <summary>
    /// The work that does load a file from another version.
    /// </summary>
    internal class LoadFileOperation : AbstractOperation
    {
        /// <summary>
        /// When set, this path is used instead of the sync cache's copy file area.
        /// </summary>
        public string CopyFileArea { get; set; }

        private readonly FileItemWrapper fileItem;
        private readonly IFileStateProvider fileStateProvider;

        /// <summary>
        /// Used to show status messages from the worker on the dispatcher's thread; when it is
        /// null, such messages are not shown.
        /// </summary>
        private readonly Dispatcher dispatcher;

        public LoadFileOperation(Dispatcher dispatcher, FileItemWrapper fileItem, IFileStateProvider fileStateProvider)
        {
            this.fileItem = fileItem;
            this.fileStateProvider = fileStateProvider;
            this.dispatcher = dispatcher;
        }

        public override Boolean Run(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.LoadFileBinding_operation_description, 8);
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

                // The provider gets its own share of the progress; a null state ends the run with
                // an error status.
                string state = fileStateProvider.GetFileState(rep, new SubProgressMonitor(monitor, 3));
                if (state == null)
                {
                    throw new CoreException(new Status(Severity.ERROR, ScmUIHistoryViewResources.LoadFileBinding_nostate), null);
                }
                ProgressMonitorUtil.CheckCancel(monitor);

                // For example, when CopyFileArea is null and the cache also returns null, the else
                // branch throws the no-solution error.
                string workPath = CopyFileArea ?? SyncCache.Instance.GetCopyFileArea();
                if (workPath != null)
                {
                    var status = fsClient.LoadFile(workPath, rep, fileItem.ComponentId, fileItem.FileItemId, state, new SubProgressMonitor(monitor, 4));
                    if (status.Severity == Severity.ERROR)
                    {
                        throw new CoreException(status, null);
                    }
                    // Only statuses that are neither OK nor error reach this point, such as a
                    // warning. Invoke is synchronous, so the operation waits until the dialog
                    // delegate returns.
                    if (status.Severity != Severity.OK && this.dispatcher != null)
                    {
                        this.dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() => {
                            MessageDialog.Info(ScmUIHistoryViewResources.LoadFileBinding_title, status.Message);
                        }));
                    }
                    ProgressMonitorUtil.CheckCancel(monitor);
                }
                else
                {
                    throw new CoreException(new Status(Severity.ERROR, ScmUIHistoryViewResources.LoadFileBinding_nosolution), null);
                }
            }
            finally
            {
                monitor.Done();
            }
            return true;
        }
    }
}
