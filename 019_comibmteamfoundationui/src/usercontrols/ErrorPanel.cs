using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.ibm.team.foundation.ui.usercontrols
{
    /// <summary>
    /// A line that shows an error in red; it is collapsed while there is no error text.
    /// </summary>
    public class ErrorPanel : UserControl
    {
        private readonly TextBlock text = new TextBlock { Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap };

        public ErrorPanel()
        {
            Content = text;
            Visibility = Visibility.Collapsed;
        }

        public string ErrorText
        {
            get { return text.Text; }
            set
            {
                text.Text = value;
                Visibility = String.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
