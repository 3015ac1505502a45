/*
 * Bound to ShowInHistoryView, this handler shows the history of a given file in the history view
 * that the package supplies. It is created with a null parent, and its command is always enabled.
 * When the package returns no view, execution does nothing. An optional flag chooses whether the
 * view shows embedded progress while it loads.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class FileHistoryHandler : CommandHandler
    {
        private readonly IHistoryViewPackage historyViewPackage;
        private readonly FileItemWrapper fileWrapper;
        private readonly bool showEmbeddedProgress;

        /// <summary>
        /// Defaults to no embedded progress.
        /// </summary>
        public FileHistoryHandler(IHistoryViewPackage historyViewPackage, FileItemWrapper fileWrapper) : this(historyViewPackage, fileWrapper, false)
        {
        }

        public FileHistoryHandler(IHistoryViewPackage historyViewPackage, FileItemWrapper fileWrapper, bool showEmbeddedProgress) :
            base(null, HistoryCommands.ShowInHistoryView)
        {
            this.historyViewPackage = historyViewPackage;
            this.fileWrapper = fileWrapper;
            this.showEmbeddedProgress = showEmbeddedProgress;
        }

        public override string ActionTitle
        {
            get
            {
                return ScmUIHistoryViewResources.FileHistoryBinding_error_title;
            }
        }

        protected override String ErrorMessage
        {
            get
            {
                return ScmUIHistoryViewResources.FileHistoryBinding_error_message;
            }
        }

        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs args)
        {
            var view = historyViewPackage.GetHistoryView();
            if (view != null)
            {
                var input = new ChangeSetsFromFile(fileWrapper);
                view.ShowHistory(input, showEmbeddedProgress);
            }
        }

        /// <summary>
        /// Always true, so the command stays enabled even when no history view can be obtained;
        /// PerformExecute handles that case by doing nothing.
        /// </summary>
        protected override Boolean EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            return true;
        }
    }
}
