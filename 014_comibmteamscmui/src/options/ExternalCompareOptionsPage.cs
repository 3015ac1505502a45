/*
 * Provides the Visual Studio options page for external compare and merge tools and serves as its
 * own view model. The hosted WPF control is data-bound to this object, so its public properties
 * feed the control and are stored through DialogPage's settings storage. OnActivate refreshes the
 * control from those properties. OnApply writes the control's edits back and cancels the apply
 * when they are rejected. Save stores the settings without the page being applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.usercontrols;
using com.ibm.team.scm.ui.util;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui.options
{
    [System.Runtime.InteropServices.Guid("BABF0956-EC76-4c35-BE1B-27B1DA9B8FAD")]
    public class ExternalCompareOptionsPage : DialogPage, IExternalCompareOptions, IExternalCompareTool
    {
        /// <summary>
        /// Set only when Window is read, so OnActivate and OnApply do nothing before the page has
        /// been created.
        /// </summary>
        private ElementHost host;

        /// <summary>
        /// Starts as true, while the auto-implemented bool options start as false.
        /// </summary>
        private bool supportsCompare = true;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UseExternal {
            get; set; 
        }

        /// <summary>
        /// Built on each read by ExternalCompareTools from this page rather than stored in a field.
        /// </summary>
        public IList<IExternalCompareTool> Tools {
            get {
                return ExternalCompareTools.GetList(this);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Name {
            get; set; 
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayName {
            get
            {
                return ExternalCompareTools.GetDisplayName(this);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool SupportsCompare {
            get {
                return supportsCompare;
            }
            set
            {
                supportsCompare = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string TwoWayExecutable {
            get; set; 
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string TwoWayLocalArguments {
            get; set; 
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string TwoWayRemoteArguments {
            get; set; 
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool SupportsMerge {
            get; set; 
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ThreeWayExecutable {
            get; set; 
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ThreeWayArguments {
            get; set; 
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override IWin32Window Window
        {
            // Each read builds a new host and control and replaces the stored host, so the
            // handlers below always work on the most recently created control.
            get
            {
                // This retrieves the Window that will show for the VS Option Page
                host = new ElementHost();
                ExternalCompareOptionsControl control = new ExternalCompareOptionsControl();
                // This binds the VS page to this object that does the View Model.
                control.DataContext = this;
                host.Child = control;
                return host;
            }
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format("In OnActivate of ExternalCompareOptionsPage"));
            base.OnActivate(e);
            // InitializeOptions reloads the control from this object's current values each time
            // the page is activated.
            if (host != null)
            {
                ExternalCompareOptionsControl control = host.Child as ExternalCompareOptionsControl;
                if (control != null)
                {
                    control.InitializeOptions();
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format("In OnClosed of ExternalCompareOptionsPage"));
            base.OnClosed(e);
        }

        protected override void OnDeactivate(CancelEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format("In OnDeactivate of ExternalCompareOptionsPage"));
            base.OnDeactivate(e);
        }

        protected override void OnApply(PageApplyEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format("In OnApply of ExternalCompareOptionsPage"));
            if (host != null) {
                ExternalCompareOptionsControl control = host.Child as ExternalCompareOptionsControl;
                if (control != null)
                {
                    // When the control reports that its values could not be written back, the
                    // apply is cancelled and the user stays on the page, and base.OnApply is
                    // skipped so nothing is saved.
                    bool success = control.UpdateSource();
                    if (!success) {
                        e.ApplyBehavior = ApplyKind.CancelNoNavigate;
                        return;
                    }
                }
            }
            base.OnApply(e);
        }
    
        /// <summary>
        /// Whether properties are compared too: "always", "never" or "prompt".
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string CompareProperties
        {
            get; set;
        }

        /// <summary>
        /// Stores the options, as applying the page does.
        /// </summary>
        public void Save()
        {
            SaveSettingsToStorage();
        }
    }
}
