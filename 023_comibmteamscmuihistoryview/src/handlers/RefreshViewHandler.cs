/*
 * Bound to RefreshView, this handler reloads the history view by showing its current input again.
 * The command is enabled only while the view has a current input, and execution does nothing when
 * the input is null.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class RefreshViewHandler : CommandHandler
    {
        private readonly HistoryView historyView;

        public RefreshViewHandler(HistoryView historyView) : base(historyView,
            HistoryCommands.RefreshView)
        {
            this.historyView = historyView;
        }

        public override string ActionTitle
        {
            get
            {
                return ScmUIHistoryViewResources.RefreshViewBinding_error_title;
            }
        }

        protected override String ErrorMessage
        {
            get
            {
                return ScmUIHistoryViewResources.RefreshViewBinding_error_message;
            }
        }

        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs args)
        {
            var input = historyView.GetCurrentInput();
            if (input != null)
            {
                // The input is read a second time here, so the view reloads whatever input it
                // reports at this moment.
                historyView.ShowHistory(historyView.GetCurrentInput());
            }
        }

        protected override Boolean EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            // An empty view, with no input, disables the command.
            return historyView.GetCurrentInput() != null;
        }
    }
}
