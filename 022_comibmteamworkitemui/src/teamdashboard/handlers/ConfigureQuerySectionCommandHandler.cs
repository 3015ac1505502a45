/*
 * Configures a multiple-query dashboard section through a wizard. It copies the view's queries,
 * refresh interval and the expander's name into QuerySectionConfigurationData and shows
 * ConfigureQuerySectionWizardController with that data. If the wizard reports it finished, it
 * copies each changed value back into the data model or expander item. Then it refreshes the
 * expander and saves the section preferences. A rename also asks the team dashboard view to
 * rebuild its show/hide menu items.
 */
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.process.ui.teamcentral.view;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.teamdashboard.view;
using com.ibm.team.workitem.ui.wizards.teamdashboard;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.workitem.ui.teamdashboard.handlers
{
    public class ConfigureQuerySectionCommandHandler : CommandHandler
    {
        private readonly DynamicContentExpanderItem expanderItem;

        public ConfigureQuerySectionCommandHandler(DynamicContentExpanderItem expanderItem, DependencyObject parent, RoutedUICommand command)
            : base(parent, command)
        {
            this.expanderItem = expanderItem;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // If the expander hosts any other control, the command does nothing.
            if (expanderItem.Control is MultipleQuerySectionView)
            {
                MultipleQuerySectionView view = (MultipleQuerySectionView)expanderItem.Control;
                MultipleQuerySectionDataModel dataModel = view.DataModel;

                QuerySectionConfigurationData configData = new QuerySectionConfigurationData(dataModel.Queries, dataModel.RefreshInterval, expanderItem.Name);
                ConfigureQuerySectionWizardController controller = new ConfigureQuerySectionWizardController(view,
                    WorkItemUIResources.TeamDashboard_ConfigureQuerySection, configData);
                controller.Show();
                // The result is read from the controller as soon as Show returns.
                QuerySectionConfigurationData configDataAfter = controller.ConfigurationData;
                // An unfinished wizard leaves the model, the name and the preferences untouched.
                // Unlike the expression handler, nothing is persisted in that case.
                if (configDataAfter.IsFinished)
                {
                    bool isDataModelDirty = false;
                    if (configDataAfter.IsDirtyBitSet)
                    {
                        isDataModelDirty = true;
                        // The existing Queries collection is cleared and refilled rather than
                        // replaced, so holders of that collection instance see the new queries.
                        dataModel.Queries.Clear();
                        foreach (QuerySectionInput item in configDataAfter.Queries)
                        {
                            dataModel.Queries.Add(item);
                        }
                    }
                    // The new name goes onto the expander item, and the menu listing sections is
                    // updated to show it.
                    if (!configDataAfter.SectionName.Equals(expanderItem.Name))
                    {
                        expanderItem.Name = configDataAfter.SectionName;
                        UpdateMenuTitle();
                    }
                    if (configDataAfter.RefreshInterval != dataModel.RefreshInterval)
                    {
                        dataModel.RefreshInterval = configDataAfter.RefreshInterval;
                    }
                    expanderItem.Refresh();
                    // The dirty flag is true only when the query list was replaced. A rename or an
                    // interval change alone passes false.
                    QuerySectionManager.UpdateSectionPreferences(expanderItem, expanderItem.Control as MultipleQuerySectionView, isDataModelDirty, true);

                }
            }

        }
        private void UpdateMenuTitle()
        {
            // The dashboard UI provider is looked up as a global Visual Studio service. If it
            // isn't available, the menu update is skipped silently.
            ITeamDashboardUIProvider o = Package.GetGlobalService(typeof(ITeamDashboardUIProvider)) as ITeamDashboardUIProvider;
            if (o != null)
            {
                TeamCentralUserControl dashboardPage = o.GetTeamDashboardView();
                dashboardPage.UpdateShowHideMenuItems();
            }
        }
        public override string ActionTitle
        {
            get
            {
                return WorkItemUIResources.TeamDashboard_ConfigureSectionActionTitle;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return WorkItemUIResources.TeamDashboard_ErrorConfiguringSection;
            }
        }
    }
}
