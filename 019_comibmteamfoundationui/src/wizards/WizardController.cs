using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.foundation.ui.wizards
{
    /// <summary>
    /// Runs a wizard: Show opens a modal window with the first page and returns when a page (or
    /// the controller) calls OnReturn, or when the user closes the window, which counts as Cancel.
    /// The pages share WizardData.
    /// </summary>
    public abstract class WizardController
    {
        private NavigationWindow window;

        protected WizardController(DependencyObject parent, string dialogTitle)
        {
            Parent = parent;
            DialogTitle = dialogTitle;
            Result = WizardResult.None;
        }

        public DependencyObject Parent { get; private set; }

        public string DialogTitle { get; private set; }

        public object WizardData { get; set; }

        /// <summary>
        /// How the wizard ended; None until it has.
        /// </summary>
        public WizardResult Result { get; private set; }

        /// <summary>
        /// Raised once, when the wizard ends; a window that shows the pages itself closes on it.
        /// </summary>
        public event EventHandler<WizardReturnEventArgs> Returned;

        public abstract Page CreateFirstPage();

        /// <summary>
        /// The page after currentPage, or null when there is none.
        /// </summary>
        public abstract Page CreateNextPage(Page currentPage);

        public virtual void Show()
        {
            Page first = CreateFirstPage();
            if (first == null || Result != WizardResult.None)
            {
                return;
            }
            window = new NavigationWindow
            {
                Title = DialogTitle,
                ShowsNavigationUI = false,
                ShowInTaskbar = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.Closing += OnClosing;
            WPFUtil.ParentToWin32Window(Parent, window);
            window.Navigate(first);
            WPFUtil.ShowModalDialog(window);
            window = null;
        }

        /// <summary>
        /// Ends the wizard with e.Result; the first ending counts, later ones are ignored.
        /// </summary>
        public virtual void OnReturn(object sender, WizardReturnEventArgs e)
        {
            if (Result != WizardResult.None)
            {
                return;
            }
            Result = e.Result;
            if (Returned != null)
            {
                Returned(this, e);
            }
            if (window != null)
            {
                NavigationWindow closing = window;
                window = null;
                try
                {
                    closing.DialogResult = e.Result == WizardResult.Finish;
                }
                catch (InvalidOperationException)
                {
                    closing.Close();
                }
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (Result == WizardResult.None)
            {
                OnReturn(this, new WizardReturnEventArgs(WizardResult.Cancel, WizardData));
            }
        }
    }
}
