using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.foundation.ui.dialogs
{
    /// <summary>
    /// A BasicMessageDialog for a MessageDetails: the message with its code, then the details
    /// (explanation, user action, exception).
    /// </summary>
    public class BasicMessageDialogWithDetails : BasicMessageDialog
    {
        public BasicMessageDialogWithDetails(DependencyObject parent, string title, MessageDetails details, Icon icon, MessageBoxButton buttons, MessageBoxResult defaultResult)
            : base(parent, title, details.ToString(), icon, buttons, defaultResult)
        {
            string more = details.Details;
            if (!String.IsNullOrEmpty(more))
            {
                Body.Children.Insert(1, new TextBlock { Text = more, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) });
            }
        }
    }
}
