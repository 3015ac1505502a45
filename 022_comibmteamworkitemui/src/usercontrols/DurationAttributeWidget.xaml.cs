/*
 * Editor for a duration attribute whose text box binds to the widget itself and reports each edit
 * as valid or invalid through the base class events.
 */
using System.Windows.Controls;
using com.ibm.team.workitem.ui.utils.validationrule;
using com.ibm.team.workitem.ui.explorer.attributes;

namespace com.ibm.team.workitem.ui.usercontrols {
    /// <summary>
    /// Widget for duration attributes
    /// </summary>
    public partial class DurationAttributeWidget : AttributeWidget
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public DurationAttributeWidget(Attribute attribute)
            : base(attribute) {
            InitializeComponent();

            // With the widget as DataContext, the text box's bindings resolve against this
            // widget's members.
            durationValue.DataContext = this;
        }

        public override void SetFocus() {
            durationValue.Focus();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
            // Each text change raises exactly one of the two events, so listeners learn the
            // validity of every edit.
            if (DurationValidationRule.IsValid(Value)) {
                RaiseValidValueEnteredEvent();
            } else {
                RaiseInvalidValueEnteredEvent();
            }
        }
    }
}
