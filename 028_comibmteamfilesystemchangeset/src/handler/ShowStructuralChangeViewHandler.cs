/*
 * Switches the change set explorer to its structural page in response to the ShowStructuralChanges
 * WPF routed command. CreateBinding wires that command to CmdCanExecute and CmdExecuted on the
 * explorer view passed to the constructor. CmdCanExecute enables the command only when the view
 * says switching is safe, a page is active and is not already the structural page, and a data
 * provider exists. CmdExecuted then performs the switch, reporting any exception through
 * ExceptionHandler rather than letting it escape.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.changeset.commands;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.changeset.resources;
using System.Windows.Controls;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.changeset.handler
{
    internal class ShowStructuralChangeViewHandler
    {
        private const string StructuralViewId = "com.ibm.team.filesystem.ui.changesetexplorer.structural";

        private readonly ChangeSetExplorerView changeSetExplorerView;

        public ShowStructuralChangeViewHandler(ChangeSetExplorerView changeSetExplorerView)
            : base()
        {
            this.changeSetExplorerView = changeSetExplorerView;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                Switch();
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(ChangeSetExplorerResources.ChangeSets,
                                        ChangeSetExplorerResources.ProblemDisplayingStructuralChanges,
                                        e);
            }
            // Set even after a caught failure, so the routed command stops here and is not routed
            // further.
            args.Handled = true;
        }

        private void Switch()
        {
            RawChangeSetDataProvider dataProvider = changeSetExplorerView.GetCurrentDataProvider();
            // Checked again because the provider can change between the CanExecute query and
            // execution; with no provider, the command silently does nothing.
            if (dataProvider != null)
            {
                changeSetExplorerView.SwitchView(StructuralViewId);
            }
		}

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The null test on the page ID must come before Equals, or an inactive view would
            // throw here.
            e.CanExecute = changeSetExplorerView.IsSafeToSwitchOrRefresh()
                && changeSetExplorerView.GetActivePageID()!=null
                && !changeSetExplorerView.GetActivePageID().Equals(StructuralViewId)
                && changeSetExplorerView.GetCurrentDataProvider() != null;
        }       

        public CommandBinding CreateBinding()
        {
            return new CommandBinding(ChangeSetExplorerCommands.ShowStructuralChanges, CmdExecuted, CmdCanExecute);
        }
    }
}
