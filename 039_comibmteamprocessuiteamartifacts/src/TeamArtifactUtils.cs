/*
 * Reports whether feeds are on by reading the IBM_RTC_VSNET_FEEDS environment variable: only
 * "ENABLED" in any letter case counts as on, while an unset variable, any other value or a failed
 * read gives false.
 */
using System;
using com.ibm.team.RTC.NET.diagnostic;


namespace com.ibm.team.process.ui.teamartifacts
{
    public class TeamArtifactUtils
    {
        public static bool IsFeedsEnabled()
        {
            try
            {
                string enabled = System.Environment.GetEnvironmentVariable("IBM_RTC_VSNET_FEEDS");
                if ((enabled != null) && (enabled.Equals("ENABLED", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // A read failure is traced at Info level instead of being rethrown, so callers
                // still get false.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Failed to read environment variable for Feeds enablement. Feeds will remain disabled" + e);
                return false;
            }
        }
    }
}
