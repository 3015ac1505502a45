using System;
using com.ibm.team.foundation.core.preferences;

namespace com.ibm.team.process.ui.authentication
{
    /// <summary>
    /// The repository URI, user id and host name last entered for a new connection, kept across
    /// runs so that the connection page can offer them again.
    /// </summary>
    public class RepositoryConnectionPagePreferencesManager
    {
        private const string PREFERENCES_FILE = "repositoryconnection.prefs";
        private const string TYPE = "repositoryconnectionpage";
        private const string URI = "uri";
        private const string USER_ID = "userid";
        private const string HOST_NAME = "hostname";

        private readonly UserPreferences preferences = UserPreferences.GetCurrentPreferences(PREFERENCES_FILE);

        public void StoreURI(String uri) { UserPreferences.SetPreference(preferences, TYPE, URI, uri); }

        public void StoreUserId(String userId) { UserPreferences.SetPreference(preferences, TYPE, USER_ID, userId); }

        public void StoreHostName(String hostName) { UserPreferences.SetPreference(preferences, TYPE, HOST_NAME, hostName); }

        public String GetURI() { return Get(URI); }

        public String GetUserId() { return Get(USER_ID); }

        public String GetHostName() { return Get(HOST_NAME); }

        private String Get(String key)
        {
            return UserPreferences.GetPreference(preferences, TYPE, key, String.Empty).Get(key);
        }
    }
}
