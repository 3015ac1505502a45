using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.ibm.team.foundation.ui.util
{
    /// <summary>
    /// A text box that takes only digits, typed or pasted.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public NumericTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsDigits(e.Text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetData(typeof(string)) as string;
            if (!IsDigits(text))
            {
                e.CancelCommand();
            }
        }

        private static bool IsDigits(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (char c in text)
            {
                if (!Char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
