using System;
using System.Globalization;

namespace com.ibm.team.foundation.ui.util
{
    /// <summary>
    /// The starts of the week, month and year that hold a moment, at midnight.
    /// </summary>
    public static class TimelineUtils
    {
        /// <summary>
        /// The first day of the week (as the current culture counts it) of the date.
        /// </summary>
        public static DateTime TrimToWeek(long ticks)
        {
            DateTime day = new DateTime(ticks).Date;
            int back = ((int)day.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            return day.AddDays(-back);
        }

        public static DateTime TrimToMonth(long ticks)
        {
            DateTime day = new DateTime(ticks);
            return new DateTime(day.Year, day.Month, 1);
        }

        public static DateTime TrimToYear(long ticks)
        {
            return new DateTime(new DateTime(ticks).Year, 1, 1);
        }
    }
}
