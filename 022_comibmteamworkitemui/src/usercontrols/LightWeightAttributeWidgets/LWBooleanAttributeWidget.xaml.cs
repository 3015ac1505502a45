/*
 * Shows a boolean attribute as a pair of radio buttons, with the label followed by " * ". Value
 * reports "True" only when the true button is checked and "False" otherwise, including when
 * neither is checked. Checking either button raises the base valid-value event. SetFocus moves
 * focus to the false button.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.explorer.attributes;

namespace com.ibm.team.workitem.ui.usercontrols.LightWeightAttributeWidgets
{
    /// <summary>
    /// Lightweight boolean attribute widget
    /// </summary>
    public partial class LWBooleanAttributeWidget : AttributeWidget
    {
        public LWBooleanAttributeWidget(Attribute attribute)
            : base(attribute)
        {
            InitializeComponent();
            this.stringName.Content = attribute.Label + " * ";
        }

        public override string Value
        {
            get
            {
                if (this.trueValue.IsChecked.GetValueOrDefault() && this.trueValue.IsChecked.HasValue)
                {
                    return bool.TrueString;
                }

                return bool.FalseString;
            }
        }

        public override void SetFocus()
        {
            this.falseValue.Focus();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.RaiseValidValueEnteredEvent();
        }
    }
}
