/*
 * Builds a fixed-width window whose height follows its content: a wrapped message, one text box
 * and a button panel. The private constructor lays these out, and the two public ones choose
 * between plain text and a two-way binding to a validated input. PerformAction copies the answer
 * into Result before the base action runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.dialogs.validation;
using com.ibm.team.foundation.ui.usercontrols;

namespace com.ibm.team.foundation.ui.wpf
{
    /// <summary>
    /// Asks for one line of text. Result is the text entered, or null when the dialog was
    /// cancelled. Given an IValidateableInput, the text edits its Value, and OK is enabled only
    /// while the input reports no error for it.
    /// </summary>
    public class InputDialog : RTCDialog
    {
        /// <summary>
        /// Names both the bound property and the column asked of IDataErrorInfo, so the binding and
        /// ErrorOf look at the same property.
        /// </summary>
        private const string ValueColumn = "Value";

        private readonly TextBox input = new TextBox { Margin = new Thickness(0, 4, 0, 0) };
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();
        private readonly IValidateableInput validateable;

        public InputDialog(DependencyObject parent, string title, string message, string initialText)
            : this(parent, title, message)
        {
            // A null initial text is shown as an empty box.
            input.Text = initialText ?? String.Empty;
        }

        public InputDialog(DependencyObject parent, string title, string message, IValidateableInput validateableInput)
            : this(parent, title, message)
        {
            validateable = validateableInput;
            // The PropertyChanged trigger writes Value on every keystroke rather than on focus
            // loss. ValidatesOnDataErrors lets the box show the input's own error.
            input.SetBinding(TextBox.TextProperty, new Binding(ValueColumn)
            {
                Source = validateableInput,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnDataErrors = true
            });
            input.TextChanged += delegate { buttons.EnableActionButton = ErrorOf(validateableInput) == null; };
            // Set once up front, so OK starts disabled when the initial Value already has an
            // error.
            buttons.EnableActionButton = ErrorOf(validateableInput) == null;
        }

        private InputDialog(DependencyObject parent, string title, string message)
            : base(parent)
        {
            Title = title;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(input);
            panel.Children.Add(buttons);
            Content = panel;
            buttons.SetActionHandler(this);
            // Focusing and selecting all on load means the first keystroke replaces the initial
            // text.
            Loaded += delegate { input.Focus(); input.SelectAll(); };
        }

        public string Result { get; private set; }

        public override void PerformAction()
        {
            // With a validated input, the answer is its Value rather than the raw text of the box.
            Result = validateable != null ? validateable.Value : input.Text;
            base.PerformAction();
        }

        private static string ErrorOf(IValidateableInput value)
        {
            IDataErrorInfo errors = value as IDataErrorInfo;
            // An input that does not implement IDataErrorInfo never reports an error, so OK stays
            // enabled for it.
            return errors != null ? errors[ValueColumn] : null;
        }
    }
}
