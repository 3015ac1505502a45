/*
 * Edits a time estimate in a text box, showing it in hours and saving it as a whole number.
 * Incoming values arrive as a UIItemDTO whose Id is read as milliseconds. The setters unsubscribe
 * from TextChanged before writing the text and resubscribe after, so only other text changes reach
 * OnEstimateTextChanged. That handler marks the widget modified, dirties the page and raises a
 * value-changed event. EstimateValidInput supplies an IDataErrorInfo check that reports a message
 * when its Value is not a 32-bit integer.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs.validation;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.editors.widgets {
    /// <summary>
    /// Interaction logic for EditorEstimateWidget.xaml
    /// </summary>
    public partial class EditorEstimateWidget : UserControl, IWorkItemEditorWidget {

        public EditorEstimateWidget() {
            this.InitializeComponent();
            EstimateHourLabel.Content = WorkItemUIResources.EstimateDuration_Hours_Title;
            EstimateHourLabel.ToolTip = WorkItemUIResources.EstimateDuration_Tooltip;
        }

        public void SubscribeToEvents() {
            this.EstimateTextBox.TextChanged += this.OnEstimateTextChanged; 
        }

        public void UnSubscribeToEvents() {
            this.EstimateTextBox.TextChanged -= this.OnEstimateTextChanged; 
        }


        #region IWorkItemEditorWidget implementation

        public IWorkItemEditorTab EditorTab {
            get;
            set;
        }

        public String AttributeIdentifier {
            get;
            set;
        }

        public String WidgetIdentifier {
            get;
            set;
        }

        public bool IsModified {
            get;
            set;
        }

        public bool IsValueSet {
            get;
            set;
        }

        public TextBlock LabelContainer {
            get;
            set;
        }

        public DetailsAttribute ControlAttribute {
            get;
            set;
        }

        public bool IsLabelOrientationHorizontal() {
            return true;
        }

        public bool HasIconDisplay() {
            return false;
        }

        /// <summary>
        /// Starts the box at "0" with a fresh EstimateValidInput as its data context. The handler
        /// is unsubscribed so this reset is not taken as an edit, and context is ignored.
        /// </summary>
        public virtual void SetWidgetDataContext(object context) {
            this.UnSubscribeToEvents();
            this.EstimateTextBox.DataContext = new EstimateValidInput("0");
            this.EstimateTextBox.Text = "0";
            this.SubscribeToEvents();
        }

        /// <summary>
        /// IsValueSet ends false only when the value's label equals the non-empty label of the
        /// attribute's null value for the project area. A null or non-UIItemDTO context leaves the
        /// text as it was but still sets IsValueSet and clears IsModified.
        /// </summary>
        public virtual void SetWidgetCurrentValue(object context) {
            this.UnSubscribeToEvents();
            UIItemDTO anchor = context as UIItemDTO;
            IsValueSet = true;
            if (anchor != null) {
                this.EstimateTextBox.Text = GetTimeDisplayString(anchor);
                UIItemDTO nullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(this.AttributeIdentifier, this.EditorTab.GetEditorData().ProjectArea) as UIItemDTO;
                if (nullValue != null && !String.IsNullOrEmpty(nullValue.Label) && nullValue.Label == anchor.Label) {
                    IsValueSet = false;
                }
            }   
            IsModified = false;
            this.SubscribeToEvents();
        }

        /// <summary>
        /// Works like SetWidgetCurrentValue, but a UIItemDTO also marks the widget modified and the
        /// page dirty. A context of any other type changes nothing but IsValueSet.
        /// </summary>
        public void SetWidgetModifiedValue(object context) {
            this.UnSubscribeToEvents();
            UIItemDTO anchor = context as UIItemDTO;
            IsValueSet = true;
            if (anchor != null) {
                this.EstimateTextBox.Text = GetTimeDisplayString(anchor);
                
                IsModified = true;
                this.EditorTab.SetPageDirty(new EventArgs());
                UIItemDTO nullValue = WorkItemEditorPresentation.DefaultInstance.GetAttributeNullValue(this.AttributeIdentifier, this.EditorTab.GetEditorData().ProjectArea) as UIItemDTO;
                if (nullValue != null && !String.IsNullOrEmpty(nullValue.Label) && nullValue.Label == anchor.Label) {
                    IsValueSet = false;
                }
            }

            this.SubscribeToEvents();
        }

        public virtual void UpdateSaveDataInEditorTab() {
            if (!IsModified) {
                return;
            }

            // No conversion back to milliseconds happens here: the whole number typed in the box
            // is sent, written with the invariant culture. Surrounding spaces are accepted, so "
            // 8" is saved as 8.
            String value = this.EstimateTextBox.Text;
            int result;
            // Text that is not a whole number is not saved, and IsModified stays set, so the
            // edit is kept.
            if (int.TryParse(value, out result)) {    
                this.EditorTab.UpdateSaveAttributeData(this.AttributeIdentifier, result.ToString(CultureInfo.InvariantCulture));
                IsModified = false;
            }
        }

        /// <summary>
        /// Converts an Id in milliseconds to hours: "5400000" gives 1.5, an empty Id or "-1" gives
        /// 0, and a negative or non-numeric Id or a null context gives an empty string.
        /// </summary>
        private static String GetTimeDisplayString(UIItemDTO context) {
            if (context != null) {
                long timeOut;
                // if there's no value, set it to 0
                String tempString = (String.IsNullOrEmpty(context.Id) || context.Id.Equals("-1")) ? "0" : context.Id;
                if (Int64.TryParse(tempString, out timeOut) && (timeOut >= 0)) {
                    return TimeSpan.FromMilliseconds(timeOut).TotalHours.ToString(CultureInfo.InvariantCulture);
                }
            }
            return String.Empty;
        }

        #endregion

        #region AttributeWidget Event Handlers
        /// <summary>
        /// Ignored until an EditorTab is set. The event carries the raw text, not a parsed number.
        /// </summary>
        private void OnEstimateTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (this.EditorTab != null) {       
                IsModified = true;
                this.EditorTab.SetPageDirty(e);
                this.EditorTab.PropertyValueChangedEventMediator.RaiseOnEditorAttributePropertyValueChangedEvent(this.AttributeIdentifier, this.EstimateTextBox.Text, this.EditorTab.GetEditorData().ItemId);
            }
        }
        #endregion
    }

    /// <summary>
    /// Validation object for the estimate box. It reports a message for the "Value" column when the
    /// text is not an Int32, such as "1.5" or "abc". It returns null for valid text, for other
    /// column names and for the Error property.
    /// </summary>
    internal class EstimateValidInput : IValidateableInput, IDataErrorInfo {
        private const String VALUE_COLUMN = "Value";

        private String _value;
        private String _message = WorkItemUIResources.IntegerValidation_Tooltip;

        public EstimateValidInput(String value) {
            _value = value;
        }

        public String this[String columnName] {
            get {
                String msg = null;
                switch (columnName) {
                    case VALUE_COLUMN:
                        try {
                            Int32 result;
                            if (!Int32.TryParse(this.Value, out result)) {
                                msg = this._message;
                            }
                        } catch (System.Exception) {
                            msg = this._message;
                        }
                        break;
                }
                return msg;
            }
        }

        public string Error {
            get {
                return null;
            }
        }

        public string Value {
            get {
                return this._value;
            }
            set {
                this._value = value;
            }
        }
    }
}
