using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// A browser window in which the user signs in to another server (an OAuth or form login).
    /// When the user closes it, ResultCookie holds the cookies the browser keeps for the last
    /// page's site (empty when there are none); the caller hands them to its web service.
    /// </summary>
    public class WebBrowserDialog : RTCDialog
    {
        private readonly WebBrowser browser = new WebBrowser();
        private Uri lastUri;

        public WebBrowserDialog()
        {
            Width = 800;
            Height = 600;
            Content = browser;
            ResultCookie = string.Empty;
            browser.Navigated += delegate(object sender, System.Windows.Navigation.NavigationEventArgs e)
            {
                if (e.Uri != null)
                {
                    lastUri = e.Uri;
                    Title = e.Uri.Host;
                }
            };
            Closing += OnClosing;
        }

        /// <summary>The cookies of the last page's site, read when the window closes.</summary>
        public string ResultCookie { get; private set; }

        /// <summary>Shows the page at the URL, modal; returns when the user closes the window.</summary>
        public void show(string uri)
        {
            Uri target;
            if (string.IsNullOrEmpty(uri) || !Uri.TryCreate(uri, UriKind.Absolute, out target))
            {
                return;
            }
            lastUri = target;
            browser.Navigate(target);
            ShowModalDialog();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            ResultCookie = ReadCookie(lastUri);
        }

        private static string ReadCookie(Uri uri)
        {
            if (uri == null)
            {
                return string.Empty;
            }
            try
            {
                return Application.GetCookie(uri) ?? string.Empty;
            }
            catch (Win32Exception ex)
            {
                // No cookie is stored for the site.
                RTCTrace.Msg(TraceLevel.Verbose, "WebBrowserDialog: no cookie for " + uri + ": " + ex.Message);
                return string.Empty;
            }
        }
    }
}
