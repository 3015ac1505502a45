/*
 * Handles the "open locally" routed command. It is built either from a file item wrapper or from a
 * plain file name, and passes that source to an OpenLocalFileUtility that does the opening.
 */
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.filemenu.handlers
{
    public class FileItemOpenLocalHandler
    {
        private readonly FileItemWrapper fileItemWrapper;
        private readonly DependencyObject parent;
        private string fileName;

        public FileItemOpenLocalHandler(FileItemWrapper fileItemWrapper, DependencyObject parent)
        {
            this.fileItemWrapper = fileItemWrapper;
            this.parent = parent;
        }
        public FileItemOpenLocalHandler(string fileName, DependencyObject parent)
        {
            this.fileName = fileName;
            this.parent = parent;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            OpenLocalFileUtility openFileUtility;

            // A handler built from a wrapper uses the wrapper. Otherwise it was built from a name,
            // and that name is passed on instead.
            if (null != fileItemWrapper)
            {
                openFileUtility = new OpenLocalFileUtility(parent, fileItemWrapper);
            }
            else
            {
                openFileUtility = new OpenLocalFileUtility(parent, fileName);
            }

            openFileUtility.StartOpenLocalFileOperation();
            // Marking the event handled stops the routed command from bubbling to outer handlers
            // once the open has started.
            args.Handled = true;
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when the handler holds a wrapper with a non-empty
            // WorkspaceId. A handler built from a file name alone reports false here.
            e.CanExecute = (null != fileItemWrapper) && (!string.IsNullOrEmpty(fileItemWrapper.WorkspaceId));
        }

    }
}
