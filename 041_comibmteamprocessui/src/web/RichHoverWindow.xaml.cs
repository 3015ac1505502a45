/*
 * Shows a hover window that previews a web page in an embedded WinForms browser. The public
 * OpenURL picks the small preview if there is one and falls back to the large one. The private
 * OpenURL then copies repository session cookies into the WinINet cookie store, places and sizes
 * the window, and navigates. After a navigation to a page other than "blank", losing focus closes
 * the window. ShowMore loads the large preview. OnClosing sets the closed flag, and CloseHover
 * checks it, so CloseHover does nothing once the window has started closing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.process.ui.richhover;
using com.ibm.team.process.ui.utils;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.ui.events;
using System.Windows.Forms;
using com.ibm.team.repository.client;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// Interaction logic for RichHoverWindow.xaml
    /// </summary>
    public partial class RichHoverWindow : Window
    {
        /// <summary>
        /// Set only by the public OpenURL, and only when the data has at least one preview URL.
        /// Read for the title, the icon and ShowMore.
        /// </summary>
        private RichHoverData hoverData;
        /// <summary>
        /// Set in OnClosing. Once it is true, CloseHover skips stopping and disposing the browser
        /// and closing the window.
        /// </summary>
        private bool closed;

        /// <summary>
        /// Cookie method...
        /// </summary>
        /// <param name="lpszUrlName"></param>
        /// <param name="lbszCookieName"></param>
        /// <param name="lpszCookieData"></param>
        /// <returns></returns>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);
        public RichHoverWindow()
        {
            InitializeComponent();
            hoverControl.AllowWebBrowserDrop = false;
            hoverControl.AllowNavigation = true;
            hoverControl.IsWebBrowserContextMenuEnabled = false;
            closed = false;
            closeButton.ToolTip = CoreResourcesUtil.RichHoverCloseStr;
            Close.ToolTip = CoreResourcesUtil.RichHoverCloseStr;
            ShowMore.ToolTip = CoreResourcesUtil.RichHoverShowMoreStr;

            // ServicePointManager is process-wide, so this callback applies to every request that
            // goes through it, not only to this window.
            ServicePointManager.ServerCertificateValidationCallback = ServerCertificateValidationCallback;
        }

        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        public void OpenURL(RichHoverData hData, Point startUpLoc)
        {
            // When hData is null or has neither preview, the window is not positioned or
            // navigated.
            if (hData != null && (!string.IsNullOrEmpty(hData.SmallPreview) || !string.IsNullOrEmpty(hData.LargePreview)))
            {
                hoverData = hData;
                if (!string.IsNullOrEmpty(hoverData.SmallPreview))
                {
                    OpenURL(hoverData.SmallPreview, hoverData.SmallSize, startUpLoc);
                }
                else if (!string.IsNullOrEmpty(hoverData.LargePreview))
                {
                    OpenURL(hoverData.LargePreview, hoverData.LargeSize, startUpLoc);
                }

                // ShowMore is turned off only when there is no large preview. If only the large
                // preview exists, it is shown first and ShowMore stays enabled.
                if (string.IsNullOrEmpty(hData.LargePreview))
                {
                    ShowMore.IsEnabled = false;
                }
            }
        }

        private void OpenURL(string previewUrl, Size size, Point startUpLoc)
        {
            // Cookies are set before Navigate so that the browser's first request already carries
            // the repository session.
            SetSessionCookies(previewUrl);

            Rect desktopWorkingArea = SystemParameters.WorkArea;
            this.Left = startUpLoc.X;
            // If the window would run past the bottom of the work area, it goes above the point
            // instead. Example: work area height 1000, Y 800, height 300 gives 1100 >= 1000, so
            // Top = |800 - 300| = 500.
            if (startUpLoc.Y + size.Height >= desktopWorkingArea.Height)
            {
                this.Top = Math.Abs(startUpLoc.Y - size.Height);
            }
            else
            {
                this.Top = startUpLoc.Y;
            }

            // Sizes are cast to int for the WinForms browser control, which drops any fraction.
            this.Width = hoverControl.Width = (int)size.Width;
            this.Height = hoverControl.Height = (int)size.Height;

            this.Visibility = System.Windows.Visibility.Visible;

            hoverTitle.Text = hoverData.Title;
            if (!string.IsNullOrEmpty(hoverData.IconUrl))
            {
                try
                {
                    this.icon.Source = new BitmapImage(new Uri(hoverData.IconUrl));
                }
                catch (Exception)
                {
                    // ignore
                }
            }
            this.hoverControl.Navigated += new WebBrowserNavigatedEventHandler(hoverControl_Navigated);
            this.hoverControl.Navigate(previewUrl);
        }

        private void hoverControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Close-on-deactivate is turned on only after a navigation reaches a page whose path
            // is not "blank", such as about:blank.
            if (e != null && e.Url != null && !e.Url.AbsolutePath.Equals("blank"))
            {
                this.Deactivated += new EventHandler(RichHoverWindow_Deactivated);
            }
        }

        private void RichHoverWindow_Deactivated(object sender, EventArgs e)
        {
            this.CloseHover();
        }

        private void OnShowMore(object sender, RoutedEventArgs e)
        {
            // Navigation to the large preview happens only after the current document has fully
            // loaded.
            if (hoverData != null && !string.IsNullOrEmpty(hoverData.LargePreview)
                && hoverControl.ReadyState == WebBrowserReadyState.Complete)
            {
                hoverControl.Navigate(hoverData.LargePreview);
            }
        }

        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            CloseHover();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            closed = true;
            base.OnClosing(e);
        }

        public void CloseHover()
        {
            if (!closed)
            {
                // The browser is stopped before it is disposed, and both happen before the window
                // closes.
                hoverControl.Stop();
                hoverControl.Dispose();
                this.Close();
            }
        }

        private static bool ServerCertificateValidationCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Only certificates with no SSL policy errors are accepted.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// On AuthenticationRequiredException, a logged-in repository with a stored user name and
        /// password is re-authenticated. Otherwise a login is started through
        /// RepositoryConnectionUtils. The cookies are then fetched once more, and any exception
        /// from that retry goes up to SetSessionCookies.
        /// </summary>
        private CookieCollection GetRepositorySessionCookies(ITeamRepository repository)
        {
            try
            {
                return WebUIUtils.GetRepositorySessionCookies(repository);
            }
            catch (AuthenticationRequiredException)
            {
                if (repository.State == TeamRepositoryState.STATE_LOGGED_IN && repository.ConnectionInfo.UserName != null && repository.ConnectionInfo.Password != null)
                {
                    repository.ReAuthenticate();
                    
                }
                else
                {
                    RepositoryConnectionUtils.Login(null, repository);
                }
            }

            return WebUIUtils.GetRepositorySessionCookies(repository);
        }

        private static ITeamRepository FindRepository(string url)
        {
            ITeamRepository repository;
            // Returns the managed repository that owns the URL, or null when none does.
            if (TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(url, out repository))
            {
                return repository;
            }

            return null;
        }

        private void SetSessionCookies(string url)
        {
            try
            {
                ITeamRepository repository = FindRepository(url);
                // URLs outside the managed repositories get no cookies and load without a session.
                if (repository == null)
                {
                    return;
                }
                CookieCollection cookieContainer = GetRepositorySessionCookies(repository);

                if (cookieContainer != null)
                {
                    foreach (Cookie cookie in cookieContainer)
                    {
                        if (!cookie.Expired)
                        {
                            // Each unexpired cookie is stored under the repository URI, not the
                            // preview URL.
                            InternetSetCookie(repository.ConnectionInfo.RepositoryURI, cookie.Name, cookie.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure here is only traced as a warning. The caller still navigates, just
                // without session cookies.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Exception during evaluating and setting session cookies: " + e);
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            CloseHover();
        }
    }
}
