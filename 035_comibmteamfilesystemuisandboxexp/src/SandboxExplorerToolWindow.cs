/*
 * Hosts the sandbox explorer WPF control inside a tool window pane. The host and control are built
 * lazily on the first request for the window handle, and the control then opens the client's
 * current sandbox if one is set. Later calls reuse that same control and can point it at a
 * different sandbox.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    [Guid("D11CB1DC-48F0-4aa9-9069-F77959F5B9D1")]
    public class SandboxExplorerToolWindow : WpfToolWindowPane
    {
        /// <summary>
        /// Created in the same step as m_host, so whenever m_host is not null this field is set as
        /// well.
        /// </summary>
        private SandboxExplorerControl m_control;

        private System.Windows.Forms.Integration.ElementHost m_host;

        public string Sandbox { get; set; }

        public SandboxExplorerToolWindow() : base(null)
        {
            this.Caption = SandboxExplorerResources.SandboxExplorerToolWindow;
            this.BitmapResourceID = 500;
            this.BitmapIndex = 10;  
        }

        public override System.Windows.Forms.IWin32Window Window
        {
            get { return GetElementHost(); }
        }

        /// <summary>
        /// Builds the host and its control only on the first call; every later call returns the
        /// same host. The Window property calls this.
        /// </summary>
        public System.Windows.Forms.Integration.ElementHost GetElementHost()
        {
            if (m_host == null)
            {
                m_host = new System.Windows.Forms.Integration.ElementHost();
                m_control = new SandboxExplorerControl();
                m_control.ParentToolWindowPane = this;
                m_host.Child = m_control;
                m_host.Dock = System.Windows.Forms.DockStyle.Fill;

                // An empty or null current sandbox path leaves the control without a sandbox.
                if (!string.IsNullOrEmpty(FilesystemClient.DefaultInstance.CurrentSandbox))
                {
                    m_control.Sandbox = new SandboxWorkingCopy(FilesystemClient.DefaultInstance.CurrentSandbox);
                }
            }
            return m_host;
        }

        /**
         * Set Sandbox to current sandbox
         */
        public SandboxExplorerControl GetSandboxExplorerUserControl(SandboxWorkingCopy sandbox)
        {

            // Returns null until GetElementHost has run, because m_control does not exist before
            // then.
            if (m_host == null)
            {
                return null;
            }

            // to save time, we have already known the control has been created by calling GetElementHost
            
            m_control.Sandbox = sandbox;
            return m_control;
        }
    }
}
