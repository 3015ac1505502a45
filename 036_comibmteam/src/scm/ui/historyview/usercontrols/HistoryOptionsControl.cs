using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.historyview.usercontrols
{
    /// <summary>
    /// The content of the history options page: how many history entries to show.
    /// </summary>
    public class HistoryOptionsControl : UserControl
    {
        private readonly TextBox entriesToShow = new TextBox { Width = 80, Margin = new Thickness(8, 0, 0, 0) };

        public HistoryOptionsControl()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8) };
            panel.Children.Add(new Label { Content = "Number of history entries to show:", Target = entriesToShow });
            panel.Children.Add(entriesToShow);
            Content = panel;
        }

        private IHistoryOptions historyOptionsPage;

        /// <summary>
        /// The page whose options the control shows; setting it shows them.
        /// </summary>
        public IHistoryOptions HistoryOptionsPage
        {
            get { return historyOptionsPage; }
            set
            {
                historyOptionsPage = value;
                InitializeOptions();
            }
        }

        /// <summary>
        /// Shows the page's options again, dropping what was typed.
        /// </summary>
        public void InitializeOptions()
        {
            entriesToShow.Text = historyOptionsPage.EntriesToShow.ToString();
        }

        /// <summary>
        /// Writes what was typed to the page; false, with the field marked, when it is not a
        /// positive number.
        /// </summary>
        public bool UpdateSource()
        {
            int entries;
            if (!int.TryParse(entriesToShow.Text.Trim(), out entries) || entries <= 0)
            {
                entriesToShow.Focus();
                entriesToShow.SelectAll();
                return false;
            }
            historyOptionsPage.EntriesToShow = entries;
            return true;
        }
    }
}
