/*
 * Shows, in the history view, the change sets reached from a symbolic link file. It reuses the
 * file history handler's command binding and error texts but replaces what is displayed. When the
 * package returns no view, execution does nothing.
 */
using System;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.ui.historyview.view.inputs;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class ChangeSetSymlinkHandler : FileHistoryHandler
    {
        /// <summary>
        /// Kept here because the base class stores its own copies as private fields.
        /// </summary>
        private readonly FileItemWrapper fileItemWrapper;
        private readonly IHistoryViewPackage historyViewPackage;

        public ChangeSetSymlinkHandler(IHistoryViewPackage historyViewPackage, FileItemWrapper fileItemWrapper) :
            base(historyViewPackage, fileItemWrapper)
        {
            this.fileItemWrapper = fileItemWrapper;
            this.historyViewPackage = historyViewPackage;
        }

        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs args)
        {
            var view = this.historyViewPackage.GetHistoryView();
            if (view != null)
            {
                var input = new ChangeSetsFromSymlink(fileItemWrapper);
                // Always passes false, so no embedded progress is shown for this input.
                view.ShowHistory(input, false);
            }
        }
    }
}
