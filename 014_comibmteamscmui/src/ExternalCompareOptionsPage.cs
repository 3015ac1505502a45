/*
 * Hosts a WPF options control inside a Visual Studio options page that edits the external compare
 * and merge tool settings. The page object serves as the control's data context and also
 * implements the tool interfaces, so its own properties hold the edited values. Public properties
 * marked Visible are saved by DialogPage with the page's settings, while Hidden ones are computed
 * on demand. Activation refreshes the control from these properties, and Apply pushes the
 * control's edits back first, keeping the dialog open when that push fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms.Integration;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.usercontrols;
using com.ibm.team.scm.ui.util;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui
{
    [Guid("BABF0956-EC76-4c35-BE1B-27B1DA9B8FAD")]
    public class ExternalCompareOptionsPage : DialogPage, IExternalCompareOptions, IExternalCompareTool
    {
        /// <summary>
        /// Holds the most recently created host so the activate and apply handlers can reach the
        /// hosted control; it stays null until Window is read.
        /// </summary>
        private ElementHost host;

        // IExternalCompareOptions implementation
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UseExternal { get; set; }
        /// <summary>
        /// Built on each read from the current page settings rather than stored, so it is not
        /// persisted.
        /// </summary>
        public IList<IExternalCompareTool> Tools { get { return ExternalCompareTools.GetList(this); } }

        // IExternalCompareTool implementation
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Name { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayName { get { return ExternalCompareTools.GetDisplayName(this); } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool SupportsCompare
        {
            get { return supportsCompare; }
            set { supportsCompare = value; }
        }
        /// <summary>
        /// Backing field that makes compare support default to true when no saved value exists yet.
        /// </summary>
        private bool supportsCompare = true;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string TwoWayExecutable { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string TwoWayLocalArguments { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string TwoWayRemoteArguments { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool SupportsMerge { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ThreeWayExecutable { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ThreeWayArguments { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected override System.Windows.Forms.IWin32Window Window
        {
            // Each read builds a new host and control bound to this page and replaces the stored
            // host, so later handlers talk to the latest control.
            get
            {
                host = new ElementHost();
                ExternalCompareOptionsControl control = new ExternalCompareOptionsControl();
                control.DataContext = this;
                host.Child = control;
                return host;
            }
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("In OnActivate of ExternalCompareOptionsPage"));
            base.OnActivate(e);
            if (host != null)
            {
                // The cast yields null if the host holds some other element, and the refresh is
                // then skipped.
                ExternalCompareOptionsControl control = host.Child as ExternalCompareOptionsControl;
                if (control != null)
                {
                    control.InitializeOptions();
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("In OnClosed of ExternalCompareOptionsPage"));
            base.OnClosed(e);
        }

        protected override void OnDeactivate(CancelEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("In OnDeactivate of ExternalCompareOptionsPage"));
            base.OnDeactivate(e);
        }

        protected override void OnApply(PageApplyEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("In OnApply of ExternalCompareOptionsPage"));
            if (host != null)
            {
                ExternalCompareOptionsControl control = host.Child as ExternalCompareOptionsControl;
                if (control != null)
                {
                    // A false result means the control could not write its values back into the
                    // page properties.
                    bool updated = control.UpdateSource();
                    if (!updated)
                    {
                        // Keeps the dialog open on this page and returns before base.OnApply, so
                        // nothing is saved while the input is rejected.
                        e.ApplyBehavior = ApplyKind.CancelNoNavigate;
                        return;
                    }
                }
            }
            base.OnApply(e);
        }
    }
}
