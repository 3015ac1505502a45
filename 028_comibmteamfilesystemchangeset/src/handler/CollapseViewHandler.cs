/*
 * Wires the Collapse command to the change set explorer view. CreateBinding pairs CmdExecuted,
 * which collapses the view and passes any exception to ExceptionHandler with collapse-specific
 * messages, with CmdCanExecute, which enables the command only while the view is safe to switch or
 * refresh and has a current input configuration.
 */
using System;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.commands;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.changeset.handler
{
    class CollapseViewHandler
    {
        private readonly ChangeSetExplorerView changeSetExplorerView;

        public CollapseViewHandler(ChangeSetExplorerView changeSetExplorerView)
        {
            this.changeSetExplorerView = changeSetExplorerView;
        }

        public void CmdExecuted(Object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                this.changeSetExplorerView.CollapseView();
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(ChangeSetExplorerResources.Collapse, ChangeSetExplorerResources.ProblemDisplayingChangeSets, e);
            }
            // Set whether or not collapsing threw, so the routed event stops here after the error
            // has been reported.
            args.Handled = true;
        }

        public void CmdCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.changeSetExplorerView.IsSafeToSwitchOrRefresh()
                && this.changeSetExplorerView.GetCurrentInputConfig() != null;
        }

        public CommandBinding CreateBinding()
        {
            return new CommandBinding(
                ChangeSetExplorerCommands.Collapse, 
                CmdExecuted, 
                CmdCanExecute);
        }
    }
}
