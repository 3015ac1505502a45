/*
 * Opens the connect-to-project-area wizard from a parent control, either with no preselected
 * repository or bound to one repository. The repository-bound overload first tries to log in if
 * needed. It shows the wizard only if the repository then reports the logged-in state, and
 * otherwise shows an error dialog.
 */
using System.Windows;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.ui.wizards.connecttoprojectarea;
using com.ibm.team.repository.common;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.foundation.core.utils;

namespace com.ibm.team.process.ui
{
    public class ProcessWizardLauncher
    {
        /// <summary>
        /// Opens the wizard with no repository passed to the controller.
        /// </summary>
        public static void ConnectToProjectAreas(DependencyObject parentControl)
        {
            ConnectToProjectAreaWizardController wzController = new ConnectToProjectAreaWizardController(parentControl);
            wzController.Show();
        }

        /// <summary>
        /// Launches the "Connect to Project Area" UI for a specific repository.
        /// This UI only allows connections to be added (you can't delete connections)
        /// </summary>
        public static void ConnectToProjectAreas(DependencyObject parentControl, ITeamRepository repository)
        {
            // The state is read again after Login rather than assumed, because the outcome of
            // Login is only seen through repository.State.
            if (repository.State != TeamRepositoryState.STATE_LOGGED_IN)
            {
                RepositoryConnectionUtils.Login(parentControl, repository);
            }
            if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
            {
                ConnectToProjectAreaWizardController wzController = new ConnectToProjectAreaWizardController(parentControl, repository);
                wzController.Show();
            }
            else
            {
                // Reached when the repository is still not logged in after the login attempt; no
                // wizard is shown.
                MessageDialog.Error(ProcessUIResources.PROJECT_AREA_CONNECT_ERROR_TITLE, ProcessUIResources.PROJECT_AREA_CONNECT_ERROR_REPO_NOT_LOGGED_IN);
            }
        }
    }
}
