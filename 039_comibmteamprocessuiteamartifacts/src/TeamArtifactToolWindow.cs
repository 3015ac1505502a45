using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.teamartifacts.resources;

namespace com.ibm.team.process.ui.teamartifacts
{
    /// <summary>
    /// The tool window of the team artifacts view; the WPF view is hosted in an ElementHost made
    /// on first access.
    /// </summary>
    [Guid("8e37eb7c-b465-4c74-ab57-b1383da419d4")]
    public class TeamArtifactToolWindow : WpfToolWindowPane
    {
        private ElementHost host;

        public TeamArtifactToolWindow()
            : base(null)
        {
            Caption = TeamArtifactsResources.TOOL_WINDOW_TITLE;
        }

        public override IWin32Window Window
        {
            get
            {
                if (host == null)
                {
                    TeamArtifactTWUserControl control = new TeamArtifactTWUserControl();
                    control.ParentToolWindowPane = this;
                    host = new ElementHost { Child = control, Dock = DockStyle.Fill };
                }
                return host;
            }
        }
    }
}
