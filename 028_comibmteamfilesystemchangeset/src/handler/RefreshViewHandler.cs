/*
 * Handles the RefreshView command by showing again the view's current input configuration, which
 * reloads its change sets. The command is enabled only while the view reports it is safe to
 * refresh and has a current configuration. Failures are reported through ExceptionHandler, and the
 * event is always marked handled.
 */
using System;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.foundation.ui;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.commands;
using System.Windows;

namespace com.ibm.team.filesystem.changeset.handler
{
    internal class RefreshViewHandler
    {

        private readonly ChangeSetExplorerView changeSetExplorerView;

        public RefreshViewHandler(ChangeSetExplorerView changeSetExplorerView)
        {
            this.changeSetExplorerView = changeSetExplorerView;
        }

        public void CmdExecuted(Object sender, ExecutedRoutedEventArgs args)
        {
            try 
            {
                Refresh();
                
            }
            catch (Exception ex) 
            {
                ExceptionHandler.Handle(ChangeSetExplorerResources.Refresh, ChangeSetExplorerResources.ProblemRefreshChangeSets, ex);
            }
            
            args.Handled = true;

        }

        private void Refresh()
        {
            com.ibm.team.filesystem.changeset.data.ChangeSetConfigInput config =
                    changeSetExplorerView.GetCurrentInputConfig();
    
            // The configuration is fetched again here rather than reused from CmdCanExecute, so a
            // null at this point just makes the refresh do nothing.
            if (config != null)
            {
                changeSetExplorerView.ShowChangeSets(config);
            }
        }

        public void CmdCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Both conditions must hold. IsSafeToSwitchOrRefresh is evaluated first, and
            // GetCurrentInputConfig is called only when it returns true.
            e.CanExecute = changeSetExplorerView.IsSafeToSwitchOrRefresh() && changeSetExplorerView.GetCurrentInputConfig() != null;
        }

        public CommandBinding CreateBinding()
        {
            return new CommandBinding(ChangeSetExplorerCommands.RefreshView, CmdExecuted, CmdCanExecute);
        }
    }
}
