/*
 * Edits a boolean attribute with a pair of radio buttons, reporting the value as the invariant
 * strings `bool.TrueString` and `bool.FalseString`.
 */
using com.ibm.team.workitem.ui.explorer.attributes;
using System.Windows.Controls;
using System.Windows;

namespace com.ibm.team.workitem.ui.usercontrols
{
    public partial class BooleanAttributeWidget : AttributeWidget
    {
        public BooleanAttributeWidget(Attribute attribute) : base(attribute)
        {
            InitializeComponent();
        }

        /// <summary>
        /// `IsChecked` is nullable, so only an explicit true gives "True"; unchecked or null gives
        /// "False".
        /// </summary>
        public override string Value
        {
            get
            {
                //Don't translate these values.
                return (trueValue.IsChecked == true) ? bool.TrueString : bool.FalseString;
            }
        }
        public override void SetFocus()
        {
            falseValue.Focus();
        }
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checking either button counts as entering a valid value.
            RaiseValidValueEnteredEvent();
        }
    }

}
