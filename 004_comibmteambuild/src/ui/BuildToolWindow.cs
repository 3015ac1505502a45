/*
 * Hosts a WPF BuildResultsListView in a tool window pane through a Windows Forms ElementHost. Host
 * and view are built lazily on the first read of Window, and the view's CaptionSet event then
 * retitles the pane. UserControl stays null until Window has been read.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.ComponentModel.Design;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.build.ui
{
    /// <summary>
    /// The BuildToolWindow is the ToolWindow that is launched from VS.  It contains the BuildResultsListView.XAML
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("5b15e747-d4fa-45d4-a21a-60ceb6835278")]
    public class BuildToolWindow : WpfToolWindowPane
    {
        public BuildToolWindow()
            : base(null)
        {
            this.Caption = resources.BuildUIResources.ToolWindowTitle;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
        }

        public BuildResultsListView UserControl
        {
            get
            {
                return buildResultListView;
            }
        }
        private ElementHost host;
        private BuildResultsListView buildResultListView;

        private ElementHost GetElementHost()
        {
            // Subscribing only when the view is created keeps one caption handler, however often
            // Window is read.
            if (host == null)
            {
                host = new ElementHost();
                buildResultListView = new BuildResultsListView();
                buildResultListView.CaptionSet += new EventHandler<CaptionArgs>(buildResultViewControl_CaptionSet);
            }

            // Reassigned on every read; Fill makes the view cover the pane's whole client area.
            host.Child = buildResultListView;
            host.Dock = DockStyle.Fill;
            return host;
        }

        private void buildResultViewControl_CaptionSet(Object sender, CaptionArgs e)
        {
            this.Caption = e.Input;
        }


        #region IWin32Window Members

        public override IWin32Window Window
        {
            get { return GetElementHost(); }
        }

        #endregion
    }
}
