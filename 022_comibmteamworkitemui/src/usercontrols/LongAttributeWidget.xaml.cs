/*
 * An attribute editor with one text box that checks the widget's Value against LongValidationRule
 * on every text change. It then raises the base widget's valid or invalid event, so its owner
 * learns after each edit whether the input is acceptable.
 */
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.usercontrols;
using com.ibm.team.workitem.ui.utils.validationrule;

namespace com.ibm.team.workitem.ui.usercontrols
{
    public partial class LongAttributeWidget : AttributeWidget
    {
        public LongAttributeWidget(Attribute attribute)
            : base(attribute)
        {
            this.InitializeComponent();

            // Bindings declared on the text box resolve against this widget's own properties.
            this.longValue.DataContext = this;
        }

        public override void SetFocus()
        {
            longValue.Focus();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (LongValidationRule.IsValid(this.Value))
            {
                RaiseValidValueEnteredEvent();
            }
            else
            {
                RaiseInvalidValueEnteredEvent();
            }
        }
    }
}
