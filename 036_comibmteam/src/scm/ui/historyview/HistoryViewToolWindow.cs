/*
 * Hosts a WPF HistoryView control in a Visual Studio tool window through a Windows Forms
 * ElementHost, which is built on the first request for the window. The control's events are passed
 * on to the shell: a requested document is opened in the editor, and label text becomes the window
 * caption. GetHistoryView returns null until the host has been built, so it only finds the view
 * after Window or GetElementHost has run.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.ui.historyview.view;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui.historyview
{
    [Guid("466590ad-99db-4d84-9149-5f50d5d0c1a4")]
    public class HistoryViewToolWindow : WpfToolWindowPane
    {
        private ElementHost host;

        public HistoryViewToolWindow()
            : base(null)
        {
            Caption = resources.ScmUIHistoryView_VSResources.ToolWindowTitle;
            BitmapResourceID = 502;
            BitmapIndex = 1;
        }

        public override System.Windows.Forms.IWin32Window Window
        {
            get { return GetElementHost(); }
        }

        public ElementHost GetElementHost()
        {
            // Building the host once means every request for Window returns the same control, and
            // its two event handlers are subscribed only once.
            if (host == null)
            {
                host = new ElementHost();
                HistoryView control = new HistoryView();
                control.DocumentOpened += new EventHandler<DocumentArgs>(control_DocumentOpened);
                control.LabelContentSet += new EventHandler<LabelContentArgs>(control_LabelContentSet);
                host.Child = control;
                host.Dock = DockStyle.Fill;
            }
            return host;
        }

        void control_LabelContentSet(object sender, LabelContentArgs e)
        {
            Caption = e.Message;
        }

        private void control_DocumentOpened(object sender, DocumentArgs e)
        {
            VsShellUtilities.OpenDocument((IServiceProvider)this.Package, e.FileName);
        }

        public HistoryView GetHistoryView()
        {
            if (host != null)
            {
                return (HistoryView)host.Child;
            }
            return null;
        }
    }
}
