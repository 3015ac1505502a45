/*
 * Code-behind for a placeholder shown in a dashboard expression section when no project area is
 * selected or the user is not logged in. ChangeVisibility chooses which prompt text is shown.
 * OnClick gets the logged-in project areas, lets the user choose some, stores them in the
 * section's data model and refreshes the section's preferences. OnClickLogin validates repository
 * connections for the configured project areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.foundation.ui.usercontrols.expander;
using System.Windows.Threading;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.ui.wizards;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.process.ui;

namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    /// <summary>
    /// Interaction logic for InitialPageForMissingProjectArea.xaml
    /// </summary>
    public partial class InitialPageForMissingProjectArea : UserControl
    {
        /// <summary>
        /// Section model that receives the chosen project areas and supplies the configured ones
        /// for login.
        /// </summary>
        private ExpressionSectionDataModel data;
        /// <summary>
        /// Expander whose section preferences are refreshed after a configuration change.
        /// </summary>
        private DynamicContentExpanderItem expanderItem;
       
        public InitialPageForMissingProjectArea( DynamicContentExpanderItem currentWorkExpander, ExpressionSectionDataModel dataModel)
        {
            this.InitializeComponent();
            this.data = dataModel;
            this.expanderItem = currentWorkExpander;
            this.tblock_NoResults.Text = WorkItemUIResources.TeamDashboard_NoResults;
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            var projectAreas = ProcessClient.DefaultInstance.GetLoggedInProjectAreas(true);

            // With no logged-in project areas, the connect wizard runs and the list is fetched
            // again. If the list is still empty, the click ends without showing the dialog.
            if (projectAreas.Count <= 0)
            {
                ProcessWizardLauncher.ConnectToProjectAreas(this);
                projectAreas = ProcessClient.DefaultInstance.GetLoggedInProjectAreas(true);

                if (projectAreas.Count <= 0)
                {
                    return;
                }
            }
            

            ProjectAreasConfigurationDialog dialog = new ProjectAreasConfigurationDialog(projectAreas);
            WPFUtil.ShowModalDialog(dialog);

            // DialogResult is a nullable bool, so this branch runs only on an explicit
            // confirmation.
            if (dialog.DialogResult == true)
            {                
                var selectedPaWorkingCopies = dialog.GetSelectedProjectAreas();
                // A null or empty selection leaves the data model's project areas unchanged.
                if (selectedPaWorkingCopies != null && selectedPaWorkingCopies.Count > 0)
                {
                    data.UpdateSelectedProjectAreas(selectedPaWorkingCopies);
                }

                // The stored preference is changed only when the dialog asks for it, and then even
                // for an empty selection.
                if (dialog.ApplyConfigurations)
                {
                    TeamDashboardProjectAreaPreference.Instance.ChangeProjectAreaSelection(selectedPaWorkingCopies);
                }

                // The section view is taken with an as cast, so a control of any other type is
                // passed as null.
                WorkItemTeamDashboardContribution.UpdateSectionPreferences(expanderItem, expanderItem.Control as ExpressionSectionView, false);
            }


        }

        private void OnClickLogin(object sender, RoutedEventArgs e)
        {
            try
            {
                // The configured project areas decide which repositories are validated; when there
                // are none, a lone known repository is validated instead.
                List<ProjectAreaSectionInput> paInput = data.GetProjectAreaConfigInfo();
                if (paInput != null && paInput.Count > 0)
                {
                    List<ITeamRepository> repositories = TeamRepositoryClient.DefaultInstance.GetTeamRepositories().ToList();
                    if (repositories.Count > 0)
                    {
                        foreach (ProjectAreaSectionInput proInput in paInput)
                        {
                            // Matching is by repository id. Configured areas whose repository is
                            // not among the known ones are skipped, and areas that share a
                            // repository each validate it once.
                            ITeamRepository foundRepository = repositories.Find(repo => repo.RepositoryId == proInput.RepositoryId);
                            if (foundRepository != null)
                            {
                                RepositoryConnectionUtils.ValidateRepositoryConnection(this, foundRepository.ConnectionInfo.RepositoryURI);
                            }
                        }
                    }
                }
                else
                {
                    ITeamRepository[] repositories = TeamRepositoryClient.DefaultInstance.GetTeamRepositories();
                    // With no repositories, or with more than one, nothing is validated.
                    if (repositories != null && repositories.Length == 1)
                    {
                        RepositoryConnectionUtils.ValidateRepositoryConnection(this, repositories[0].ConnectionInfo.RepositoryURI);
                    }
                }              
            }
            catch (Exception exc)
            {
                // Any failure is shown through the shared exception handler instead of escaping
                // the event handler.
                ExceptionHandler.HandleException(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.TeamDashboard_ErrorConfiguringSection, exc);
            }
        }


        /// <summary>
        /// Shows each prompt for its own flag, and shows the no-results text only when both flags
        /// are false. For example, (true, false) shows only the connect prompt, and (true, true)
        /// shows both prompts.
        /// </summary>
        public void ChangeVisibility(bool noProjectArea, bool notLoggedIn)
        {
            this.tblock_connectToProjectArea.Visibility = noProjectArea ? Visibility.Visible : Visibility.Collapsed;
            this.tblock_loginToRepository.Visibility = notLoggedIn ? Visibility.Visible : Visibility.Collapsed;
            this.tblock_NoResults.Visibility = !noProjectArea && !notLoggedIn ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
