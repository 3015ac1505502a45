/*
 * Routes the CancelQuery command to a WorkItemExplorer: the command is enabled only while the
 * explorer reports query results loading, and executing it asks the explorer to cancel that load
 * and marks the routed event handled.
 */
using System.Windows.Input;

using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.commands;

namespace com.ibm.team.workitem.ui.bindings
{
    class CancelQueryBinding : CommandBinding
    {
        private readonly WorkItemExplorer control;

        public CancelQueryBinding(WorkItemExplorer control)
		{
            this.control = control;
            this.Command = WorkItemCommands.CancelQuery;
            this.Executed += CmdExecuted_CancelQuery;
            this.CanExecute += CmdCanExecute_CancelQuery;
		}
        
		public void CmdExecuted_CancelQuery(object sender, ExecutedRoutedEventArgs e)
		{
            control.CancelLoad();
            e.Handled = true;
		}

        public void CmdCanExecute_CancelQuery(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = control.IsLoadingQueryResults();
        }
    }
}
