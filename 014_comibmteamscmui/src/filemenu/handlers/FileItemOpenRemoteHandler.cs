/*
 * Opens a repository file's remote content in the editor when a command runs. CmdExecuted gathers
 * the repository, workspace, component, item, name and state IDs from the wrapped file item. If
 * areArgsValid rejects them it stops; otherwise it runs OpenRemoteFile under a progress dialog.
 * OpenRemoteFile looks up the repository, downloads the chosen state to a local path through
 * FilesystemClient, and opens that path as a document of the package. RunCompleted reports errors
 * once the run ends, and CmdCanExecute enables the command only for regular files.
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
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.exceptions;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.handlers;
using com.ibm.team.scm.ui.util;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui.filemenu.handlers
{
	internal class FileItemOpenRemoteHandler {
		private readonly JazzSccProvider sccProviderPkg;
		private readonly FileItemWrapper fileItemWrapper;
		private DependencyObject parent;
		private readonly bool isRegularFile;

		public FileItemOpenRemoteHandler(JazzSccProvider sccProviderPkg, FileItemWrapper fileItemWrapper, DependencyObject parent, bool isRegularFile) {
			this.sccProviderPkg = sccProviderPkg;
			this.fileItemWrapper = fileItemWrapper;
			this.parent = parent;
			this.isRegularFile = isRegularFile;
		}

		public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
		{
			Arguments arg = GetRemoteFileArgument();
            if (arg == null || !arg.areArgsValid()) {
                return;
            }
			IProgressViewer viewer = new ProgressMonitorDialog(parent, RepositoryBrowserResourceProvider.OpeningRemoteFile);
			try
			{
				// The runner calls OpenRemoteFile with arg while showing progress in the dialog,
				// then hands the outcome to RunCompleted. The catch below covers only exceptions
				// that Run itself throws.
				OperationRunner<Arguments, object> runner = new OperationRunner<Arguments, object>(viewer);
				runner.Run(new OperationRunner<Arguments, object>.RunWithProgress(OpenRemoteFile), arg, 
					new OperationRunner<Arguments, object>.RunCompleted(RunCompleted));
			}
			catch (Exception exception)
			{
				ExceptionHandler.Handle(RepositoryBrowserResourceProvider.OpenFile, RepositoryBrowserResourceProvider.GenericErrorOpeningFile, exception);
			}
			// The event is marked handled even when starting the run failed, but not when the
			// arguments were rejected above.
			args.Handled = true;
		}

	    /// <summary>
	    /// Picks the state to open in priority order: the loaded file item's state, then the
	    /// wrapper's stored state ID, then one read from the describing sync DTO according to the
	    /// context hint. For example, an unresolved change with no last merge state opens its
	    /// before state, while an incoming or outgoing change opens its after state. For any other
	    /// context hint, stateID stays unset.
	    /// </summary>
	    private Arguments GetRemoteFileArgument()
	    {
	        Arguments arg = new Arguments();
            arg.repositoryURL = fileItemWrapper.ComponentWrapper.RepositoryURL;
            arg.workspaceID = fileItemWrapper.ComponentWrapper.WorkspaceId;
            arg.componentID = fileItemWrapper.ComponentWrapper.ComponentId;
            arg.fileItemID = fileItemWrapper.FileItemId;
            arg.fileName = fileItemWrapper.Name;
            if (fileItemWrapper.FileItem != null && fileItemWrapper.FileItem.StateId != null)
            {
                arg.stateID = fileItemWrapper.FileItem.StateId;
            }
            else if (fileItemWrapper.FileItemStateId != null)
            {
                arg.stateID = fileItemWrapper.FileItemStateId;
            }
            else
            {
                switch (fileItemWrapper.ContextHint)
                {
                    case WrapperContext.LOCAL_CHANGE:
                        LocalChangeSyncDTO local = fileItemWrapper.DescribingDTO as LocalChangeSyncDTO;
                        arg.stateID = local.TargetVersionableStateId;
                        break;
                    case WrapperContext.CONFLICT:
                        ConflictSyncDTO conflict = fileItemWrapper.DescribingDTO as ConflictSyncDTO;
                        arg.stateID = conflict.ProposedContributorVersionableStateId;
                        break;
                    case WrapperContext.UNRESOLVED:
                        ChangeSyncDTO syncDTO = fileItemWrapper.DescribingDTO as ChangeSyncDTO;
                        if (syncDTO.LastMergeState == null)
                        {
                            arg.stateID = syncDTO.BeforeStateId;
                        }
                        else
                        {
                            arg.stateID = syncDTO.LastMergeState;
                        }
                        break;
                    case WrapperContext.OUTGOING:
                    case WrapperContext.INCOMING:
                        ChangeSyncDTO changeSyncDTO = fileItemWrapper.DescribingDTO as ChangeSyncDTO;
                        arg.stateID = changeSyncDTO.AfterStateId;
                        break;
                }
            }
            return arg;
	    }

		public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (isRegularFile) {
				e.CanExecute = true;
			} else {
				e.CanExecute = false;
			}
		}

		private Object OpenRemoteFile(Arguments arg, IProgressMonitor monitor)
		{
			// Without a workspace ID nothing is fetched or opened, and the run completes with a
			// null result.
			if (arg.workspaceID == null) {
				return null;
			}

			monitor = ProgressMonitorUtil.BeginWork(monitor, RepositoryBrowserResourceProvider.OpeningRemoteFile, 2);

			try
			{
				FilesystemClient client = FilesystemClient.DefaultInstance;
				String repositoryURL = arg.repositoryURL;

				ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
				monitor.Worked(1);

				// Cancellation is checked after the repository lookup and again after the
				// download, so a cancel stops the run before the document opens.
				ProgressMonitorUtil.CheckCancel(monitor);

				String localPath = client.GetRemoteFile(repository, arg.workspaceID, arg.componentID, arg.fileItemID, arg.stateID,
						arg.fileName, new SubProgressMonitor(monitor, 2));

				ProgressMonitorUtil.CheckCancel(monitor);

				VsShellUtilities.OpenDocument(sccProviderPkg, localPath);
			}
			finally
			{
				// Done runs whether the lookup and download return or throw.
				monitor.Done();
			}
            return null;
		}

		private void RunCompleted(Arguments arg, Object result, bool cancelled, Exception error)
		{
			// A cancelled run shows nothing. A missing default editor is shown as information, and
			// any other error goes to the general exception handler.
			if (cancelled)
			{
				return;
			}

			if (error is com.ibm.team.scm.common.exceptions.DefaultEditorNotFoundException)
			{
				MessageDialog.Info(RepositoryBrowserResourceProvider.OpenFile, RepositoryBrowserResourceProvider.DefaultEditorNotFound);
			}
			else if (error != null)
			{
				ExceptionHandler.Handle(RepositoryBrowserResourceProvider.OpenFile, RepositoryBrowserResourceProvider.GenericErrorOpeningFile, error);
			}
		}
	}
}
