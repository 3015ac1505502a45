/*
 * Second wizard page for the query section, which binds its content grid to the same
 * `QuerySectionConfigurationData` the controller carries. On `Finish` it returns that object to
 * the controller; on `Cancel` it marks the object as not finished before the base class cancels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.wizards.teamdashboard
{
    /// <summary>
    /// Interaction logic for ConfigureQuerySectionPage.xaml
    /// </summary>
    public partial class ConfigureQuerySectionPage : com.ibm.team.foundation.ui.wizards.RTCPage
    {

        #region Member Functions

        private QuerySectionConfigurationData configurationData;

        public QuerySectionConfigurationData ConfigurationData { get => configurationData; set => configurationData = value; }
        #endregion

        #region Constructors and Initializers
        public ConfigureQuerySectionPage(String wizardTitle, com.ibm.team.foundation.ui.wizards.WizardController wizardController)
            : base(wizardTitle, wizardController)
        {
            // If the controller holds no `QuerySectionConfigurationData`, a new empty one is used,
            // so the page still binds and returns a non-null object.
            this.ConfigurationData = wizardController.WizardData as QuerySectionConfigurationData;
            if (this.ConfigurationData == null)
            {
                this.ConfigurationData = new QuerySectionConfigurationData();
            }
            InitializeComponent();
             ButtonPanel.SetNavigationHandler(this);
            // Binding the grid to the data object means edits made in the page's controls are
            // stored on it directly, and no copy step is needed on `Finish`.
            contentGrid.DataContext = ConfigurationData;
        }
        #endregion

        #region Event handlers

        public override void Finish()
        {
            this.Controller.OnReturn(this, new com.ibm.team.foundation.ui.wizards.WizardReturnEventArgs(com.ibm.team.foundation.ui.wizards.WizardResult.Finish, this.configurationData));
            // `IsFinished` is set after `OnReturn`, just as on the first page.
            this.ConfigurationData.IsFinished = true;
        }

        public override void Cancel()
        {
            // Marked false before `base.Cancel()`, so the object shows as not finished after a
            // cancel.
            this.ConfigurationData.IsFinished = false;
            base.Cancel();
        }

        #endregion

    }
}
