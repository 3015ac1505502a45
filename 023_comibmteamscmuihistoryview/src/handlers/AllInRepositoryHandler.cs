using System;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    /// <summary>
    /// Shows all the baselines of the current input's component in the repository, whatever
    /// workspace the input is in.
    /// </summary>
    public class AllInRepositoryHandler : CommandHandler
    {
        private readonly HistoryView historyView;

        public AllInRepositoryHandler(HistoryView historyView) : base(historyView, HistoryCommands.AllInRepository)
        {
            this.historyView = historyView;
        }

        public override string ActionTitle
        {
            get { return ScmUIHistoryViewResources.AllInRepositoryBinding_error_title; }
        }

        protected override String ErrorMessage
        {
            get { return ScmUIHistoryViewResources.AllInRepositoryBinding_error_message; }
        }

        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs args)
        {
            ComponentWrapper component = ShowBaselinesHandler.GetComponent(historyView.GetCurrentInput());
            if (component != null)
            {
                // A component without a workspace makes the input list the repository's baselines.
                historyView.ShowHistory(new BaselineResultInput(new ComponentWrapper(component.RepositoryURL, component.ComponentId, component.ComponentName, null)));
            }
        }

        /// <summary>
        /// Enabled while the result list shows a history in a workspace: of a file, a component or
        /// its baselines.
        /// </summary>
        protected override Boolean EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            ComponentWrapper component = ShowBaselinesHandler.GetComponent(historyView.GetCurrentInput());
            return historyView.IsResultListActive() && component != null && !String.IsNullOrEmpty(component.WorkspaceId);
        }
    }
}
