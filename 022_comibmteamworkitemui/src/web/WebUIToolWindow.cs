using System;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;

using Microsoft.VisualStudio.Shell;

using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.web {
	
	/// <summary>
	/// This class implements the tool window exposed by this package and hosts a user control.
	/// </summary>
	/// <remarks>In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
	/// usually implemented by the package implementer.
	/// <para>This class derives from the ToolWindowPane class provided from the MPF in order to use its 
	/// implementation of the IVsWindowPane interface.
	/// </para></remarks>
	[Guid("6ce6b8c3-5b40-4f46-9ff8-c01bd151e75c")]
	public class WebUIToolWindow : ToolWindowPane {
		/// <summary>
		/// Created lazily on the first read of Window; stays null until then, so every member that
		/// reaches the user control must check it first.
		/// </summary>
		private ElementHost host;
		
		/// <summary>
		/// Standard constructor for the tool window.
		/// </summary>
		public WebUIToolWindow() :
			// Call the base class's constructor method to initialize the tool window.
			base(null) {
			// Default caption, also restored whenever a loaded page has an empty title.
			this.Caption = WorkItemUIResources.ToolWindowTitle1;

			// Set the image that will appear on the tab of the window frame when docked with an other window.
			// The resource ID correspond to the one defined in the resx file, while the Index is the index
			// in the bitmap strip that is defined in the .csproj file.
			// In this case the resource ID is 301 and the index in the bitmap strip is 1.
			this.BitmapResourceID = 301;
			this.BitmapIndex = 1;
		}
		
		public ElementHost Host {
			get {
				return this.host;
			}
		}
		
		/// <summary>
		/// This even occures when the web browser completes loading of a web page.
		/// </summary>
		/// <param name="sender">Web browser control.</param>
		/// <param name="e">Parameters of the event.</param>
		private void webBrowser_DocumentCompleted(Object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e) {
			this.UpdateDocumentTitle();
		}

		/// <summary>
		/// This property returns the handle to the window represented by the tool window
		/// </summary>
		override public System.Windows.Forms.IWin32Window Window {
			get {
				// The shell asks for this window when it shows the pane, which is what first
				// builds the browser control.
				return GetOrCreateElementHost();
			}
		}

		/// <summary>
		/// This method provides the host control, if it has been initialized yet.
		/// Otherwise this method creates it, initializes it, and then returns it.
		/// </summary>
		/// <returns>Element host control for user control to do the rendering of the UI.</returns>
		private ElementHost GetOrCreateElementHost() {
			// Build once only: a second ElementHost would replace the browser and drop its event
			// subscription.
			if (this.host == null) {
				this.host = new ElementHost();
				WebUIControl userControl = new WebUIControl(this.host);
				// Track changes for the the document for updating window title.
				userControl.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
				// Set the child before docking so the host fills the frame with the control
				// already in place.
				this.host.Child = userControl;
				this.host.Dock = System.Windows.Forms.DockStyle.Fill;
			}
			return this.host;
		}
		
		/// <summary>
		/// This method will update the window name as the web page changes.
		/// </summary>
		private void UpdateDocumentTitle() {
			if (host != null) {
				WebUIControl userControl = (WebUIControl)this.host.Child;
				if (userControl != null && userControl.webBrowser != null) {
					if (userControl.webBrowser.Document != null) {
						// Prefer the live document's title; an empty title falls back to the
						// resource caption rather than leaving a blank tab.
						this.Caption = (userControl.webBrowser.Document.Title != String.Empty) ? 
							userControl.webBrowser.Document.Title : WorkItemUIResources.ToolWindowTitle1;
					} else {
						// Without a document object yet, the browser's own DocumentTitle is the
						// only source.
						this.Caption = (userControl.webBrowser.DocumentTitle != String.Empty) ?
							userControl.webBrowser.DocumentTitle : WorkItemUIResources.ToolWindowTitle1;
					}
				}
			}
		}

		/// <summary>
		/// This method creates a host for the web UI, initializes it, and sets it up to display the
		/// specified URL.
		/// </summary>
		/// <param name="webUrl"></param>
		public void UpdateElementHost(Uri webUrl) {
			// Before the window has been shown there is no host, so the URL is silently ignored
			// rather than queued.
			if (host != null) {
				WebUIControl webUIControl = (WebUIControl)this.host.Child;
				webUIControl.SetWebUrl(webUrl);
			}
		}
		
		/// <summary>
		/// This method returns the URI of the current URI of the tool window.
		/// </summary>
		/// <returns>Current displayed URI</returns>
		public Uri GetCurrentUriDisplayed() {
			if (host != null) {
				WebUIControl webUIControl = (WebUIControl)this.host.Child;
				return webUIControl.CurrentUri;
			}
			// Null means the window has not been shown yet, not that no page is loaded.
			return null;
		}
	}
}
