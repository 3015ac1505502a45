/*
 * Collects the criteria for a snapshot search in a modal dialog. The criteria are a repository, an
 * owning workspace or stream chosen through a picker, an owner filter and a name prefix. The
 * caller reads the public properties after the dialog returns true. UpdateControls is called after
 * each change and keeps enablement consistent. Login is enabled only for a selected repository
 * that is not logged in and is not the new-repository entry. The picker needs a login. Search
 * needs a login plus a chosen owning object. The owner filter applies only when that object is a
 * stream. The owner combo starts with three fixed entries. Choosing the other-user entry opens a
 * contributor picker, whose choices are put in front of those fixed entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.filesystem.ui.searchui
{
    public partial class SnapshotSearchDialog : Window
    {
        public ITeamRepository SearchRepository { get; private set; }

        /// <summary>
        /// Holds the last real repository selection. The combo reverts to it when creating a new
        /// connection from the combo is cancelled.
        /// </summary>
        private RepositoryInfo             savedRepoSelection;
        public string                      OwnedUser { get; private set; }
        public string                      PrefixToSearch { get; private set; }
        private readonly ObservableCollection<UserData>       ownedUserData;
        private readonly ObservableCollection<RepositoryInfo> repositoryData;
        public string                      OwningRepoObject { get; private set; }
        public bool                        IsOwningRepoObjectStream { get; private set; }
        /// <summary>
        /// Reads the text box directly, so it reflects the name last set by the picker. It is empty
        /// after UpdateControls clears the box.
        /// </summary>
        public string                      OwningRepoObjectName { get { return owningRepositoryObject.Text; } }

        /// <summary>
        /// Initialized before the constructor body runs, so FillRepositoryInfo can use it.
        /// </summary>
        private readonly ITeamRepositoryClient repositoryClient = TeamPlatform.GetTeamRepositoryClient ();

        public SnapshotSearchDialog(DependencyObject parent)
        {
            InitializeComponent ();
            WPFUtil.ParentToWin32Window( parent, this );
            searchButton.IsEnabled = false;
            SearchRepository = null;
            OwnedUser = null;
            ownedUserData = new ObservableCollection<UserData> ();
            // The owner list is filled before the repositories. Index 0 is then the any-user
            // entry, because AddUserSelections adds it first.
            ownedByCombo.DataContext = ownedUserData;
            AddUserSelections ();
            ownedByCombo.SelectedIndex = 0;
            repositoryData = new ObservableCollection<RepositoryInfo> ();
            repoCombo.DataContext = repositoryData;
            FillRepositoryInfo ();
            // Runs last, when both combos are populated, to set the initial enablement.
            UpdateControls ();
        }

        private void OnRepositorySelect(object sender, SelectionChangedEventArgs e)
        {
            var selection = GetRepositoryInfo();
            if (selection != null)
            {
                // Selecting the new-repository entry prompts for a connection instead of keeping
                // that entry selected.
                if (selection.IsNewRepository())
                {
                    var repo = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    if (repo != null)
                    {
                        selection = new RepositoryInfo(repo);
                        // The new connection is inserted at the top, so the new-repository entry
                        // stays last.
                        repositoryData.Insert(0, selection);
                        repoCombo.SelectedItem = selection;
                    } else
                    {
                        repoCombo.SelectedItem = savedRepoSelection;
                    }
                } else
                {
                    savedRepoSelection = GetRepositoryInfo();
                }
                UpdateControls();
            }
        }

        private void OnLogin(object sender, RoutedEventArgs e)
        {
            RepositoryInfo repo = GetRepositoryInfo();
            // A repository entry with no repository object gets a new connection created for it.
            // Otherwise it logs in.
            if (repo != null && !repo.IsLoggedIn())
            {
                if (repo.GetRepository() == null)
                {
                    ITeamRepository returned = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    repo.SetRepository(returned);
                }
                else
                {
                    repo.Login(this);
                }
                // The owner list is rebuilt from the three fixed entries, with any-user selected,
                // after a login attempt.
                ownedUserData.Clear();
                AddUserSelections();
                ownedByCombo.SelectedItem = UserData.AnyUser;
            }
            UpdateControls ();
        }

        private void OnSearch(object sender, RoutedEventArgs e)
        {
            var repoInfo = GetRepositoryInfo();
            if (repoInfo != null && repoInfo.IsLoggedIn()) {
                // Setting DialogResult closes the dialog. The properties assigned next are still
                // in place when the caller reads them after the modal call returns.
                DialogResult = true;
                SearchRepository = repoInfo.GetRepository ();
                // The prefix is trimmed, so surrounding spaces never reach the search.
                PrefixToSearch = componentTextBox.Text.Trim();
                SetOwnedUserInfo ();
            } else
            {
                // Without a logged-in repository the dialog closes with false and no criteria.
                DialogResult = false;
            }
        }

        private RepositoryInfo GetRepositoryInfo()
        {
            return repoCombo.SelectedItem as RepositoryInfo;
        }

        #region unlogged on repo retreive 

        private void FillRepositoryInfo()
        {
            var repos =repositoryClient.GetTeamRepositories ();
            if (repos != null && repos.Length > 0)
            {
                for( int i = 0; i < repos.Length; i++)
                {
                    repositoryData.Add (new RepositoryInfo(repos[i] ) );
                }
                repoCombo.SelectedIndex = 0; // default to first
            }
            // following is a bit of a hack but necessary to get combo to someday call back to create new repository
            repositoryData.Add (new RepositoryInfo(null));
        }

        #endregion

        #region who owns 

        private void SetOwnedUserInfo()
        {
            var user = ownedByCombo.SelectedItem as UserData;
            // Any-user or no selection maps to null, meaning no owner filter. Current-user maps to
            // the logged-in user's item ID, and a listed contributor maps to its ItemID.
            if (user == null || user.IsAnyUser)
            {
                OwnedUser = null;
            } else if (user.IsCurrentUser)
            {
                OwnedUser = GetRepositoryInfo ().GetCurrentUserItemId ();
            } else
            {
                OwnedUser = user.ItemID;
            }
        }

        private void AddUserSelections()
        {
            ownedUserData.Add(UserData.AnyUser);
            ownedUserData.Add(UserData.CurrentUserNode);
            ownedUserData.Add(UserData.OtherUserNode);
        }

        #endregion

        #region enablement 

        private void UpdateControls()
        {
            var info = GetRepositoryInfo ();
            if (info != null)
            {
                bool loggedIn = info.IsLoggedIn ();
                // Login stays disabled for the new-repository entry, which selection handling
                // deals with instead.
                loginButton.IsEnabled = !loggedIn && !info.IsNewRepository();
                selectOwningObject.IsEnabled = loggedIn;
                searchButton.IsEnabled = loggedIn && !string.IsNullOrEmpty(OwningRepoObject);
                // The owner filter is usable only when the chosen owning object is a stream.
                ownedByCombo.IsEnabled = loggedIn && IsOwningRepoObjectStream;
            } else
            {
                loginButton.IsEnabled = false;
                searchButton.IsEnabled = false;
                ownedByCombo.IsEnabled = false;
                selectOwningObject.IsEnabled = false;
                // With no repository selected, the owning-object text is cleared and the owner
                // filter resets to any-user.
                owningRepositoryObject.Clear ();
                ownedByCombo.SelectedItem = UserData.AnyUser;
            }
        }

        #endregion

        #region owning object retrieval 

        private void OnSelectOwningObject(object sender, RoutedEventArgs e)
        {
            var wsInfo = GetRepositoryInfo ();
            // The repository is not checked here. The picker button is enabled only while a
            // selected repository is logged in.
            var dataContext = new WorkspaceStreamPickerDataContext ( wsInfo.GetRepository () );
            var picker = new WorkspaceStreamPickerDialog (this, dataContext);
            WPFUtil.ShowModalDialog (picker);
            if ( picker.DialogResult == true && picker.SelectedWorkspace != null )
            {
                var data = picker.SelectedWorkspace;
                OwningRepoObject = data.ItemId;
                owningRepositoryObject.Text = data.Name;
                IsOwningRepoObjectStream = data.Stream;
                // Choosing a new owning object resets the owner filter to any-user before
                // enablement is recomputed.
                ownedByCombo.SelectedItem = UserData.AnyUser;
                UpdateControls();
            }
        }

        #endregion

        #region user retrieval 

        private void FillUserList(List<ContributorWorkingCopy> contribList)
        {
            // A null or empty contributor list, for example from a cancelled selection dialog,
            // leaves the owner entries unchanged.
            if (contribList != null && contribList.Count > 0)
            {
                ownedUserData.Clear ();
                foreach (var contributor in contribList)
                {
                    // Contributors are added before the fixed entries, so after a refill index 0
                    // is the first contributor.
                    ownedUserData.Add(new UserData(contributor.ItemId, contributor.Name, contributor.UserId, OwnerType.CONTRIBUTOR));
                }
                AddUserSelections ();
            }
            // Index 0 is the first contributor when the list was just refilled. Otherwise it is
            // whatever heads the unchanged list, which is the any-user entry when the list holds
            // only the fixed entries.
            ownedByCombo.SelectedIndex = 0; // just select any
        }

        private void OwnedByComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var user = ownedByCombo.SelectedItem as UserData;
            var repo = GetRepositoryInfo ();
            // The contributor dialog opens only for the other-user entry with a logged-in
            // repository. Other selections just change the filter.
            if (user != null && user.IsOtherUser && repo != null && repo.IsLoggedIn())
            {
                FillUserList(GetContributors(repo.GetRepository ()));
            }
        }

        private List<ContributorWorkingCopy> GetContributors(ITeamRepository repository)
        {
            var dialog = new ContributorSelectionDialog(this, repository, true, FilesystemUIResources.SelectUsers,
                                                        FilesystemUIResources.SelectUsersForSearch);
            WPFUtil.ShowModalDialog(dialog);
            // DialogResult is a nullable bool; only true returns the chosen contributors, and any
            // other result returns null.
            if (dialog.DialogResult == true)
            {
                return dialog.GetSelectedContributors();
            } else
            {
                return null;
            }
        }

        #endregion
    }
}
