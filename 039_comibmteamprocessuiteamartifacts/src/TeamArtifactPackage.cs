using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using com.ibm.team.feeds;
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
    /// ITeamDashboardUIProvider.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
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
            ToolWindowPane window = FindToolWindow(typeof(TeamArtifactToolWindow), 0, true);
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
