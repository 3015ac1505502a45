/*
 * Lets the user build and reorder the list of work item queries for a team dashboard query
 * section, as the first wizard page. The page edits the `Queries` collection of the shared
 * `QuerySectionConfigurationData` in place. It blocks adding while any query's repository is not
 * logged in, and re-checks whenever a repository login event arrives. `Finish` and `GoNext` copy
 * the page's dirty flag onto the data object before handing control back to the wizard controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.common;
using com.ibm.team.process.client;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.dialogs.selectquerydialog;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.ui.wizards;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.teamdashboard;
using com.ibm.team.process.ui;

namespace com.ibm.team.workitem.ui.wizards.teamdashboard
{
    /// <summary>
    /// Interaction logic for AddQueryPage.xaml
    /// </summary>
    public partial class AddQueryPage : RTCPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Parameterless delegate type, used to post the connection check onto the page's
        /// dispatcher from the login event handler.
        /// </summary>
        private delegate void ValidateRepositoryConnection();

        /// <summary>
        /// Shared monitor taken by the remove and move handlers, so each edit and its `Selection`
        /// update happen under the same lock.
        /// </summary>
        private readonly Object lockobject = new Object();

        #region Member functions
        private QuerySectionConfigurationData configurationData;
        /// <summary>
        /// The same collection object as `configurationData.Queries` once `InitializeData` runs, so
        /// every add, remove or move here changes the wizard data directly.
        /// </summary>
        public WorkerThreadObservableCollection<QuerySectionInput> DisplayedQueryList;
        private QuerySectionInput selection;

        /// <summary>
        /// Setting this raises a change for `IsQuerySelected`, so anything bound to that property
        /// updates whenever the selection changes or is cleared.
        /// </summary>
        private QuerySectionInput Selection
        {
            set
            {
                selection = value;
                this.OnPropertyChanged("IsQuerySelected");
            }
            get
            {
                return selection;
            }
        }

        private bool errorMessageVisible = false;
        private bool listeningToLoginEvent = false;
        /// <summary>
        /// Set by add, remove and successful moves, and copied into `IsDirtyBitSet` on `Finish` or
        /// `GoNext`; it is never reset on this page.
        /// </summary>
        private bool isPageDirty = false;
        public bool ErrorMessageVisible
        {
            get
            {
                return errorMessageVisible;
            }
            set
            {
                errorMessageVisible = value;
                this.OnPropertyChanged("ErrorMessageVisible");
            }
        }
        public bool IsQuerySelected
        {
            get
            {
                return Selection != null;
            }
        }
        #endregion

        #region Constructors and Initializers
        public AddQueryPage(String wizardTitle, WizardController wizardController)
            : base(wizardTitle, wizardController)
        {
            InitializeComponent();
            
            // Falls back to an empty data object when the controller's `WizardData` is not a
            // `QuerySectionConfigurationData`, so later code can assume `configurationData` is
            // non-null.
            this.configurationData = wizardController.WizardData as QuerySectionConfigurationData;
            if (this.configurationData == null)
            {
                this.configurationData = new QuerySectionConfigurationData();
            }
            // Runs after `InitializeComponent`, because `InitializeData` and the error display
            // touch controls such as `queryListBox` and `errorSection`.
            InitializeData();
                       
            ButtonPanel.SetNavigationHandler(this);
        }
        /// <summary>
        /// Initialize the data shown in the UI
        /// </summary>
        private void InitializeData()
        {
			this.DisplayedQueryList = configurationData.Queries;
            this.queryListBox.DataContext = DisplayedQueryList;
            CheckForUnresolvedConnection();
        }
        /// <summary>
        /// Shows the login error for the first query whose repository is missing or not logged in,
        /// and keeps listening for logins; once none is left, it stops listening and re-enables the
        /// Add button.
        /// </summary>
        public void CheckForUnresolvedConnection()
        {
            String uri;
            ITeamRepository repository;
            //Check if any of the connections are unresolved
            if (configurationData.IsAnyConnectionUnresolved(out repository, out uri))
            {
                RegisterLoginEventListener();
                ShowErrorMessage(uri);
            }
            else
            {
                UnRegisterLoginEventListener();
                ClearErrorMessage();
            }
            return;
        }

        private void ShowErrorMessage(String repositoryUri)
        {
            this.tblock_errorMessage.Text = String.Format(WorkItemUIResources.LoginToRepositoryMessage, repositoryUri);
            // The URI is stored on the hyperlink so `OnErrorLinkClick` knows which repository to
            // connect to.
            this.link_errorMessage.Tag = repositoryUri;
            this.errorSection.Visibility = Visibility.Visible;
            this.addQueryButton.IsEnabled = false;
            ErrorMessageVisible = true;
        }

        private void ClearErrorMessage()
        {
            this.tblock_errorMessage.Text = String.Empty;
            this.errorSection.Visibility = Visibility.Collapsed;
            this.addQueryButton.IsEnabled = true;
            ErrorMessageVisible = false;
        }

        private void RegisterLoginEventListener()
        {
            //Listen to Login events.
            if (!listeningToLoginEvent)
            {
                TeamRepositoryEventMediator.DefaultInstance.RepositoryLoggedIn += OnRepositoryLogin;
                listeningToLoginEvent = true;
            }
        }

        private void UnRegisterLoginEventListener()
        {
            //Unregister from Login event
            if (listeningToLoginEvent)
            {
                TeamRepositoryEventMediator.DefaultInstance.RepositoryLoggedIn -= OnRepositoryLogin;
                listeningToLoginEvent = false;
            }
        }
        /// <summary>
        /// When the user logs in succesfully, onRepositeryLogin is invoked.
        /// Check for errors from login result and fire appropriate messages on the UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="repositoryOperationEventArgs"></param>
        private void OnRepositoryLogin(object sender,
            RepositoryOperationEventArgs repositoryOperationEventArgs)
        {
            //Setting up a delegate and invoking it on the UI thread to avoid threading errors.
            ValidateRepositoryConnection ValidateConnection
                = delegate()
                {
                    CheckForUnresolvedConnection();
                };
            // `BeginInvoke` queues the check without waiting, so the login handler returns at
            // once; the check then runs on the UI thread, where it may touch controls.
            this.Dispatcher.BeginInvoke(ValidateConnection,
               System.Windows.Threading.DispatcherPriority.Normal);
        }
        #endregion


         #region Event handlers
        /// <summary>
        /// Handles user logins to the repository
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnErrorLinkClick(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink)
            {
                Hyperlink link = (sender as Hyperlink);
                String repositoryUri = link.Tag as String;
                // A missing or empty URI in the tag means there is nothing to connect to, so the
                // click is ignored.
                if (!String.IsNullOrEmpty(repositoryUri))
                {
                    ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(repositoryUri);
                    //If the repository is not yet logged in, invoke the NewConnection wizard
                    if (repository == null)
                    {
                        RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    }
                    else
                    {
                        RepositoryConnectionUtils.Login(this, repository);
                    }
                }
            }
        }

        private void OnAddQuery(object sender, RoutedEventArgs e)
        {
            // When no project area is logged in, the user is first asked to connect to some, so
            // the query dialog has something to browse.
            if (!AreAnyLoggedInProjectAreas())
            {
                // if not, connect to project areas
                ProcessWizardLauncher.ConnectToProjectAreas(this);
            }

            SelectWorkitemQueryDialog selectQueryDialog = new SelectWorkitemQueryDialog(true, true);

            com.ibm.team.foundation.ui.wpf.WPFUtil.ShowModalDialog(selectQueryDialog);

            // `DialogResult` is a nullable bool, so null (dialog closed without a result) counts
            // the same as false, and nothing is added.
            if (selectQueryDialog.DialogResult != null && (bool)selectQueryDialog.DialogResult)
            {
                List<QueryDTO> selectedQueries = selectQueryDialog.SelectedQueryList;
                List<ProjectAreaWorkingCopy> projectAreaList = selectQueryDialog.ProjectAreaList;
                // Queries and project areas are paired by position, and the loop stops at the
                // shorter list; for example, 3 queries and 2 project areas add only the first 2
                // pairs. Pairs with a null entry are skipped.
                for (int i = 0; i < selectedQueries.Count && i < projectAreaList.Count; i++)
                {
                    QueryDTO selectedQuery = selectedQueries[i];
                    ProjectAreaWorkingCopy projectArea = projectAreaList[i];
                    if (selectedQuery != null && projectArea != null)
                    {
                        QuerySectionInput input
                            = new QuerySectionInput(projectArea.Parent, projectArea, selectedQuery.ItemId, selectedQuery.Name);
                        DisplayedQueryList.Add(input);
                    }
                }
                // The page is marked dirty whenever the dialog is confirmed, even if no pair was
                // added.
                isPageDirty = true;
            }
        }
        private void OnRemoveQuery(object sender, RoutedEventArgs e)
        {
            if (Selection != null)
            {
                lock(lockobject)
                {
                    DisplayedQueryList.Remove(Selection);
                    // Clearing `Selection` after the removal raises `IsQuerySelected` as false, so
                    // actions that need a selection turn off.
                    Selection = null;
                }

                isPageDirty = true;
            }
        }

        private void OnMoveQueryUp(object sender, RoutedEventArgs e)
        {
            lock (lockobject)
            {
                if (Selection != null)
                {
                    int index = DisplayedQueryList.IndexOf(Selection);
                    // Index 0 is already at the top, so nothing moves; from index 2, the item is
                    // removed and re-inserted at 1.
                    if (index > 0)
                    {
                        DisplayedQueryList.RemoveAt(index);
                        DisplayedQueryList.Insert(index - 1, Selection);
                        // Reselecting the item at its new position keeps it highlighted, and fires
                        // `OnQuerySelectionChange` with the same item.
                        this.queryListBox.SelectedIndex = index - 1;
                        isPageDirty = true;
                    }
                }
            }
        }

        private void OnMoveQueryDown(object sender, RoutedEventArgs e)
        {
            lock (lockobject)
            {
                if (selection != null)
                {
                    int index = DisplayedQueryList.IndexOf(Selection);
                    // The last item cannot move down; with 4 items, index 3 is left in place,
                    // while index 1 is re-inserted at 2.
                    if (index < DisplayedQueryList.Count - 1)
                    {
                        DisplayedQueryList.RemoveAt(index);
                        DisplayedQueryList.Insert(index + 1, Selection);
                        this.queryListBox.SelectedIndex = index + 1;
                        isPageDirty = true;
                    }
                }
            }
        }
        public override void Finish()
        {
            // The dirty flag is copied onto the data object before `OnReturn`, so the data passed
            // back already carries it.
            if (this.isPageDirty)
            {
                this.configurationData.IsDirtyBitSet = true;
            }
            this.Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finish, this.configurationData));
            // `IsFinished` is set only after `OnReturn` has been called.
            this.configurationData.IsFinished = true;
        }

        public override void Cancel()
        {
            this.configurationData.IsFinished = false;
            base.Cancel();
        }
        public override void GoNext()
        {
            if (this.isPageDirty)
            {
                // The next page works with the controller's `WizardData`, so the flag is set on it
                // before moving on.
                this.configurationData.IsDirtyBitSet = true;
            }
            base.GoNext();
        }
        private void OnQuerySelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox)
            {
                Object selectedItem = (sender as ListBox).SelectedItem;
                // Only `QuerySectionInput` items are taken; when the list box selection becomes
                // empty, `Selection` keeps its previous value.
                if (selectedItem is QuerySectionInput)
                {
                    this.Selection = selectedItem as QuerySectionInput;
                }
            }
        }
        #endregion

        #region Private Helper functions

        private bool AreAnyLoggedInProjectAreas()
        {
            // Only the count is used, to decide whether `OnAddQuery` must first ask the user to
            // connect to project areas.
            List<ProjectAreaWorkingCopy> projectAreas = ProcessClient.DefaultInstance.GetLoggedInProjectAreas(true);
            return projectAreas.Count > 0;
        }
        #endregion

        #region Property Changed events
        protected event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The interface event is implemented explicitly and forwards to the protected
        /// `PropertyChanged`, so bindings subscribe through `INotifyPropertyChanged`.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                this.PropertyChanged += value;
            }
            remove
            {
                this.PropertyChanged -= value;
            }
        }
        protected void OnPropertyChanged(String propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
