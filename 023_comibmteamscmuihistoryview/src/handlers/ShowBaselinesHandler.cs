using System;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    /// <summary>
    /// Shows the baselines of the current input's component: those its workspace has had, or, for a
    /// component without a workspace, all of the repository's.
    /// </summary>
    public class ShowBaselinesHandler : CommandHandler
    {
        private readonly HistoryView historyView;

        public ShowBaselinesHandler(HistoryView historyView) : base(historyView, HistoryCommands.ShowBaselines)
        {
            this.historyView = historyView;
        }

        public override string ActionTitle
        {
            get { return ScmUIHistoryViewResources.BaselineHistoryBinding_error_title; }
        }

        protected override String ErrorMessage
        {
            get { return ScmUIHistoryViewResources.BaselineHistoryBinding_error_message; }
        }

        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs args)
        {
            ComponentWrapper component = GetComponent(historyView.GetCurrentInput());
            if (component != null)
            {
                historyView.ShowHistory(new BaselineResultInput(component));
            }
        }

        /// <summary>
        /// Enabled while the result list shows the change sets of a file or a component.
        /// </summary>
        protected override Boolean EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            return historyView.IsResultListActive() && !(historyView.GetCurrentInput() is BaselineResultInput)
                && GetComponent(historyView.GetCurrentInput()) != null;
        }

        /// <summary>
        /// The component of a file, component or baseline history; null for any other input.
        /// </summary>
        internal static ComponentWrapper GetComponent(IHistoryInput input)
        {
            if (input is BaselineResultInput)
            {
                return ((BaselineResultInput)input).ComponentWrapper;
            }
            ChangeSetResultInput changeSets = input as ChangeSetResultInput;
            Wrapper wrapper = changeSets != null ? changeSets.Wrapper : null;
            if (wrapper is FileItemWrapper)
            {
                return ((FileItemWrapper)wrapper).ComponentWrapper;
            }
            return wrapper as ComponentWrapper;
        }
    }
}
