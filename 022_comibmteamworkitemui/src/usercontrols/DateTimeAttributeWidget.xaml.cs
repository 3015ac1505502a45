/*
 * Edits a date attribute with a date picker and reports it as milliseconds since 1 January 1970,
 * taken at local noon of the chosen day and converted to UTC; the picker's check box decides
 * whether the entry counts as valid.
 */
using System;
using System.Windows.Forms;

namespace com.ibm.team.workitem.ui.usercontrols {
    /// <summary>
    /// Interaction logic for DateTimeAttributeWidget.xaml
    /// </summary>
    public partial class DateTimeAttributeWidget : AttributeWidget {

        /// <summary>
        /// Epoch reference for Value; subtracting it from a UTC time gives the millisecond count.
        /// </summary>
        private readonly DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public DateTimeAttributeWidget(explorer.attributes.Attribute attribute) : base(attribute)
        {
            InitializeComponent();
            dateTimePicker.DropDownAlign = LeftRightAlignment.Left;
        }

        public override string Value
        {
            get
            {
                DateTime date = dateTimePicker.Value.Date;
                // Using noon instead of midnight keeps the UTC date equal to the chosen local date
                // for offsets up to 12 hours. Example in UTC+2: picking 2 Jan 1970 gives 12:00
                // local, 10:00 UTC, so 86400000 + 36000000 = 122400000.
                DateTime date12 = new DateTime(date.Year, date.Month, date.Day, 12, 0, 0).ToUniversalTime();
                // The time of day from the picker is dropped by .Date above, so only the calendar
                // day affects the result.
                long valueInMilliseconds = (long)date12.Subtract(date1970).TotalMilliseconds;

                return valueInMilliseconds.ToString();
            }
        }

        public override void SetFocus()
        {
            dateTimePicker.Focus();
        }

        private void DateTimePicker_TextChanged(object sender, System.EventArgs e)
        {
            // An unchecked picker counts as no value and raises the invalid event; a checked one
            // raises the valid event after every text change.
            if (dateTimePicker.Checked) {
                RaiseValidValueEnteredEvent();
            }
            else {
                RaiseInvalidValueEnteredEvent();
            }
        }
    }
}
