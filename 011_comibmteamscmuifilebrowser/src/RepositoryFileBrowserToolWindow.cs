/*
 * Hosts the repository file browser as a Visual Studio tool window. The first time the shell asks
 * for the pane's Window, the pane builds a WinForms ElementHost around a WPF RepositoryBrowserView
 * and keeps it. The view reports back through two events. A label change rewrites the window
 * caption. A document-open request is passed to the shell, which opens the named file with the
 * owning package as service provider.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.ui.filebrowser.view;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms.Integration;

namespace com.ibm.team.scm.ui.filebrowser
{
    /// <summary>
    /// The GUID identifies this tool window to the shell; changing it makes the window a different
    /// one. It is the IRepositoryFileBrowserView that the show-files handlers load their input into.
    /// </summary>
    [Guid("99d8fe52-bd3c-4555-893f-2ffb0810b210")]
    public class RepositoryFileBrowserToolWindow : WpfToolWindowPane, IRepositoryFileBrowserView
    {
        /// <summary>
        /// Host for the repository browser view.
        /// </summary>
        ElementHost host;

        public RepositoryFileBrowserToolWindow()
            : base(null)
        {
            base.Caption = com.ibm.team.scm.ui.filebrowser.resources.RepositoryBrowserResources.FILE_BROWSER_TOOL_CAPTION;
            // Picks the window icon from the package's bitmap resource: the resource ID selects
            // the strip and the index selects the image within it.
            this.BitmapResourceID = 504;
            this.BitmapIndex = 1;
        }

        public override IWin32Window Window
        {
            get
            {
                return GetElementHost();
            }
        }

        public ElementHost GetElementHost()
        {
            // The host is built only once, so the view and its two event subscriptions are created
            // a single time however often Window is read.
            if (host == null)
            {
                host = new ElementHost();
                RepositoryBrowserView control = new RepositoryBrowserView();
                control.DocumentOpened += control_DocumentOpened;
                control.LabelContentSet += control_LabelContentSet;
                // Gives the view a back reference to this pane.
                control.ParentToolWindowPane = this;
                host.Child = control;
                host.Dock = DockStyle.Fill;
            }
            return host;
        }

        public RepositoryBrowserView GetFileBrowserView()
        {
            // Returns null until Window or GetElementHost has created the host.
            return host != null ? (RepositoryBrowserView)host.Child : null;
        }

        void control_LabelContentSet(object sender, LabelContentArgs e)
        {
            string caption = com.ibm.team.scm.ui.filebrowser.resources.RepositoryBrowserResources.FILE_BROWSER_TOOL_CAPTION;
            // An empty message gives the bare caption; a message such as "ws1" gives the caption
            // followed by " - ws1".
            if (e.Message.Length > 0)
            {
                caption = caption + " - " + e.Message;
            }
            this.Caption = caption;
        }

        void control_DocumentOpened(object sender, DocumentArgs e)
        {
            // The owning package serves as the service provider the shell needs to open the file.
            VsShellUtilities.OpenDocument((IServiceProvider)Package, e.FileName);
        }
    }

    class Constants
    {
        public const string DUMMY = "dummy";
    }
}
