/*
 * Shows a dialog that asks for one line of text, with an optional wrapped message above it, and
 * keeps OK enabled only while the text has a non-whitespace character. The constructor builds the
 * layout and gives the button panel this dialog as its action handler. PerformAction copies the
 * raw text into input before the base action runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;

namespace com.ibm.team.workitem.ui.dialogs.editorinputs
{
    /// <summary>
    /// Asks for one line of text. After OK, input holds the text (untrimmed); the OK button is
    /// enabled only while the text is not blank.
    /// </summary>
    public class StringInput : RTCDialog
    {
        private readonly TextBox textBox;
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();

        public StringInput(string title, string message)
            : this(title, message, string.Empty)
        {
        }

        public StringInput(string title, string message, string initialValue)
        {
            Title = title;
            Width = 380;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            // A null initial value becomes empty so the Trim calls below always have a string.
            textBox = new TextBox { Text = initialValue ?? string.Empty, Margin = new Thickness(0, 4, 0, 8) };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            if (!string.IsNullOrEmpty(message))
            {
                panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            }
            panel.Children.Add(textBox);
            panel.Children.Add(buttons);
            Content = panel;
            buttons.SetActionHandler(this);
            // Sets the first OK state here, because TextChanged fires only on later edits; an
            // initial value of "  " leaves OK disabled.
            buttons.EnableActionButton = textBox.Text.Trim().Length > 0;
            textBox.TextChanged += delegate { buttons.EnableActionButton = textBox.Text.Trim().Length > 0; };
            // Selecting all lets typing replace any initial value at once.
            Loaded += delegate { textBox.Focus(); textBox.SelectAll(); };
        }

        /// <summary>The text entered (set when OK is pressed).</summary>
        public string input;

        public override void PerformAction()
        {
            // Copied before the base action so input is already set when it runs.
            input = textBox.Text;
            base.PerformAction();
        }
    }
}
