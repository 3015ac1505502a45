/*
 * Duration attribute widget that validates each text change with DurationValidationRule. It raises
 * the base class's valid or invalid event to match the result, so listeners hear about every
 * keystroke.
 */
namespace com.ibm.team.workitem.ui.usercontrols.LightWeightAttributeWidgets {
    #region using

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.ui.utils.validationrule;
    using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;

    #endregion
    
    /// <summary>
    /// Interaction logic for LWDurationAttributeWidget.xaml
    /// </summary>
    public partial class LWDurationAttributeWidget : AttributeWidget {
        #region constructor

        public LWDurationAttributeWidget(Attribute attribute)
            : base(attribute) {
            InitializeComponent();
            durationValue.DataContext = this;
            // The label gets the same " * " suffix as the other lightweight widgets.
            stringName.Content = attribute.Label + " * ";
        }

        #endregion

        #region methods

        public override void SetFocus() {
            this.durationValue.Focus();         
        }

        #endregion


        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            // Validation runs on the widget's Value as it stands after each edit, so a partly
            // typed duration is reported invalid until it parses.
            if ( DurationValidationRule.IsValid(this.Value)) {
            
                RaiseValidValueEnteredEvent();
            } else {
                RaiseInvalidValueEnteredEvent();
            }
        }
    }
}
