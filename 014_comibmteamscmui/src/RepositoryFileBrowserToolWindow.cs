/*
 * Hosts a repository browser WPF view inside a Visual Studio tool window. The view is created
 * lazily in an ElementHost the first time the window is requested. Its events feed back into the
 * pane: label changes rewrite the pane caption, and opened documents are handed to the shell
 * through the owning package.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.filesystem.rcp.ui.view;
using com.ibm.team.foundation.ui.view;
using com.ibm.team.scm.ui.filebrowser.view;
using com.ibm.team.scm.ui.resources;
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.foundation.ui.dialogs;
using EnvDTE;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.scm.ui
{
    [Guid("99d8fe52-bd3c-4555-893f-2ffb0810b210")]
    public class RepositoryFileBrowserToolWindow : ToolWindowPane
    {
        private ElementHost host;

        public RepositoryFileBrowserToolWindow() : base(null)
        {
            this.Caption = ScmUIResources.FILE_BROWSER_TOOL_CAPTION;
            this.BitmapResourceID = 504;
            this.BitmapIndex = 1;
        }

        public override IWin32Window Window
        {
            get { 
                return GetElementHost();
            }
        }

        /// <summary>
        /// Creates the host and view only on the first call and returns the same host afterwards,
        /// so the two event handlers are attached once. The view also gets this pane as its
        /// ParentToolWindowPane.
        /// </summary>
        public ElementHost GetElementHost()
        {
            if(host == null)
            {
                host = new ElementHost();
                RepositoryBrowserView control = new RepositoryBrowserView();
                control.DocumentOpened += new EventHandler<DocumentArgs>(control_DocumentOpened);
                control.LabelContentSet += new EventHandler<LabelContentArgs>(control_LabelContentSet);
                control.ParentToolWindowPane = this;
                host.Child = control;
                host.Dock = DockStyle.Fill;
            }
           return host;
        }

        /// <summary>
        /// Returns null until GetElementHost has created the host; the cast relies on the child
        /// being the view placed there.
        /// </summary>
        public RepositoryBrowserView GetFileBrowserView()
        {
           if(host != null)
           {
               return (RepositoryBrowserView)(host.Child);
           }
            return null;
        }

        private void control_LabelContentSet(object sender, LabelContentArgs e)
        {
            // Starts from the base caption every time, so messages never pile up. An empty message
            // restores the plain caption, and "msg" yields "<caption> - msg".
            string caption = ScmUIResources.FILE_BROWSER_TOOL_CAPTION;
            if(e.Message.Length > 0)
            {
                caption = caption + " - " + e.Message;
            }
            this.Caption = caption;
        }

        void control_DocumentOpened(object sender, DocumentArgs e)
        {
            // The pane's Package is cast to IServiceProvider so the shell can open the file named
            // in the event.
            VsShellUtilities.OpenDocument((IServiceProvider)this.Package ,e.FileName);
        }

    }
}
