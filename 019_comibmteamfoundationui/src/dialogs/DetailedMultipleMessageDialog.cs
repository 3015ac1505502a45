using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.foundation.ui.dialogs
{
    /// <summary>
    /// A BasicMessageDialog that lists several detail lines (such as the items a failure
    /// concerns) under its message.
    /// </summary>
    public class DetailedMultipleMessageDialog : BasicMessageDialog
    {
        public DetailedMultipleMessageDialog(DependencyObject parent, string title, string message, string[] details, Icon icon, MessageBoxButton buttons, MessageBoxResult defaultResult)
            : base(parent, title, message, icon, buttons, defaultResult)
        {
            ListBox list = new ListBox { ItemsSource = details, MaxHeight = 200, Margin = new Thickness(0, 8, 0, 0) };
            Body.Children.Insert(1, list);
        }
    }
}
