/*
 * Sets up a Visual Studio package that acts as a source control provider and is the hub for the
 * source-control tool windows, menus and commands. When the IDE creates the package, the
 * constructor publishes it through Instance. Initialize then adds its services and registers the
 * provider with the IDE. Unless the IDE runs from the command line, Initialize also wires the
 * command handlers, context menu contributions, listeners and Properties-window extenders. Most
 * view getters go through ShowToolWindow, which creates the single instance of a tool window on
 * first use and shows it. The project helpers walk the open solution through IVsSolution,
 * IVsHierarchy and IVsSccProject2, and Dispose undoes the extender registrations and disposes the
 * provider service that Initialize created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.changesummary.ui;
using com.ibm.team.filesystem.changesummary.ui.menu;
using com.ibm.team.filesystem.changesummary.view;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.filters;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.sandboxexplorer;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.common.wrapper;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.extender;
using com.ibm.team.scm.ui.feeds;
using com.ibm.team.scm.ui.feeds.filters;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.filebrowser.view;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.historyview;
using com.ibm.team.scm.ui.historyview.handlers;
using com.ibm.team.scm.ui.historyview.menucontributions;
using com.ibm.team.scm.ui.historyview.options;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.menucontributions;
using com.ibm.team.scm.ui.notifications;
using com.ibm.team.scm.ui.options;
using com.ibm.team.scm.ui.preferences.pages;
using com.ibm.team.scm.ui.teamartifact;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using CADWORD = Microsoft.VisualStudio.OLE.Interop.CADWORD;
using CALPOLESTR = Microsoft.VisualStudio.OLE.Interop.CALPOLESTR;
using FileMenu = com.ibm.team.scm.ui.filemenu.menucontributions;
using FileSystemMenu = com.ibm.team.filesystem.ui.menucontributions;
using RepositoryBrowserMenu = com.ibm.team.scm.ui.repositorybrowsermenu.menucontributions;
using FileBrowserMenu = com.ibm.team.scm.ui.filebrowser.menucontributions;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// The source control package, the start of the whole source-control side: the IDE loads it as
    /// the package of the source control provider (<c>guidSccProviderPkg</c>). It registers the
    /// provider's service, the tool windows of the pending changes, history, change set explorer,
    /// change summary, sandbox explorer, repository file browser and search results, the options
    /// pages, the menu contributions and handlers of the source-control parts, and the commands of
    /// its command sets; and it hands its views to the parts through the provider interfaces.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource(1000, 1)]
    [@ProvideSourceControlProvider("Jazz Source Control Provider", "#100")]
    [ProvideService(typeof(SccProviderService), ServiceName = "Jazz Source Control Provider Service")]
    [ProvideService(typeof(SSccInteractionService))]
    [ProvideService(typeof(SRepositoryFileBrowserToolWindowProvider))]
    [ProvideService(typeof(SSandboxToolWindowProvider))]
    [ProvideAutoLoad("A2A26E11-F0AF-4f12-A447-DCDBB6430F9B")]
    [ProvideToolWindow(typeof(PendingChangesToolWindow))]
    [ProvideToolWindow(typeof(HistoryViewToolWindow))]
    [ProvideToolWindow(typeof(ChangeSetExplorerToolWindow))]
    [ProvideToolWindow(typeof(ChangeSummaryViewToolWindow))]
    [ProvideToolWindow(typeof(SandboxExplorerToolWindow))]
    [ProvideToolWindow(typeof(RepositoryFileBrowserToolWindow))]
    [ProvideToolWindow(typeof(SearchViewToolWindow))]
    [ProvideOptionPageInCategory(typeof(SccProviderOptions), "Source Control", "Jazz Source Control", 106)]
    [ProvideOptionPageInCategory(typeof(ExternalCompareOptionsPage), "Source Control", "External Compare", 107)]
    [ProvideOptionPageInCategory(typeof(CheckinOptionsPage), "Source Control", "Check-in", 108)]
    [ProvideOptionPageInCategory(typeof(SandboxOptionsPage), "Source Control", "Sandbox", 109)]
    [ProvideOptionPageInCategory(typeof(SourceControlOptionPage), "Source Control", "Jazz Source Control Views", 110)]
    [ProvideOptionPageInCategory(typeof(HistoryOptionsPage), "Source Control", "History", 111)]
    [ProvideToolsOptionsPageVisibility("Source Control", "Jazz Source Control", "A2A26E11-F0AF-4f12-A447-DCDBB6430F9B")]
    [ProvideToolsOptionsPageVisibility("Source Control", "External Compare", "A2A26E11-F0AF-4f12-A447-DCDBB6430F9B")]
    [ProvideToolsOptionsPageVisibility("Source Control", "Check-in", "A2A26E11-F0AF-4f12-A447-DCDBB6430F9B")]
    [ProvideToolsOptionsPageVisibility("Source Control", "Sandbox", "A2A26E11-F0AF-4f12-A447-DCDBB6430F9B")]
    [ProvideToolsOptionsPageVisibility("Source Control", "Jazz Source Control Views", "A2A26E11-F0AF-4f12-A447-DCDBB6430F9B")]
    [ProvideToolsOptionsPageVisibility("Source Control", "History", "A2A26E11-F0AF-4f12-A447-DCDBB6430F9B")]
    [Guid("AC8810C5-F6E7-4145-83AA-FDFFF6F5506D")]
    public sealed class JazzSccProvider : Package, IHistoryViewPackage, IScmFunctions, IRepositoryFileBrowserToolWindowProvider,
        IRepositoryFileBrowserView, ISandboxToolWindowProvider, IChangeSetExplorerViewProvider, IChangeSummaryViewProvider,
        IJazzScmSearchProvider, SRepositoryFileBrowserToolWindowProvider, SSandboxToolWindowProvider
    {
        /// <summary>
        /// The Guid of the projects that are solution folders.
        /// </summary>
        private static readonly Guid guidSolutionFolderProject = new Guid("2150E333-8FDC-42A3-9474-1A3956D46DE8");

        // The provider service made in Initialize and null before it. AddProjectsToSourceControl
        // and the GetControlledProjects methods use it without a null check, so they rely on
        // Initialize having run. IsJazzScmActive treats null as inactive.
        private SccProviderService sccService;
        // Set only when RegisterResourceExtenders finds the ObjectExtenders service, and kept in
        // this field for the package's lifetime. It stays null in command-line mode, since
        // Initialize returns before the extenders are registered.
        private ResourceExtenderProvider resourceExtenderProvider;
        // Holds one cookie per CATID registration, in registration order. Dispose hands each
        // cookie back and then empties the list, so a second Dispose unregisters nothing.
        private readonly List<int> extenderCookies = new List<int>();

        /// <summary>
        /// The package once the IDE has created it.
        /// </summary>
        public static JazzSccProvider Instance { get; private set; }

        // The IDE creates the package through this constructor, before it calls Initialize.
        public JazzSccProvider()
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", ToString()));
            // Instance is set here, before Initialize. Code that reads it between construction and
            // the end of Initialize sees a package whose services and commands are not yet in
            // place.
            Instance = this;
        }

        /// <summary>
        /// A service of the IDE, for the classes of this package that are not sited.
        /// </summary>
        internal object GetVsService(Type serviceType)
        {
            // GetService is protected on Package, so this wrapper lets classes in this assembly
            // (and Tests, which see internals) reach IDE services; it yields null when the service
            // is not offered.
            return GetService(serviceType);
        }

        protected override void Initialize()
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", ToString()));
            // The base package is initialized before any service is added through it.
            base.Initialize();

            // The provider's service and the services of the views, offered under the types that
            // their callers ask for.
            sccService = new SccProviderService(this);
            // The last argument, true, promotes each service to the IDE's global container, so
            // other packages can get it too. The package itself is offered under four of these
            // types: one object behind several interfaces.
            IServiceContainer container = this;
            container.AddService(typeof(SccProviderService), sccService, true);
            container.AddService(typeof(SSccInteractionService), new SccInteractionService(this), true);
            container.AddService(typeof(SRepositoryFileBrowserToolWindowProvider), this, true);
            container.AddService(typeof(SSandboxToolWindowProvider), this, true);
            container.AddService(typeof(IChangeSetExplorerViewProvider), this, true);
            container.AddService(typeof(IChangeSummaryViewProvider), this, true);

            // Register the provider with the IDE's source control manager.
            IVsRegisterScciProvider registerScciProvider = GetService(typeof(IVsRegisterScciProvider)) as IVsRegisterScciProvider;
            // Without IVsRegisterScciProvider the provider is simply not registered, and the rest
            // of Initialize still runs.
            if (registerScciProvider != null)
            {
                registerScciProvider.RegisterSourceControlProvider(GuidList.guidSccProvider);
            }

            // A command-line build stops here. The services and the provider registration above
            // remain, but no file open utility, commands, menus, listeners or extenders are set
            // up, so extenderCookies stays empty for Dispose.
            if (InCommandLineMode())
            {
                return;
            }

            // Gives the shared client environment a file open utility built on this package,
            // replacing the one it held before.
            ScmClientUIEnvironment.CurrentFileOpenUtility = new VisualStudioFileOpenUtility(this);
            RegisterCommands();
            RegisterMenuContributions();

            // Team artifacts (my workspaces, streams, components, sandboxes), deliver alerts, SCM
            // links, the sandbox external-changes preference, the team advisor's actions, the
            // pending changes filter and the change set explorer's listeners.
            new ScmTeamArtifactsContributions();
            NotificationContributions.Contribute();
            DeliverNewsListener.InitDeliverNewsListener();
            ScmFilterProvider.CreateInstance();
            OpenUrlListenerRegistry.DefaultInstance.Register(new ScmUrlOpenHandler());
            OpenUrlListenerRegistry.DefaultInstance.Register(new ChangeSetDisplay(this));
            // Like the other objects made with new in this block, this instance is not kept by the
            // package; only its construction runs here.
            new SandboxExternalChangesListenerHandle();
            AdviseActionsEventHandler.StartListening();
            new ExcludeNonSolutionItemsFilter();

            // Runs last, after sccService exists, because the extender provider is built on that
            // service.
            RegisterResourceExtenders();
        }

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup happens only when disposing is true; base.Dispose runs in both
            // cases.
            if (disposing)
            {
                ObjectExtenders extenders = GetService(typeof(ObjectExtenders)) as ObjectExtenders;
                // If ObjectExtenders can no longer be obtained, no cookie is handed back, but the
                // list is still cleared below.
                if (extenders != null)
                {
                    // Extenders are unregistered before sccService is disposed, since the
                    // registered extender provider was built on that service.
                    foreach (int cookie in extenderCookies)
                    {
                        extenders.UnregisterExtenderProvider(cookie);
                    }
                }
                extenderCookies.Clear();
                if (sccService != null)
                {
                    sccService.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Properties-window entries of versioned files: one extender provider for every kind of
        /// file, folder, project and solution that it extends.
        /// </summary>
        private void RegisterResourceExtenders()
        {
            // Without the ObjectExtenders service no extender is registered, and
            // resourceExtenderProvider stays null.
            ObjectExtenders extenders = GetService(typeof(ObjectExtenders)) as ObjectExtenders;
            if (extenders == null)
            {
                return;
            }
            resourceExtenderProvider = new ResourceExtenderProvider(sccService);
            // A single provider instance serves every CATID, and each registration returns its own
            // cookie for Dispose. For three CATIDs, three cookies are stored and Dispose makes
            // three unregistrations.
            foreach (string catid in ResourceExtenderProvider.providedCATIDs)
            {
                extenderCookies.Add(extenders.RegisterExtenderProvider(catid, ResourceExtenderProvider.ExtenderName, resourceExtenderProvider, ResourceExtenderProvider.ExtenderName));
            }
        }

        /// <summary>
        /// The context menu contributions of the source-control parts, each for the kind of element
        /// that it acts on.
        /// </summary>
        private void RegisterMenuContributions()
        {
            // Contributions are keyed by the wrapper type of the element they act on. One type may
            // carry many contributions, and one contribution may be keyed to several types.
            MenuContributionRegistry registry = MenuContributionRegistry.INSTANCE;

            // Files and folders: ignore, annotate, open the local or remote copy, load as.
            registry.AddContextMenuContribution(typeof(ResourceWrapper), new IgnoreMenuContribution());
            registry.AddContextMenuContribution(typeof(ResourceWrapper), new UnIgnoreMenuContribution());
            registry.AddContextMenuContribution(typeof(FileItemWrapper), new AddToIgnoreMenuContribution());
            // One annotate instance is shared by file items and sandbox items, as are the
            // open-local and open-remote instances below. The load, replace-in-flow-target and
            // similar contributions get a separate instance per type.
            AnnotateMenuContribution annotate = new AnnotateMenuContribution(this);
            registry.AddContextMenuContribution(typeof(FileItemWrapper), annotate);
            registry.AddContextMenuContribution(typeof(SandboxItemWrapper), annotate);
            RepositoryBrowserMenu.FileItemOpenLocalMenuContribution openLocal = new RepositoryBrowserMenu.FileItemOpenLocalMenuContribution(this);
            registry.AddContextMenuContribution(typeof(FileItemWrapper), openLocal);
            registry.AddContextMenuContribution(typeof(SandboxItemWrapper), openLocal);
            FileMenu.FileItemOpenRemoteMenuContribution openRemote = new FileMenu.FileItemOpenRemoteMenuContribution(this);
            registry.AddContextMenuContribution(typeof(FileItemWrapper), openRemote);
            registry.AddContextMenuContribution(typeof(SandboxItemWrapper), openRemote);
            // Keyed to Wrapper itself rather than to one of the more specific wrapper types used
            // elsewhere in this method.
            registry.AddContextMenuContribution(typeof(Wrapper), new RepositoryBrowserMenu.LoadAsMenuContribution(this));
            registry.AddContextMenuContribution(typeof(SandboxItemWrapper), new SandboxItemHistoryMenuContribution(this));
            registry.AddContextMenuContribution(typeof(SandboxItemWrapper), new com.ibm.team.filesystem.ui.sandboxexplorer.contextmenus.SandboxExplorerContextMenu());
            registry.AddContextMenuContribution(typeof(com.ibm.team.filesystem.common.SandboxWorkingCopy), new com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact.SandboxContextMenu());

            // Workspaces and components: show their repository files, load, unload, replace.
            registry.AddContextMenuContribution(typeof(WorkspaceWrapper), new com.ibm.team.scm.ui.teamartifact.workspace.WorkspaceContextMenu());
            registry.AddContextMenuContribution(typeof(WorkspaceWrapper), new FileBrowserMenu.WorkspaceShowFilesMenuContribution(this));
            registry.AddContextMenuContribution(typeof(ComponentWrapper), new FileBrowserMenu.ComponentShowFilesMenuContribution(this));
            registry.AddContextMenuContribution(typeof(WorkspaceWrapper), new FileSystemMenu.LoadMenuContribution());
            registry.AddContextMenuContribution(typeof(ComponentWrapper), new FileSystemMenu.LoadMenuContribution());
            registry.AddContextMenuContribution(typeof(WorkspaceWrapper), new FileSystemMenu.UnloadWorkspaceMenuContribution(this));
            registry.AddContextMenuContribution(typeof(ComponentWrapper), new FileSystemMenu.UnloadComponentsMenuContribution(this));
            registry.AddContextMenuContribution(typeof(ComponentWrapper), new FileSystemMenu.ComponentReplaceWithMenuContribution());
            registry.AddContextMenuContribution(typeof(WorkspaceWrapper), new FileSystemMenu.ReplaceInFlowTargetMenuContribution());
            registry.AddContextMenuContribution(typeof(ComponentWrapper), new FileSystemMenu.ReplaceInFlowTargetMenuContribution());
            registry.AddContextMenuContribution(typeof(WorkspaceWrapper), new TrackInPendingChangeMenuContribution());
            registry.AddContextMenuContribution(typeof(WorkspaceWrapper), new FileSystemMenu.NewSnapshotsMenuContribution(this));
            registry.AddContextMenuContribution(typeof(WorkspaceWrapper), new FileSystemMenu.ShowSnapshotsMenuContribution(this));

            // Snapshots, change sets, locks, contributors and team areas.
            registry.AddContextMenuContribution(typeof(SnapshotWrapper), new FileSystemMenu.CreateRepositoryObjectsFromSnapshotMenuContribution());
            registry.AddContextMenuContribution(typeof(SnapshotWrapper), new FileSystemMenu.DeleteSnapshotsMenuContribution(this));
            registry.AddContextMenuContribution(typeof(SnapshotWrapper), new FileSystemMenu.PromoteSnapshotsMenuContribution(this));
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new LocateChangeSetMenuContribution(this));
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new FileSystemMenu.ReverseChangeSetMenuContribution());
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new FileSystemMenu.CopyUrlTextChangeSetMenuContribution());
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new FileSystemMenu.ContentAcceptMenuContribution());
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new FileSystemMenu.EditChangeSetCommentMenuContribution());
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new FileSystemMenu.OslcChangeSetMenuContribution());
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new FileSystemMenu.DiscardChangeSetMenuContribution());
            registry.AddContextMenuContribution(typeof(FileItemWrapper), new FileSystemMenu.LockResourcesMenuContribution());
            registry.AddContextMenuContribution(typeof(FileItemWrapper), new FileSystemMenu.UnlockResourcesMenuContribution());
            registry.AddContextMenuContribution(typeof(LockWrapper), new FileSystemMenu.UnlockLocksMenuContribution());
            registry.AddContextMenuContribution(typeof(ContributorWrapper), new FileSystemMenu.SearchInContributorContextMenuContribution(this));
            registry.AddContextMenuContribution(typeof(TeamAreaWrapper), new FileSystemMenu.SearchTeamAreaStreamsMenuContribution(this));

            // The history of components and symbolic links; change sets opened (with their related
            // ones) in the change set explorer, and their change summary.
            registry.AddContextMenuContribution(typeof(ComponentWrapper), new ComponentHistoryMenuContribution(this));
            registry.AddContextMenuContribution(typeof(ResourceWrapper), new SymlinkHistoryMenuContribution(this));
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new ChangeSetMenuContribution(this));
            registry.AddContextMenuContribution(typeof(ChangeSetWrapper), new ChangeSummaryMenuContribution(this));

            // 038 (SCM with work items) references this part, so it is loaded by name from beside
            // it; the registry then makes its ScmWorkItemMenuContribution, which also starts
            // UpdateWorkItemChangeSet.
            string scmWorkItem = Path.Combine(Path.GetDirectoryName(typeof(JazzSccProvider).Assembly.Location), "com.ibm.team.scm.workitem.dll");
            // If the assembly is not beside this one, nothing is loaded and LoadContributions
            // still runs, without that part's contributions.
            if (File.Exists(scmWorkItem))
            {
                System.Reflection.Assembly.LoadFrom(scmWorkItem);
            }
            registry.LoadContributions();
        }

        /// <summary>
        /// The commands of the package's command sets: the tool windows, the searches, and the
        /// history and annotation of the file selected in Solution Explorer.
        /// </summary>
        private void RegisterCommands()
        {
            // The command service is read as OleMenuCommandService; if the IDE gives none or
            // another type, no command of this package is registered.
            OleMenuCommandService commands = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (commands == null)
            {
                return;
            }
            // The view commands use plain MenuCommand with no status query, so they keep
            // MenuCommand's default enabled and visible state. Their delegates throw away the view
            // or window returned.
            AddCommand(commands, GuidList.guidFilesystemClientCmdSet, (int)CommandId.cmdidFilesystemClientPCToolWin, delegate { ShowToolWindow(typeof(PendingChangesToolWindow)); });
            AddCommand(commands, GuidList.guidScmUIHistoryViewCmdSet, (int)CommandId.cmdidHistoryView, delegate { GetHistoryView(); });
            AddCommand(commands, GuidList.guidChangeSetExplorerCmdSet, (int)CommandId.cmdidChangesExplorerCommand, delegate { GetChangeSetExplorerView(); });
            AddCommand(commands, GuidList.guidRepositoryFileBrowserCmdSet, CommandId.icmdFileBrowser, delegate { GetToolWindow_FileBrowser(); });
            AddCommand(commands, GuidList.guidSccProviderCmdSet, (int)CommandId.cmdidSandboxToolWindow, delegate { ShowSandboxExplorerToolWindow(); });
            AddCommand(commands, GuidList.guidSccProviderCmdSet, (int)CommandId.cmdidJazzSearch, delegate { GetSearchView(); });

            // The search handlers use OleMenuCommand so that each handler's CmdCanExecute sets the
            // command's status every time the menu is shown.
            AddHandler(commands, GuidList.guidSccProviderCmdSet, CommandId.icmdSearchChangeSets, new SearchChangesetsHandler(this));
            AddHandler(commands, GuidList.guidSccProviderCmdSet, CommandId.icmdSearchComponents, new SearchComponentHandler(this));
            AddHandler(commands, GuidList.guidSccProviderCmdSet, CommandId.icmdSearchWorksapceStream, new SearchWorkspaceStreamHandler(this));
            AddHandler(commands, GuidList.guidSccProviderCmdSet, CommandId.icmdSearchSnapshots, new SearchSnapshotsHandler(this));
            AddHandler(commands, GuidList.guidSccProviderCmdSet, CommandId.icmdSearchLocks, new SearchLocksHandler(this));

            // Wired by hand in the same way as AddHandler, with the package passed as both
            // constructor arguments.
            SEFileHistoryHandler history = new SEFileHistoryHandler(this, this);
            OleMenuCommand showHistory = new OleMenuCommand(history.CmdExecute, new CommandID(GuidList.guidSccProviderCmdSet, CommandId.icmdShowHistory));
            showHistory.BeforeQueryStatus += history.CmdCanExecute;
            commands.AddCommand(showHistory);
        }

        // Wraps the delegate in a MenuCommand with no status callback.
        private static void AddCommand(OleMenuCommandService commands, Guid commandSet, int id, EventHandler handler)
        {
            commands.AddCommand(new MenuCommand(handler, new CommandID(commandSet, id)));
        }

        // Puts one search handler's execute and status callbacks into a single OleMenuCommand and
        // adds it.
        private static void AddHandler(OleMenuCommandService commands, Guid commandSet, int id, com.ibm.team.foundation.search.handlers.AbstractSearchHandler handler)
        {
            OleMenuCommand command = new OleMenuCommand(handler.CmdExecute, new CommandID(commandSet, id));
            command.BeforeQueryStatus += handler.CmdCanExecute;
            commands.AddCommand(command);
        }

        /// <summary>
        /// The tool window of the type, created when it is not yet, and shown.
        /// </summary>
        private ToolWindowPane ShowToolWindow(Type toolWindowType)
        {
            // Instance id 0 with create set to true: the single instance is made on the first call
            // and reused afterwards.
            ToolWindowPane window = FindToolWindow(toolWindowType, 0, true);
            if (window == null || window.Frame == null)
            {
                // A window that cannot be made or has no frame raises a COMException naming the
                // type, for example "Cannot create the tool window SearchViewToolWindow".
                throw new COMException(String.Format(CultureInfo.CurrentCulture, "Cannot create the tool window {0}", toolWindowType.Name));
            }
            // A failing Show HRESULT becomes an exception, so every getter built on this method
            // either returns a shown window or throws.
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
            // The window's content is made when its Window is first asked for.
            System.Windows.Forms.IWin32Window content = window.Window;
            return window;
        }

        /// <summary>
        /// Checks if Visual Studio is in command line mode (building from the command line).
        /// </summary>
        public bool InCommandLineMode()
        {
            // False when the shell service is missing, GetProperty fails, or the value is not a
            // bool; only a boxed true counts as command-line mode.
            IVsShell shell = GetService(typeof(SVsShell)) as IVsShell;
            object commandLineMode;
            return shell != null && shell.GetProperty((int)__VSSPROPID.VSSPROPID_IsInCommandLineMode, out commandLineMode) == VSConstants.S_OK
                && commandLineMode is bool && (bool)commandLineMode;
        }

        #region The views

        // Shows the history tool window, creating it if needed, and prepares its element host
        // before returning the view.
        public HistoryView GetHistoryView()
        {
            HistoryViewToolWindow window = (HistoryViewToolWindow)ShowToolWindow(typeof(HistoryViewToolWindow));
            window.GetElementHost();
            return window.GetHistoryView();
        }

        public bool IsThereAnActiveSolution()
        {
            // A missing solution service or a failing property call counts as no open solution.
            IVsSolution solution = GetService(typeof(SVsSolution)) as IVsSolution;
            object open;
            return solution != null && ErrorHandler.Succeeded(solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out open)) && (bool)open;
        }

        /// <summary>
        /// The view of the pending changes tool window when the window has been made; null
        /// before, as its callers that only follow the view expect.
        /// </summary>
        public PendingChangesControl GetPendingChangesView()
        {
            // Create is false, so unlike the other getters this neither makes nor shows the
            // window.
            PendingChangesToolWindow window = FindToolWindow(typeof(PendingChangesToolWindow), 0, false) as PendingChangesToolWindow;
            return window != null ? window.PendingChangesView : null;
        }

        public ChangeSetExplorerView GetChangeSetExplorerView()
        {
            // Reading the view shows the change set explorer window as a side effect.
            return ((ChangeSetExplorerToolWindow)ShowToolWindow(typeof(ChangeSetExplorerToolWindow))).UserControl;
        }

        public ChangeSummaryViewToolWindow GetChangeSummaryToolWindow()
        {
            return (ChangeSummaryViewToolWindow)ShowToolWindow(typeof(ChangeSummaryViewToolWindow));
        }

        public ChangeSummaryView GetChangeSummaryView()
        {
            // Goes through GetChangeSummaryToolWindow, so reading the view also shows the window.
            return GetChangeSummaryToolWindow().UserControl;
        }

        public RepositoryFileBrowserToolWindow GetToolWindow_FileBrowser()
        {
            return (RepositoryFileBrowserToolWindow)ShowToolWindow(typeof(RepositoryFileBrowserToolWindow));
        }

        public RepositoryBrowserView GetFileBrowserView()
        {
            // Shows the file browser window as a side effect of returning its view.
            return GetToolWindow_FileBrowser().GetFileBrowserView();
        }

        public void ShowSandboxExplorerToolWindow()
        {
            // Same effect as GetSandboxExplorerToolWindow, but the pane is thrown away.
            ShowToolWindow(typeof(SandboxExplorerToolWindow));
        }

        public SandboxExplorerToolWindow GetSandboxExplorerToolWindow()
        {
            return (SandboxExplorerToolWindow)ShowToolWindow(typeof(SandboxExplorerToolWindow));
        }

        public SearchView GetSearchView()
        {
            return ((SearchViewToolWindow)ShowToolWindow(typeof(SearchViewToolWindow))).SearchView;
        }

        public bool IsJazzScmActive()
        {
            // False before Initialize has created the service; otherwise the service's Active flag
            // decides.
            return sccService != null && sccService.Active;
        }

        #endregion

        #region IScmFunctions

        public IList<IVsSccProject2> GetLoadedControllableProjects()
        {
            // Only loaded projects that also implement IVsSccProject2 are kept; other hierarchies
            // are dropped.
            List<IVsSccProject2> projects = new List<IVsSccProject2>();
            foreach (IVsHierarchy hierarchy in GetProjects(__VSENUMPROJFLAGS.EPF_LOADEDINSOLUTION))
            {
                IVsSccProject2 project = hierarchy as IVsSccProject2;
                if (project != null)
                {
                    projects.Add(project);
                }
            }
            return projects;
        }

        private IList<IVsHierarchy> GetProjects(__VSENUMPROJFLAGS flags)
        {
            List<IVsHierarchy> projects = new List<IVsHierarchy>();
            IVsSolution solution = GetService(typeof(SVsSolution)) as IVsSolution;
            IEnumHierarchies hierarchies;
            // Guid.Empty is passed as the project type; the flags used by the callers here do not
            // ask for matching by type.
            Guid any = Guid.Empty;
            // Any failure to get the solution or its enumerator returns the empty list rather than
            // throwing.
            if (solution == null || solution.GetProjectEnum((uint)flags, ref any, out hierarchies) != VSConstants.S_OK || hierarchies == null)
            {
                return projects;
            }
            // Projects are fetched one at a time into a one-slot array until Next stops returning
            // S_OK or fetches nothing. With three projects, the fourth call ends the loop.
            IVsHierarchy[] next = new IVsHierarchy[1];
            uint fetched;
            while (hierarchies.Next(1, next, out fetched) == VSConstants.S_OK && fetched == 1)
            {
                projects.Add(next[0]);
            }
            return projects;
        }

        public IList<string> GetNodeFiles(IVsHierarchy hier, uint itemid)
        {
            // A hierarchy that is not an IVsSccProject2 becomes null here and gets an empty list.
            return GetNodeFiles(hier as IVsSccProject2, itemid);
        }

        private static IList<string> GetNodeFiles(IVsSccProject2 project, uint itemid)
        {
            List<string> files = new List<string>();
            if (project == null)
            {
                return files;
            }
            // GetSccFiles fills counted arrays allocated with CoTaskMem; this method takes them
            // over and frees them.
            CALPOLESTR[] names = new CALPOLESTR[1];
            CADWORD[] flags = new CADWORD[1];
            // On failure nothing is read or freed and the list stays empty.
            if (project.GetSccFiles(itemid, names, flags) != VSConstants.S_OK)
            {
                return files;
            }
            // Each element of pElems is a pointer to a string, read at offset i times the pointer
            // size, copied into a managed string and then freed. With two names on a 64-bit
            // process, the pointers are read at offsets 0 and 8.
            for (int i = 0; i < names[0].cElems; i++)
            {
                IntPtr name = Marshal.ReadIntPtr(names[0].pElems, i * IntPtr.Size);
                files.Add(Marshal.PtrToStringAuto(name));
                Marshal.FreeCoTaskMem(name);
            }
            // The arrays themselves are freed only when they have elements; the flags are never
            // read, only released.
            if (names[0].cElems > 0)
            {
                Marshal.FreeCoTaskMem(names[0].pElems);
            }
            if (flags[0].cElems > 0)
            {
                Marshal.FreeCoTaskMem(flags[0].pElems);
            }
            return files;
        }

        public string GetSolutionFileName()
        {
            IVsSolution solution = GetService(typeof(SVsSolution)) as IVsSolution;
            string directory, file, options;
            // Null when there is no solution service, no open solution, or GetSolutionInfo fails;
            // otherwise the file value it reports.
            if (solution != null && IsThereAnActiveSolution() && solution.GetSolutionInfo(out directory, out file, out options) == VSConstants.S_OK)
            {
                return file;
            }
            return null;
        }

        public string GetSolutionDirectory()
        {
            string file = GetSolutionFileName();
            // Null passes through; otherwise the folder part of the solution file path.
            return file == null ? null : Path.GetDirectoryName(file);
        }

        public string GetProjectFileName(IVsSccProject2 pscp2Project, bool checkExists)
        {
            return GetProjectFileName(pscp2Project as IVsHierarchy, checkExists);
        }

        // The overloads without checkExists require the file to exist on disk.
        public string GetProjectFileName(IVsSccProject2 pscp2Project)
        {
            return GetProjectFileName(pscp2Project as IVsHierarchy, true);
        }

        public string GetProjectFileName(IVsHierarchy hierProject)
        {
            return GetProjectFileName(hierProject, true);
        }

        /// <summary>
        /// The project's file; for a project without one (or, when checkExists, whose file is not
        /// on disk), its unique name in the solution, its Guid, or "(none)".
        /// </summary>
        public string GetProjectFileName(IVsHierarchy hierProject, bool checkExists)
        {
            // First choice is the root item's document path, taken when it is non-empty and, if
            // checkExists is set, present on disk.
            IVsProject project = hierProject as IVsProject;
            string name;
            if (project != null && project.GetMkDocument(VSConstants.VSITEMID_ROOT, out name) == VSConstants.S_OK
                && !String.IsNullOrEmpty(name) && (!checkExists || File.Exists(name)))
            {
                return name;
            }
            IVsSolution solution = GetService(typeof(SVsSolution)) as IVsSolution;
            // Second choice is the solution's unique name for the project.
            if (solution != null && hierProject != null && solution.GetUniqueNameOfProject(hierProject, out name) == VSConstants.S_OK && !String.IsNullOrEmpty(name))
            {
                return name;
            }
            Guid projectGuid;
            // Third choice is the project Guid in braces form, such as
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}, in lower case.
            if (hierProject != null && hierProject.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out projectGuid) == VSConstants.S_OK)
            {
                return projectGuid.ToString("B");
            }
            // Last resort when nothing above succeeds, which includes a null hierarchy.
            return "(none)";
        }

        public IList<string> GetProjectFiles(IVsSccProject2 pscp2Project)
        {
            // Starts at the root, so the whole project is covered.
            return GetProjectFiles(pscp2Project, VSConstants.VSITEMID_ROOT);
        }

        /// <summary>
        /// The files of the node and of every node under it.
        /// </summary>
        public IList<string> GetProjectFiles(IVsSccProject2 project, uint startItemId)
        {
            List<string> files = new List<string>();
            IVsHierarchy hierarchy = project as IVsHierarchy;
            if (hierarchy == null)
            {
                return files;
            }
            // Walks depth-first with an explicit stack. A node's files are added when it is
            // popped, and its children are pushed in sibling order, so the last sibling is visited
            // first. For a root with children A and B, the order is root, then B and its subtree,
            // then A and its subtree.
            Stack<uint> items = new Stack<uint>();
            items.Push(startItemId);
            while (items.Count > 0)
            {
                uint item = items.Pop();
                files.AddRange(GetNodeFiles(project, item));
                object child;
                // A node whose first child cannot be read is treated as a leaf.
                if (hierarchy.GetProperty(item, (int)__VSHPROPID.VSHPROPID_FirstChild, out child) != VSConstants.S_OK)
                {
                    continue;
                }
                uint childId = ToItemId(child);
                // VSITEMID_NIL, or a value ToItemId cannot convert, ends the sibling chain. A
                // failed NextSibling read also stops it, keeping the children already pushed.
                while (childId != VSConstants.VSITEMID_NIL)
                {
                    items.Push(childId);
                    object sibling;
                    if (hierarchy.GetProperty(childId, (int)__VSHPROPID.VSHPROPID_NextSibling, out sibling) != VSConstants.S_OK)
                    {
                        break;
                    }
                    childId = ToItemId(sibling);
                }
            }
            return files;
        }

        // Hierarchy properties may arrive boxed as int or uint. An int is reinterpreted bit for
        // bit, so -1 becomes 0xFFFFFFFF, which is VSITEMID_NIL. Any other type also maps to
        // VSITEMID_NIL.
        private static uint ToItemId(object value)
        {
            if (value is int)
            {
                return unchecked((uint)(int)value);
            }
            if (value is uint)
            {
                return (uint)value;
            }
            return VSConstants.VSITEMID_NIL;
        }

        public bool IsSolutionFolderProject(IVsHierarchy pHier)
        {
            Guid type;
            // Compares the root's type Guid with guidSolutionFolderProject; a null hierarchy or a
            // failed read gives false.
            return pHier != null && pHier.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_TypeGuid, out type) == VSConstants.S_OK
                && type == guidSolutionFolderProject;
        }

        /// <summary>
        /// The solution folders of the solution, as the keys of the table.
        /// </summary>
        public Hashtable GetSolutionFoldersEnum()
        {
            // Enumerates every project in the solution, loaded or not, and stores true as each
            // value. Because the project is the key, a project enumerated twice still appears
            // once.
            Hashtable folders = new Hashtable();
            foreach (IVsHierarchy hierarchy in GetProjects(__VSENUMPROJFLAGS.EPF_ALLINSOLUTION))
            {
                if (IsSolutionFolderProject(hierarchy))
                {
                    folders[hierarchy] = true;
                }
            }
            return folders;
        }

        public ISccProviderOptions GetSccProviderOptions()
        {
            // GetDialogPage returns the package's own page object for the type, so settings are
            // read from the same instance the Options dialog edits.
            return (ISccProviderOptions)GetDialogPage(typeof(SccProviderOptions));
        }

        public ICheckinOptions GetCheckinOptions()
        {
            return (ICheckinOptions)GetDialogPage(typeof(CheckinOptionsPage));
        }

        public IExternalCompareOptions GetExternalCompareOptions()
        {
            return (IExternalCompareOptions)GetDialogPage(typeof(ExternalCompareOptionsPage));
        }

        /// <summary>
        /// Binds each project of the map (its keys) to this provider, so that the IDE shows it as
        /// controlled, and refreshes its glyphs.
        /// </summary>
        public void AddProjectsToSourceControl(Hashtable hierarchyMap)
        {
            // Keys that are not IVsSccProject2 are skipped, and the map's values are ignored.
            foreach (object key in hierarchyMap.Keys)
            {
                IVsSccProject2 project = key as IVsSccProject2;
                if (project == null)
                {
                    continue;
                }
                string projectFile = GetProjectFileName(project);
                // The project file goes in as the project name, and its folder as both the aux
                // path and the local path, with the provider name last. A failing HRESULT throws,
                // which ends the loop and skips RefreshGlyphs.
                ErrorHandler.ThrowOnFailure(project.SetSccLocation(projectFile, Path.GetDirectoryName(projectFile), Path.GetDirectoryName(projectFile), "Jazz Source Control Provider"));
                sccService.AddControlledProject(project);
            }
            // Glyphs are refreshed once for the whole batch, after every project has been added.
            sccService.RefreshGlyphs();
        }

        public IList<IVsHierarchy> GetControlledProjectsContainingFile(string resource)
        {
            List<IVsHierarchy> projects = new List<IVsHierarchy>();
            // Only the hierarchy of each returned selection is kept and item ids are dropped; each
            // selection yields one entry.
            foreach (VSITEMSELECTION item in sccService.GetControlledProjectsContainingFile(resource, 0))
            {
                projects.Add(item.pHier);
            }
            return projects;
        }

        public IList<VSITEMSELECTION> GetControlledProjectsInfoContainingFile(string resource)
        {
            // Same query as GetControlledProjectsContainingFile, but the item ids are kept
            // alongside the hierarchies.
            return sccService.GetControlledProjectsContainingFile(resource, 0);
        }

        #endregion
    }
}
