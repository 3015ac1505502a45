using System;
using System.Linq;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace com.ibm.team.foundation.core.utils
{
    public class DateUtils
    {
        /**
	     * Format a Date object into an ISO-8601 String.
	     * 
	     * @param dateTime The Date object to convert to String
	     * @return An ISO-8601 formated String
	     */

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static String FormatTimeISO8601(DateTime dateTime)
        {
            CultureInfo en_US = CultureInfo.InvariantCulture;
            // "Z" is a literal letter. A local DateTime is converted to UTC first, so it comes
            // out as the matching UTC clock time; any other is written as it is.
            return (dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime).ToString("yyyy-MM-ddTHH:mm:ssZ", en_US);
        }

        /**
         * Get the Total Milli seconds for the input date 
         * @param The Date in String format
         * @return Total milli seconds for the input date
         */
        public static long GetTotalMilliseconds(String dateModified)
        {
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Parsing uses the current culture and throws on null or unreadable text. An unzoned
            // result is treated as local time by ToUniversalTime.
            DateTime stamp = DateTime.Parse(dateModified);

            // Milliseconds since the Unix epoch, truncated toward zero. For example,
            // "1970-01-01T00:00:01Z" gives 1000.
            return (long)(stamp.ToUniversalTime().Subtract(time)).TotalMilliseconds;
        }

        /*Converts Date from long and returns the local time*/
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static DateTime GetDateFromTimestamp(long timeStamp)
        {
            DateTime jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);

            // The epoch value has an unspecified Kind, so ToLocalTime treats it as UTC. For
            // example, 0 becomes the local time that matches midnight UTC on 1 January 1970.
            return jan1St1970.AddMilliseconds(timeStamp).ToLocalTime();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static String FormatTimeToShortTime(DateTime dateTime)
        {
            CultureInfo cultureToUse = CultureInfo.CurrentCulture;

            // The pattern is built from the culture's own short date and short time patterns, for
            // example "M/d/yyyy h:mm tt" in en-US.
            return dateTime.ToString(String.Format("{0} {1}",cultureToUse.DateTimeFormat.ShortDatePattern, cultureToUse.DateTimeFormat.ShortTimePattern ));
        }
    }
}
