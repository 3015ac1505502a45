using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.options
{
    /// <summary>
    /// The view of the source control options page: the number of threads that the sandboxes
    /// use, and whether new projects are shared. It edits a copy of the page's values and copies
    /// them back on apply.
    /// </summary>
    public class SccProviderOptionsControl : UserControl
    {
        internal const int MinimumThreads = 1;
        internal const int MaximumThreadsLimit = 100;

        private readonly TextBox maximumThreads = new TextBox { Width = 60, HorizontalAlignment = HorizontalAlignment.Left };
        private readonly CheckBox shareProjects = new CheckBox { Content = "Share new projects in the solution", Margin = new Thickness(0, 8, 0, 0) };
        private readonly TextBlock error = new TextBlock { Foreground = System.Windows.Media.Brushes.Red, Margin = new Thickness(0, 8, 0, 0) };

        public SccProviderOptionsControl()
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = String.Format(CultureInfo.CurrentCulture, "Maximum number of threads ({0} to {1}):", MinimumThreads, MaximumThreadsLimit) });
            panel.Children.Add(maximumThreads);
            panel.Children.Add(shareProjects);
            panel.Children.Add(error);
            Content = panel;
        }

        /// <summary>
        /// The page whose values the control shows and sets.
        /// </summary>
        public ISccProviderOptions SccProviderOptionsPage { get; set; }

        /// <summary>
        /// Shows the page's saved values.
        /// </summary>
        public void InitializeOptions()
        {
            if (SccProviderOptionsPage == null)
            {
                return;
            }
            maximumThreads.Text = SccProviderOptionsPage.MaximumThreads.ToString(CultureInfo.CurrentCulture);
            shareProjects.IsChecked = SccProviderOptionsPage.ShareProjects;
            error.Text = String.Empty;
        }

        /// <summary>
        /// Copies the edited values to the page; false, with the reason shown, when the number
        /// of threads is not a whole number in range.
        /// </summary>
        public bool UpdateSource()
        {
            if (SccProviderOptionsPage == null)
            {
                return true;
            }
            int threads;
            if (!Int32.TryParse(maximumThreads.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out threads)
                || threads < MinimumThreads || threads > MaximumThreadsLimit)
            {
                error.Text = String.Format(CultureInfo.CurrentCulture, "The number of threads must be a whole number from {0} to {1}.", MinimumThreads, MaximumThreadsLimit);
                return false;
            }
            error.Text = String.Empty;
            SccProviderOptionsPage.MaximumThreads = threads;
            SccProviderOptionsPage.ShareProjects = shareProjects.IsChecked == true;
            return true;
        }
    }
}
