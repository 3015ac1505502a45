/*
 * Drives the wizard page where the user names a new repository workspace, gives a description and,
 * when a seed stream is set, picks and logs in to a repository. The constructor fills the
 * repository combo box and text fields from the shared NewWorkspaceWizardData, and the change
 * handlers write edits back to it. When there is no seed stream they enable Finish; when there is
 * one they enable Next, but only once the chosen repository is logged in. Existing workspace names
 * are fetched through a blocking operation and used to build a unique default name and to warn
 * about duplicates. Login events from the mediator are handled on the page's dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using com.ibm.team.filesystem.common.@internal;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.filesystem.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.wizards.newrepositoryworkspace
{
    /// <summary>
    /// Pairs a workspace working copy with a list of component working copies; both are fixed at
    /// construction.
    /// </summary>
    class WorkspaceWithComponents
    {
        internal WorkspaceWorkingCopy Workspace { get; private set; }
        internal List<ComponentWorkingCopy> Components { get; private set; }

        internal WorkspaceWithComponents(WorkspaceWorkingCopy workspace, List<ComponentWorkingCopy> components)
        {
            this.Workspace = workspace;
            this.Components = components;
        }
    }
    /// <summary>
    /// Interaction logic for NewRepositoryWorkspace_Page2.xaml
    /// </summary>
    public partial class NewRepositoryWorkspace_Page2 : RTCPage
    {
        /// <summary>
        /// Wizard data shared with the controller; it is also the page's DataContext, so bindings
        /// and handlers read the same object.
        /// </summary>
        private readonly NewWorkspaceWizardData data;
        /// <summary>
        /// Source of the RepositoryLoggedIn event, which the constructor subscribes to when a seed
        /// stream is set.
        /// </summary>
        private readonly ITeamRepositoryEventMediator mediator = TeamPlatform.GetTeamRepositoryEventMediator();
        /// <summary>
        /// Parameterless delegate type used to hand the login handler body to Dispatcher.Invoke.
        /// </summary>
        public delegate void RepositoryEventHandlingUIThread();

        /// <summary>
        /// Workspaces of the current contributor in data.MyRepository. The field is null until
        /// fetched and is reset to null when each fetch starts, so a failed fetch leaves it null.
        /// </summary>
        private List<WorkspaceWorkingCopy> myWorkspaces;
        private bool isMyRepositoryLoggedIn;

        /// <summary>
        /// Items of the repository combo box. The repository from the wizard data comes first,
        /// other registered repositories follow, and the new connection entry is kept last.
        /// </summary>
        public WorkerThreadObservableCollection<ComboBox_RepositorySourceItem> _RepositoryListSource = new WorkerThreadObservableCollection<ComboBox_RepositorySourceItem>();
        public WorkerThreadObservableCollection<ComboBox_RepositorySourceItem> RepositoryListSource
        {
            get
            {
                return _RepositoryListSource;
            }
        }

        /// <summary>
        /// Handle for the last combo box entry; selecting that entry starts creating a new
        /// repository connection. Only the ConnectionInfo and ServerInfo getters work, and
        /// ConnectionInfo names the entry with the NEW_DROPDOWN resource. Every other member throws
        /// NotSupportedException, so code must test for this type before using the selected
        /// repository.
        /// </summary>
        class DummyTeamRepository : ITeamRepository
        {
            public string RepositoryId
            {
                get
                {
                     throw new NotSupportedException();
                }
                set
                {
                     throw new NotSupportedException();
                }
             }

            public TeamRepositoryState State
            {
                get
                {
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
             }

            public TeamRepositoryErrorState ErrorState
            {
                get
                {
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public TeamRepositoryConnectionInfo ConnectionInfo
            {
                get
                {
                    TeamRepositoryConnectionInfo Info = new TeamRepositoryConnectionInfo();
                    Info.Name = SCMUILibraryResources.NEW_DROPDOWN;
                    return Info;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public ServerInformation ServerInfo
            {
                get
                {
                    return new ServerInformation();
                }
                set
                {
                    throw new NotSupportedException();
                }
             }

            public string ErrorMessage
            {
                get
                {
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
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

            public event System.EventHandler<RepositoryOperationEventArgs> LoggedIn
            {
                add { throw new System.NotSupportedException(); }
                remove { throw new System.NotSupportedException(); }
            }

            public event System.EventHandler<RepositoryOperationEventArgs> LoginError
            {
                add { throw new System.NotSupportedException(); }
                remove { throw new System.NotSupportedException(); }
            }

            public event System.EventHandler<RepositoryOperationEventArgs> AboutToLogOut
            {
                add { throw new System.NotSupportedException(); }
                remove { throw new System.NotSupportedException(); }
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

        public NewRepositoryWorkspace_Page2(NewRepositoryWorkspaceWizardController controller)
            : base(controller)
        {
            data = this.Controller.WizardData as NewWorkspaceWizardData;
            this.DataContext = data;

            InitializeComponent();

            // The repository selection controls are shown only when creating from a seed stream;
            // otherwise the page uses data.MyRepository as given.
            if (data.SeedStream != null)
            {
                this.Label_Summary.Text = SCMUILibraryResources.Create_Workspace_From_Stream_Summary;
                this.TextBlock_Repository.Visibility = Visibility.Visible;
                this.ComboBox_Repository.Visibility = Visibility.Visible;
                this.Button_Login.Visibility = Visibility.Visible;

                this.ComboBox_Repository.ItemsSource = this.RepositoryListSource;
                mediator.RepositoryLoggedIn += Repository_LoggedIn;

                // Initialize repository selection
                this.RepositoryListSource.Clear();

                // Sanity check. Query SCM client for latest list of registered repositories
                List<ITeamRepository> repositories = new List<ITeamRepository>(TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());

                foreach (ITeamRepository repo in repositories)
                {
                    string repoName = repo.ConnectionInfo.DisplayName;
                    ComboBox_RepositorySourceItem item = new ComboBox_RepositorySourceItem(repoName, repo);

                    // The repository already in the wizard data goes to the front, so selecting
                    // index 0 below keeps it chosen.
                    if (new RepositoryComparer().Equals(repo, data.MyRepository))
                    {
                        this.RepositoryListSource.Insert(0, item);
                    }
                    else
                    {
                        this.RepositoryListSource.Add(item);
                    }
                }

                // With no registered repositories, index 0 below is the new connection entry.
                if (this.RepositoryListSource.Count == 0)
                {
                    this.Button_Next.IsEnabled = false;
                }
                // Added after the count check, so that check sees real repositories only.
                this.RepositoryListSource.Add(new ComboBox_RepositorySourceItem(SCMUILibraryResources.NEW_DROPDOWN, new DummyTeamRepository()));
                this.ComboBox_Repository.SelectedItem = this.RepositoryListSource[0];
                this.ComboBox_Repository.SelectedIndex = 0;

                this.ComboBox_Repository.Focus();
            }
            else
            {
                this.isMyRepositoryLoggedIn = true;
            }

            // A name already set in the wizard data is kept in preference to a generated one.
            if (data.WorkspaceName != null)
            {
                this.TextBox_RepositoryWorkspaceName.Text = data.WorkspaceName;
            }
            else
            {
                this.TextBox_RepositoryWorkspaceName.Text = GetDefaultName();
            }
            if (data.WorkspaceDescription != null)
            {
                this.TextBox_RepositoryWorkspaceDescription.Text = data.WorkspaceDescription;
            }

            //Initially "Finish" button disabled as there is no text in RepositoryWorkspaceName text box
            if ((data.WorkspaceName == null || data.WorkspaceName.Trim().Length == 0))
            {
                // Button rules: with no name, neither button is enabled. With a name and no seed
                // stream, the wizard can finish here. With a seed stream, only Next can be
                // enabled, and only once the repository is logged in. These rules read
                // data.WorkspaceName, not the text box.
                this.Button_Finish.IsEnabled = false;
                this.Button_Next.IsEnabled = false;
            }
            else if(data.SeedStream == null)
            {
                this.Button_Finish.IsEnabled = true;
                this.Button_Next.IsEnabled = false;
            }
            else
            {
                this.Button_Finish.IsEnabled = false;
                this.Button_Next.IsEnabled = false;
                
                if (data.MyRepository != null && data.MyRepository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    this.Button_Next.IsEnabled = true;
                }
            }

            // Back is disabled when the wizard skips the workspace source page.
            if (!data.ShowWorkspaceSourcePage)
            {
                this.Button_Back.IsEnabled = false;
            }

            this.TextBox_RepositoryWorkspaceName.Focus();
        }

        /// <summary>
        /// Builds a name that no fetched workspace uses. The base is the stream-tagged resource
        /// when a seed stream is set, otherwise the default name resource. If the base exists,
        /// integers from 2 are appended with no separator until a free name is found: with base
        /// Workspace and existing Workspace and Workspace2, the result is Workspace3. When no
        /// workspaces are fetched, the base is returned unchecked.
        /// </summary>
        private string GetDefaultName()
        {
            string defaultName = null;
            
            if (data.SeedStream != null)
            {
                defaultName = String.Format(SCMUILibraryResources.WORKSPACE_TAG_FOR_DEFAULT_NAME, data.SeedStream.DTO.Name);
            }
            else
            {
                defaultName = SCMUILibraryResources.DEFAULT_WORKSPACE_NAME;
            }
            
            // myWorkspaces is read right after this call, which relies on the fetch blocking until
            // it completes.
            GetMyWorkspaces();

            if (this.myWorkspaces == null || this.myWorkspaces.Count == 0)
            {
                return defaultName;
            }

            bool addSuffix = true;
            int suffix = 2;
            string prefix = defaultName;
            while (addSuffix)
            {
                addSuffix = DoesWorkspaceNameExist(defaultName);
                if (addSuffix)
                {
                    defaultName = prefix + suffix;
                    suffix++;
                }
            }

            return defaultName;
        }

        /// <summary>
        /// Exact, case-sensitive match against each fetched workspace's DTO name. Returns false for
        /// a null name or when no workspaces are held.
        /// </summary>
        private bool DoesWorkspaceNameExist(string name)
        {
            if (name != null && myWorkspaces != null)
            {
                foreach (WorkspaceWorkingCopy workspace in myWorkspaces)
                {
                    if (name.Equals(workspace.DTO.Name))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fetches the current contributor's repository workspaces from data.MyRepository behind a
        /// progress dialog and stores them in myWorkspaces.
        /// </summary>
        private void GetMyWorkspaces()
        {
            myWorkspaces = null;

            OperationRunner<ITeamRepository, object> runner = new OperationRunner<ITeamRepository, object>(new ProgressMonitorDialog(Controller.Parent, SCMUILibraryResources.FETCHING_WORKSPACES_TITLE));
            // Blocking, so callers can read myWorkspaces as soon as Run returns.
            runner.IsBlocking = true;
            runner.Run(delegate(ITeamRepository repository, IProgressMonitor monitor)
            {
                // Progress is split into 100 units: 10 before the query, 80 given to the registry
                // query through a sub-monitor, and 10 in the finally block. The finally block
                // ensures the monitor finishes even when the query throws.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_WORKSPACES_MESSAGE, 100);
                try
                {
                    monitor.Worked(10);

                    myWorkspaces = WorkspaceRegistry.DefaultInstance.GetCurrentContributorRepositoryWorkspaces(repository, new SubProgressMonitor(monitor, 80));
                }
                finally
                {
                    monitor.Worked(10);
                    monitor.Done();
                }
                return null;
            },
            data.MyRepository,
            GetWorkspacesComplete);
        }

        /// <summary>
        /// Completion callback of the fetch. On error it reports the failure and disables the
        /// button that would move on: Finish without a seed stream, Next with one. Success and
        /// cancellation change nothing here.
        /// </summary>
        private void GetWorkspacesComplete(ITeamRepository repository, object result, bool isCancelled, Exception error)
        {
            if (error != null)
            {
                ExceptionHandler.Handle(Controller.Parent, SCMUILibraryResources.FETCHING_WORKSPACES_TITLE, SCMUILibraryResources.FETCHING_WORKSPACES_ERROR, error);
                if (data.SeedStream == null)
                {
                    this.Button_Finish.IsEnabled = false;
                }
                else
                {
                    this.Button_Next.IsEnabled = false;
                }
            }
        }

        private void OnClickBackButton(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        private void OnClickNextButton(object sender, RoutedEventArgs e)
        {
            GoNext();
        }

        private void OnClickCancelButton(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Returns success with the shared wizard data, which already holds the name and
        /// description written by the change handlers.
        /// </summary>
        private void OnClickFinishButton(object sender, RoutedEventArgs e)
        {
            Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.SUCCESS, Controller.WizardData));
        }

        /// <summary>
        /// Keeps data.WorkspaceName in step with the text box and updates the duplicate-name
        /// warning and the buttons. A duplicate name only swaps the summary for the warning; it
        /// does not disable Finish or Next.
        /// </summary>
        private void RepositoryWorkspaceName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.TextBox_RepositoryWorkspaceName.Text != null && this.TextBox_RepositoryWorkspaceName.Text.Trim().Length > 0)
            {
                // Fetches on the first non-blank edit, and again on later edits after a failed
                // fetch, since a failure leaves the list null.
                if (this.myWorkspaces == null)
                {
                    GetMyWorkspaces();
                }

                if (DoesWorkspaceNameExist(this.TextBox_RepositoryWorkspaceName.Text))
                {
                    this.Label_Summary.Visibility = Visibility.Collapsed;
                    this._image.Visibility = Visibility.Visible;
                    this.Warning_Block.Visibility = Visibility.Visible;
                }
                else
                {
                    this._image.Visibility = Visibility.Collapsed;
                    this.Warning_Block.Visibility = Visibility.Collapsed;
                    this.Label_Summary.Visibility = Visibility.Visible;
                }

                // Stores the untrimmed text; only the emptiness check trims.
                data.WorkspaceName = this.TextBox_RepositoryWorkspaceName.Text;
                if (data.SeedStream == null)
                {
                    this.Button_Finish.IsEnabled = true;
                }
                else
                {
                    if (data.MyRepository != null && data.MyRepository.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        this.Button_Next.IsEnabled = true;
                    }
                    else
                    {
                        this.Button_Next.IsEnabled = false;
                    }
                }
            }
            else
            {
                // Blank input is stored as an empty string, not null.
                data.WorkspaceName = String.Empty;
                if (data.SeedStream == null)
                {
                    this.Button_Finish.IsEnabled = false;
                }
                else
                {
                    this.Button_Next.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Only non-empty text is copied, so clearing the box leaves the last non-empty description
        /// in the wizard data.
        /// </summary>
        private void RepositoryWorkspaceDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(this.TextBox_RepositoryWorkspaceDescription.Text))
            {
                data.WorkspaceDescription = this.TextBox_RepositoryWorkspaceDescription.Text;
            }
        }

        /// <summary>
        /// Copies the chosen repository into the wizard data and sets the Login and Next buttons
        /// from its login state.
        /// </summary>
        private void ComboBox_Repository_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_RepositorySourceItem comboBoxRepositorySourceItem = this.ComboBox_Repository.SelectedItem as ComboBox_RepositorySourceItem;
            if (comboBoxRepositorySourceItem != null)
            {
                data.MyRepository = comboBoxRepositorySourceItem.Handle;
                if (data.MyRepository != null)
                {
                    // Choosing the new connection entry replaces it in the data with a newly
                    // created connection.
                    if (data.MyRepository is DummyTeamRepository)
                    {
                        data.MyRepository = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                        // A null result leaves data.MyRepository null and Next disabled until
                        // another entry is picked.
                        if (data.MyRepository == null)
                        {
                            this.Button_Next.IsEnabled = false;
                            return;
                        }

                        String repoName = data.MyRepository.ConnectionInfo.DisplayName;
                        ComboBox_RepositorySourceItem item = new ComboBox_RepositorySourceItem(repoName, data.MyRepository);
                        // Inserted at Count - 1 so the new connection entry stays last.
                        this.RepositoryListSource.Insert(this.RepositoryListSource.Count - 1, item);
                        this.ComboBox_Repository.SelectedItem = item;
                    }
                    if (data.MyRepository.State != TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        this.Button_Login.IsEnabled = true;
                        this.Button_Next.IsEnabled = false;
                    }
                    else
                    {
                        this.Button_Login.IsEnabled = false;
                        // Next also needs a name; when the name is empty, the Next state is left
                        // as it was.
                        if (!String.IsNullOrEmpty(data.WorkspaceName))
                        {
                            this.Button_Next.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts login for the selected repository. The buttons are updated later, in
        /// Repository_LoggedIn, when the mediator reports the login.
        /// </summary>
        private void OnRepositoryLogin(object sender, RoutedEventArgs e)
        {
            ComboBox_RepositorySourceItem comboBoxRepositorySourceItem = this.ComboBox_Repository.SelectedItem as ComboBox_RepositorySourceItem;
            if (comboBoxRepositorySourceItem != null)
            {
                data.MyRepository = comboBoxRepositorySourceItem.Handle;
                if (data.MyRepository != null)
                {
                    RepositoryConnectionUtils.Login(this, data.MyRepository);
                }
            }
        }

        /// <summary>
        /// Runs for a login to any repository. The body goes through Dispatcher.Invoke so the
        /// controls are touched on the page's thread, and it does nothing when the page is not
        /// loaded. It acts only when the logged-in repository matches the selected one by
        /// RepositoryComparer; it then disables Login and enables Next if a non-blank name is set.
        /// </summary>
        private void Repository_LoggedIn(object sender, RepositoryOperationEventArgs e)
        {
            RepositoryEventHandlingUIThread repositoryEventHandlingUIThread = delegate()
            {
                RTCTrace.Msg(TraceLevel.Info, "NewRepositoryWorkspace_Page2: Entering Repository_LoggedIn event handler");
                if (this.IsLoaded)
                {
                    ComboBox_RepositorySourceItem comboBoxRepositorySourceItem = this.ComboBox_Repository.SelectedItem as ComboBox_RepositorySourceItem;
                    if (comboBoxRepositorySourceItem != null)
                    {
                        data.MyRepository = comboBoxRepositorySourceItem.Handle;
                        // The type test comes first because the new connection entry throws on
                        // most members.
                        if (!(data.MyRepository is DummyTeamRepository) && new RepositoryComparer().Equals(data.MyRepository, e.repository))
                        {
                            this.Button_Login.IsEnabled = false;
                            if (data.WorkspaceName != null && data.WorkspaceName.Trim().Length > 0)
                            {
                                this.Button_Next.IsEnabled = true;
                            }
                        }
                    }
                }
                RTCTrace.Msg(TraceLevel.Info, "NewRepositoryWorkspace_Page2: Exiting Repository_LoggedIn event handler");
            };

            this.Dispatcher.Invoke(DispatcherPriority.Normal, repositoryEventHandlingUIThread);
        }
    }
}
