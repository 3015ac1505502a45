/*
 * Hosts a WorkItemExplorer as the WPF content of a Visual Studio tool window pane. The constructor
 * sets the caption and icon, builds the explorer and links it back to this pane. Callers then read
 * the explorer, its pin option, and whether the pane has been disposed.
 */
using com.ibm.team.workitem.ui.explorer;
using Microsoft.VisualStudio.Shell;
using WinFormsHost = System.Windows.Forms.Integration;
using WpfToolWindow = com.ibm.team.foundation.ui.wpf.WpfToolWindowPane;
using com.ibm.team.repository.client;
using com.ibm.team.workitem.ui.resources;
using System;
using System.Runtime.InteropServices;

namespace com.ibm.team.workitem.ui {

    /// <summary>
    /// This GUID identifies this pane class to the shell, using the constant from GuidList.
    /// </summary>
    [Guid(GuidList.guidToolWindowPersistanceString)]    
    public class WorkItemToolWindow : WpfToolWindow {

        private WorkItemExplorer control;
        private System.Windows.Forms.Integration.ElementHost host;

        public WorkItemToolWindow() : base(null) {
            this.Caption = WorkItemUIResources.ToolWindowTitle;
            BitmapResourceID = 300;
	        BitmapIndex = 1;
            control = new WorkItemExplorer(host);
            // The back-link lets the explorer's toolbar check that it sits in a WorkItemToolWindow
            // before it changes the pin option.
            control.ParentToolWindowPane = this;
            Content = control;
        }
        public WorkItemExplorer GetWorkItemExplorer()
        {
            if (control != null)
            {
                return control;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// False when no explorer exists; otherwise it mirrors the explorer's pin flag, which the
        /// toolbar's pin button sets.
        /// </summary>
        public bool IsPinnedInputOptionSet
        {
            get
            {
                if (control == null)
                {
                    return false;
                }
                return control.IsPinOptionSetTrue;
            }
        }
        public bool IsToolWindowDisposed
        {
            get;
            private set;
        }

        /// <summary>
        /// The flag is set after the base disposal, so callers that hold the pane can tell it has
        /// been disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            IsToolWindowDisposed = true;
        }
    }
}
