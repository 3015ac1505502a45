using System;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Security.Cryptography.X509Certificates;

using com.ibm.team.workitem.ui.resources;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.client;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.foundation.ui;
using WinForms = System.Windows.Forms;
using com.ibm.team.workitem.client.util;
using com.ibm.team.process.ui.utils;

namespace com.ibm.team.workitem.ui.web
{
	/// <summary>
	/// Interaction logic for WebUIControl.xaml
	/// </summary>
	public partial class WebUIControl : UserControl {
		readonly ElementHost host;
		public WinForms.WebBrowser webBrowser;

		/// <summary>
		/// Writes into the cookie store that the embedded browser shares, so cookies set here go
		/// out on its next request.
		/// </summary>
		[DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

		public WebUIControl(ElementHost host) {
			this.host = host;
			
			InitializeComponent();

			// Create the web browser and configure
			webBrowser = new WinForms.WebBrowser();
			WinForms.Integration.WindowsFormsHost wfHost = new WinForms.Integration.WindowsFormsHost();
			wfHost.Child = webBrowser;
			this.webUIBrowserGrid.Children.Add(wfHost);
			// The WinForms host is added after InitializeComponent, so the grid is redrawn to show
			// it.
			this.InvalidateVisual();
			webBrowser.DocumentTitleChanged += new EventHandler(webBrowser_DocumentTitleChanged);
		}
		
		/// <summary>
		/// This property returns the parent dialog that we are repsonsible for.
		/// </summary>
		public System.Windows.Forms.IWin32Window ParentWindow {
			get {
				return host;
			}
		}

		/// <summary>
		/// Returns the URL of the currently selected document within the browser.
		/// </summary>
		public Uri CurrentUri {
			get {
				// The document's URL follows in-page navigation; the browser's Url is used only
				// when no document exists.
				if (webBrowser.Document != null) {
					return webBrowser.Document.Url;
				}
				return webBrowser.Url;
			}
			
		}
		
		/// <summary>
		/// Make sure the URL textbox reflects the webbrowser's URL.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void webBrowser_DocumentTitleChanged(object sender, EventArgs e) {
			// Keeps the address box in step when the user follows links inside the page.
			SetTextBoxUrl(webBrowser.Url);
		}
		
		/// <summary>
		/// Navigate the web browser to a new URL if the key pressed was "Return" (Enter).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void webUIURL_KeyUp(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) {
                try
				{
                    string s = webUIURL.Text;
                    // Text that is not an absolute URI throws here and is reported through the
                    // same handler as navigation failures.
                    Uri u = new Uri(s);
                    
                    SetBroswerUrl( u );
				} catch (Exception ex) {
					ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, ex.Message, ex);
				}
			}
		}

        /// <summary>
		/// This method sets the URL (URI) for the web broswer within the control.
		/// </summary>
		public void SetWebUrl(Uri uri) {
			// Navigates first; if that throws, the address box keeps its old text.
			SetBroswerUrl(uri);
			SetTextBoxUrl(uri);
		}
		/// <summary>
		/// This method sets the URL (URI) for the web broswer within the control.
		/// </summary>
		public void SetTextBoxUrl(Uri uri) {
			// Compares against OriginalString but writes ToString(), which can be a normalized
			// form, so the box may change even when the URL is the same.
			if (webUIURL.Text != uri.OriginalString) {
				webUIURL.Text = uri.ToString();
			}
		}

		/// <summary>
		/// This method sets the URL (URI) for the web broswer within the control.
		/// </summary>
		public void SetBroswerUrl(Uri uri) {
			try {
				// Configure the validation of server SSL certificates
				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ServerCertificateValidationCallback);
				
				// Establish any required session cookies that a user may have.
				SetSessionCookies(uri.ToString());

				webBrowser.Navigate(uri);

			} catch (Exception e) {
				Console.WriteLine(e.Message);
				// The caller sees only the generic resource message; the detail goes to the
				// console.
				throw new Exception(WorkItemUIResources.WebUI_SourceError);
			}
		}
		
		/// <summary>
		/// This method accepts only server SSL certificates that pass validation.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="certificate"></param>
		/// <param name="chain"></param>
		/// <param name="sslPolicyErrors"></param>
		/// <returns></returns>
		private static Boolean ServerCertificateValidationCallback(
			 Object sender, X509Certificate certificate, X509Chain chain,
			 SslPolicyErrors sslPolicyErrors) {
			return sslPolicyErrors == SslPolicyErrors.None;
		}
		
		/// <summary>
		/// This method logins into the repository if it is not already logged in.
		/// </summary>
		/// <param name="repository"></param>
		/// <returns></returns>
		private CookieCollection GetRepositorySessionCookies(ITeamRepository repository) {
			try {
				return WebUIUtils.GetRepositorySessionCookies(repository);
			} catch (AuthenticationRequiredException) {
				/* The required authentication is not present, we'll do it now required. */
			}

			// Reconnects with stored credentials only when both user name and password are known;
			// otherwise the user is prompted.
			if (repository.State == TeamRepositoryState.STATE_LOGGED_IN && repository.ConnectionInfo.UserName != null && repository.ConnectionInfo.Password != null) {
				repository.ReAuthenticate();
			} else {
				RepositoryConnectionUtils.Login(this, repository);
			}

			// A second authentication failure here is not caught and reaches the caller's handler.
			return WebUIUtils.GetRepositorySessionCookies(repository);
		}
		
		/// <summary>
		/// This method finds the repository that the URL represents.
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		static private ITeamRepository FindRepository(String url) {
			ITeamRepository[] repositories = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
			foreach (ITeamRepository repository in repositories) {
				// Plain prefix match; the first repository in list order wins when several URIs
				// share a prefix.
				if (url.StartsWith(repository.ConnectionInfo.RepositoryURI)) {
					return repository;
				}
			}
			return null;
		}
		
		/// <summary>
		/// This method inserts any session cookies that are required for the repository associated with the URL.
		/// </summary>
		/// <param name="url"></param>
		private void SetSessionCookies(String url) {
			try {
				/* Find the repository that this URL is contacting. */
				ITeamRepository repository = FindRepository(url);
				if (repository == null) {
					// URLs outside every known repository load without cookies and without a login
					// prompt.
					return;
				}

				/* Determine what session cookies are required and insert them into the browser. */
				CookieCollection cookies = this.GetRepositorySessionCookies(repository);
				if (cookies != null) {
					foreach (Cookie cookie in cookies) {
						// Expired cookies are skipped; every cookie is scoped to the repository
						// URI, not to the cookie's own domain or path.
						if (!cookie.Expired)
							InternetSetCookie(repository.ConnectionInfo.RepositoryURI, cookie.Name, cookie.Value);
					}
				}
			} catch (Exception e) {
				// Cookie failures are only traced, so navigation still goes ahead without a
				// session.
				System.Diagnostics.Trace.WriteLine("Exception during evaluating and setting session cookies: " + e);
			}
		}
	}
}
