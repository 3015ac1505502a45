/*
 * Combo-box attribute widget whose choices come from the presentation properties for the given
 * project area. It reports a valid value when an item is selected and an invalid one when the
 * selection is cleared.
 */
namespace com.ibm.team.workitem.ui.usercontrols.LightWeightAttributeWidgets {
    #region using

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.process.common;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.ui.utils.editableProperties;
    using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;

    #endregion

    public partial class LWComboAttributeWidget : AttributeWidget {

        private ProjectAreaWorkingCopy projectarea;
        
        #region constructor

        public LWComboAttributeWidget(Attribute attribute, ProjectAreaWorkingCopy projectArea)
            : base(attribute) {
            InitializeComponent();
            // The " * " suffix is appended to every label this widget shows.
            stringName.Content = attribute.Label + " * ";
            projectarea = projectArea;
            // Binding the combo box to the widget itself lets its bindings resolve against this
            // widget's members.
            CustomComboBox.DataContext = this;
            fillCombos(attribute);                   

        }



        #endregion

        #region properties

        public override string Value {
            // Returns the string form of the selected value; the caller reads this after a
            // valid-value event.
            get { return CustomComboBox.SelectedValue.ToString(); }
        }

        #endregion

        #region methods

        public override void SetFocus() {
            this.CustomComboBox.Focus();
        }
        #endregion

        private void CustomComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Clearing the selection, for example by replacing the items source, fires this
            // handler with no selected item and marks the value invalid.
            if (CustomComboBox.SelectedItem != null) {
                RaiseValidValueEnteredEvent();
            } else {
                RaiseInvalidValueEnteredEvent();
            }
        }

        public void fillCombos(Attribute attribute)
        {
            List<SelectionListItem> serviceBlocklist = PresentationPropertiesMap.GetValueList(projectarea, attribute.Id);
            this.CustomComboBox.ItemsSource = serviceBlocklist;

            // When no value list is found under the attribute's id, the list is looked up by the
            // attribute's type instead, and that result becomes the items source.
            if (serviceBlocklist == null)
            {
                PresentationPropertiesMap.GetId(projectarea, attribute.Id, attribute.Type);
                serviceBlocklist = PresentationPropertiesMap.GetValueList(projectarea, attribute.Type);
            }
            CustomComboBox.ItemsSource = serviceBlocklist;
        }
    }
}
