using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using com.ibm.team.feeds;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.process.ui.teamartifacts
{
    /// <summary>
    /// The package of the team artifacts view: it registers the view's tool window and the feeds
    /// tool windows that the view opens, and offers the view to the other parts as the
    /// STeamArtifactUIProvider service.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolWindow(typeof(TeamArtifactToolWindow))]
    [ProvideToolWindow(typeof(FeedsToolWindow), MultiInstances = true, Transient = true)]
    [ProvideService(typeof(STeamArtifactUIProvider))]
    [Guid("67391239-c11c-4cac-b2bd-7a8541645efa")]
    public sealed class TeamArtifactPackage : Package, ITeamArtifactUIProvider, IFeedsToolWindowProvider
    {
        private int feedsToolWindowCount;

        protected override void Initialize()
        {
            base.Initialize();
            ((IServiceContainer)this).AddService(typeof(STeamArtifactUIProvider), this, true);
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
