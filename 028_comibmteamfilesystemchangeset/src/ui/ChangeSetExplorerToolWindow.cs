using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.foundation.ui.wpf;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;


namespace com.ibm.team.filesystem.changeset.ui
{
    /// <summary>
    /// This class implements the tool window exposed by this package and hosts a user control.
    ///
    /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    /// usually implemented by the package implementer.
    ///
    /// This class derives from the ToolWindowPane class provided from the MPF in order to use its 
    /// implementation of the IVsWindowPane interface.
    /// </summary>
	[System.Runtime.InteropServices.Guid( "4d37d966-79f6-4c66-a9b8-5e7e6e959ce6" )]
    public class ChangeSetExplorerToolWindow : WpfToolWindowPane
    {
        /// <summary>
        /// The WPF view lives inside a Windows Forms host that is created lazily on first access to
        /// Window.
        /// </summary>
        private global::System.Windows.Forms.Integration.ElementHost host;
        private ChangeSetExplorerView changeSetExplorerControl;
        public static System.IServiceProvider Provider { get; private set; }


        public ChangeSetExplorerToolWindow()
            : base(null)
        {
            this.Caption = ChangeSetExplorerResources.ToolWindowTitle;

            // Toolbar icon resource 503, index 1, as registered for this package.
            this.BitmapResourceID = 503;
            this.BitmapIndex = 1;
        }


        public ChangeSetExplorerView UserControl
        {
            get {
                return changeSetExplorerControl;
            }
        }


        private ElementHost GetElementHost()
        {

                // Create the WinForms Host. 
                // A Windows Forms host is provided by the platform to host WPF.
                if (host == null)
                {

                    // Create the WPF UserControl.
                    //Instantiate the Main screen
                    host = new ElementHost();
                    // View and host are created together, once; later calls reuse both.
                    changeSetExplorerControl = new ChangeSetExplorerView();
                    // Lets the view change the tool window caption to match its current input.
                    changeSetExplorerControl.CaptionSet += new EventHandler<CaptionArgs>(changeSetExplorerControl_CaptionSet);


                }

                // Assign the WPF UserControl to the Host Child property.
                host.Child = changeSetExplorerControl; 

                // Dock the control to fill the host.
                host.Dock = System.Windows.Forms.DockStyle.Fill;
                
                
                return host;
        }

        void changeSetExplorerControl_CaptionSet(object sender, CaptionArgs e)
        {
            this.Caption = e.Input;
        }

        /// <summary>
        /// This method is called when the tool window is created (by VS).
        /// </summary>
        public override void OnToolWindowCreated()
        {
            base.OnToolWindowCreated();
            // Exposes the owning package as a static service provider once the window is created;
            // it stays null before that.
            Provider = base.Package as System.IServiceProvider;
       }

       
        

        /// <summary>
        /// This property returns the handle to the user control that should
        /// be hosted in the Tool Window.
        /// </summary>
        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                // The shell asks for the window handle here, which also triggers the lazy creation
                // of the host and view.
                return this.GetElementHost();
            }
        }

       
    }
}
