/*
 * Supplies a fixed relative application data folder, ending in a backslash, for stored application
 * preferences.
 */
using com.ibm.team.foundation.core.client;

namespace com.ibm.team.foundation.core.client
{
    public class VisualStudioApplicationPreferencesStore : IApplicationPreferencesStore
    {
        public string ApplicationDataFolder
        {
            get
            {
                return @"IBM\Rational\Team Concert Visual Studio Client\";
            }
        }
    }
}
