using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.scm.ui.wizards
{
    /// <summary>
    /// The modal window that runs a wizard's pages for a caller that shows it itself
    /// (WPFUtil.ShowModalDialog): its result is true when the wizard finishes, and false when it
    /// is cancelled or the window is closed, which cancels the wizard.
    /// </summary>
    public class WizardMainDialogBox : NavigationWindow
    {
        private readonly WizardController wizard;
        private bool closing;

        public WizardMainDialogBox(DependencyObject parent, WizardController wizard)
        {
            this.wizard = wizard;
            Title = wizard.DialogTitle;
            ShowsNavigationUI = false;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            WPFUtil.ParentToWin32Window(parent, this);
            wizard.Returned += OnReturned;
            Navigate(wizard.CreateFirstPage());
        }

        private void OnReturned(object sender, WizardReturnEventArgs e)
        {
            if (closing)
            {
                return;
            }
            try
            {
                DialogResult = e.Result == WizardResult.Finish;
            }
            catch (InvalidOperationException)
            {
                Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            closing = true;
            wizard.Returned -= OnReturned;
            if (wizard.Result == WizardResult.None)
            {
                wizard.OnReturn(this, new WizardReturnEventArgs(WizardResult.Cancel, wizard.WizardData));
            }
        }
    }
}
