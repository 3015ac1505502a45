/*
 * Hosts the WPF HistoryView control in a Visual Studio tool window through a WinForms ElementHost,
 * which is built on first request and then reused. The control's events come back here:
 * DocumentOpened opens the named file through the owning package, and LabelContentSet replaces the
 * window caption. GetHistoryView returns null until the host has been created.
 */
using System;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.ui.historyview.view;

namespace com.ibm.team.scm.ui.historyview {
    [Guid("466590ad-99db-4d84-9149-5f50d5d0c1a4")]
    public class HistoryViewToolWindow: WpfToolWindowPane
    {
        /// <summary>
        /// Stays null until Window or GetElementHost is first read.
        /// </summary>
        private ElementHost host;

        public HistoryViewToolWindow()
            : base((IServiceProvider)null) {
            base.Caption = ScmUIHistoryViewResources.ToolWindowTitle;
			base.BitmapResourceID = 502;
			base.BitmapIndex = 1;
        }

        public override IWin32Window Window {
            get { return this.GetElementHost(); }
        }
        
        public ElementHost GetElementHost()
        {
            // Later calls return the same host, so the two event handlers are attached only once.
            if (host == null)
            {
                host = new ElementHost();
                HistoryView control = new HistoryView();
                control.DocumentOpened += new System.EventHandler<DocumentArgs>(control_DocumentOpened);
                control.LabelContentSet += new System.EventHandler<LabelContentArgs>(control_LabelContentSet);
                host.Child = control;
                host.Dock = DockStyle.Fill;
            }
            return host;
        }

        void control_LabelContentSet(object sender, LabelContentArgs e)
        {
            base.Caption = e.Message;
        }

        private void control_DocumentOpened(object sender, DocumentArgs e) {
            VsShellUtilities.OpenDocument(this.Package, e.FileName);
        }

		public HistoryView GetHistoryView() {
			if (host != null) {
				// The cast holds because Child is only ever set to the HistoryView created above.
				return (HistoryView) host.Child;
			}
			return null;
		}
    }
}
