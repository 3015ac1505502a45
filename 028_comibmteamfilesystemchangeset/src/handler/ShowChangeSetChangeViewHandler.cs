/*
 * Handles the ShowChangeSetChanges command by switching the explorer view to its change set page.
 * CmdCanExecute enables the command only when three conditions hold: the view is safe to switch,
 * the change set page is not already active, and a data provider exists. Switch checks for the
 * data provider again before switching, and failures go to ExceptionHandler.
 */
using System;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.changeset.commands;

namespace com.ibm.team.filesystem.changeset.handler
{
    class ShowChangeSetChangeViewHandler
    {

        private readonly ChangeSetExplorerView changeSetExplorerView;


        public ShowChangeSetChangeViewHandler(ChangeSetExplorerView changeSetExplorerView)
        {
            this.changeSetExplorerView = changeSetExplorerView;
        }

        public void CmdExecuted(Object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                Switch();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(ChangeSetExplorerResources.ChangeSets, ChangeSetExplorerResources.ProblemDisplayingChangeSets, ex);
            }

            args.Handled = true;

        }


        private void Switch()
        {
            RawChangeSetDataProvider dataProvider = changeSetExplorerView.GetCurrentDataProvider();
            if (dataProvider != null)
            {
                // This page ID must match the literal in CmdCanExecute, or the "already active"
                // check will not disable the command.
                changeSetExplorerView.SwitchView("com.ibm.team.filesystem.ui.changesetexplorer.changeset");
            }
        }


        public void CmdCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Calling Equals on the literal means a null active page ID simply compares unequal
            // instead of throwing.
            e.CanExecute = changeSetExplorerView.IsSafeToSwitchOrRefresh() &&
                                !"com.ibm.team.filesystem.ui.changesetexplorer.changeset".Equals(changeSetExplorerView.GetActivePageID()) &&
                                  changeSetExplorerView.GetCurrentDataProvider() != null;
        }

        public CommandBinding CreateBinding()
        {
            return new CommandBinding(ChangeSetExplorerCommands.ShowChangeSetChanges, CmdExecuted, CmdCanExecute);
        }
    }
}
