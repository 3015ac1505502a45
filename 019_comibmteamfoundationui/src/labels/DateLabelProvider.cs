using System;
using System.Globalization;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.resources;

namespace com.ibm.team.foundation.ui.labels
{
    /// <summary>
    /// Labels for dates: "Today" or "Yesterday" with the time for the last two days, else the
    /// date and time, in the user's culture.
    /// </summary>
    public static class DateLabelProvider
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static string GetDateLabel(DateTime date)
        {
            DateTime local = date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
            string time = local.ToString("t", CultureInfo.CurrentCulture);
            if (local.Date == DateTime.Today)
            {
                return String.Format(UiUtilsResources.Date_Today, time);
            }
            if (local.Date == DateTime.Today.AddDays(-1))
            {
                return String.Format(UiUtilsResources.Date_Yesterday, time);
            }
            return local.ToString("d", CultureInfo.CurrentCulture) + " " + time;
        }

        /// <summary>
        /// The label of a time stamp in milliseconds since 1970 (UTC).
        /// </summary>
        public static string GetDateLabelFromTimeStamp(long timeStamp)
        {
            return GetDateLabel(DateUtils.GetDateFromTimestamp(timeStamp));
        }

        /// <summary>
        /// The time stamp of the date: milliseconds since 1970 (UTC).
        /// </summary>
        public static string GetTimeStamp(DateTime date)
        {
            return ((long)(date.ToUniversalTime() - Epoch).TotalMilliseconds).ToString(CultureInfo.InvariantCulture);
        }
    }
}
