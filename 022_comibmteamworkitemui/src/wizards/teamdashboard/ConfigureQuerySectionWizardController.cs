using System;
using System.Windows.Controls;
using System.Windows;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.wizards.teamdashboard
{
    /// <summary>
    /// The wizard controller for creating a ConfigureTeamDashboardSection.
    /// </summary>
    class ConfigureQuerySectionWizardController : WizardController
    {
        /// <summary>
        /// Get the wizard data as QuerySectionConfigurationData
        /// </summary>
        public QuerySectionConfigurationData ConfigurationData
        {
            get
            {
                // Null when WizardData is missing or of another type.
                return this.WizardData as QuerySectionConfigurationData;
            }
        }

        /// <summary>
        /// Create a new ConfigureQuerySectionWizardController
        /// </summary>
        /// <param name="parent">Parent dependency object to this wizard</param>
        /// <param name="dialogTitle">The title of this dialog</param>
        /// <param name="data">Any data with which this dialog is to be initialized</param>
        public ConfigureQuerySectionWizardController(DependencyObject parent, String dialogTitle, QuerySectionConfigurationData data)
            : base(parent, dialogTitle)
        {
            // Both pages take this object from WizardData and edit it in place, so the caller's
            // instance receives the changes.
            this.WizardData = data;   
        }

        public override Page CreateFirstPage()
        {
             return new AddQueryPage(WorkItemUIResources.TeamDashboard_ConfigureQuerySection, this);
        }

        /// <summary>
        /// Always builds a ConfigureQuerySectionPage, whatever currentPage is, so it is the only
        /// page after AddQueryPage.
        /// </summary>
        public override Page CreateNextPage(Page currentPage)
        {
            return new ConfigureQuerySectionPage(WorkItemUIResources.TeamDashboard_ConfigureSectionDialogTitle, this);
        }
    }
}
