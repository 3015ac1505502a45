using System;

using com.ibm.team.foundation.core.client;

namespace com.ibm.team.foundation.core
{
    /// <summary>
    /// Where the client keeps its files, as the current client environment tells.
    /// </summary>
    public static class EnvironmentUtil
    {
        /// <summary>
        /// The client's folder below the user's application data folder.
        /// </summary>
        public static String GetRelativeApplicationDirectory()
        {
            return ClientEnvironment.CurrentApplicationPreferencesStore.ApplicationDataFolder;
        }

        /// <summary>
        /// The folder of the third party tools that come with the client.
        /// </summary>
        public static String Get3rdPartyFolderLocation()
        {
            return ClientEnvironment.CurrentApplicationInstallRegistry.ThirdPartyFolderPath;
        }
    }
}
