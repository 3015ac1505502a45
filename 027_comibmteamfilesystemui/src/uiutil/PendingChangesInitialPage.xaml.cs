/*
 * A WPF user control whose click handlers each open something in the Visual Studio shell: the
 * open-solution dialog, Solution Explorer, or the team artifacts tool window. The first two go
 * through ScmUtil, and the third looks up a global shell service.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.process.ui;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.scm.service.cli;

namespace com.ibm.team.filesystem.ui.uiutil
{
    public partial class PendingChangesInitialPage : UserControl
    {
        internal PendingChangesControl ParentControl { get; set; }

        public PendingChangesInitialPage() {
            InitializeComponent();
        }

        private void OnClick_OpenSolution(object sender, RoutedEventArgs e) {
            ScmUtil.OpenSolutionAndProjectDialog();
        }

        private void OnClick_OpenSolutionExplorer(object sender, RoutedEventArgs e)
        {
            ScmUtil.OpenSolutionExplorer();
        }

        private void OnClick_OpenTeamArtifact(object sender, RoutedEventArgs e)
        {
            // The 'as' cast gives null when the service is missing or doesn't implement
            // ITeamArtifactUIProvider, so the click then does nothing.
            ITeamArtifactUIProvider teamArtUIProvider = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(STeamArtifactUIProvider)) as ITeamArtifactUIProvider;
            if (teamArtUIProvider != null) {
                teamArtUIProvider.ShowTeamArtifactsToolWindow();
            }
        }
    }
}
