/*
 * Runs a wizard page where the user picks a repository connection and then either a component
 * inside one of their workspaces or a name for a new workspace, and records the choice in the
 * shared WizardOutput. The constructor first makes sure a connection exists, through
 * CheckForRepositories. It then fills the connection combo with the client's repositories plus one
 * trailing DummyTeamRepository entry used to create new connections, and selects the first entry.
 * Choosing a logged-in repository rebuilds WorkspaceRoot with a placeholder child.
 * PendingChildrenComputer resolves that placeholder by calling PopulateInBackground, which returns
 * the current user's workspaces and, when one is expanded, its components. Next navigates to a
 * following page and forwards that page's return as this page's own, while Cancel and Finish
 * return directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Navigation;

using UiResources = com.ibm.team.scm.ui.resources.SCMUILibraryResources;
using Scm = com.ibm.team.scm;

using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.dialogs.validation;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.scm.client;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// Interaction logic for SelectComponentPage.xaml
    /// </summary>
    public partial class SelectComponentPage : OverridePageFunction, INotifyPropertyChanged
    {
        /// <summary>
        /// Items source for the connection combo: the known repositories followed by exactly one
        /// DummyTeamRepository, in front of which newly created connections are inserted.
        /// </summary>
        public WorkerThreadObservableCollection<ITeamRepository> RepositoryListSource = new WorkerThreadObservableCollection<ITeamRepository>();
        private TreeItem workspaceRoot;
        /// <summary>
        /// Root of the workspace tree; the setter raises PropertyChanged so bindings against this
        /// page, which is its own DataContext, see a rebuilt root or a null one.
        /// </summary>
        public TreeItem WorkspaceRoot
        {
            get { return workspaceRoot; }
            set
            {
                workspaceRoot = value;
                OnPropertyChanged("WorkspaceRoot");
            }
        }
        
        private const String ROOT_NODE = "Root";
        private WizardInput wizardInput;
        private WizardOutput wizardOutput = new WizardOutput();
        /// <summary>
        /// Icons for component and workspace tree nodes, passed to every TreeItem built on this
        /// page.
        /// </summary>
        private Uri componentImage = SCMImageCollection.GetImageUri("compont_unld_obj.gif");
        private Uri workspaceImage = SCMImageCollection.GetImageUri("workspace_obj.gif");
        /// <summary>
        /// Resolves placeholder children on the page's Dispatcher, using PopulateInBackground as
        /// its children provider, and reacts to tree node expansion.
        /// </summary>
        private PendingChildrenComputer pendingChildrenComputer;
        /// <summary>
        /// Marker written into both ItemId and StateId of components the user adds on this page,
        /// which exist only in the wizard output and not on a server.
        /// </summary>
        private const String NEW_COMPONENT = "new";
        /// <summary>
        /// Keyed by workspace ItemId and created only when first needed; holds components added
        /// while that workspace's children were still unresolved, so PopulateInBackground can
        /// append them to the server's list.
        /// </summary>
        private Dictionary<String, List<Scm.Component>> pendingNewComponents;

        public SelectComponentPage(WizardInput wizardInput, WizardOutput wizardOutput)
        {
            InitializeComponent();

            this.wizardInput = wizardInput;
            this.wizardOutput = wizardOutput;
            DataContext = this;

            if (wizardInput.ShareFolders)
            {
                WindowTitle = UiResources.SHARE_FOLDER_IN_JAZZ_TITLE;
            }
            // The children provider and the Loaded handler are registered before
            // CheckForRepositories runs, so both are in place whichever way the prompt ends.
            pendingChildrenComputer = new PendingChildrenComputer(this.Dispatcher);
            pendingChildrenComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(PopulateInBackground);
            Loaded += new RoutedEventHandler(SelectComponentPage_Loaded);
            // True means the user cancelled the no-repository prompt; the combo is then left
            // unfilled and the Loaded handler ends the wizard.
            cancelShare = CheckForRepositories();
            if (!cancelShare)
            {
                TeamRepositoryClient client = TeamRepositoryClient.DefaultInstance;
                ITeamRepository[] repositories = client.GetTeamRepositories();
                foreach (ITeamRepository repository in repositories)
                {
                    RepositoryListSource.Add(repository);
                }
                // Appended last, so the dummy entry always sits at the end of the list.
                RepositoryListSource.Add(new DummyTeamRepository());
                    
                connectionCombo.ItemsSource = RepositoryListSource;
                // TreeViewItem.Expanded is a routed event, so expanding any tree item on this page
                // reaches the computer and lets it resolve that node's placeholder.
                AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(pendingChildrenComputer.OnNodeExpanded));
                // Because the dummy is appended, this test always passes. Index 0 holds the
                // client's first repository unless the client returned an empty list, in which
                // case it holds the dummy.
                if (RepositoryListSource.Count > 0)
                {
                    wizardOutput.Repository = RepositoryListSource[0];
                    this.connectionCombo.SelectedItem = RepositoryListSource[0];
                }
            }
        }

        /// <summary>
        /// The cancellation decided in the constructor is carried out only once the page has
        /// loaded.
        /// </summary>
        void SelectComponentPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (cancelShare)
            {
                CancelShare();
            }
        }
        
        /// <summary>
        /// Returns false at once if the client already has repositories, and treats a null list the
        /// same as an empty one. Otherwise it loops: it opens the new-connection flow, asks the
        /// client again, and if there are still none shows a warning with create-connection and
        /// cancel buttons. Cancel returns true, and any other result repeats the loop. The loop
        /// ends when a repository exists or the user cancels.
        /// </summary>
        public bool CheckForRepositories()
        {
            TeamRepositoryClient client = TeamRepositoryClient.DefaultInstance;
            bool showCancel = false;

            ITeamRepository[] repositories = client.GetTeamRepositories();
            
            while (repositories == null || repositories.Length == 0)
            {
                RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                repositories = client.GetTeamRepositories();

                if (repositories == null || repositories.Length == 0)
                {
                    String message = UiResources.No_Connected_Repositories;
                    string[] labels = { UiResources.CREATE_REPOSITORY_CONNECTION_BUTTON, CommonMessages.CANCEL_BUTTON_NAME };
                    BasicMessageDialog dialog = new BasicMessageDialog(this,
                        UiResources.No_Connected_Repositories_Title, message, SystemIcons.Warning,
                        BasicMessageDialog.OK_Cancel, MessageBoxResult.Cancel,
                        labels);
                    WPFUtil.ShowModalDialog(dialog);
                    MessageBoxResult result = dialog.Result;
                    if (result == MessageBoxResult.Cancel)
                    {
                        showCancel = true;
                        break;
                    }
                }
            }
            return showCancel;
        }

        /// <summary>
        /// Children provider for the tree, returning an empty list when no repository is selected.
        /// A node whose Handle is not this page's Handle type is treated as the root and gets one
        /// node per workspace owned by the logged-in contributor. Each workspace node carries a
        /// placeholder, so it can be expanded later. A workspace node gets its components as leaf
        /// nodes. The monitor is marked done in the finally block on every exit, including the
        /// early return and any exception.
        /// </summary>
        private List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();
            ScmClient client = ScmClient.DefaultInstance;
            try
            {
                ITeamRepository repository = wizardOutput.Repository;
                if (repository == null)
                {
                    return children;
                }
                monitor.BeginWork(UiResources.FETCHING, 100);
                Handle childHandle = parent.Handle as Handle;
                if (childHandle == null)
                {
                    // get the workspaces
                    List<Workspace> workspaces = client.GetWorkspacesOwnedBy(repository,
                        new string[] { TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(repository).ItemId }, false, new SubProgressMonitor(monitor, 100));
                    foreach (Workspace w in workspaces)
                    {
                        childHandle = new Handle(w, null);
                        TreeItem treeItem = new TreeItem(w.Name, workspaceImage, parent, childHandle);
                        treeItem.Add(new UnresolvedChildrenPlaceholderItem(treeItem));
                        children.Add(treeItem);
                    }
                }
                else
                {
                    // get the components for the workspace
                    Scm.Component[] components = client.GetComponentsByWorkspace(repository, childHandle.Workspace.ItemId, new SubProgressMonitor(monitor, 100));
                    List<Scm.Component> pendingToAdd;
                    // For example, 3 components from the server plus 1 queued new component give 4
                    // entries, with the queued one last.
                    if (pendingNewComponents != null && 
                        pendingNewComponents.TryGetValue(childHandle.Workspace.ItemId, out pendingToAdd))
                    {
                        List<Scm.Component> aggregatedToAdd = new List<Scm.Component>(components.Length + pendingToAdd.Count);
                        aggregatedToAdd.AddRange(components);
                        aggregatedToAdd.AddRange(pendingToAdd);
                        components = aggregatedToAdd.ToArray();
                    }
                    foreach (Scm.Component c in components)
                    {
                        // Every component node gets a fresh Handle that pairs it with the same
                        // workspace, because the loop variable's workspace never changes.
                        childHandle = new Handle(childHandle.Workspace, c);
                        TreeItem item = new TreeItem(c.Name, componentImage, parent, childHandle);
                        children.Add(item);
                    }
                }
                return children;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Selecting a repository and rebuilding the tree happen together. The old root is replaced
        /// rather than cleared, and the new root's single placeholder makes the computer fetch
        /// workspaces for the repository just stored in wizardOutput.
        /// </summary>
        void RefreshWorkspaceList(ITeamRepository repository)
        {
            if (pendingChildrenComputer != null)
            {
                wizardOutput.Repository = repository;
                this.WorkspaceRoot = new TreeItem(ROOT_NODE);
                this.WorkspaceRoot.Add(new UnresolvedChildrenPlaceholderItem(this.WorkspaceRoot));
                pendingChildrenComputer.StartPendingChildrenComputation(this.WorkspaceRoot);
            }
        }

        /// <summary>
        /// Identifies a tree node. A null Component marks a workspace node, and a non-null one
        /// marks a component inside Workspace.
        /// </summary>
        private class Handle
        {
            public Handle(Scm.Workspace workspace, Scm.Component component)
            {
                this.Workspace = workspace;
                this.Component = component;
            }
            public Scm.Workspace Workspace { get; set; }
            public Scm.Component Component { get; set; }
        }

        /// <summary>
        /// FinalizePageOutput runs first, so choosing a new workspace discards any tree selection.
        /// A new workspace leads to SelectStreamPage. Otherwise more than one share root leads to
        /// SelectProjectsPage, and a single root to ReviewIgnoresPage. The next page's return is
        /// chained back through wizardPage_Return.
        /// </summary>
        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            FinalizePageOutput();
            OverridePageFunction page;
            if (NewWorkspaceRadio.IsChecked == true)
            {
                page = new SelectStreamPage(wizardInput, wizardOutput);   
            }
            else
            {
                if (wizardInput.ShareRoots.Count > 1)
                {
                    page = new SelectProjectsPage(wizardInput, wizardOutput);
                }
                else
                {
                    page = new ReviewIgnoresPage(wizardInput, wizardOutput);
                }
            }

            page.OverrideReturn += new ReturnEventHandler<WizardReturnEventArgs>(wizardPage_Return);
            NavigationService.Navigate(page);
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelShare();
        }

        /// <summary>
        /// Ends the wizard from this page with a Canceled result and no output.
        /// </summary>
        private void CancelShare()
        {
            WizardReturnEventArgs wizardReturnArgs = new WizardReturnEventArgs(WizardResult.Canceled, null);
            OverrideOnReturn(new ReturnEventArgs<WizardReturnEventArgs>(wizardReturnArgs));
        }

        /// <summary>
        /// Passes a later page's result up unchanged, so finishing or cancelling further on also
        /// completes this page.
        /// </summary>
        public void wizardPage_Return(object sender, ReturnEventArgs<WizardReturnEventArgs> e)
        {
            OverrideOnReturn(e); 
        }

        /// <summary>
        /// Selecting a component enables Next, disables New Component, and records that component
        /// and its workspace in the output. Selecting a workspace does the reverse and leaves the
        /// output as it was. Nodes without this page's Handle change nothing.
        /// </summary>
        public void TreeViewItem_Selected(Object sender, RoutedEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            TreeItem selected = treeView.SelectedItem as TreeItem;
            if (selected != null)
            {
                Handle handle = selected.Handle as Handle;                
                if (handle != null)
                {
                    Scm.Component c = handle.Component;
                    nextButton.IsEnabled = c != null;
                    newComponentButton.IsEnabled = c == null;
                    if (c != null)
                    {
                        wizardOutput.Component = c;
                        wizardOutput.Workspace = handle.Workspace;                        
                    }
                }
            }
        }

        /// <summary>
        /// Count includes the dummy entry, so a count of 1 means the dummy is the only item.
        /// </summary>
        private void connectionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // if there's only one Repository in the list, no need to continue
            if (RepositoryListSource.Count == 1)
            {
                return;
            }
            ITeamRepository repository = connectionCombo.SelectedItem as ITeamRepository;
            if (repository != null)
            {
                if (repository is DummyTeamRepository)
                {
                    // Kept because repository is overwritten below, yet the dummy's position is
                    // still needed to place the new connection.
                    ITeamRepository dummyRepositoryRef = repository;
                    // Dummy repository
                    // First, create a new connection
                    repository = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    if (repository == null)
                    {
                        // Bail without changing anything
                        if (e.RemovedItems.Count == 0)
                        {
                            // If there was nothing previoiusly selected, clear the selection
                            connectionCombo.SelectedIndex = -1;
                            return;
                        }
                        // If there was something selected before, restore that as thec selected item
                        programmatic = true;
                        // Setting SelectedItem raises SelectionChanged again; programmatic makes
                        // that nested call skip the refresh below, and it is reset right after.
                        connectionCombo.SelectedItem = e.RemovedItems[0];
                        programmatic = false;
                        return;
                    }
                    // Find where the dummy was in the list
                    int index = RepositoryListSource.IndexOf(dummyRepositoryRef);
                    // Insert the new repository connection before the dummy
                    RepositoryListSource.Insert(index, repository);
                    connectionCombo.SelectedIndex = index;
                    connectionCombo.SelectedItem = repository;
                }
                else
                {
                    // Reset the repository
                    wizardOutput.Repository = repository;
                }
                // Only recompute the pending children when not programmatically updating the combo
                if (!programmatic)
                {
                    // Workspaces can be listed only for a logged-in repository. Otherwise the tree
                    // is cleared and the login button offered.
                    if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        loginButton.IsEnabled = false;
                        RefreshWorkspaceList(repository);
                    }
                    else
                    {
                        loginButton.IsEnabled = true;
                        this.WorkspaceRoot = null;
                    }
                    // In tree mode Next stays disabled until a component is selected.
                    // previousenabled is set to match, so toggling the new-workspace radio off
                    // later restores the disabled state.
                    if (NewWorkspaceRadio.IsChecked == false)
                    {
                        previousenabled = false;
                        nextButton.IsEnabled = previousenabled;
                    }
                }

            }
        }

        // A flag to stop the recomputation of pending children from ocurring when a new connection is created and we programmatically reset to the old repository
        private bool programmatic = false;

        // A flag for the disabled state of the next button when "Create new Workspace" is pressed
        private bool previousenabled = false;

        /// <summary>
        /// Login runs the login flow for the selected repository. If the repository still is not
        /// logged in afterwards, the page is left unchanged.
        /// </summary>
        private void loginButton_Click(object sender, RoutedEventArgs e)
        {
            ITeamRepository repository = connectionCombo.SelectedItem as ITeamRepository;
            if (repository != null)
            {
                RepositoryConnectionUtils.Login(this, repository);
                if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    loginButton.IsEnabled = false;
                    RefreshWorkspaceList(repository);
                }
            }
        }

        /// <summary>
        /// Asks for a component name, validated by ComponentInput; a null or empty result adds
        /// nothing. The component is created only locally with NEW_COMPONENT ids. If the selected
        /// workspace's children are not yet resolved, the component is queued in
        /// pendingNewComponents under the workspace's ItemId. Otherwise a node is appended to the
        /// workspace straight away.
        /// </summary>
        private void newComponentButton_Click(object sender, RoutedEventArgs e)
        {
            TreeItem selected = WorkspaceTreeView.SelectedItem as TreeItem;
            if (selected != null)
            {
                Handle handle = selected.Handle as Handle;
                ComponentInput componentName = new ComponentInput(UiResources.NEW_COMPONENT_INPUT);
                InputDialog dialog = new InputDialog(sender as System.Windows.DependencyObject,
                    UiResources.NEWCOMPONENTNAME_DIALOG_TITLE, UiResources.ENTER_COMPONENT_NAME, componentName);
                WPFUtil.ShowModalDialog(dialog);
                if (dialog.Result != null && dialog.Result.Length > 0)
                {
                    Scm.Component newComponent = new Scm.Component();
                    newComponent.Name = dialog.Result;
                    newComponent.ItemId = NEW_COMPONENT;
                    newComponent.StateId = NEW_COMPONENT;
                    List<Scm.Component> children;
                    // A queued component is added to the tree later, when PopulateInBackground
                    // fills this workspace and appends it after the server's components.
                    if (PendingChildrenComputer.HasUnresolvedChildren(selected))
                    {
                        // we are still expanding children - defer
                        if (pendingNewComponents == null)
                        {
                            pendingNewComponents = new Dictionary<String, List<Scm.Component>>();
                        }
                        if (!pendingNewComponents.TryGetValue(handle.Workspace.ItemId, out children))
                        {
                            children = new List<Scm.Component>(1);
                            pendingNewComponents.Add(handle.Workspace.ItemId, children);
                        }
                        children.Add(newComponent);
                    }
                    else
                    {
                        TreeItem item = new TreeItem(dialog.Result, componentImage, selected);
                        item.Handle = new Handle(handle.Workspace, newComponent);
                        selected.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns Finished with the shared output after clearing any tree selection made obsolete
        /// by the new-workspace choice.
        /// </summary>
        private void finishButton_Click(object sender, RoutedEventArgs e)
        {
            FinalizePageOutput();
            WizardReturnEventArgs wizardReturnArgs = new WizardReturnEventArgs(WizardResult.Finished, wizardOutput);
            OverrideOnReturn(new ReturnEventArgs<WizardReturnEventArgs>(wizardReturnArgs));
        }

        #region Utility
        
        /// <summary>
        /// Checking the radio saves Next's current state in previousenabled and then derives Next
        /// from the name box and the login state; unchecking it restores the saved state. For
        /// example, with a component selected Next is enabled; checking the radio with an empty
        /// name disables it, and unchecking it enables Next again.
        /// </summary>
        private void NewWorkspaceRadio_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Create New Workspace being checked enables the name text box and disables the workspace tree
            bool checkChanged = (bool)((RadioButton)sender).IsChecked;

            NewWorkspaceTextBox.IsEnabled = checkChanged;
            WorkspaceTreeView.IsEnabled = !checkChanged;
            if (checkChanged)
            {
                NewWorkspaceTextBox.Focus();
            }

            // If turned on, go ahead and save next button state as well as disable the button
            if (checkChanged)
            {
                previousenabled = nextButton.IsEnabled;
                updateNewWorkspaceEnablements();
                return;
            }
            // If turned off, restore to previous state
            nextButton.IsEnabled = previousenabled;
        }
        private void NewWorkspaceTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            updateNewWorkspaceEnablements();
        }

        /// <summary>
        /// The login button's enablement tracks whether the selected repository is logged in, so
        /// Next is recomputed whenever that changes in new-workspace mode. The null check covers
        /// calls made before the radio field is assigned.
        /// </summary>
        private void Login_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (NewWorkspaceRadio != null && NewWorkspaceRadio.IsChecked == true)
            {
                updateNewWorkspaceEnablements();
            }
        }

        /// <summary>
        /// Next is enabled only when the name box is non-empty and the selected combo item is an
        /// ITeamRepository in the logged-in state. The typed name, even an empty one, is copied to
        /// the output on every call.
        /// </summary>
        private void updateNewWorkspaceEnablements()
        {
            // NextButton is enabled if there are characters in the workspace text box and a logged in repository is selected
            if (NewWorkspaceTextBox.Text.Length > 0 && connectionCombo.SelectedItem as ITeamRepository != null && ((ITeamRepository)connectionCombo.SelectedItem).State == TeamRepositoryState.STATE_LOGGED_IN)
            {
                nextButton.IsEnabled = true;
            }
            else
            {
                nextButton.IsEnabled = false;
            }


            // The new workspace name
            wizardOutput.NewWorkspace = NewWorkspaceTextBox.Text;
        }

        /// <summary>
        /// With a new workspace chosen, any workspace and component recorded from the tree are
        /// cleared, so the output never names both.
        /// </summary>
        private void FinalizePageOutput()
        {
            if (NewWorkspaceRadio != null && NewWorkspaceRadio.IsChecked == true)
            {
                // Clear out selected workspace and component
                wizardOutput.Workspace = null;
                wizardOutput.Component = null;
            }
        }

        // Class for validating the new component name
        public class ComponentInput : IValidateableInput, IDataErrorInfo
        {
            /// <summary>
            /// Starts with the NEW_COMPONENT_INPUT text as the proposed name.
            /// </summary>
            public ComponentInput(String value)
            {
                _value = value;

            }

            private String _value;
            private const String VALUE_COLUMN = "Value";

            public string Value
            {
                get { return _value; }
                set { _value = value; }
            }

            /// <summary>
            /// No object-level error is ever reported; validation happens per column in the
            /// indexer.
            /// </summary>
            public string Error
            {
                get
                {
                    return null;
                }
            }

            /// <summary>
            /// Only the "Value" column is checked: a null, empty or whitespace-only value yields
            /// the please-enter-a-name message. Any other column, or a non-blank name, yields null,
            /// meaning valid.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    String result = null;
                    if (columnName == VALUE_COLUMN)
                    {
                        if (Value == null || Value.Trim() == String.Empty)
                        {
                            result = UiResources.PLEASE_ENTER_COMPONENT_NAME;
                        }
                    }
                    return result;
                }
            }
        }
        #endregion


        /// <summary>
        /// Set once by the constructor from CheckForRepositories and read by the Loaded handler.
        /// </summary>
        bool cancelShare;
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Placeholder combo entry for creating a new connection. Only the ConnectionInfo and
        /// ServerInfo getters work, and every other member throws NotSupportedException. Code must
        /// therefore identify the dummy by its type before reading State or calling login members.
        /// </summary>
        private class DummyTeamRepository : ITeamRepository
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
                    // Each read returns a new connection info whose only set value is the
                    // NEW_DROPDOWN display name.
                    return new TeamRepositoryConnectionInfo() { Name = UiResources.NEW_DROPDOWN };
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
