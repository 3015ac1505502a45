/*
 * A WPF attribute widget that wraps a Windows Forms date picker and reports the chosen day as a
 * string of milliseconds since 1970. It raises the valid-value or invalid-value event on each text
 * change, depending on whether the picker is checked.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.ui.dialogs;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.utils.editableProperties;
using com.ibm.team.workitem.ui.utils.validationrule;
using System;
using System.Windows;
using System.Windows.Controls;
using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;

namespace com.ibm.team.workitem.ui.usercontrols.LightWeightAttributeWidgets
{
    /// <summary>
    /// Interaction logic for LWDateTimeAttributeWidget.xaml
    /// </summary>
    public partial class LWDateTimeAttributeWidget : AttributeWidget
    {
        /// <summary>
        /// Epoch subtracted in Value; its Kind is Unspecified, and it is subtracted from a UTC
        /// time.
        /// </summary>
        readonly DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        
        public LWDateTimeAttributeWidget(Attribute attribute) : base(attribute)
        {
            InitializeComponent();
            stringName.Content = attribute.Label + " * ";
            dateTimePicker.DropDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
        }

        public override string Value
        {
            get
            {
                DateTime pickerDate = dateTimePicker.Value.Date; // Ignore time in case user was dumb enough to set one
                // Noon local time is converted to UTC, so offsets within 12 hours stay on the
                // picked day. For example, 5 Jan picked at UTC+2 gives 10:00 UTC on 5 Jan.
                DateTime pickerDateInUTC = new DateTime(pickerDate.Year, pickerDate.Month, pickerDate.Day, 12, 0, 0).ToUniversalTime();
                // The value is truncated to whole milliseconds. For example, 2 Jan 1970 at 12:00
                // UTC gives 86400000 + 43200000 = 129600000.
                Int64 mills = (Int64)pickerDateInUTC.Subtract(date1970).TotalMilliseconds;
                return mills.ToString();
            }
        }

        public override void SetFocus()
        {
            dateTimePicker.Focus();
        }

        private void DateTimePicker_TextChanged(object sender, EventArgs e)
        {
            // The picker's Checked flag decides validity, not the text, so an unchecked picker is
            // always reported invalid.
            if (dateTimePicker.Checked)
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
