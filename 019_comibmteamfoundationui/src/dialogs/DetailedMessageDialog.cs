using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.foundation.ui.dialogs
{
    /// <summary>
    /// A BasicMessageDialog with a second line (the detail) under its message.
    /// </summary>
    public class DetailedMessageDialog : BasicMessageDialog
    {
        public DetailedMessageDialog(DependencyObject parent, string title, string message, string detail, Icon icon, MessageBoxButton buttons, MessageBoxResult defaultResult, string[] buttonNames)
            : base(parent, title, message, icon, buttons, defaultResult, buttonNames)
        {
            Body.Children.Insert(1, new TextBlock { Text = detail, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) });
        }
    }
}
