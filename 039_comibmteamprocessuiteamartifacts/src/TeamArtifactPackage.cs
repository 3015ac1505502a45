using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using com.ibm.team.feeds;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.process.ui.teamcentral;
using com.ibm.team.process.ui.teamcentral.view;
using com.ibm.team.workitem.ui.teamdashboard.handlers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.process.ui.teamartifacts
{
    /// <summary>
    /// The package of the team artifacts view: it registers the view's tool window and the feeds
    /// tool windows that the view opens, and offers the view to the other parts as the
    /// STeamArtifactUIProvider service. It also registers the team central tool window, whose view
    /// is the team dashboard, and hands that one view out as ITeamCentralPackage and
    /// ITeamDashboardUIProvider. Its commands (its command table, TeamArtifactPackage.vsct) open the
    /// team artifacts view, the team central view and the accept team invitation dialog.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource(1000, 1)]
    [ProvideToolWindow(typeof(TeamArtifactToolWindow))]
    [ProvideToolWindow(typeof(FeedsToolWindow), MultiInstances = true, Transient = true)]
    [ProvideService(typeof(STeamArtifactUIProvider))]
    [ProvideToolWindow(typeof(TeamCentralToolWindow))]
    [ProvideService(typeof(ITeamCentralPackage))]
    [ProvideService(typeof(ITeamDashboardUIProvider))]
    [Guid("67391239-c11c-4cac-b2bd-7a8541645efa")]
    public sealed class TeamArtifactPackage : Package, ITeamArtifactUIProvider, IFeedsToolWindowProvider, ITeamCentralPackage, ITeamDashboardUIProvider
    {
        private int feedsToolWindowCount;

        protected override void Initialize()
        {
            base.Initialize();
            ((IServiceContainer)this).AddService(typeof(STeamArtifactUIProvider), this, true);
            ((IServiceContainer)this).AddService(typeof(ITeamCentralPackage), this, true);
            ((IServiceContainer)this).AddService(typeof(ITeamDashboardUIProvider), this, true);
            OleMenuCommandService commands = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (commands != null)
            {
                commands.AddCommand(new MenuCommand(delegate { ShowTeamArtifactsToolWindow(); }, new CommandID(GuidList.guidTeamArtifactCmdSet, (int)PkgCmdIDList.cmdidTeamArtifactToolWindow)));
                commands.AddCommand(new MenuCommand(delegate { ShowToolWindow(typeof(TeamCentralToolWindow)); }, new CommandID(GuidList.guidTeamArtifactCmdSet, (int)PkgCmdIDList.cmdidTeamDashboardToolWindow)));
                commands.AddCommand(new MenuCommand(delegate { WPFUtil.ShowModalDialog(new AcceptTeamInviteDialog(null)); }, new CommandID(GuidList.guidTeamArtifactCmdSet, (int)PkgCmdIDList.icmdAcceptTeamInvite)));
            }
        }

        /// <summary>
        /// The view of the team central tool window, which is created (with its view) when it is
        /// not yet.
        /// </summary>
        public TeamCentralUserControl GetTeamCentralView()
        {
            TeamCentralToolWindow window = (TeamCentralToolWindow)FindToolWindow(typeof(TeamCentralToolWindow), 0, true);
            return window.GetTeamCentralView();
        }

        public TeamCentralUserControl GetTeamDashboardView()
        {
            return GetTeamCentralView();
        }

        public void ShowTeamArtifactsToolWindow()
        {
            ShowToolWindow(typeof(TeamArtifactToolWindow));
        }

        /// <summary>
        /// The tool window of the type, created when it is not yet, and shown (the team central
        /// view loads its sections when it is shown).
        /// </summary>
        private void ShowToolWindow(Type toolWindowType)
        {
            ToolWindowPane window = FindToolWindow(toolWindowType, 0, true);
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
        }

        /// <summary>
        /// Each feed opens in a tool window of its own.
        /// </summary>
        public FeedsToolWindow CreateFeedsToolWindow()
        {
            return (FeedsToolWindow)FindToolWindow(typeof(FeedsToolWindow), feedsToolWindowCount++, true);
        }
    }
}
