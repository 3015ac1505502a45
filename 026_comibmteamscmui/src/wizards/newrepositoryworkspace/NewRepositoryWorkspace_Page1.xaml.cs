/*
 * First wizard page for creating a repository workspace. The user picks a repository connection
 * and then either a backup-only workspace or one seeded from a stream chosen in a project-area
 * tree, and each choice is written into the controller's NewWorkspaceWizardData. Construction
 * makes sure a connection exists or marks the wizard for cancelling. It then fills the combo with
 * the connections plus a trailing entry that creates a new one. Selection, radio-button, tree and
 * login events recompute the target and seed stream and route through the virtual
 * EnableNextButton.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.wizards;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;
using com.ibm.team.process.ui;

namespace com.ibm.team.scm.ui.wizards.newrepositoryworkspace
{
	public partial class NewRepositoryWorkspace_Page1 : RTCPage
	{
		/// <summary>
		/// Key of the ObjectDataProvider resource under LayoutRoot whose ObjectInstance is the
		/// NewWorkspaceStreamDataProvider; every stream refresh and child lookup looks it up by
		/// this key.
		/// </summary>
		private const string STREAM_DATA_PROVIDER = "streamDataProvider";

		private NewWorkspaceWizardData data;
		private ITeamRepositoryClient repositoryClient;
		private ITeamRepositoryEventMediator mediator;
		private PendingChildrenComputer pendingChildrenComputer;
		public WorkerThreadObservableCollection<ComboBox_RepositorySourceItem> _RepositoryListSource;
		/// <summary>
		/// True when CheckForRepositories ended with the user cancelling; the Loaded handler then
		/// cancels the wizard.
		/// </summary>
		private bool cancelOperation;

		public WorkerThreadObservableCollection<ComboBox_RepositorySourceItem> RepositoryListSource
		{
			get { return _RepositoryListSource; }
		}

		public delegate void RepositoryEventHandlingUIThread();

		public NewRepositoryWorkspace_Page1(NewRepositoryWorkspaceWizardController controller)
			: base(controller)
		{
			repositoryClient = TeamPlatform.GetTeamRepositoryClient();
			mediator = TeamPlatform.GetTeamRepositoryEventMediator();
			_RepositoryListSource = new WorkerThreadObservableCollection<ComboBox_RepositorySourceItem>();
			// The controller's wizard data is bound as DataContext, so bindings and this code's
			// assignments update the same object.
			data = Controller.WizardData as NewWorkspaceWizardData;
			DataContext = data;
			InitializeComponent();
			Loaded += NewRepositoryWorkspace_Page1_Loaded;
			ComboBox_Repository.ItemsSource = RepositoryListSource;
			Button_Finish.IsEnabled = false;

			// Project-area nodes get children lazily: the tree's routed Expanded event is
			// forwarded to the pending-children computer, whose provider is
			// ComputeChildrenForPendingNodes. The tree stays disabled until flow-to-stream is in
			// effect.
			pendingChildrenComputer = new PendingChildrenComputer(Dispatcher);
			pendingChildrenComputer.ChildrenProviders += ComputeChildrenForPendingNodes;
			TreeView_ProjectArea.IsEnabled = false;
			TreeView_ProjectArea.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(pendingChildrenComputer.OnNodeExpanded));

			mediator.RepositoryLoggedIn += Repository_LoggedIn;

			// Blocks until a connection exists or the user cancels. When cancelled, the combo and
			// tree are left empty, and the cancel is deferred to the Loaded event.
			cancelOperation = CheckForRepositories();
			if (!cancelOperation)
			{
				RepositoryListSource.Clear();
				List<ITeamRepository> repositories = new List<ITeamRepository>(TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
				foreach (ITeamRepository repository in repositories)
				{
					string displayName = repository.ConnectionInfo.DisplayName;
					ComboBox_RepositorySourceItem item = new ComboBox_RepositorySourceItem(displayName, repository);
					RepositoryListSource.Add(item);
				}
				if (RepositoryListSource.Count == 0)
				{
					Button_Next.IsEnabled = false;
				}
				// The new-connection entry is appended after the real connections so it stays
				// last; ComboBox_Repository_SelectionChanged inserts newly created connections
				// just before it.
				RepositoryListSource.Add(new ComboBox_RepositorySourceItem(SCMUILibraryResources.NEW_DROPDOWN, new DummyTeamRepository()));
				InitializeStreamTreeView();
				ComboBox_Repository.Focus();
			}
		}

		/// <summary>
		/// Same page with the flow choice locked: flow-to-stream is checked and both radio buttons
		/// are hidden. The given title replaces the window title only in that case.
		/// </summary>
		public NewRepositoryWorkspace_Page1(NewRepositoryWorkspaceWizardController controller, bool hideFlow, string title)
			: this(controller)
		{
			if (hideFlow)
			{
				RadioButton_BackupWork.IsEnabled = false;
				RadioButton_BackupWork.Visibility = Visibility.Collapsed;
				RadioButton_FlowToStream.IsChecked = true;
				RadioButton_FlowToStream.Visibility = Visibility.Collapsed;
				WindowTitle = title;
			}
		}

		private void NewRepositoryWorkspace_Page1_Loaded(object sender, RoutedEventArgs e)
		{
			if (cancelOperation)
			{
				Cancel();
			}
		}

		/// <summary>
		/// Loops while the default client has no repositories, treating a null array as empty. Each
		/// pass opens the create-connection UI and, if there is still none, asks the user to create
		/// one or cancel. Returns true only when the user cancelled.
		/// </summary>
		public bool CheckForRepositories()
		{
			TeamRepositoryClient client = TeamRepositoryClient.DefaultInstance;
			bool cancelled = false;
			ITeamRepository[] repositories = client.GetTeamRepositories();
			while (repositories == null || repositories.Length == 0)
			{
				RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
				repositories = client.GetTeamRepositories();
				if (repositories == null || repositories.Length == 0)
				{
					string message = SCMUILibraryResources.No_Connected_Repositories;
					string[] buttonNames = new string[] { SCMUIConstants.CREATE_NEW_REPO_ACTION, CommonMessages.CANCEL_BUTTON_NAME };
					BasicMessageDialog dialog = new BasicMessageDialog(this, SCMUILibraryResources.No_Connected_Repositories_Title, message,
						System.Drawing.SystemIcons.Warning, BasicMessageDialog.OK_Cancel, MessageBoxResult.Cancel, buttonNames);
					WPFUtil.ShowModalDialog(dialog);
					if (dialog.Result == MessageBoxResult.Cancel)
					{
						cancelled = true;
						break;
					}
				}
			}
			return cancelled;
		}

		/// <summary>
		/// With no preselected seed stream, this selects the first combo entry as the target. If
		/// that repository is already logged in, it refreshes the stream tree, and the connected
		/// flag from the refresh is ignored.
		/// </summary>
		private void InitializeStreamTreeView()
		{
			if (data.SeedStream == null)
			{
				if (RepositoryListSource.Count > 0)
				{
					data.TargetRepository = RepositoryListSource[0].Handle;
					ComboBox_Repository.SelectedItem = RepositoryListSource[0];
					ComboBox_Repository.SelectedIndex = 0;
					if (data.TargetRepository.State == TeamRepositoryState.STATE_LOGGED_IN)
					{
						ObjectDataProvider provider = LayoutRoot.TryFindResource(STREAM_DATA_PROVIDER) as ObjectDataProvider;
						NewWorkspaceStreamDataProvider streamProvider = provider.ObjectInstance as NewWorkspaceStreamDataProvider;
						if (streamProvider != null)
						{
							bool connectedToProjectAreas;
							streamProvider.Refresh(data.TargetRepository, out connectedToProjectAreas, null);
						}
					}
				}
			}
			else
			{
				ComboBox_Repository.SelectedItem = data.TargetRepository;
			}
		}

		/// <summary>
		/// Selecting any tree node switches to flow-to-stream. Only stream nodes set the seed
		/// stream. Other NewRepoWSTreeItem nodes disable Next without clearing an earlier stream,
		/// and other headers change nothing further.
		/// </summary>
		public void TreeView_ProjectArea_Selected(object sender, RoutedEventArgs e)
		{
			RadioButton_FlowToStream.IsChecked = true;
			RadioButton_BackupWork.IsChecked = false;
			TreeViewItem treeViewItem = (TreeViewItem)e.OriginalSource;
			TreeItem treeItem = (TreeItem)treeViewItem.Header;
			NewRepoWSTreeItem item = treeItem as NewRepoWSTreeItem;
			if (item != null)
			{
				if (item.Type == NewRepoWSTreeItemType.STREAM)
				{
					// When the handle is not a StreamWorkingCopy, the cast gives null and Next is
					// disabled.
					data.SeedStream = item.Handle as StreamWorkingCopy;
					EnableNextButton(data.SeedStream != null);
					return;
				}
				EnableNextButton(false);
			}
		}

		/// <summary>
		/// Only project-area nodes get children, namely their streams; any other node, or a missing
		/// stream provider, yields an empty list. Of the 100 progress units, 10 are used up front,
		/// 80 go to the stream lookup and 10 are used in finally.
		/// </summary>
		private List<TreeItem> ComputeChildrenForPendingNodes(TreeItem parent, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.COMPUTE_CHILDREN, 100);
			try
			{
				monitor.Worked(10);
				NewRepoWSTreeItem parentItem = parent as NewRepoWSTreeItem;
				if (parentItem != null && parentItem.Type == NewRepoWSTreeItemType.PROJECTAREA)
				{
					ObjectDataProvider provider = LayoutRoot.TryFindResource(STREAM_DATA_PROVIDER) as ObjectDataProvider;
					NewWorkspaceStreamDataProvider streamProvider = provider.ObjectInstance as NewWorkspaceStreamDataProvider;
					if (streamProvider != null)
					{
						List<TreeItem> children = streamProvider.PopulateChildrenStreams(parentItem, new SubProgressMonitor(monitor, 80));
						if (children.Count == 0)
						{
							// An empty project area gets a single STREAM-typed child labelled
							// NO_STREAMS instead of no children.
							children.Add(new NewRepoWSTreeItem(NewWorkspaceStreamDataProvider.NO_STREAMS, NewRepoWSTreeItemType.STREAM, parentItem));
						}
						return children;
					}
				}
			}
			finally
			{
				monitor.Worked(10);
				monitor.Done();
			}
			return new List<TreeItem>();
		}

		private void ComboBox_Repository_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Changing repository always discards the chosen seed stream first.
			data.SeedStream = null;
			ComboBox_RepositorySourceItem selected = ComboBox_Repository.SelectedItem as ComboBox_RepositorySourceItem;
			if (selected == null)
			{
				return;
			}
			data.TargetRepository = selected.Handle;
			if (data.TargetRepository == null)
			{
				return;
			}
			// This is the trailing new-connection entry, so the create-connection UI opens. On
			// success, the new connection is inserted before the trailing entry and selected;
			// otherwise Next is disabled and handling stops.
			if (data.TargetRepository is DummyTeamRepository)
			{
				data.TargetRepository = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
				if (data.TargetRepository == null)
				{
					EnableNextButton(false);
					return;
				}
				string displayName = data.TargetRepository.ConnectionInfo.DisplayName;
				ComboBox_RepositorySourceItem newItem = new ComboBox_RepositorySourceItem(displayName, data.TargetRepository);
				RepositoryListSource.Insert(RepositoryListSource.Count - 1, newItem);
				ComboBox_Repository.SelectedItem = newItem;
			}
			// When the repository is not logged in, Login is enabled and Next is blocked. When it
			// is logged in, backup mode may proceed at once, while flow mode needs a seed stream.
			// That stream was just cleared, so Next stays off until one is picked.
			if (data.TargetRepository.State != TeamRepositoryState.STATE_LOGGED_IN)
			{
				Button_Login.IsEnabled = true;
				EnableNextButton(false);
			}
			else
			{
				Button_Login.IsEnabled = false;
				if (RadioButton_FlowToStream.IsChecked.Value)
				{
					EnableNextButton(data.SeedStream != null);
				}
				else
				{
					EnableNextButton(true);
				}
			}
			// This runs in both branches, so a repository that is not logged in is refreshed too;
			// the prompt inside only appears for logged-in repositories in flow mode.
			ConnectToProjectAreasToFetchStreams();
		}

		/// <summary>
		/// Refreshes the stream tree for the target repository. If that repository is not connected
		/// to project areas, and the user wants flow-to-stream on a logged-in repository, it offers
		/// to connect. Declining, or still not being connected afterwards, switches the page to
		/// backup mode.
		/// </summary>
		private void ConnectToProjectAreasToFetchStreams()
		{
			ObjectDataProvider provider = LayoutRoot.TryFindResource(STREAM_DATA_PROVIDER) as ObjectDataProvider;
			if (data.TargetRepository == null)
			{
				return;
			}
			NewWorkspaceStreamDataProvider streamProvider = provider.ObjectInstance as NewWorkspaceStreamDataProvider;
			if (streamProvider == null)
			{
				return;
			}
			bool connectedToProjectAreas;
			streamProvider.Refresh(data.TargetRepository, out connectedToProjectAreas, null);
			if (connectedToProjectAreas)
			{
				return;
			}
			if (RadioButton_FlowToStream.IsChecked == true && data.TargetRepository.State == TeamRepositoryState.STATE_LOGGED_IN)
			{
				MessageBoxResult answer = MessageDialog.YesNo(this, SCMUILibraryResources.ConnectToProjectAreasQuestion,
					string.Format(SCMUILibraryResources.NotConnectedToProjectAreaCannotFlow, data.TargetRepository.ConnectionInfo.DisplayName),
					MessageBoxResult.Yes, MessageBoxResult.No);
				if (answer == MessageBoxResult.Yes)
				{
					ProcessWizardLauncher.ConnectToProjectAreas(this, data.TargetRepository);
					streamProvider.Refresh(data.TargetRepository, out connectedToProjectAreas, null);
					if (!connectedToProjectAreas)
					{
						RadioButton_FlowToStream.IsChecked = false;
						RadioButton_BackupWork.IsChecked = true;
					}
				}
				else
				{
					RadioButton_FlowToStream.IsChecked = false;
					RadioButton_BackupWork.IsChecked = true;
				}
			}
		}

		private void ComboBox_Repository_GotFocus(object sender, RoutedEventArgs e)
		{
			if (ComboBox_Repository.SelectedItem == null)
			{
				InitializeStreamTreeView();
			}
		}

		/// <summary>
		/// Only starts the login; the page updates in Repository_LoggedIn once the mediator reports
		/// it.
		/// </summary>
		private void OnRepositoryLogin(object sender, RoutedEventArgs e)
		{
			ComboBox_RepositorySourceItem selected = ComboBox_Repository.SelectedItem as ComboBox_RepositorySourceItem;
			if (selected != null)
			{
				data.TargetRepository = selected.Handle;
				if (data.TargetRepository != null)
				{
					RepositoryConnectionUtils.Login(this, data.TargetRepository);
				}
			}
		}

		/// <summary>
		/// The update is run through Dispatcher.Invoke so the controls are touched on the page's
		/// thread. It acts only while the page is loaded and when the logged-in repository matches
		/// the selected one.
		/// </summary>
		private void Repository_LoggedIn(object sender, RepositoryOperationEventArgs e)
		{
			RepositoryEventHandlingUIThread handler = () =>
			{
				RTCTrace.Msg(TraceLevel.Info, "NewRepositoryWorkspace_Page1: Entering Repository_LoggedIn event handler");
				if (IsLoaded)
				{
					ComboBox_RepositorySourceItem selected = ComboBox_Repository.SelectedItem as ComboBox_RepositorySourceItem;
					if (selected != null)
					{
						data.TargetRepository = selected.Handle;
						// The new-connection entry is excluded before the comparison, because its
						// members other than ConnectionInfo and ServerInfo throw.
						if (!(data.TargetRepository is DummyTeamRepository) && new RepositoryComparer().Equals(data.TargetRepository, e.repository))
						{
							Button_Login.IsEnabled = false;
							// Next is allowed in backup mode, or in flow mode once a seed stream
							// is chosen.
							EnableNextButton(RadioButton_FlowToStream.IsChecked != true || data.SeedStream != null);
							ObjectDataProvider provider = LayoutRoot.TryFindResource(STREAM_DATA_PROVIDER) as ObjectDataProvider;
							NewWorkspaceStreamDataProvider streamProvider = provider.ObjectInstance as NewWorkspaceStreamDataProvider;
							if (streamProvider != null)
							{
								bool connectedToProjectAreas;
								streamProvider.Refresh(data.TargetRepository, out connectedToProjectAreas, null);
							}
						}
					}
				}
				RTCTrace.Msg(TraceLevel.Info, "NewRepositoryWorkspace_Page1: Exiting Repository_LoggedIn event handler");
			};
			Dispatcher.Invoke(DispatcherPriority.Normal, handler);
		}

		/// <summary>
		/// Ignored before the page loads. Backup mode disables the tree, drops the seed stream and
		/// allows Next only for a logged-in repository. Flow mode enables the tree, refreshes the
		/// streams and turns Next off until a stream is picked.
		/// </summary>
		private void ChooseWorkspaceFlow(object sender, RoutedEventArgs e)
		{
			if (!IsLoaded)
			{
				return;
			}
			if (RadioButton_BackupWork.IsChecked == true)
			{
				TreeView_ProjectArea.IsEnabled = false;
				data.SeedStream = null;
				if (data.TargetRepository == null || data.TargetRepository.State != TeamRepositoryState.STATE_LOGGED_IN)
				{
					EnableNextButton(false);
					return;
				}
				EnableNextButton(true);
				return;
			}
			TreeView_ProjectArea.IsEnabled = true;
			ConnectToProjectAreasToFetchStreams();
			// ConnectToProjectAreasToFetchStreams may have switched to backup mode; in that case
			// Next is left as it is rather than forced off.
			if (RadioButton_BackupWork.IsChecked == true)
			{
				return;
			}
			EnableNextButton(false);
		}

		/// <summary>
		/// Subclasses override this to add their own conditions; most handlers here set Next
		/// through it rather than through Button_Next directly.
		/// </summary>
		internal virtual void EnableNextButton(bool isEnable)
		{
			Button_Next.IsEnabled = isEnable;
		}

		private void OnClickNextButton(object sender, RoutedEventArgs e)
		{
			GoNext();
		}

		private void OnClickFinishButton(object sender, RoutedEventArgs e)
		{
		}

		private void OnClickCancelButton(object sender, RoutedEventArgs e)
		{
			Cancel();
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			InitializeStreamTreeView();
		}

		/// <summary>
		/// Marker repository behind the trailing new-connection combo entry. Only ConnectionInfo
		/// (named NEW_DROPDOWN) and ServerInfo return values; every other member throws
		/// NotSupportedException, so callers test for this type before using the repository.
		/// </summary>
		private class DummyTeamRepository : ITeamRepository
		{
			public string RepositoryId
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public TeamRepositoryState State
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public TeamRepositoryErrorState ErrorState
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public TeamRepositoryConnectionInfo ConnectionInfo
			{
				get { return new TeamRepositoryConnectionInfo() { Name = SCMUILibraryResources.NEW_DROPDOWN }; }
				set { throw new NotSupportedException(); }
			}

			public ServerInformation ServerInfo
			{
				get { return new ServerInformation(); }
				set { throw new NotSupportedException(); }
			}

			public string ErrorMessage
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public void Login(ILoginHandler handler)
			{
				throw new NotSupportedException();
			}

			public void Logout()
			{
				throw new NotSupportedException();
			}

			public void InvalidateRepository()
			{
				throw new NotSupportedException();
			}

			public bool IsARenamedRepository()
			{
				throw new NotSupportedException();
			}

			public void CancelLogin()
			{
				throw new NotSupportedException();
			}

			public bool CanReauthenticate()
			{
				throw new NotSupportedException();
			}

			public event EventHandler<RepositoryOperationEventArgs> LoggedIn
			{
				add { throw new NotSupportedException(); }
				remove { throw new NotSupportedException(); }
			}

			public event EventHandler<RepositoryOperationEventArgs> LoginError
			{
				add { throw new NotSupportedException(); }
				remove { throw new NotSupportedException(); }
			}

			public event EventHandler<RepositoryOperationEventArgs> AboutToLogOut
			{
				add { throw new NotSupportedException(); }
				remove { throw new NotSupportedException(); }
			}

			public void ReAuthenticate()
			{
				throw new NotSupportedException();
			}

			public void Login(ILoginHandler loginHandler, IProgressMonitor monitor)
			{
				throw new NotSupportedException();
			}

			public void SetProxyAuthenticationHandler(IProxyAuthenticationHandler proxyAuthHandler)
			{
				throw new NotSupportedException();
			}
		}
	}
}
