using System.Windows.Input;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.process.ui.teamcentral.view;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.workitem.ui.teamdashboard.handlers
{
    /// <summary>
    /// Removes a dashboard section from the view and, once that succeeds, its saved preference.
    /// </summary>
    internal class DeleteSectionHandler
    {
        private readonly AbstractExpanderItem expander;
        
        public DeleteSectionHandler(AbstractExpanderItem expander)
        {
            this.expander = expander;
        }

        /// <summary>
        /// Calls the delete section action
        /// </summary>
        /// <param name="sender">Object performing the event</param>
        /// <param name="e">Arguments passed with the event</param>
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.expander != null)
            {
                ITeamDashboardUIProvider uiProvider = Package.GetGlobalService(typeof(ITeamDashboardUIProvider)) as ITeamDashboardUIProvider;
                if (uiProvider != null)
                {
                    TeamCentralUserControl dashboardView = uiProvider.GetTeamDashboardView();
                    // The preference is deleted only when the view reports the section removed, so
                    // a refused delete leaves both view and storage unchanged.
                    bool deleted = dashboardView.DeleteSection(this.expander);
                    if (deleted)
                    {
                        TeamDashboardPersistenceManager.Instance.DeletePreference(this.expander);
                    }
                }
            }
        }
        /// <summary>
        /// Sets the delete section action to be active or not.
        /// </summary>
        /// <param name="sender">Object performing the event</param>
        /// <param name="e">Arguments passed with the event</param>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is available whenever a section was supplied.
            e.CanExecute = this.expander == null ? false : true;
        }

    }
}
