using System.Windows;
using System.Windows.Navigation;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui;

namespace com.ibm.team.foundation.ui.wpf
{
    /// <summary>
    /// The modal window that runs the share wizard: its pages navigate inside it, and it closes
    /// with the wizard, confirmed when the wizard finished.
    /// </summary>
    public class WizardDialogBox : NavigationWindow
    {
        public WizardDialogBox(Window owner, WizardInput input)
        {
            if (owner != null)
            {
                Owner = owner;
            }
            ShowsNavigationUI = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;

            WizardLauncher launcher = new WizardLauncher(input);
            launcher.WizardReturn += (sender, e) =>
            {
                WizardOutput = e.Data as WizardOutput;
                DialogResult = e.Result == WizardResult.Finished;
            };
            Navigate(launcher);
        }

        /// <summary>
        /// What the wizard's pages filled in; null until the wizard ends.
        /// </summary>
        public WizardOutput WizardOutput { get; private set; }
    }
}
