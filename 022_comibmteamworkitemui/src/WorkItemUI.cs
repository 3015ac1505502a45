using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using com.ibm.team.feeds;
using com.ibm.team.feeds.wrappers;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.contributionloader;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.events;
using com.ibm.team.process.ui.favorites;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator;
using com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.feeds;
using com.ibm.team.workitem.ui.feeds.listeners;
using com.ibm.team.workitem.ui.menucontributions;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.workitem.ui.notifications;
using com.ibm.team.workitem.ui.operationhandlers;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.teamartifact;
using com.ibm.team.workitem.ui.teamdashboard;
using com.ibm.team.workitem.ui.web.internalimpl;
using com.ibm.team.workitem.ui.wizards.newworkitem;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.workitem.ui.wrappers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.preference.data;
using com.ibm.team.foundation.preference.pages;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.vs.client;

namespace com.ibm.team.workitem.ui
{
	/// <summary>
	/// The auto-load entries make the shell load this package without waiting for a command; two of
	/// them appear twice with the same context GUID.
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideLoadKey("Standard", "1.0.0.0", "WorkItemUI", "IBM", 1)]
	[ProvideMenuResource(1000, 1)]
	[ProvideToolWindow(typeof(WorkItemToolWindow), MultiInstances=true, Transient=true, Style=VsDockStyle.Tabbed, Window="4a9b7e51-aa16-11d0-a8c5-00a0c921a4d2")]
	[InstalledProductRegistration(true, null, null, null)]
	[ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
	[ProvideAutoLoad("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}")]
	[ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
	[ProvideServiceAttribute(typeof(SWorkItemUIProvider))]
	[ProvideService(typeof(SUIHierarchyProvider))]
	[ProvideService(typeof(SToolWindowProvider))]
	[ProvideEditorFactory(typeof(RtcEditorFactory), 110)]
	[ProvideOptionPage(typeof(WebBrowserOptionPage), "Team Repository", "Web Browser", 0, 0, true)]
	[ProvideOptionPage(typeof(GeneralOptionPage), "Team Repository", "General", 0, 0, true)]
	[Guid("63043b71-700b-41eb-86cb-0a43de6aa566")]
	[ProvideAutoLoad("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}")]
	public sealed class WorkItemUI : Package, IFeedsListener, IOpenUrlListener
	{
		/// <summary>
		/// Set by the constructor, so it holds the most recently constructed package and stays null
		/// until then.
		/// </summary>
		public static WorkItemUI INSTANCE = null;

		// work item history
		WorkItemToolWindow workItemToolWindow;

		// team artifact contribution for work item navigator
		WorkItemTeamArtifactsContributions workItemTeamArtifactsContributions = null;

		// team artifact contribution for work item history
		WorkItemHistoryTeamArtifactsContributions workItemHistoryTeamArtifactsContributions = null;

        // current work toolbar contribution for work item
        OleMenuCommand menuActiveWorkItemCommand = null;

        // This is used to create multiple webUI istances.
        private int numWebUIToolWindowsCreated = 0;

		private readonly string[] categories = new string[] {
			"com.ibm.team.feeds.workItemChange", //$NON-NLS-1$
			"com.ibm.team.feeds.approvalChange", //$NON-NLS-1$
			"com.ibm.team.feeds.messagesAtMe" //$NON-NLS-1$
		};

		/// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require 
		/// any Visual Studio service because at this point the package object is created but 
		/// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
		public WorkItemUI()
		{
			// Installs the Visual Studio preferences store only when another kind, or none, is
			// current, so an existing store of this kind is kept.
			if (ClientEnvironment.CurrentApplicationPreferencesStore is VisualStudioApplicationPreferencesStore)
			{
			}
			else
			{
				ClientEnvironment.CurrentApplicationPreferencesStore = new VisualStudioApplicationPreferencesStore();
			}

			// The package is not sited yet here, so only tracing and static setup are done;
			// service lookups wait for Initialize.
			RTCTrace.Msg(TraceLevel.Info, String.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", ToString()));
			RTCTrace.Msg(TraceLevel.Info, String.Format(CultureInfo.CurrentCulture, "Running .NET FrameWork Version {0} ", Environment.Version));

            INSTANCE = this;
		}

		/// <summary>
		/// Creates an instance of a service. This allows you to automatically add services to the container of a container implements ServiceContainer.
		/// </summary>
		/// <param name="container">The service container</param>
		/// <param name="serviceType">The type of service to create</param>
		/// <returns>A reference to the created service, or null if the requested service doesn't exist</returns>
		private object CreateService(IServiceContainer container, Type serviceType)
		{
			// Only this package's own container gets the provider; any other container receives
			// null.
			if (container != this)
			{
				return null;
			}
			if (typeof(SWorkItemUIProvider) == serviceType)
			{
				return new WorkItemUIProvider(this);
			}
			return null;
		}

		#region Work Item UI Tool Window
		private void ShowWorkItemToolWindow(object sender, EventArgs e)
		{
            WorkItemToolWindow window = GetWorkItemToolWindow();
            ShowToolWindow(window);	// Show the window
		}

        public WorkItemToolWindow GetWorkItemToolWindow()
        {
            // Ensure none of our previously created webUI tool windows are not visible already and
            // are in a state where a new query will be able to be run.  In that case we would just reuse that window.

            // Note that a window pinned open or running a query cannot be reused.

            ToolWindowPane pane = null;

            int nIndex = 0;
            // Instances 0 to numWebUIToolWindowsCreated minus 1 are probed without creating them;
            // the first one that is not pinned and not disposed is reused.
            for (; nIndex < numWebUIToolWindowsCreated; nIndex++)
            {
                ToolWindowPane tmpPane = FindToolWindow(typeof(WorkItemToolWindow), nIndex, false);
                if (tmpPane != null && tmpPane.Frame != null && tmpPane is WorkItemToolWindow && ((WorkItemToolWindow)tmpPane).IsPinnedInputOptionSet == false && !((WorkItemToolWindow)tmpPane).IsToolWindowDisposed)
                {
                    pane = tmpPane;
                    break;
                }
            }

            if (pane == null)
            {
                // The post-increment means that with 2 windows made the new one gets instance id 2
                // and the counter becomes 3.
                pane = FindToolWindow(typeof(WorkItemToolWindow), numWebUIToolWindowsCreated++, true);
                // If we didn't find an existing usable pane, then create a new instance of the tool window.
            }

            // A pane of the wrong type or without a frame cannot be shown, so this is raised as a
            // COM error instead of returning null.
            if ((!(pane is WorkItemToolWindow)) || pane.Frame == null)
            {
                throw new COMException(WorkItemUIResources.CanNotCreateWindow);
            }

            return (WorkItemToolWindow)pane;
        }

		/// <summary>
		/// Shows the work item tool window.
        /// This gets and shows the already instantiated work item tool window.
        /// No data is loaded, no query is run, just shows an instance of the
        /// tool window to contain the query.
		/// </summary>
		public static bool ShowToolWindow(ToolWindowPane window)
		{
			// Returns false for a null window or frame, and also when Show fails; the failure is
			// traced, not thrown.
			bool show = false;

			if (window != null && window.Frame != null)
			{
				try
				{
					IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
					ErrorHandler.ThrowOnFailure(windowFrame.Show());
					show = true;
				}
				catch (Exception e)
				{
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, String.Format("{0} thrown", e.GetType().Name));
					RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, e.Message);
					RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, e.StackTrace);
				}
			}
			return show;
		}
		#endregion Work Item UI Tool Window


		/// <summary>
		/// Checks if Visual Studio is in command line mode from VSIP and build package mode
		/// </summary>
		/// <returns>true - if VS is in Command Line Mode, false otherwise</returns>
		public bool InCommandLineMode()
		{
            // When RTC_VS_ICMDLM is TRUE, in any letter case, the method reports false even if the
            // shell is in command line mode, so full initialization runs.
            string ideInCommandLineModeEnvironmentVariable = System.Environment.GetEnvironmentVariable("RTC_VS_ICMDLM");
            if (!System.String.IsNullOrEmpty(ideInCommandLineModeEnvironmentVariable) &&
                System.String.Equals(ideInCommandLineModeEnvironmentVariable, "TRUE", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

			IVsShell vsShell = (IVsShell)GetService(typeof(SVsShell));

			object commandLineMode;

			// A missing shell service or a failed property read counts as not command line mode.
			if (vsShell != null && vsShell.GetProperty((int)__VSSPROPID.VSSPROPID_IsInCommandLineMode, out commandLineMode) == VSConstants.S_OK)
			{
				if ((bool)commandLineMode)
				{
					return true;
				}
			}
			return false;
		}


		/////////////////////////////////////////////////////////////////////////////
		// Overridden Package Implementation

		#region Package Members

		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, 
		/// so this is the place where you can put all the initialization code that rely on services 
		/// provided by VisualStudio.
		/// </summary>
		protected override void Initialize()
		{
			RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, String.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", ToString()));

			// base.Initialize must run before GetService is used below.
			base.Initialize();

			// The IDE's language and the user's preferences (the web browser option page is
			// created now, so that its stored choice is what the web views read).
			if (!(ClientEnvironment.CurrentLanguageProvider is VisualStudioLanguageProvider))
			{
				ClientEnvironment.CurrentLanguageProvider = new VisualStudioLanguageProvider();
			}
			GetDialogPage(typeof(WebBrowserOptionPage));
			ClientEnvironment.CurrentPreferenceProvider = new VisualStudioPreferenceProvider();

			// The record editors (work items, queries) open through this editor factory, in this
			// UI hierarchy, for the work item tool window.
			RegisterEditorFactory(new RtcEditorFactory());
			((IServiceContainer)this).AddService(typeof(SUIHierarchyProvider), new RtcEditorHierarchy(), true);
			((IServiceContainer)this).AddService(typeof(SToolWindowProvider), new WorkItemToolWindowProvider(this), true);

			// VSIP and Build Package mode
			if (InCommandLineMode()) { return; }

            // Initialize the Team Artifact contributions before anything else
			workItemTeamArtifactsContributions = new WorkItemTeamArtifactsContributions();

			// Initialize the work item history team artifact contributions
			workItemHistoryTeamArtifactsContributions = new WorkItemHistoryTeamArtifactsContributions();

			// Created only for what its constructor does; the object is not kept.
			new WorkItemTeamDashboardContribution();

			new WorkItemEditorPreferenceManager();

			if (WorkItemClientUIEnvironment.CurrentWorkItemEditorHelper is VisualStudioWorkItemEditorHelper)
			{
			}
			else
			{
				WorkItemClientUIEnvironment.CurrentWorkItemEditorHelper = new VisualStudioWorkItemEditorHelper();
			}

			if (WorkItemClientUIEnvironment.CurrentWorkItemWebUIProvider is VisualStudioWorkItemWebUIProvider)
			{
			}
			else
			{
				WorkItemClientUIEnvironment.CurrentWorkItemWebUIProvider = VisualStudioWorkItemWebUIProvider.Instance;
			}
			
        // The service is added with promotion, and the callback builds a provider only when it is
        // first requested.
        ServiceCreatorCallback callback = new ServiceCreatorCallback(this.CreateService);
			((IServiceContainer) this).AddService(typeof(SWorkItemUIProvider), callback, true);

			// Touching DefaultInstance here creates the shared editor presentation early; the
			// local is not used again.
			object editorPresentation = LightweightWorkItemEditorPresentation.DefaultInstance;
			
            MenuContributionRegistry menuRegistry = MenuContributionRegistry.INSTANCE;
			menuRegistry.AddContextMenuContribution(typeof(FeedFolderObjectWrapper), new SubscribeToQueryFeedMenuContribution());
			menuRegistry.AddContextMenuContribution(typeof(WorkItemDisplayWrapper), new CommonWorkItemMenuContribution());

			// instantiate WorkItem Feed Providers
			WorkitemFilterProvider.CreateInstance();
			WorkitemFeedConfigurer.CreateInstance();
			FeedInlineCommentListener.CreateInstance();

			NotificationContributions.Contribute();

			RefreshWorkItemEditorListener.InitListener();

			MessagesAtMeNewsListener.InitPersonalNewsListener();

			// Once registered, news items and URLs may be routed to CanHandle/Handle and
			// CanOpen/Open on this package.
			FeedsListenerRegistry.DefaultInstance.Register(this);
			OpenUrlListenerRegistry.DefaultInstance.Register(this);

			//Adding event handlers for WebBrowser Events.
			WebBrowserEventMediator.DefaultInstance.AddClickListener(WorkItemHrefClickHandler.Handler,
		        new WorkItemHrefClickHandler.WorkItemKeyMatcher());

            // Register WorkItemQueryMenuContributions for work item query menu items
			menuRegistry.AddContextMenuContribution(typeof(WorkItemQueryWrapper), new WorkItemQueryMenuContributions());

			// A change set's menu offers to open the work items it is linked to.
			menuRegistry.AddContextMenuContribution(typeof(ChangeSetWrapper), new OpenWorkItemOnChangeSetContribution());

			// Register work item related Favorites resolvers
			FavoritesObjectResolverRegistry.DefaultInstance.Register("workitem", new WorkitemFavoritesObjectsResolver()); //$NON-NLS-1$

			// Register work item query related Favorites resolvers
			FavoritesObjectResolverRegistry.DefaultInstance.Register("workitemquery", new WorkitemQueryFavoritesObjectsResolver()); //$NON-NLS-1$


			// For external menu contirbutions 
			RegisterExternalMenuContributions();

			//On the WorkItems Menu, add a command which shows the WorkItems navigator as if it were a feed.
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
			// With no command service, none of the three commands is added and the menus stay
			// inert.
			if (null != mcs)
			{
				// Create the command for the menu item.
                CommandID menuCommandID = new CommandID(GuidList.guidWorkItemUICmdSet, (int)PkgCmdIDList.cmdidWorkItems);
                MenuCommand menuItem = new MenuCommand(new EventHandler(ShowWorkItemToolWindow), menuCommandID);
                mcs.AddCommand(menuItem);

                // Create the command for the AssociateWI menu item.
                CommandID menuAssociateWICommandID = new CommandID(GuidList.guidWorkItemWebUICmdSet, (int)PkgCmdIDList.cmdidAssociateWI);
                OleMenuCommand menuAssociateWIItem = new OleMenuCommand(new EventHandler(Exec_cmdidAssociateWI), menuAssociateWICommandID);
                menuAssociateWIItem.BeforeQueryStatus += QueryStatus_cmdidAssociateWI;
                mcs.AddCommand(menuAssociateWIItem);

                CommandID menuActiveWorkItemCommandID = new CommandID(GuidList.guidActiveWorkItemCmdSet, (int)PkgCmdIDList.cmdidActiveWorkToolbar);
                menuActiveWorkItemCommand = new OleMenuCommand(new EventHandler(Exec_icmdCurrentWork), menuActiveWorkItemCommandID);
                menuActiveWorkItemCommand.BeforeQueryStatus += menuActiveWorkItemCommand_BeforeQueryStatus;
                // "$" lets the toolbar command take an argument.
                menuActiveWorkItemCommand.ParametersDescription = "$";
                mcs.AddCommand(menuActiveWorkItemCommand);

            }
		}

        private void QueryStatus_cmdidAssociateWI(object sender, System.EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                // Enabled only when at least one project area is LIVE and at least one build error
                // is selected.
                bool isConnected = IsConnectedToProjectAreas(ProcessClient.DefaultInstance.GetConnectedProjectAreas());
               
                // Disable the task menu command if we are not connected to a project area
                menuCommand.Enabled  = isConnected
                // Disable the task menu command if no error items are selected in the error view
                && com.ibm.team.foundation.core.utils.SolutionBuildOutputUtil.HasAnyErrorItemsSelected();
            }
        }

        private bool IsConnectedToProjectAreas(System.Collections.Generic.List<ProjectAreaWorkingCopy> pAreaList)
        {
            bool isconnected = false;
            // A null or empty list means not connected.
            if (pAreaList != null)
            {
                foreach (ProjectAreaWorkingCopy pArea in pAreaList)
                {
                    if (pArea.State == ProjectAreaState.LIVE)
                    {
                        isconnected = true;
                        break;
                    }
                }
             }

            return isconnected;
        }

        private void Exec_cmdidAssociateWI(object sender, System.EventArgs e)
        {
            // Get the selected project path and name from the build output
            string projPath;
            string projName;
            // Fills projPath and projName from the selected build output errors; projName goes
            // into the new work item's message below.
            com.ibm.team.foundation.core.utils.SolutionBuildOutputUtil.GetMessageFromSelectedElements(out projPath, out projName);

            ProjectAreaWorkingCopy paWorkingCopy = null;

            DependencyObject owner = sender as DependencyObject;
            NewWorkItemWizardMain WIDialog = new NewWorkItemWizardMain(owner, true);
            com.ibm.team.workitem.ui.explorer.attributes.WorkItemType workItemType = null;
            WPFUtil.ShowModalDialog(WIDialog);
            // A cancelled wizard leaves paWorkingCopy null, so nothing is created.
            if (WIDialog.DialogResult == true)
            {
             paWorkingCopy = WIDialog.ProjectArea;
             workItemType = WIDialog.Type;
            }

            // We have selected a project area on which we want to create the task
            if (paWorkingCopy != null)
            {
                LightweightWorkItemCreationContext LwiContext = new LightweightWorkItemCreationContext(paWorkingCopy);
                if (WIDialog != null)
                {
                    LwiContext.WorkItemType = new UIItemDTO()
                    {
                        Id = workItemType.Identifier,
                        Label = workItemType.DisplayName,
                        IsArchived = false
                    };
                }

                // No owner is passed, and the summary is built from the project name with projPath
                // as the detail.
                Window dlog = LightWeightWorkitemHelper.LightWeightWorkitemUIProvider.GetLightWeightWorkitemCreationDialog(null, 
                    LwiContext, 
                    string.Format(CommonMessages.ProblemBuildingProjects, projName), 
                    projPath);
                if (dlog != null)
                    WPFUtil.ShowModalDialog(dlog);
            }
        }

		/// <summary>
		/// Registers external ToolBar Menu contributions
		/// </summary>
		private void RegisterExternalMenuContributions()
		{
			// specifies the extension ID to be used when loading contribution plugins
			String extensionId = "WorkItem";

			// initialize the menu contibutions
			MenuContributionsInitializer initializer = new MenuContributionsInitializer(extensionId);

			// reads the contributions 
			initializer.GetMenuContributions();
		}

		#endregion

        #region IFeedsListner

        public bool CanHandle(Dictionary<string, string> newsItemParms)
        {
            // Throws KeyNotFoundException when the dictionary has no "category" key; an empty
            // category is rejected.
            if (String.IsNullOrEmpty(newsItemParms["category"]))//$NON-NLS-1$
                return false;

            foreach (string cat in categories)
            {
                // The match is ordinal and case sensitive against the three feed categories.
                if (cat.Equals(newsItemParms["category"])) //$NON-NLS-1$
                {
                    return true;
                }
            }

            return false;
        }

        public bool Handle(Dictionary<string, string> newsItemParms)
        {

            // Expects "itemId" and "repositoryUri" keys; a missing key throws instead of returning
            // false.
            string itemId = newsItemParms["itemId"];//$NON-NLS-1$
            string repositoryUri = newsItemParms["repositoryUri"];//$NON-NLS-1$

            ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(repositoryUri);
            WorkItemEditorProviderUtil.OpenWorkIteminEditor(null, repo, itemId);
            return true;
        }

        #endregion

		#region ActiveWorkItem

        // Active Work Item display and menu contribution

        /// <summary>
        /// Called for the main menu (toolbar) item.
        /// </summary>
        private void Exec_icmdCurrentWork(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This method is called for each update of active work item menu command
        /// It updates the text of the Menu item with the current work display string
        /// Also it enables/disables the menu item. If the active work item is null, the menu item is disabled
        /// </summary>
        private void menuActiveWorkItemCommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            // If the sender is not an OleMenuCommand, menu is null and the next line throws.
            OleMenuCommand menu = sender as OleMenuCommand;

            // The text is refreshed on every status query, so the toolbar follows changes to the
            // current work item.
            menu.Text = CurrentWorkItemManager.DefaultInstance.GetCurrentWorkDisplayString();

            if (CurrentWorkItemManager.DefaultInstance.CurrentWorkItem != null)
            {
                menu.Enabled = true;
            }
            else
            {
                menu.Enabled = false;
            }
        }
        

        #endregion
        #region IOpenUrlListener
        /// <summary>
        /// Both URL callbacks delegate to the shared web UI provider singleton.
        /// </summary>
        public bool CanOpen(string url)
        {
            return VisualStudioWorkItemWebUIProvider.Instance.OpenUrl_CanOpenUrl(url);
        }

        public bool Open(System.Windows.DependencyObject dependencyObject, string url)
        {
            return VisualStudioWorkItemWebUIProvider.Instance.OpenUrl_OpenUrl(dependencyObject, url);
        }
        #endregion
    }

	/// <summary>
	/// The tool window the record editors are opened for: the work item tool window.
	/// </summary>
	internal class WorkItemToolWindowProvider : IToolWindowProvider
	{
		private readonly WorkItemUI package;

		internal WorkItemToolWindowProvider(WorkItemUI package)
		{
			this.package = package;
		}

		public ToolWindowPane GetToolWindow()
		{
			return package.GetWorkItemToolWindow();
		}
	}

	/// <summary>
	/// The user's choices as Visual Studio keeps them: the web browser option page, and whether
	/// commenting on a work item subscribes to it (set by the work item editor's preferences).
	/// </summary>
	internal class VisualStudioPreferenceProvider : IPreferenceProvider
	{
		public bool UseExternalBrowser
		{
			get { return Preferences.Instance.UseExternalBrowser; }
		}

		public bool AutoSubscribeOnComment { get; set; }
	}
}
