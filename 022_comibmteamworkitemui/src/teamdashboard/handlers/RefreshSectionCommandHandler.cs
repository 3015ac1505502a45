using System.Windows.Input;
using com.ibm.team.foundation.ui.usercontrols.expander;

namespace com.ibm.team.workitem.ui.teamdashboard.handlers
{
    /// <summary>
    /// Handler for refresh section commands
    /// </summary>
    public class RefreshSectionCommandHandler
    {
        private readonly IExpanderEmbeddedControl control;
        public RefreshSectionCommandHandler(IExpanderEmbeddedControl control)
        {
            this.control = control;
        }

        /// <summary>
        /// Calls the section refresh action
        /// </summary>
        /// <param name="sender">Object performing the event</param>
        /// <param name="e">Arguments passed with the event</param>
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With no control supplied the command is disabled below, so this check only guards
            // direct calls.
            if (this.control != null)
            {
                this.control.Refresh();
            }
        }

        /// <summary>
        /// Sets the section refresh action to be active or not.
        /// </summary>
        /// <param name="sender">Object performing the event</param>
        /// <param name="e">Arguments passed with the event</param>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.control != null)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

    }
}
