/*
 * Hosts a WPF change summary control inside a Visual Studio tool window by wrapping it in a
 * Windows Forms ElementHost. The host and control are created lazily the first time the Window
 * property is read. The control's CaptionSet event then drives the window's caption. When the
 * window is created, the owning package is published through the static Provider property.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Controls;

using com.ibm.team.filesystem.changesummary.resources;
using com.ibm.team.filesystem.changesummary.view;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui.wpf;

using Microsoft.VisualStudio.Shell;

using FormsIntegration = System.Windows.Forms.Integration;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace com.ibm.team.filesystem.changesummary.ui {
    [GuidAttribute("B2579A5B-B3A9-43C1-9C0C-D3A588094C06")]
    public class ChangeSummaryViewToolWindow : WpfToolWindowPane {
        #region Instance Fields
        private FormsIntegration.ElementHost m_host;
        private ChangeSummaryView m_changeSummaryViewControl;
        #endregion


        /// <summary>
        /// Shared by all instances and assigned in OnToolWindowCreated, so it stays null until a
        /// window has been created, and each later creation overwrites it.
        /// </summary>
        public static IServiceProvider Provider { get; private set; }

        #region Public Instance Constructors

        /// <summary>
        /// Create a new Change Summary View.
        /// </summary>
        public ChangeSummaryViewToolWindow()
            : base(null) {

            Caption = ChangeSummaryViewResources.Caption;

            BitmapResourceID = 505;
            BitmapIndex = 1;
        }

        /// <summary>
        /// Provide access to the inner WPF control.
        /// </summary>
        public ChangeSummaryView UserControl {
            get {
                // Returns null until Window has been read, because the control is only built
                // inside GetElementHost.
                return m_changeSummaryViewControl;
            }
        }

        #endregion

        #region Internal instance methods
        private FormsIntegration.ElementHost GetElementHost() {
            // The null check makes sure the host and control are built only once, so the
            // CaptionSet handler is attached a single time however often Window is read.
            if (m_host == null) {
                m_host = new FormsIntegration.ElementHost();
                m_changeSummaryViewControl = new ChangeSummaryView();
                m_changeSummaryViewControl.CaptionSet += changeSummaryViewControl_CaptionSet;
            }
            // Child and Dock are reassigned on every call, including calls that reuse the existing
            // host.
            m_host.Child = m_changeSummaryViewControl;
            m_host.Dock = System.Windows.Forms.DockStyle.Fill;
            return m_host;
        }

        
        #endregion

        /// <summary>
        /// Event handler which fires off when the caption needs to be set manually.
        /// </summary>
        /// <param name="sender">The object that fired off this event.</param>
        /// <param name="e"> The arguments associated with this event.</param>
        private void changeSummaryViewControl_CaptionSet(object sender, CaptionArgs e) {
            RTCTrace.Msg(TraceLevel.Info, string.Format("Setting Change Summary View's caption to {0}", e.Input));
            this.Caption = e.Input;
        }

        public override void OnToolWindowCreated() {
            base.OnToolWindowCreated();
            // The as cast leaves Provider null if the package does not implement IServiceProvider.
            Provider = Package as IServiceProvider;
        }

        #region Overrides
        #region Tool windows overrides
        public override IWin32Window Window {
            get {
                return GetElementHost();
            }
        }
        #endregion

        #endregion
    }
}
