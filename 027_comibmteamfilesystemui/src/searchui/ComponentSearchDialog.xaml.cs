/*
 * Modal dialog that gathers the inputs for a component search: a repository connection, a name
 * prefix and an owner filter. The repository combo lists existing connections plus a trailing
 * new-connection entry; choosing that entry opens a connection dialog, and cancelling it restores
 * the last real selection. UpdateControls enables login, search and the owner combo from the
 * selected repository's login state, and the repository and login handlers re-run it after each
 * change. Choosing "other user" or a team or project area opens a picker whose results are placed
 * ahead of the fixed owner choices. OnSearch ends the dialog and publishes SearchRepository,
 * PrefixToSearch, OwnedUser and OwnedUserType for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.process.ui.dialogs.processareapicker;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for ComponentSearchDialog.xaml
    /// </summary>
    public partial class ComponentSearchDialog : Window
    {
        /// <summary>
        /// The client is obtained once when the dialog is built and supplies the connections listed
        /// in the repository combo.
        /// </summary>
        private readonly ITeamRepositoryClient repositoryClient = TeamPlatform.GetTeamRepositoryClient();
        /// <summary>
        /// Null means no owner filter; the field is assigned only by SetOwnedUserInfo, which
        /// OnSearch calls.
        /// </summary>
        private UserData ownedUser;
        /// <summary>
        /// Holds the last selected entry that was not the new-connection entry, so a cancelled
        /// connection attempt can restore it.
        /// </summary>
        private RepositoryInfo savedRepoSelection;

        private readonly ObservableCollection<UserData> ownedUserData;
        private readonly ObservableCollection<RepositoryInfo> repositoryData;

        public ITeamRepository SearchRepository { get; private set; }

        public string OwnedUser
        {
            // Note we return null if its any user.
            get { return ownedUser == null ? null : ownedUser.ItemID; }
        }

        public OwnerType OwnedUserType
        {
            // UNKNOWN pairs with a null OwnedUser when no owner filter applies.
            get { return ownedUser == null ? OwnerType.UNKNOWN : ownedUser.Type; }
        }

        public string PrefixToSearch { get; private set; }

        public ComponentSearchDialog(DependencyObject parent)
        {
            InitializeComponent();
            WPFUtil.ParentToWin32Window(parent, this);
            // Search stays disabled until UpdateControls sees a logged-in repository.
            searchButton.IsEnabled = false;
            SearchRepository = null;
            ownedUser = null;

            // Fill in the ownedByCombo box with the defaults
            ownedUserData = new ObservableCollection<UserData>();
            // The combos bind to the observable collections through DataContext, so adding or
            // clearing items updates the lists directly.
            ownedByCombo.DataContext = ownedUserData;
            AddUserSelections();
            // Index 0 is the AnyUser entry on the initial fill.
            ownedByCombo.SelectedIndex = 0;

            // Fill in the repository combo box with existing connections
            repositoryData = new ObservableCollection<RepositoryInfo>();
            repoCombo.DataContext = repositoryData;
            FillRepositoryInfo();
            // Runs even when no connection exists, leaving every control disabled because nothing
            // is selected.
            UpdateControls();
        }

        private void OnRepositorySelect(object sender, SelectionChangedEventArgs e)
        {
            var repositoryInfo = GetRepositoryInfo();
            if (repositoryInfo != null)
            {
                if (repositoryInfo.IsNewRepository())
                {
                    // A connection returned by the dialog is inserted at the top of the list and
                    // selected.
                    ITeamRepository repo = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    if (repo != null)
                    {
                        repositoryInfo = new RepositoryInfo(repo);
                        repositoryData.Insert(0, repositoryInfo);
                        repoCombo.SelectedItem = repositoryInfo;
                    }
                    else
                    {
                        // If no real entry was selected before, savedRepoSelection is null and the
                        // combo ends with no selection.
                        repoCombo.SelectedItem = savedRepoSelection;
                    }
                }
                else
                {
                    // Remember ths selection in case user creates new connection and cancels it
                    savedRepoSelection = GetRepositoryInfo();
                }
                UpdateControls();
            }
        }

        private void OnLogin(object sender, RoutedEventArgs e)
        {
            var repositoryInfo = GetRepositoryInfo();
            // Login acts only on a real entry that is not yet logged in.
            if (repositoryInfo != null && !repositoryInfo.IsLoggedIn())
            {
                // Handle the case when it was logged out and now we need to login again.
                if (repositoryInfo.GetRepository() == null)
                {
                    ITeamRepository repo = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    repositoryInfo.SetRepository(repo);
                }
                else
                {
                    repositoryInfo.Login(this);
                }
            }
            UpdateControls();
        }

        private void OnSearch(object sender, RoutedEventArgs e)
        {
            var repositoryInfo = GetRepositoryInfo();
            if (repositoryInfo != null && repositoryInfo.IsLoggedIn())
            {
                // Setting DialogResult ends the modal dialog, but the rest of this handler still
                // runs, so the caller can read the values assigned below.
                DialogResult = true;
                SearchRepository = repositoryInfo.GetRepository();
                // The prefix is trimmed, so "  core " searches for "core".
                PrefixToSearch = componentTextBox.Text.Trim();
                SetOwnedUserInfo();
            }
            else
            {
                // Without a logged-in repository the dialog ends with false and the search
                // properties keep their previous values.
                DialogResult = false;
            }
        }

        private RepositoryInfo GetRepositoryInfo()
        {
            return repoCombo.SelectedItem as RepositoryInfo;
        }

        private void FillRepositoryInfo()
        {
            ITeamRepository[] repos = repositoryClient.GetTeamRepositories();
            if (repos != null && repos.Length > 0)
            {
                for (int i = 0; i < repos.Length; i++)
                {
                    // One entry is added per existing connection, and the first one is then
                    // selected.
                    repositoryData.Add(new RepositoryInfo(repos[i]));
                }
                repoCombo.SelectedIndex = 0;
            }

            // Add option to select new Connection
            repositoryData.Add(new RepositoryInfo(null));
        }

        private void SetOwnedUserInfo()
        {
            var selectedUser = ownedByCombo.SelectedItem as UserData;
            // "Any user", or no selection at all, means no owner filter.
            if (selectedUser == null || selectedUser.IsAnyUser)
            {
                ownedUser = null;
            }
            else if (selectedUser.IsCurrentUser)
            {
                // The current user is resolved when the search runs, from the selected
                // repository's logged-in user, and is typed as CONTRIBUTOR; OnSearch has already
                // checked that this repository is non-null.
                ownedUser = new UserData(GetRepositoryInfo().GetCurrentUserItemId(), GetRepositoryInfo().GetCurrentUserName(), GetRepositoryInfo().GetCurrentUserId(), OwnerType.CONTRIBUTOR);
            }
            else
            {
                // Entries added from the user or area pickers already carry their id, name and
                // owner type.
                ownedUser = selectedUser;
            }
        }

        private void UpdateControls()
        {
            var repositoryInfo = GetRepositoryInfo();
            if (repositoryInfo != null)
            {
                // Example: a listed connection that is logged out enables Login while disabling
                // Search and the owner combo; the new-connection entry never enables Login.
                loginButton.IsEnabled = !repositoryInfo.IsLoggedIn() && !repositoryInfo.IsNewRepository();
                ownedByCombo.IsEnabled = searchButton.IsEnabled = repositoryInfo.IsLoggedIn();
            }
            else
            {
                loginButton.IsEnabled = false;
                searchButton.IsEnabled = false;
                ownedByCombo.IsEnabled = false;
            }
        }

        private void AddUserSelections()
        {
            // This order fixes AnyUser at index 0 whenever no picked entries precede it.
            ownedUserData.Add(UserData.AnyUser);
            ownedUserData.Add(UserData.CurrentUserNode);
            ownedUserData.Add(UserData.OtherUserNode);
            ownedUserData.Add(UserData.OtherTeamPaArea);
        }

        private void FillUserList(List<ContributorWorkingCopy> contribList)
        {
            // A cancelled picker, or one returning nobody (null or empty), leaves the list
            // unchanged. Picked users go before the four fixed choices, so two picks give [user1,
            // user2, Any, Current, Other, Team] with user1 selected.
            if (contribList != null && contribList.Count > 0)
            {
                ownedUserData.Clear();
                foreach (var user in contribList)
                {
                    ownedUserData.Add(new UserData(user.ItemId, user.Name, user.UserId, OwnerType.CONTRIBUTOR));
                }
                AddUserSelections();
            }
            // Sets the user selections back to default
            ownedByCombo.SelectedIndex = 0;
        }

        private void OwnedByComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var userData = ownedByCombo.SelectedItem as UserData;
            RepositoryInfo repositoryInfo = GetRepositoryInfo();
            // Pickers open only for the "other user" or team/area choices and only with a
            // logged-in repository; the other choices take effect when the search runs.
            if (userData != null && repositoryInfo != null && repositoryInfo.IsLoggedIn())
            {
                if (userData.IsOtherUser)
                {
                    List<ContributorWorkingCopy> contribList = GetContributors(repositoryInfo.GetRepository());
                    FillUserList(contribList);
                }
                else if (userData.IsTeamPaArea)
                {
                    GetTeamProjectArea(repositoryInfo.GetRepository());
                }
            }
        }

        private List<ContributorWorkingCopy> GetContributors(ITeamRepository repository)
        {
            var dialog = new ContributorSelectionDialog(this, repository, true, FilesystemUIResources.SelectUsers, FilesystemUIResources.SelectUsersForSearch);
            WPFUtil.ShowModalDialog(dialog);
            // DialogResult is a nullable bool, so a cancelled or closed picker returns null here.
            if (dialog.DialogResult == true)
            {
                return dialog.GetSelectedContributors();
            }
            return null;
        }

        private void GetTeamProjectArea(ITeamRepository repository)
        {
            var dialog = new ProcessAreaPickerDialog(this, repository, true);
            WPFUtil.ShowModalDialog(dialog);
            if (dialog.DialogResult == true)
            {
                // An accepted pick replaces the list with the project area entry, then the team
                // area entry (each only if one was chosen), then the fixed choices. The area's
                // item id fills both id arguments.
                ownedUserData.Clear();
                if (dialog.SelectedProjectArea != null)
                {
                    ownedUserData.Add(new UserData(
                        dialog.SelectedProjectArea.DTO.ItemId,
                        dialog.SelectedProjectArea.DTO.Name,
                        dialog.SelectedProjectArea.DTO.ItemId,
                        OwnerType.PROJECT_AREA));
                }
                if (dialog.SelectedTeamArea != null)
                {
                    ownedUserData.Add(new UserData(
                        dialog.SelectedTeamArea.ItemId,
                        dialog.SelectedTeamArea.Name,
                        dialog.SelectedTeamArea.ItemId,
                        OwnerType.TEAM_AREA));
                }
                AddUserSelections();
            }
            // Sets the user selections back to default
            ownedByCombo.SelectedIndex = 0;
        }
    }
}
