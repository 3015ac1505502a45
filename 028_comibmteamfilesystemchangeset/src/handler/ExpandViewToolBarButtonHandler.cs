/*
 * Handles the toolbar expand button. CreateBinding ties the ExpandToolBarButton command to
 * CmdExecuted and CmdCanExecute. Executing asks the explorer view to expand, and any failure is
 * reported through ExceptionHandler instead of propagating.
 */
using System;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.foundation.ui;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.commands;



namespace com.ibm.team.filesystem.changeset.handler
{
    class ExpandViewToolBarButtonHandler
    {

        private readonly ChangeSetExplorerView changeSetExplorerView;

        
        public ExpandViewToolBarButtonHandler(ChangeSetExplorerView changeSetExplorerView)
        {
            this.changeSetExplorerView = changeSetExplorerView;
        }
       
        public void CmdExecuted(Object sender, ExecutedRoutedEventArgs args)
        {
            try 
            {
                changeSetExplorerView.ExpandView();
                
            }
            catch (Exception ex) 
            {
                ExceptionHandler.Handle(ChangeSetExplorerResources.Expand, ChangeSetExplorerResources.ProblemRefreshChangeSets, ex);
            }
            
            // The event is marked handled whether or not ExpandView threw.
            args.Handled = true;

        }

        public void CmdCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; the view's state is never consulted.
            e.CanExecute = true;    
        }

        public CommandBinding CreateBinding()
        {
            return new CommandBinding(ChangeSetExplorerCommands.ExpandToolBarButton, CmdExecuted, CmdCanExecute);
        }
    }
}
