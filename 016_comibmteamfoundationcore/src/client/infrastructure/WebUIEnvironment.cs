using System;
using System.Diagnostics;

namespace com.ibm.team.foundation.client.@internal.infrastructure
{
    /// <summary>
    /// Opens pages of the repository's web client.
    /// </summary>
    public interface IWebClientUIProvider
    {
        void OpenWebURL(String url);
    }

    /// <summary>
    /// The provider that opens web client pages (010: a build's snapshot). The host may set its
    /// own; by default a page opens in the user's web browser.
    /// </summary>
    public static class WebUIEnvironment
    {
        private static IWebClientUIProvider current = new BrowserWebClientUIProvider();

        public static IWebClientUIProvider CurrentWebClientUIProvider
        {
            get { return current; }
            set { current = value ?? new BrowserWebClientUIProvider(); }
        }

        private sealed class BrowserWebClientUIProvider : IWebClientUIProvider
        {
            public void OpenWebURL(String url)
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
        }
    }
}
