using System;
using com.ibm.team.foundation.core.preferences;

namespace com.ibm.team.feeds.utils
{
    /// <summary>
    /// When each feed was last downloaded for each user, kept in the user's preferences file
    /// FeedTimeStamps.xml, so news that came before can be told from news that is new.
    /// </summary>
    public class FeedTimeStampManager
    {
        private const string PREFERENCES_FILE = "FeedTimeStamps.xml";
        private const string TYPE = "feedTimeStamp";

        private static readonly FeedTimeStampManager instance = new FeedTimeStampManager();

        public static FeedTimeStampManager Instance
        {
            get { return instance; }
        }

        /// <param name="timeStamp">the download time as ticks of local time</param>
        public void UpdateTimeStamp(string feedUrl, string user, string timeStamp)
        {
            lock (this)
            {
                UserPreferences.SetPreference(UserPreferences.GetCurrentPreferences(PREFERENCES_FILE), TYPE, Key(feedUrl, user), timeStamp);
            }
        }

        /// <summary>
        /// The local time of the last download of the feed for the user; DateTime.MinValue when it
        /// was never downloaded.
        /// </summary>
        public DateTime GetLastDownloadTime(string feedUrl, string user)
        {
            string value;
            lock (this)
            {
                UserPreference[] entries = UserPreferences.GetCurrentPreferences(PREFERENCES_FILE).GetPreferences(TYPE);
                value = entries.Length > 0 ? entries[0].Get(Key(feedUrl, user)) : null;
            }
            long ticks;
            return value != null && long.TryParse(value, out ticks) ? new DateTime(ticks, DateTimeKind.Local) : DateTime.MinValue;
        }

        private static string Key(string feedUrl, string user)
        {
            return user + "|" + feedUrl;
        }
    }
}
