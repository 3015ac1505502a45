/*
 * A user control that has no logic of its own. Its constructor only loads the content defined in
 * its XAML through InitializeComponent, with no data, state or event wiring added here.
 */
namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.usercontrols.expander;
    using com.ibm.team.process.client.internalimpl;
    using com.ibm.team.process.common;
    using com.ibm.team.workitem.ui.resources;

    /// <summary>
    /// Interaction logic for ConfigureQuerySectionUserControl.xaml
    /// </summary>
    public partial class ConfigureQuerySectionUserControl : UserControl
    {
        public ConfigureQuerySectionUserControl()
        {
            this.InitializeComponent();
        }
    }
}
