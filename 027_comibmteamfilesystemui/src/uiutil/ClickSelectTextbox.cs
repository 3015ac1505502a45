using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace com.ibm.team.filesystem.ui.uiutil
{
    /// <summary>
    /// A TextBox that selects all the text on keyboard focus or click
    /// </summary>
    public class ClickSelectTextBox : TextBox
    {
        /// <summary>
        /// The handlers are registered with handledEventsToo set, so they still run after the base
        /// TextBox marks these events handled.
        /// </summary>
        public ClickSelectTextBox()
        {
            AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectTextBoxContents), true);
            AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectTextBoxContents), true);
        }

        /// <summary>
        /// Walks up from the clicked element because the original source is usually an inner part
        /// of the TextBox template.
        /// </summary>
        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the TextBox
            DependencyObject parent = e.OriginalSource as UIElement;
            while (parent != null && !(parent is TextBox))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent is TextBox)
            {
                TextBox textBox = parent as TextBox;
                // Once focused, clicks pass through normally so the caret can be placed; only the
                // first click is swallowed, otherwise it would clear the selection made on focus.
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focused, give it the focus and
                    // stop further processing of this click event.
                    e.Handled = true;
                    textBox.Focus();
                }
            }
        }

        private static void SelectTextBoxContents(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox != null)
                textBox.SelectAll();
        }
    }
}
