using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.resources;
using System.Drawing.Imaging;

namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// Implementation of a tool window that is outside Visual Studio
    /// </summary>
    [Guid("4DAC1893-E4A5-48A9-A74D-B048DEAA746A")]
    public class WebUIToolWindow : WpfToolWindowPane
    {
        /// <summary>
        /// The WinForms user control that contains the web browser
        /// </summary>
        private readonly WebUIWFControl webControl;

        /// <summary>
        /// window title, optional, the document title is used if not provided
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Document key used to identify this document, it is patrticularly useful in conjuction with the Title
        /// whenever presented as a list of URL choices, so we can check if a URL contains or not this key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Constructor..
        /// </summary>
        public WebUIToolWindow()
            : base(null /*service*/)
        {
            // see RepositoryUtil.cs for how the ID is assigned to bitmaps...
            this.Caption = WebUtilsResources.WebUIToolWindowTitle;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 5;            

            // Created once. Window returns this control, so it is what the pane hosts.
            webControl = new WebUIWFControl();
            // With both unset, the caption always comes from the page.
            Title = Key = null;

            webControl.WebBrowser.DocumentCompleted +=
                new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
            // The caption is updated on Navigated, then again on DocumentCompleted once the page
            // title is available.
            webControl.WebBrowser.Navigated +=
                new WebBrowserNavigatedEventHandler(WebBrowser_Navigated);
        }

        private void webBrowser_DocumentCompleted(object sender,
                                          WebBrowserDocumentCompletedEventArgs e)
        {
            // potentially we can fix the document title from here...
            UpdateDocumentTitle();
        }

        private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            UpdateDocumentTitle();
        }

        /// <summary>
        /// Returns the tab page placeholder for this tool-window
        /// </summary>
        public override System.Windows.Forms.IWin32Window Window { get { return webControl; } }

        /// <summary>
        /// Updates the tab page title (part of the interface to us)
        /// </summary>
        private void UpdateDocumentTitle()
        {
            if (webControl != null && webControl.WebBrowser != null && !webControl.WebBrowser.IsDisposed)
            {
                // Title is used only when Title and Key are both set and the current URL contains
                // Key. Otherwise the page title is used, falling back to the resource title when
                // it is empty.
                if (!string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(webControl.WebBrowser.Url.AbsoluteUri) && webControl.WebBrowser.Url.AbsoluteUri.Contains(Key))
                {
                    this.Caption = Title;
                    return;
                }
                else
                {
                    if (webControl.WebBrowser.Document != null)
                    {
                        this.Caption = webControl.WebBrowser.Document.Title != string.Empty
                                                    ? webControl.WebBrowser.Document.Title
                                                    : WebUtilsResources.WebUIToolWindowTitle;
                    }
                    else
                    {
                        this.Caption = webControl.WebBrowser.DocumentTitle != string.Empty
                                                    ? webControl.WebBrowser.DocumentTitle
                                                    : WebUtilsResources.WebUIToolWindowTitle;
                    }
                }
            }
        }

        /// <summary>
        /// replaces the _doc with a new url
        /// </summary>
        /// <param name="webUrl">the new url</param>
        public void UpdateElementHost(string webUrl)
        {
            webControl.SetWebUrl(webUrl);
        }

        /// <summary>
        /// returns the current web url displayed in the attached control
        /// </summary>
        /// <returns></returns>
        public Uri GetCurrentUriDisplayed()
        {
            // Null once the browser is disposed.
            return webControl.CurrentUri;
        }

        /// <summary>
        /// Is the browser disposed
        /// </summary>
        public bool IsDisposed
        {
            // Reports the browser's state, not the pane's.
            get { return webControl.WebBrowser.IsDisposed; }
        }
    }
}
