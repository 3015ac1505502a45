/*
 * Visual Studio tool window pane that shows the WPF FeedsView inside a Windows Forms ElementHost.
 * The host and view are built the first time the Window property is read. Disposal is announced
 * through FeedsEventMediator so that FeedsToolWindowCache can drop its entry for this window.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.feeds.view;
using com.ibm.team.feeds.resources;
using com.ibm.team.foundation.ui.wpf;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using com.ibm.team.foundation.ui;
using com.ibm.team.feeds.events;


namespace com.ibm.team.feeds
{
    /// <summary>
    /// Visual Studio identifies the tool window type by this Guid, so changing it makes it a
    /// different window type.
    /// </summary>
    [Guid("c51f0227-4a8e-441e-b8e0-dcb6efff15fa")]
    public class FeedsToolWindow : WpfToolWindowPane
    {
        public FeedsToolWindow()
            : base(null)
        {
            this.Caption = FeedsResources.ToolWindowTitle;
        }

        public override IWin32Window Window
        {
            get
            {
                return this.GetElementHost();
            }
        }

        private ElementHost m_host;

        /// <summary>
        /// Builds the host and view only once. Until this runs, GetFeedsView returns null.
        /// </summary>
        public ElementHost GetElementHost()
        {
            if (null == this.m_host)
            {
                this.m_host = new ElementHost();
                FeedsView control = new FeedsView();
                // Gives the view a reference back to its pane.
                control.ParentToolWindowPane = this;
                this.m_host.Child = control;
                this.m_host.Dock = DockStyle.Fill;
            }
            return this.m_host;
        }

        public FeedsView GetFeedsView()
        {
            if (m_host == null)
            {
                return null;
            }
            return (FeedsView) m_host.Child;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Raised after the base disposal. FeedsToolWindowCache handles this event by removing
            // the window from its registry.
            FeedsEventMediator.DefaultInstance.OnFeedsToolWindowDisposed(new FeedsToolWindowEventArgs(this));
        }
    }
}
