using System;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.menucontributions;
using com.ibm.team.build.teamartifact;
using com.ibm.team.build.ui;
using com.ibm.team.foundation.ui.registry;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.build
{
    /// <summary>
    /// The package of the build UI: it hosts the build results tool window (shown by the
    /// cmdidRTCBuilds command and by the "Show Build Results" actions) and registers the build
    /// definition menu contributions.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource(1000, 1)]
    [ProvideToolWindow(typeof(BuildToolWindow))]
    [ProvideAutoLoad(UIContextGuids80.NoSolution)]
    [ProvideAutoLoad(UIContextGuids80.SolutionExists)]
    [Guid(GuidList.guidBuildPackagePkgString)]
    public sealed class BuildUIPackage : Package
    {
        private static BuildUIPackage instance;

        protected override void Initialize()
        {
            base.Initialize();
            instance = this;
            OleMenuCommandService commands = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (commands != null)
            {
                commands.AddCommand(new MenuCommand(delegate { ShowBuildToolWindow(); }, new CommandID(GuidList.guidBuildPackageCmdSet, (int)PkgCmdIDList.cmdidRTCBuilds)));
            }
            MenuContributionRegistry.INSTANCE.AddContextMenuContribution(typeof(BuildDefinitionWrapper), new BuildDefinitionMenuContribution());
            // The builds of each project area in the team artifacts view, with their menus; the
            // package loads with the IDE (as the other team artifacts contributors) for that.
            new BuildTeamArtifactsContributions();
            LoadMenuContributionExtensions();
        }

        /// <summary>
        /// The parts that add to the build UI's elements (042: the work items of a build result;
        /// 010: the source-control actions on build definitions and results) reference this one, so
        /// they are named here and loaded from beside it; the registry then makes their
        /// MenuContributionExtensions. A part that is not installed is skipped.
        /// </summary>
        private static readonly string[] ExtensionAssemblies = { "com.ibm.team.workitem.build", "com.ibm.team.scm.build" };

        private static void LoadMenuContributionExtensions()
        {
            string folder = Path.GetDirectoryName(typeof(BuildUIPackage).Assembly.Location);
            foreach (string name in ExtensionAssemblies)
            {
                string file = Path.Combine(folder, name + ".dll");
                if (File.Exists(file))
                {
                    Assembly.LoadFrom(file);
                }
            }
            MenuContributionRegistry.INSTANCE.LoadContributions();
        }

        /// <summary>
        /// The package, loaded by the shell if it is not yet.
        /// </summary>
        internal static BuildUIPackage GetInstance()
        {
            if (instance == null)
            {
                IVsShell shell = GetGlobalService(typeof(SVsShell)) as IVsShell;
                Guid guid = GuidList.guidBuildPackagePkg;
                IVsPackage loaded;
                if (shell != null)
                {
                    shell.LoadPackage(ref guid, out loaded);
                }
            }
            return instance;
        }

        internal BuildToolWindow ShowBuildToolWindow()
        {
            BuildToolWindow window = (BuildToolWindow)FindToolWindow(typeof(BuildToolWindow), 0, true);
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
            if (window.UserControl == null)
            {
                IWin32Window host = window.Window;
            }
            return window;
        }
    }
}
