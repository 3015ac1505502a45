using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.ibm.team.foundation.ui.usercontrols
{
    /// <summary>
    /// The banner at the top of a dialog or wizard page: its name, a summary of what to do, and
    /// a line for an error or warning about the input, which replaces the summary while shown.
    /// </summary>
    public class TopPanel : UserControl
    {
        private readonly TextBlock name = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) };
        private readonly TextBlock summary = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock message = new TextBlock { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };

        public TopPanel()
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(name);
            panel.Children.Add(summary);
            panel.Children.Add(message);
            Content = new Border
            {
                Child = panel,
                Background = SystemColors.WindowBrush,
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
        }

        public string PanelName
        {
            get { return name.Text; }
            set { name.Text = value; }
        }

        public string PanelSummary
        {
            get { return summary.Text; }
            set { summary.Text = value; }
        }

        public void OnError(string text)
        {
            Show(text, Brushes.Red);
        }

        public void OnWarning(string text)
        {
            Show(text, Brushes.DarkOrange);
        }

        /// <summary>
        /// Removes the error or warning; the summary shows again.
        /// </summary>
        public void ClearError()
        {
            message.Text = String.Empty;
            message.Visibility = Visibility.Collapsed;
            summary.Visibility = Visibility.Visible;
        }

        private void Show(string text, Brush color)
        {
            message.Text = text;
            message.Foreground = color;
            message.Visibility = Visibility.Visible;
            summary.Visibility = Visibility.Collapsed;
        }
    }
}
