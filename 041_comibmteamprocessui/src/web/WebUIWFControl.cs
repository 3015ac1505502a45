using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web;
using com.ibm.team.process.ui.events;
using com.ibm.team.process.ui.utils;
using com.ibm.team.repository.client;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.resources;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// A plain vanilla HTML browser canvas
    /// </summary>
    public class WebUIWFControl : UserControl
    {
        /// <summary>
        /// Target URL for the re-navigation in WebBrowser_Navigated.
        /// </summary>
        private string localUrl;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.WebBrowser webBrowser1;

        /// <summary>
        /// We used this to set the cookie value to an internetExplorer object...
        /// </summary>
        /// <param name="lpszUrlName"></param>
        /// <param name="lbszCookieName"></param>
        /// <param name="lpszCookieData"></param>
        /// <returns></returns>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

        /// <summary>
        /// Whether the click handler is already attached to the document
        /// </summary>
        private bool ClickEventAdded { get; set; }

        #region Browser object

        public WebUIWFControl()
        {
            InitializeComponent();

            if (this.components == null)
                this.components = new System.ComponentModel.Container();
            // Adding the browser to components makes Dispose dispose it along with the control.
            this.components.Add(this.WebBrowser);

            //Register for the Click javascript events
            ClickEventAdded = false;
            this.WebBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowser_DocumentCompleted);
            this.WebBrowser.Navigated += new WebBrowserNavigatedEventHandler(WebBrowser_Navigated);
        }

        private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            //Workaround to set the URL to be UTF-8 encoded
            if (e != null && e.Url != null && e.Url.AbsolutePath == "blank")
            {
                // Detaching makes this one-shot: only the first about:blank this control sees
                // triggers the re-navigation to localUrl.
                this.WebBrowser.Navigated -= WebBrowser_Navigated;

                // UrlPathEncode escapes the path, so a space becomes %20.
                this.WebBrowser.Navigate(HttpUtility.UrlPathEncode(localUrl));
            }
        }

        /// <summary>
        /// Called when the browser completes a document load. If this happens to be 
        /// the main document, then sets our own events handlers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowser_DocumentCompleted(object sender,
                                          WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlDocument doc = WebBrowser.Document;

            if (doc != null)
            {
                // DocumentCompleted can fire several times, for frames and later pages. Removing
                // the handler first keeps doc_Click from being attached more than once per document.
                {
                    ClickEventAdded = true;
                    doc.Click -= new HtmlElementEventHandler(doc_Click);
                    doc.Click += new HtmlElementEventHandler(doc_Click);
                }
            }
        }

        /// <summary>
        /// Called from the TL (TopLeve) document when a click event is sent. This is the mouse
        /// down event, before it is acted on by the DOM, so we can consume it if syou wish.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void doc_Click(object sender,
                               HtmlElementEventArgs e)
        {
            // we want to return a true if we consume the event. If you click
            // something other than a link, we don't consume the event.
            HtmlDocument doc = sender as HtmlDocument;
            string documentURI = doc.Url.OriginalString;

            // the active element is the one that triggered the click event...
            HtmlElement el = doc.ActiveElement;
            if (el != null)
            {
                // Only anchor elements are handled; clicks on anything else proceed normally.
                // (The anchor and its href are read through HtmlElement: no mshtml interop.)
                // Navigation is cancelled only when the href and document URL are non-empty and
                // RaiseClickedEvent returns true. The repository URL passed may be null when the
                // page is outside managed repositories.
                if (string.Equals(el.TagName, "A", StringComparison.OrdinalIgnoreCase))
                {
                    // we really don't want to do the navigation to the URL, it will cause a POST to the
                    // server (application/json) and it will fail...
                    if ((!string.IsNullOrEmpty(el.GetAttribute("href"))) &&
                        (!string.IsNullOrEmpty(documentURI)) &&
                        (WebBrowserEventMediator.DefaultInstance.RaiseClickedEvent(el,
                                                                                     GetRepoURL(documentURI),
                                                                                     el.GetAttribute("href"))))
                        e.ReturnValue = false;
                }
            }
        }

        /// <summary>
        /// Repository URI of the managed repository owning url, or null.
        /// </summary>
        private static string GetRepoURL(string url)
        {
            ITeamRepository repository;
            if (TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(url, out repository))
            {
                return repository.ConnectionInfo.RepositoryURI;
            }

            return null;
        }

        /// <summary>
        /// Returns the handle of the control
        /// </summary>
        public WebBrowser WebBrowser
        {
            get
            {
                return webBrowser1;
            }
        }

        /// <summary>
        /// container for the current uri
        /// </summary>
        public Uri CurrentUri
        {
            get
            {
                // Null after disposal. Document.Url is preferred; WebBrowser.Url is used before a
                // document exists.
                if (WebBrowser != null && !WebBrowser.IsDisposed)
                {
                    if (WebBrowser.Document != null)
                        return WebBrowser.Document.Url;

                    return WebBrowser.Url;
                }

                return null;
            }
        }

        /// <summary>
        /// Sets the URL for the browser
        /// </summary>
        /// <param name="uri"></param>
        public void SetWebUrl(string uri)
        {
            // Calls made after the browser is disposed are ignored.
            if (WebBrowser != null && !WebBrowser.IsDisposed)
            {
                SetBroswerUrl(uri);
            }
        }

        /// <summary>
        /// Cookies are set before navigating so the request carries the session. Navigating to
        /// about:blank first is what triggers the one-shot re-navigation in WebBrowser_Navigated.
        /// </summary>
        public void SetBroswerUrl(string uri)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = ServerCertificateValidationCallback;
                SetSessionCookies(uri.ToString());
                WebBrowser.Navigate("about:blank");
                // Navigated for about:blank arrives asynchronously, after this assignment, and
                // reads localUrl.
                localUrl = uri;

                //Workaround for UTF-8 encoding handling issues
                WebBrowser.Navigate(HttpUtility.UrlPathEncode(localUrl));

            }
            catch (Exception e)
            {
                // Any failure, including a null uri, is logged and replaced by an exception
                // carrying only the resource message.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, e.Message);
                throw new Exception(WebUtilsResources.WebUI_SourceError);
            }
        }

        #region private methods

        /// <summary>
        /// Accepts a certificate only when there are no SSL policy errors. It is set process-wide
        /// again on every navigation.
        /// </summary>
        private static bool ServerCertificateValidationCallback(object sender,
            X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// On AuthenticationRequiredException, re-authenticates silently or shows a login, then
        /// retries once. A second failure reaches SetSessionCookies.
        /// </summary>
        private CookieCollection GetRepositorySessionCookies(ITeamRepository repository)
        {
            try
            {
                return WebUIUtils.GetRepositorySessionCookies(repository);
            }
            catch (AuthenticationRequiredException)
            {
                if (repository.State == TeamRepositoryState.STATE_LOGGED_IN &&
                    repository.ConnectionInfo.UserName != null &&
                    repository.ConnectionInfo.Password != null)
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
            if (TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(url, out repository))
            {
                return repository;
            }

            return null;
        }

        /// <summary>
        /// Cookie errors are traced but never thrown, so navigation continues without a session.
        /// </summary>
        private void SetSessionCookies(string url)
        {
            try
            {
                ITeamRepository repository = FindRepository(url);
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
                            // Set against the repository URI with name and value only, so these
                            // are session cookies for every page under it.
                            InternetSetCookie(repository.ConnectionInfo.RepositoryURI, cookie.Name, cookie.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Exception during evaluating and setting session cookies");
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        #endregion

        /// <summary>
        /// Disposal...
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components holds the browser, so it is disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(150, 150);
            this.webBrowser1.TabIndex = 0;
            // 
            // WebUIWFControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.webBrowser1);
            this.Name = "WebUIWFControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
