/*
 * Runs the annotate command for one file item. CmdExecuted resolves a local path for the item
 * through AnnotationUtils, checks that the file exists, and reports any failure with the item's
 * name before stopping. On success it picks a parent control, falling back to the history view,
 * builds a FileHistoryHandler and starts annotation with the resolved path. CmdCanExecute enables
 * the command only for regular files.
 */
using System;

using System.Windows;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.ui.historyview.handlers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.handlers;


namespace com.ibm.team.scm.ui.handlers
{
    class AnnotateCommandHandler
    {
        private const int NUMBER_OF_PRINT_COLUMNS = 7;

        private readonly FileItemWrapper fileItemWrapper;
        private readonly ITeamRepository repository;

        private readonly bool isRemoteFile;
        private String filePath;
        private DependencyObject parentControl;
        private Boolean isRegularFile;

        public AnnotateCommandHandler(DependencyObject parentControl, FileItemWrapper fileItemWrapper,
            ITeamRepository repository, bool isRemoteFile, Boolean isRegularFile)
        {
            this.fileItemWrapper = fileItemWrapper;
            this.repository = repository;
            this.isRemoteFile = isRemoteFile;
            this.parentControl = parentControl;
            this.isRegularFile = isRegularFile;
        }

        #region CommandHandler Members

        public void CmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try {
                this.filePath = AnnotationUtils.GetFilePath(this.repository, fileItemWrapper, new NullProgressMonitor(), isRemoteFile);
                // File.Exists is false for a null or empty path as well as a missing file, so each
                // of these cases becomes a FileNotFoundException handled below.
                if (!System.IO.File.Exists(this.filePath)) {
                    throw new System.IO.FileNotFoundException("File does not exist at path " + this.filePath);
                }
            }
            catch (System.Exception exception) {
                // Any failure from the path lookup or the existence check shows the same
                // path-does-not-exist message, with the underlying exception attached.
                ExceptionHandler.Handle(
                    parentControl,
                    ScmUIResources.Annotate_Title,
                    String.Format(ScmUIResources.AnnotateCmd_PathDoesNotExist, fileItemWrapper.Name),
                    exception);
                return;

            }

            if (this.filePath == null) {
                ExceptionHandler.Handle(
                    parentControl,
                    ScmUIResources.Annotate_Title,
                    String.Format(ScmUIResources.AnnotateCmd_PathDoesNotExist, fileItemWrapper.Name),
                    null);
                return;
            }


            com.ibm.team.scm.ui.historyview.IHistoryViewPackage iPackage = JazzSccProvider.Instance;
            // The fallback is stored in the field, so later executions of this handler reuse the
            // history view.
            if (parentControl == null)
                parentControl = iPackage.GetHistoryView();

            CommandHandler handler = new FileHistoryHandler(JazzSccProvider.Instance, fileItemWrapper, true);

            // The handler built above goes to BeginAnnotate along with the path checked earlier.
            AnnotationUtils.Instance.BeginAnnotate(parentControl, fileItemWrapper, filePath, isRemoteFile, handler);
        }

        public void CmdCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // isRegularFile is fixed at construction, so this handler's enablement never changes.
            if (!this.isRegularFile) {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;

        }
        #endregion
    }
}
