using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.usercontrols
{
    /// <summary>
    /// The view of the check-in options page: automatic check-in of changes, and check-ins that
    /// are split into several commits above a number of files. It edits a copy of the page's
    /// values and copies them back on apply.
    /// </summary>
    public class CheckinOptionsControl : UserControl
    {
        private readonly CheckBox autoCheckin = new CheckBox { Content = "Check in changes automatically" };
        private readonly CheckBox nonAtomicCommit = new CheckBox { Content = "Split large check-ins into several commits", Margin = new Thickness(0, 8, 0, 0) };
        private readonly TextBox threshold = new TextBox { Width = 60, HorizontalAlignment = HorizontalAlignment.Left };
        private readonly TextBlock error = new TextBlock { Foreground = System.Windows.Media.Brushes.Red, Margin = new Thickness(0, 8, 0, 0) };

        public CheckinOptionsControl()
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(autoCheckin);
            panel.Children.Add(nonAtomicCommit);
            panel.Children.Add(new TextBlock { Text = "Number of files above which a check-in is split:" });
            panel.Children.Add(threshold);
            panel.Children.Add(error);
            nonAtomicCommit.Checked += delegate { threshold.IsEnabled = true; };
            nonAtomicCommit.Unchecked += delegate { threshold.IsEnabled = false; };
            Content = panel;
        }

        /// <summary>
        /// The page whose values the control shows and sets.
        /// </summary>
        public ICheckinOptions CheckinOptionsPage { get; set; }

        /// <summary>
        /// Shows the page's saved values.
        /// </summary>
        public void InitializeOptions()
        {
            if (CheckinOptionsPage == null)
            {
                return;
            }
            autoCheckin.IsChecked = CheckinOptionsPage.AutoCheckin;
            nonAtomicCommit.IsChecked = CheckinOptionsPage.NonAtomicCommit;
            threshold.Text = CheckinOptionsPage.NonAtomicCommitThreshold.ToString(CultureInfo.CurrentCulture);
            threshold.IsEnabled = CheckinOptionsPage.NonAtomicCommit;
            error.Text = String.Empty;
        }

        /// <summary>
        /// Copies the edited values to the page; false, with the reason shown, when the split
        /// threshold is not a positive whole number.
        /// </summary>
        public bool UpdateSource()
        {
            if (CheckinOptionsPage == null)
            {
                return true;
            }
            int files;
            if (nonAtomicCommit.IsChecked == true
                && (!Int32.TryParse(threshold.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out files) || files < 1))
            {
                error.Text = "The number of files must be a whole number greater than 0.";
                return false;
            }
            error.Text = String.Empty;
            CheckinOptionsPage.AutoCheckin = autoCheckin.IsChecked == true;
            CheckinOptionsPage.NonAtomicCommit = nonAtomicCommit.IsChecked == true;
            if (Int32.TryParse(threshold.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out files) && files >= 1)
            {
                CheckinOptionsPage.NonAtomicCommitThreshold = files;
            }
            return true;
        }
    }
}
