/*
 * Edits one decimal work-item attribute in a text box, converting between locale-formatted text
 * and a raw decimal string. Values arrive through SetWidgetCurrentValue, which loads a stored
 * value and leaves IsModified false, or SetWidgetModifiedValue, which marks the tab dirty. Both
 * detach the TextChanged handler while they write the box, so that text set by code is not counted
 * as a user edit, and then reattach it. Typing sets IsModified and dirties the tab, and
 * UpdateSaveDataInEditorTab later pushes the raw string to the tab and clears the flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs.validation;
using System.ComponentModel;
using System.Globalization;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.editors.widgets {
    /// <summary>
    /// Interaction logic for EditorDecimalWidget.xaml
    /// </summary>
    public partial class EditorDecimalWidget : UserControl, IWorkItemEditorWidget {

        public tabcontrols.IWorkItemEditorTab EditorTab { get; set; }

        public String AttributeIdentifier { get; set; }

        public String WidgetIdentifier { get; set; }

        public Boolean IsModified { get; set; }

        public Boolean IsValueSet { get; set; }

        public TextBlock LabelContainer { get; set; }

        public com.ibm.team.workitem.ui.editors.presentation.DetailsAttribute ControlAttribute { get; set; }

        public EditorDecimalWidget() {
            InitializeComponent();
        }

        public bool IsLabelOrientationHorizontal() {
            return true;
        }

        public bool HasIconDisplay() {
            return false;
        }

        /// <summary>
        /// Resets the box to "0" and binds a fresh DecimalValInput as the validation source. The
        /// handler is detached around the reset so that the reset does not set IsModified.
        /// </summary>
        public virtual void SetWidgetDataContext(object context) {
            UnSubscribeToEvents();
            DecimalInputBox.DataContext = new DecimalValInput("0");
            DecimalInputBox.Text = "0";
            SubscribeToEvents();
        }
        /// <summary>
        /// Zero formatted with the invariant culture. It is the raw value saved when the box is
        /// empty.
        /// </summary>
        private string decimalZero = new System.Decimal(0).ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

        public virtual void SetWidgetCurrentValue(object context) {
            UnSubscribeToEvents();
            IsValueSet=true;
            if (context is com.ibm.team.workitem.query.rest.dto.UIItemDTO) {
                com.ibm.team.workitem.query.rest.dto.UIItemDTO dto = context as com.ibm.team.workitem.query.rest.dto.UIItemDTO;
                bool isValidInLocale;
                // The locale-converted text is shown only when the conversion reports it valid;
                // otherwise the label is shown exactly as received.
                String localeString = explorer.attributes.DecimalUtilsLocale.ConvertToLocale(dto.Label, out isValidInLocale);
                DecimalInputBox.Text = isValidInLocale ? localeString : dto.Label;
                // An item whose Id equals the attribute's null value means the attribute holds no
                // real value, so IsValueSet is cleared. This lookup needs EditorTab to be set.
                com.ibm.team.workitem.query.rest.dto.UIItemDTO attrNullValue = presentation.WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as com.ibm.team.workitem.query.rest.dto.UIItemDTO;
                if(attrNullValue!=null && attrNullValue.Id ==dto.Id){
                    IsValueSet=false;
                }
            }
            // The loaded text matches what is stored, so the widget starts unmodified.
            IsModified = false;
            SubscribeToEvents();
        }

        public void SetWidgetModifiedValue(object context) {
            UnSubscribeToEvents();
            IsValueSet=true;
            if (context is com.ibm.team.workitem.query.rest.dto.UIItemDTO) {
                com.ibm.team.workitem.query.rest.dto.UIItemDTO dto = context as com.ibm.team.workitem.query.rest.dto.UIItemDTO;
                bool isValidInLocale;
                String localeString = explorer.attributes.DecimalUtilsLocale.ConvertToLocale(dto.Label, out isValidInLocale);
                DecimalInputBox.Text = isValidInLocale ? localeString : dto.Label;
                IsModified = true;
                EditorTab.SetPageDirty(new EventArgs());
                com.ibm.team.workitem.query.rest.dto.UIItemDTO attrNullValue = presentation.WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(AttributeIdentifier, EditorTab.GetEditorData().ProjectArea) as com.ibm.team.workitem.query.rest.dto.UIItemDTO;
                if(attrNullValue!=null && attrNullValue.Id ==dto.Id){
                    IsValueSet=false;
                }
            }
            SubscribeToEvents();
        }

        /// <summary>
        /// Acts only when a tab is attached and the text was changed. An empty box saves
        /// decimalZero, so "" becomes "0". Other text goes through ConvertToRaw.
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab() {
            string inputValue = DecimalInputBox.Text;
            if (EditorTab != null && IsModified) {
                String rawString;
                if (String.IsNullOrEmpty(inputValue))
                {
                    rawString = decimalZero;
                }
                else
                {
                    Boolean isValidInLocale;
                    rawString = explorer.attributes.DecimalUtilsLocale.ConvertToRaw(inputValue, out isValidInLocale);
                    // When the text is not valid in the current locale but already passes as a raw
                    // decimal, it is saved unchanged instead of the conversion result.
                    if (!isValidInLocale && explorer.attributes.DecimalUtilsRaw.IsValidDecimalRaw(inputValue)) {
                        rawString = inputValue;
                    }
                }
                EditorTab.UpdateSaveAttributeData(AttributeIdentifier, rawString);
                // Clearing the flag stops the same value from being pushed again on the next save
                // pass.
                IsModified = false;
            }
        }

        public void SubscribeToEvents() {
            DecimalInputBox.TextChanged += DecimalInputBox_TextChanged;
        }

        public void UnSubscribeToEvents() {
            DecimalInputBox.TextChanged -= DecimalInputBox_TextChanged;
        }

        /// <summary>
        /// Fires for every text change made while subscribed, so SetWidget* methods must
        /// unsubscribe before writing the box.
        /// </summary>
        private void DecimalInputBox_TextChanged(object sender, TextChangedEventArgs e) {
            if (EditorTab != null) {
                EditorTab.SetPageDirty(e);
            }
            IsModified = true;
        }

        /// <summary>
        /// Validation source for the box through IDataErrorInfo: the indexer returns the tooltip
        /// message for the "Value" column when the text is not a valid locale decimal. Null means
        /// valid, and Error is always null.
        /// </summary>
        internal class DecimalValInput : IValidateableInput, IDataErrorInfo {

            private const String VALUE_COLUMN = "Value";

            private String _value;

            private String _message = WorkItemUIResources.DecimalValidation_Tooltip;

            public DecimalValInput(String value) {
                _value = value;
            }

            public String this[String columnName] {

                get {
                    String result = null;

                    if (columnName == VALUE_COLUMN) {
                        try {
                            if (!explorer.attributes.DecimalUtilsLocale.IsValidDecimalInLocale(Value)) {
                                result = _message;
                            }
                        } catch (Exception) {
                            // A check that throws is treated the same as invalid input.
                            result = _message;
                        }
                    }

                    return result;
                }
            }

            public String Error {
                get {
                    return null;
                }
            }

            public String Value {
                get { return _value; }
                set { _value = value; }
            }
        }
    }
}
