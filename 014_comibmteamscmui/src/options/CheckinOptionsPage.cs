/*
 * Holds the check-in settings shown on an options page and applies the auto check-in choice to the
 * file system client. Reading Window builds a WPF CheckinOptionsControl inside an ElementHost and
 * gives the control a reference back to this page. OnActivate reloads the control from the page's
 * properties. OnApply first pushes the control's values into those properties and cancels if that
 * fails. It then lets the base page save them and starts a background operation that calls
 * SetCheckinPolicyOnAllCfas with the saved autoCheckin value.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;

using com.ibm.team.RTC.NET.diagnostic;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

using com.ibm.team.scm.common;

using com.ibm.team.filesystem.client;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using System.Windows.Threading;

using com.ibm.team.scm.ui.resources;

using com.ibm.team.scm.ui.usercontrols;

namespace com.ibm.team.scm.ui.options
{
    [Guid("B402B409-7104-4191-A0D6-A756A43F3643")]      // GUID must be the same as the GUID used in the .pkgdef file for the page!
    class CheckinOptionsPage : DialogPage, ICheckinOptions
    {
        /// <summary>
        /// Threshold value until the user or stored settings change it through
        /// NonAtomicCommitThreshold.
        /// </summary>
        private int nonAtomicCommitThreashold = 200;

        private ElementHost host = null;

        private bool autoCheckin;

        /// <summary>
        /// Visible marks this property as one the DialogPage base saves and loads with the page
        /// settings. The other two settings are marked the same way.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AutoCheckin
        {
            get { return autoCheckin; }
            set { autoCheckin = value; }
        }

        private bool nonAtomicCommit;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool NonAtomicCommit
        {
            get { return nonAtomicCommit; }
            set { nonAtomicCommit = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int NonAtomicCommitThreshold
        {
            get { return nonAtomicCommitThreashold; }
            set { nonAtomicCommitThreashold = value; }
        }

        /// <summary>
        /// Hidden and Browsable(false) keep the window itself out of saved settings and out of the
        /// property grid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected override IWin32Window Window
        {
            get
            {
                // Each read creates a new host and control and overwrites host, so OnActivate and
                // OnApply only reach the most recently created control.
                host = new ElementHost();
                CheckinOptionsControl ui = new CheckinOptionsControl();
                ui.CheckinOptionsPage = this;
                host.Child = ui;
                return host;
            }
        }
   
        protected override void OnActivate(CancelEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("In OnActivate"));

            base.OnActivate(e);

            // host stays null until Window has been read, and in that case there is no control to
            // initialize.
            if (host != null)
            {
                CheckinOptionsControl ui = host.Child as CheckinOptionsControl;
                if (ui != null)
                {
                    ui.InitializeOptions();
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("In OnClosed"));

            base.OnClosed(e);
        }

        protected override void OnDeactivate(CancelEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("In OnDeactivate"));

            base.OnDeactivate(e);
        }

        protected override void OnApply(PageApplyEventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("In OnApply"));

            if (host != null)
            {
                CheckinOptionsControl ui = host.Child as CheckinOptionsControl;
                if (ui != null)
                {
                    // When UpdateSource reports failure, CancelNoNavigate keeps the page open and
                    // the method returns. base.OnApply is not called and the policy is not pushed.
                    bool success = ui.UpdateSource();
                    if (!success)
                    {
                        e.ApplyBehavior = ApplyKind.CancelNoNavigate;
                        return;
                    }
                }
            }

            // Saving happens before the background operation, so the stored settings are already
            // updated if that operation fails.
            base.OnApply(e);

            try {
                FilesystemClient fsClient = FilesystemClient.DefaultInstance;

                VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, ScmUIResources.SET_CHECKIN_OPTIONS);
                OperationRunner<Object, Object> opr = new OperationRunner<object, object>(viewer);
                opr.Run((Object nullObj, IProgressMonitor monitor) =>
                {

                    // The work total is 10. One unit is reported first, eight go to the
                    // sub-monitor for the client call, and monitor.Done in the finally block
                    // closes out the rest, even when the call throws.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.SETTING_CHECKIN_OPTIONS, 10);
                    try
                    {
                        monitor.Worked(1);
                        fsClient.SetCheckinPolicyOnAllCfas(autoCheckin, new SubProgressMonitor(monitor, 8));

                        return null;
                    }
                    finally
                    {
                        monitor.Done();
                    }

                }, null, null);
            } catch (Exception exc) {
                // An exception caught here is only traced as a warning. The settings saved above
                // stay in place.
                RTCTrace.Msg(TraceLevel.Warning, exc.ToString());
            }
        }
    }
}
