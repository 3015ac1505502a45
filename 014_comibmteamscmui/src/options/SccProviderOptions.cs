using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.client;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.options
{
    /// <summary>
    /// Options page that holds the maximum thread count and share-projects flag, and on apply
    /// pushes the thread count to every sandbox of the default filesystem client.
    /// </summary>
    [Guid("A208336B-54E0-4d10-9287-79A0C469C44A")]
    public class SccProviderOptions : DialogPage, ISccProviderOptions
    {
        /// <summary>
        /// Used as the thread count until a saved or UI value replaces it.
        /// </summary>
        int maximumThreads = 10;   // default number of threads

        ElementHost host;

        bool shareProjects;

        /// <summary>
        /// Visible serialization lets DialogPage persist this property with the other settings.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ShareProjects
        {
            get { return shareProjects; }
            set { shareProjects = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int MaximumThreads
        {
            get { return maximumThreads; }
            set { maximumThreads = value; }
        }

        /// <summary>
        /// Hidden and not browsable so the hosting window is never persisted or shown as a
        /// property.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected override IWin32Window Window
        {  
            get
            {
                // Each call builds a new host and control, so the field always points at the
                // latest one; OnActivate and OnApply read the control through it.
                host = new ElementHost();
                host.Child = new SccProviderOptionsControl() { SccProviderOptionsPage = this };
                return host;
            }
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, 
                         string.Format("In OnActivate"));

            //do base processing
            base.OnActivate(e);

            // update UI from saved settings
            if (host != null)
            { 
                // Reloads the control from the stored values each time the page is shown, so edits
                // that were not applied are dropped.
                SccProviderOptionsControl optionsControl = host.Child as SccProviderOptionsControl;
                if (optionsControl != null)
                {
                    optionsControl.InitializeOptions();
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, 
                         string.Format("In OnClosed"));

            base.OnClosed(e);
        }

        protected override void OnDeactivate(CancelEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, 
                         string.Format("In OnDeactivate"));
                         
            //do base processing
            base.OnDeactivate(e);
        }


        protected override void OnApply(PageApplyEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, 
                         string.Format("In OnApply"));

            // read options from the UI
            if (host != null)
            { 
                SccProviderOptionsControl optionsControl = host.Child as SccProviderOptionsControl;
                if (optionsControl != null)
                {
                    // If the control rejects its input, the apply is cancelled and the page stays
                    // open; the base apply and the sandbox update are both skipped.
                    if (false == optionsControl.UpdateSource())
                    {
						e.ApplyBehavior = ApplyKind.CancelNoNavigate;
						return;
                    }
                }
            }
            
            //do base processing
            base.OnApply(e);

            // Runs after base.OnApply, so the value sent to the sandboxes is the one just read
            // from the control.
            try
            {
                // get the FilesystemClient singleton
                FilesystemClient fsClient = FilesystemClient.DefaultInstance;

                // create a progress view to show the status bar progress
                VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, ScmUIResources.SET_OPTIONS);
                // create an OperationRunner to setup the progress bar infrastructure
                OperationRunner<object, object> runner = new OperationRunner<object, object>(viewer);

                // lambda expression applying the maximum thread setting to all sandboxes.
                runner.Run(
                    // accepts an argument and a progress monitor
                    (nullObj, monitor) =>
                    {
                        // begins work of size 10, title is "Setting Options"
                        monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.SETTING_OPTIONS, 10);
                        try
                        {
                            // The whole 10 units of the parent monitor go to this one call.
                            fsClient.SetMaximumThreadsOnAllSandboxes(maximumThreads, new SubProgressMonitor(monitor, 10));
                        }
                        finally
                        {
                            // Done runs even when the call throws, so the status bar progress
                            // always ends.
                            monitor.Done();
                        }
                        return null;
                    },
                    // the argument into the lambda expression.  In this case, there is no
                    // argument to pass.
                    null,
                    // no completion callback is needed after the FileSystemClient operation is completed.
                    null
                );
            }
			catch (Exception exp)
			{
				// A failure here is only traced; the settings are already applied and the page
				// still closes.
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, exp.ToString());
			}
        }
    }
}
