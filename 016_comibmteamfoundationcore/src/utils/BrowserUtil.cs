/*
 * Opens a URL with the shell's default handler and returns the started process, or null.
 */
using System;
using System.Diagnostics;
using System.Web;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.core.utils
{
    public class BrowserUtil
    {
        /// <summary>
        ///   Launches the system default web browser upon the provided URL.
        /// </summary>
        public static Process OpenInDefaultBrowser(String url)
        {
            try
            {
                
                // UrlPathEncode escapes spaces and other characters outside the query string
                // before the shell sees the URL.
                return Process.Start(HttpUtility.UrlPathEncode(url));
            }
            catch (Exception e)
            {
                // Any failure is traced as two warnings and swallowed, so callers get null.
                RTCTrace.Msg(TraceLevel.Warning, "Unable to open the specified url");
				RTCTrace.Msg(TraceLevel.Warning, e.Message);
            }
            return null;
        }

        public static Process OpenInDefaultBrowser(Uri url)
        {
            // Uri.ToString gives the unescaped form, which the string overload then encodes.
            return OpenInDefaultBrowser(url.ToString());
        }
        
    }
}
