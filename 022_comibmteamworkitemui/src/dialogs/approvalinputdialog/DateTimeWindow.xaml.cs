/*
 * A date-picker dialog that records the day the user picks and hands it back as a display string
 * and as a millisecond timestamp. Picking a date or double-clicking stores the day, flags it as
 * chosen and closes the window. The OK link closes with IsOkSelected true. The Cancel link clears
 * the choice, so the Value and DisplayDate getters return null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WPFUtil = com.ibm.team.foundation.ui.wpf.WPFUtil;

namespace com.ibm.team.workitem.ui.dialogs.approvalinputdialog
{
    public partial class DateTimeWindow : Window
    {

        const string Pack = "Pack://application:,,,/";
        const string AssemPath = "UiUtils";
        const string ComponentResourcePath = ";component/";
        const string RelativePath = "images/";

        private DateTime selectedDate;
        private bool isSelected;

        readonly DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public DateTimeWindow ()
        {
        
            // set the icon for this window
            string iconUri = Pack + AssemPath + ComponentResourcePath + RelativePath + "RTC_16.png";
            this.Icon = BitmapFrame.Create(new Uri(iconUri));
            
            // A resource reference rather than a fixed brush, so the background follows changes to
            // the system control colour.
            this.SetResourceReference(Control.BackgroundProperty, SystemColors.ControlBrushKey);
            WPFUtil.ParentToWin32Window(this);

            InitializeComponent();

            // Hide the today markers so only the user's chosen day stands out.
            dateTimePicker.ShowToday = false;
            dateTimePicker.ShowWeekNumbers = false;
            dateTimePicker.ShowTodayCircle = false;
            
            IsOkSelected = false;
        }

        public String Value 
        {
            get 
            {
                if (isSelected)
                {
                    // Noon local time is used so that converting to UTC keeps the same calendar
                    // day when the local offset is under 12 hours. For example, picking 2020-01-01
                    // at offset UTC+0 gives 1577880000000.
                    DateTime midnight = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, 12, 0, 0).ToUniversalTime();
                    TimeSpan ts = midnight.Subtract(date1970);
                    long ms = (long)ts.TotalMilliseconds;
                    return ms.ToString();
                }
                return null;
            }
        }

        public bool IsOkSelected
        {
            get;
            private set;
        }

        public String DisplayDate
        {
            get 
            {
                if (!isSelected)
                {
                    return null;
                }
                return selectedDate.ToShortDateString();
            }
        }

        public DateTime SelectedDate
        {
            get { return selectedDate; }
        }
        
        public void SetFocus()
        {
            dateTimePicker.Focus();
        }

        /// <summary>
        /// Selecting a date both stores it and closes the window immediately.
        /// </summary>
        private void dateTimePicker_DateSelected(object sender, System.Windows.Forms.DateRangeEventArgs e)
        {
            selectedDate = e.Start;
            isSelected = true;
            Close();
        }

        private void dateTimePicker_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // On double-click, the start of the current selection is taken as the chosen day.
            selectedDate = dateTimePicker.SelectionStart;
            isSelected = true;
            Close();
        }

        private void OK_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            //Handle OK click here.
            IsOkSelected = true;
            Close();
        }

        private void Cancel_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            //Handle Cancel click here.
            isSelected = false;
            // Clearing isSelected makes Value and DisplayDate return null after a cancel.
            IsOkSelected = false;
            Close();
        }
    }
}
