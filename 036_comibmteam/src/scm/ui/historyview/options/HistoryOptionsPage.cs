/*
 * An options dialog page that stores how many history entries to show, 100 by default, and shows a
 * WPF HistoryOptionsControl inside an ElementHost. The control is given this page so it can read
 * and write the setting. On activation the control reloads its fields, and on apply it writes its
 * values back. If that write fails, the apply is cancelled and the dialog stays open. The
 * lifecycle overrides also trace each step at Info level.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;
using System.ComponentModel;
using com.ibm.team.scm.ui.historyview.usercontrols;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.historyview.options
{
    [Guid("B9C9A1C5-890F-4A00-A151-7A177D9563A6")]
    public class HistoryOptionsPage : DialogPage, IHistoryOptions
    {
        private int entriesToShow = 100;

        private ElementHost host;


        /// <summary>
        /// Visible serialization lets the dialog page save and load this value with its settings.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int EntriesToShow
        {
            get { return entriesToShow; }
            set { entriesToShow = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override IWin32Window Window
        {
            // Every request builds a new host and control and replaces the field, so OnActivate
            // and OnApply always act on the control returned last.
            get
            {
                host = new ElementHost();
                HistoryOptionsControl historyOptionsControl = new HistoryOptionsControl();
                historyOptionsControl.HistoryOptionsPage = this;
                host.Child = historyOptionsControl;
                return host;
            }
        }

        protected override void OnActivate(System.ComponentModel.CancelEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, string.Format("In OnActivate"));
            base.OnActivate(e);
            // The host is null until Window has been requested, so activation before that does not
            // try to refresh a control.
            if (host != null)
            {
                HistoryOptionsControl hoc = host.Child as HistoryOptionsControl;
                if (hoc != null)
                {
                    hoc.InitializeOptions();
                }
            }
        }

        protected override void OnClosed(System.EventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, string.Format("In OnClosed"));
            base.OnClosed(e);
        }

        protected override void OnDeactivate(System.ComponentModel.CancelEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, string.Format("In OnDeactivate"));
            base.OnDeactivate(e);
        }

        protected override void OnApply(PageApplyEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, string.Format("In OnApply"));
            if (host != null)
            {
                HistoryOptionsControl hoc = host.Child as HistoryOptionsControl;
                if (hoc != null)
                {
                    // When UpdateSource reports failure, CancelNoNavigate keeps the dialog on this
                    // page, and returning here skips base.OnApply, so the values are not applied.
                    bool ok = hoc.UpdateSource();
                    if (!ok)
                    {
                        e.ApplyBehavior = ApplyKind.CancelNoNavigate;
                        return;
                    }
                }
            }
            base.OnApply(e);
        }
    }
}
