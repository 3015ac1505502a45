/*
 * Handles the Show Change Summary command for change sets fixed at construction. On execute, it
 * asks the view provider for the change summary view and passes it those change sets. The base is
 * given no parent control, only ShowChangeSummaryCommand.
 */
using System.Windows.Input;
using com.ibm.team.filesystem.changesummary.commands;
using com.ibm.team.filesystem.changesummary.resources;
using com.ibm.team.filesystem.changesummary.ui;
using com.ibm.team.filesystem.changesummary.view;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.changesummary.handler
{
    /// <summary>
    /// Shows the change summary of the change sets in the change summary's tool window.
    /// </summary>
    public class ShowChangeSummaryHandler : CommandHandler
    {
        private readonly IChangeSummaryViewProvider viewProvider;
        private readonly ChangeSetWrapper[] changeSets;

        public ShowChangeSummaryHandler(IChangeSummaryViewProvider viewProvider, ChangeSetWrapper[] changeSets)
            : base(null, ChangeSummaryViewCommands.ShowChangeSummaryCommand)
        {
            this.viewProvider = viewProvider;
            this.changeSets = changeSets;
        }

        public override string ActionTitle
        {
            get { return ChangeSummaryViewResources.Caption; }
        }

        protected override string ErrorMessage
        {
            get { return ChangeSummaryViewResources.ErrorFetchingConsolidatedChangesReport; }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {
            ChangeSummaryView view = viewProvider.GetChangeSummaryView();
            // When the provider returns no view, the command does nothing and reports no error.
            if (view != null)
            {
                view.ShowChangeSummary(changeSets);
            }
        }
    }
}
