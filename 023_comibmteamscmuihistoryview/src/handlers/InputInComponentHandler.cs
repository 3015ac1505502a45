/*
 * Switches the history view from a file's history to the history of the component that contains
 * the file. The command is enabled only when the view's result list is active and its current
 * input is a file history. That input's wrapper must be a file whose component has a non-empty
 * workspace id. Execution repeats the input and wrapper type checks and does nothing if they fail;
 * otherwise it shows the component's change sets in the same view.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class InputInComponentHandler : CommandHandler
    {
        private readonly HistoryView historyView;

        public InputInComponentHandler(HistoryView historyView) : base(historyView,
            HistoryCommands.InComponent)
        {
            this.historyView = historyView;
        }

        public override string ActionTitle
        {
            get
            {
                return ScmUIHistoryViewResources.InputInComponentBinding_error_title;
            }
        }

        protected override String ErrorMessage
        {
            get
            {
                return ScmUIHistoryViewResources.InputInComponentBinding_error_message;
            }
        }

        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs args)
        {
            // Unlike EvaluateCanExecute, this path checks neither whether the result list is
            // active nor the component's workspace id.
            var changeSetsFromFile = historyView.GetCurrentInput() as ChangeSetsFromFile;
            if (changeSetsFromFile != null)
            {
                Wrapper inputWrapper = changeSetsFromFile.Wrapper;
                if (inputWrapper is FileItemWrapper)
                {
                    var file = (FileItemWrapper) inputWrapper;
                    var changeSetsFromComponent = new ChangeSetsFromComponent(file.ComponentWrapper);
                    historyView.ShowHistory(changeSetsFromComponent);
                }
            }
        }

        protected override Boolean EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            var enabled = false;
            if (historyView.IsResultListActive())
            {
                var input = historyView.GetCurrentInput() as ChangeSetsFromFile;
                if (input != null)
                {
                    var fileWrapper = input.Wrapper as FileItemWrapper;
                    // For example, a file whose component has a null or empty workspace id leaves
                    // the command disabled.
                    enabled = fileWrapper != null && fileWrapper.ComponentWrapper != null &&
                              !String.IsNullOrEmpty(fileWrapper.ComponentWrapper.WorkspaceId);
                }
            }
            return enabled;
        }
    }
}
