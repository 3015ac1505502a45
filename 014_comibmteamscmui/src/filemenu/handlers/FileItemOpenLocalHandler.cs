using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.scm.ui.util;
using com.ibm.team.filesystem.common.wrappers;

namespace com.ibm.team.scm.ui.filemenu.handlers
{
    /// <summary>
    /// handles calls to open the local copy of a selected file (from the history view, for example)
    /// </summary>
    class FileItemOpenLocalHandler
    {
        /// <summary>
        /// Exactly one of fileItemWrapper or fileName is set, depending on which constructor was
        /// used; the other stays null.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        private readonly FileItemWrapper fileItemWrapper;
        private readonly DependencyObject parent;
        private string fileName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">service provider</param>
        /// <param name="fileItemWrapper">the file item</param>
        /// <param name="parent">the parent control</param>
        public FileItemOpenLocalHandler(IServiceProvider serviceProvider, FileItemWrapper fileItemWrapper, DependencyObject parent)
        {
            this.serviceProvider = serviceProvider;
            this.fileItemWrapper = fileItemWrapper;
            this.parent = parent;
        }
        /// <summary>
        /// Use this constructor when no FileItemWrapper can be obtained; the file is then located
        /// by its full path.
        /// </summary>
        public FileItemOpenLocalHandler(IServiceProvider serviceProvider, string fileName, DependencyObject parent)
        {
            this.serviceProvider = serviceProvider;
            this.fileName = fileName;
            this.parent = parent;
        }

        /// <summary>
        /// Handler method called when menu item executed
        /// </summary>
        /// <param name="sender">the object that sent the event</param>
        /// <param name="args">the event args</param>
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            OpenLocalFileUtility handler;
            // The wrapper takes precedence, and fileName is used only when no wrapper was
            // supplied.
            if (fileItemWrapper != null)
            {
                // start from FileItemWrapper
                handler = new OpenLocalFileUtility(serviceProvider, parent, fileItemWrapper);
            }
            else
            {
                // start from fileName
                handler = new OpenLocalFileUtility(serviceProvider, parent, fileName);
            }
            handler.StartOpenLocalFileOperation();
            // Marking the event handled stops it from routing on to other bindings for the same
            // command.
            args.Handled = true;
        }

        /// <summary>
        /// Handler method to determine if the command can execute.
        /// </summary>
        /// <param name="sender">the object that sent the event</param>
        /// <param name="e">the event args</param>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; CreateMenuItems only adds the item when it has a file or a path to
            // open.
            e.CanExecute = true;
        }
    }
}
