/*
 * Opens the local copy of a repository or sandbox file in the Visual Studio editor. The handler is
 * built either from a FileItemWrapper, whose local path must be resolved, or from a plain file
 * name that is used as the path directly. CmdExecuted hands OpenLocalFile to an OperationRunner
 * tied to a progress dialog, along with RunCompleted, which receives the cancelled flag and any
 * error. A missing copy file area, a missing local path or a missing file on disk all raise
 * LocalFileNotFoundException, which RunCompleted shows as an information message.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.handlers;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.handlers
{
    class FileItemOpenLocalHandler
    {
        private readonly JazzSccProvider sccProviderPkg;
        private readonly FileItemWrapper fileItemWrapper;
        private readonly DependencyObject parent;
        /// <summary>
        /// Set only by the file-name constructor. OpenLocalFile uses it when no FileItemWrapper was
        /// given.
        /// </summary>
        private string fileName;

        public FileItemOpenLocalHandler(JazzSccProvider sccProviderPkg, FileItemWrapper fileItemWrapper, DependencyObject parent)
        {
            this.sccProviderPkg = sccProviderPkg;
            this.fileItemWrapper = fileItemWrapper;
            this.parent = parent;
        }

        public FileItemOpenLocalHandler(JazzSccProvider sccProviderPkg, String fileName, DependencyObject parent)
        {
            this.sccProviderPkg = sccProviderPkg;
            this.fileName = fileName;
            this.parent = parent;
        }
        
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // The progress dialog is parented to the view that raised the command.
            IProgressViewer progressViewer = new ProgressMonitorDialog(parent, RepositoryBrowserResourceProvider.OpeningLocalFile);
            try
            {
                OperationRunner<FileItemWrapper, Object> operationRunner = new OperationRunner<FileItemWrapper, Object>(progressViewer);
                // fileItemWrapper is null for a handler built from a file name, and OpenLocalFile
                // then falls back to fileName.
                operationRunner.Run(new OperationRunner<FileItemWrapper, Object>.RunWithProgress(OpenLocalFile), fileItemWrapper,
                                    new OperationRunner<FileItemWrapper, Object>.RunCompleted(RunCompleted));
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(RepositoryBrowserResourceProvider.OpenFile, RepositoryBrowserResourceProvider.GenericErrorOpeningFile, e);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Always enabled, because the menu contribution only creates this handler once it has a
        /// file or path to open.
        /// </summary>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Work totals 50 units: 25 go to GetOSPath and 25 to the sandbox lookup in
        /// GetLocalFilePath. When the path comes from a context hint or a file name, only 25 are
        /// passed to sub monitors.
        /// </summary>
        private Object OpenLocalFile(FileItemWrapper fileItem, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, RepositoryBrowserResourceProvider.OpeningLocalFile, 50);
            try
            {
                // Without a copy file area no OS path can be computed, so the file counts as not
                // found.
                String copyFileArea = HandlerUtil.GetCFA();
                if (copyFileArea != null)
                {
                    FilesystemClient filesystemClient = FilesystemClient.DefaultInstance;
                    string localFilePath = null;
                    if (fileItem != null)
                    {
                        localFilePath = GetLocalFilePath(fileItem, monitor);
                    }
                    else
                    {
                        localFilePath = fileName;
                    }
                    // A null path, from either source, is reported as a missing local file.
                    if (localFilePath == null)
                    {
                        throw new LocalFileNotFoundException();
                    }
                    string osPath = filesystemClient.GetOSPath(copyFileArea, localFilePath, new SubProgressMonitor(monitor, 25));
                    // Checked after the path lookup, so a cancel stops the operation before any
                    // editor is opened.
                    ProgressMonitorUtil.CheckCancel(monitor);
                    if (File.Exists(osPath))
                    {
                        VsShellUtilities.OpenDocument(sccProviderPkg, osPath);
                    }
                    else
                    {
                        throw new LocalFileNotFoundException();
                    }
                }
                else
                {
                    throw new LocalFileNotFoundException();
                }
            }
            finally
            {
                // Done runs on every exit, including the not-found throws, so the monitor is
                // closed either way.
                monitor.Done();
            }
            return null;
        }

        /// <summary>
        /// Cancellation shows nothing. The two known exception types show an information dialog,
        /// and any other error goes to the generic exception handler.
        /// </summary>
        private void RunCompleted(FileItemWrapper fileItem, Object result, bool cancelled, Exception error)
        {
            if (cancelled)
                return;
            if (error is LocalFileNotFoundException)
            {
                MessageDialog.Info(RepositoryBrowserResourceProvider.OpenFile, RepositoryBrowserResourceProvider.LocalFileNotFound);
                return;
            }
            if (error is DefaultEditorNotFoundException)
            {
                MessageDialog.Info(RepositoryBrowserResourceProvider.OpenFile, RepositoryBrowserResourceProvider.DefaultEditorNotFound);
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(RepositoryBrowserResourceProvider.OpenFile, RepositoryBrowserResourceProvider.GenericErrorOpeningFile, error);
            }
        }

        /// <summary>
        /// Picks the path from the DTO type that matches the wrapper's context hint. Staging and
        /// UNRESOLVED read a ChangeSyncDTO path hint, as Changes does. With no hint, or a context
        /// not listed, it asks the filesystem client to find the item's shareable in the copy file
        /// area.
        /// </summary>
        private string GetLocalFilePath(FileItemWrapper fileItem, IProgressMonitor monitor)
        {
            var rdtoContext = fileItem.ContextHint;
            if (rdtoContext != null)
            {
                var context = rdtoContext.Value;

                switch (context)
                {
                    case com.ibm.team.foundation.core.wrappers.WrapperContext.LocalChanges:
                        var localChange = fileItemWrapper.DescribingDTO as com.ibm.team.filesystem.rest.client.sync.LocalChangeSyncDTO;
                        return localChange.Path;
                    case com.ibm.team.foundation.core.wrappers.WrapperContext.Conflicts:
                        var conflict = fileItemWrapper.DescribingDTO as com.ibm.team.filesystem.rest.client.sync.ConflictSyncDTO;
                        return conflict.PathHint;
                    case com.ibm.team.foundation.core.wrappers.WrapperContext.Changes:
                        var fileSyncDTO = fileItemWrapper.DescribingDTO as com.ibm.team.filesystem.rest.client.sync.ChangeSyncDTO;
                        return fileSyncDTO.PathHint;
                    case com.ibm.team.foundation.core.wrappers.WrapperContext.Staging:
                    case com.ibm.team.foundation.core.wrappers.WrapperContext.UNRESOLVED:
                        var dto = fileItemWrapper.DescribingDTO as com.ibm.team.filesystem.rest.client.sync.ChangeSyncDTO;
                        return dto.PathHint;
                }
            }

            var filesystemClient = FilesystemClient.DefaultInstance;
            return filesystemClient.FindShareableInSandbox(HandlerUtil.GetCFA(), fileItem.RepositoryURL, fileItem.WorkspaceId,
                                                  fileItem.ComponentId, fileItem.FileItemId, "file", new SubProgressMonitor(monitor, 25));
        }
    }
}
