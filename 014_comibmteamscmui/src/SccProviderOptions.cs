/*
 * Backs a Visual Studio options page that keeps four settings as public properties and edits them
 * through a WPF control hosted in an ElementHost. The control receives the page through
 * SccProviderOptionsPage, reloads its fields from the page on activation and writes them back on
 * apply. Apply goes on only if that write-back succeeds. The page then lets DialogPage persist the
 * values and pushes the thread limit and auto check-in policy to FilesystemClient, through an
 * OperationRunner that reports on the status bar.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using System;
using System.Windows.Threading;

namespace com.ibm.team.scm.ui
{
    [Guid("A208336B-54E0-4d10-9287-79A0C469C44A")]
    public class SccProviderOptions : DialogPage, ISccProviderOptions
    {
        private ElementHost host; 

        private bool autoCheckin = false;
        /// <summary>
        /// Visible serialization makes DialogPage include this property when it saves and loads
        /// settings; the same attribute marks the other three settings.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AutoCheckin
        {
            get { return autoCheckin; }
            set { autoCheckin = value; }
        }

        private bool nonAtomicCommit = false;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool NonAtomicCommit
        {
            get { return nonAtomicCommit; }
            set { nonAtomicCommit = value; }
        }

        private int nonAtomicCommitThreashold = 200;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int NonAtomicCommitThreshold
        {
            get { return nonAtomicCommitThreashold; }
            set { nonAtomicCommitThreashold = value; }
        }

        /// <summary>
        /// Default 10. On apply it is sent to every sandbox through
        /// SetMaximumThreadsOnAllSandboxes.
        /// </summary>
        private int maximumThreads = 10;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int MaximumThreads
        {
            get { return maximumThreads; }
            set { maximumThreads = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override System.Windows.Forms.IWin32Window Window
        {
            // Each read builds a new ElementHost and control and overwrites the host field, so
            // OnActivate and OnApply act on the most recently created control. Browsable(false)
            // and Hidden keep this property out of the property grid and the saved settings.
            get
            {
                host = new ElementHost();
                SccProviderOptionsControl control = new SccProviderOptionsControl();
                control.SccProviderOptionsPage = this;
                host.Child = control;
                return host;
            }
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, string.Format("In OnActivate"));
            // The base call comes first, then the control reloads its fields. If Window has never
            // been read, host is null and there is nothing to refresh.
            base.OnActivate(e);
            if (host != null)
            {
                SccProviderOptionsControl control = host.Child as SccProviderOptionsControl;
                if (control != null)
                {
                    control.InitializeOptions();
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, string.Format("In OnClosed"));
            base.OnClosed(e);
        }

        protected override void OnDeactivate(CancelEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, string.Format("In OnDeactivate"));
            base.OnDeactivate(e);
        }

        protected override void OnApply(PageApplyEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, string.Format("In OnApply"));
            if (host != null)
            {
                SccProviderOptionsControl control = host.Child as SccProviderOptionsControl;
                if (control != null)
                {
                    bool isSourceUpdated = control.UpdateSource();
                    // If UpdateSource reports failure, CancelNoNavigate keeps the dialog on this
                    // page, and the early return skips base.OnApply, so nothing is saved or
                    // pushed.
                    if (isSourceUpdated == false)
                    {
                        e.ApplyBehavior = ApplyKind.CancelNoNavigate;
                        return;
                    }
                }
            }
            // Persists the page's properties before they are pushed to the client.
            base.OnApply(e);
            try
            {
                FilesystemClient fsClient = FilesystemClient.DefaultInstance;
                // The viewer is bound to the dispatcher of the thread running OnApply.
                VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(Dispatcher.CurrentDispatcher, ScmUIResources.SET_OPTIONS);
                OperationRunner<object, object> runner = new OperationRunner<object, object>(viewer);
                runner.Run(delegate(object nullObj, IProgressMonitor monitor)
                {
                    // 10 units in all: 5 go to the sub-monitor for the thread update, and 5 are
                    // reported after the check-in policy is set.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.SETTING_OPTIONS, 10);
                    try
                    {
                        fsClient.SetMaximumThreadsOnAllSandboxes(maximumThreads, new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 5));
                        fsClient.SetCheckinPolicyOnAllCfas(autoCheckin);
                        monitor.Worked(5);
                        return null;
                    }
                    finally
                    {
                        // Done runs even if either client call throws.
                        monitor.Done();
                    }
                }, null, null);
            }
            catch (Exception excp)
            {
                // Exceptions that reach this catch are only logged as warnings; the apply itself
                // is not cancelled.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, excp.ToString());
            }
        }
    }
}
