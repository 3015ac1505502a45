/*
 * Dialog that collects the inputs for a workspace and stream search: a repository, a name pattern,
 * an owner (any, current, chosen contributors, or a team or project area) and whether to search
 * streams, workspaces or both. The constructor fills the owner combo with fixed choices and the
 * repository combo with known connections plus a trailing "new repository" placeholder.
 * UpdateControls then enables Login and Search to match the selected repository's state and the
 * max-results text. Choosing the placeholder or a picker entry opens a further dialog and rewrites
 * the combo's contents. OnSearch sets DialogResult and, only on success, copies the repository,
 * trimmed pattern and owner into the public properties that the caller reads afterwards.
 */
using System;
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
using com.ibm.team.process.ui.dialogs.processareapicker;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;

namespace com.ibm.team.filesystem.ui.searchui
{
    public partial class WorkspaceStreamSearchDialog : System.Windows.Window
    {
        private readonly ITeamRepositoryClient repositoryClient = TeamPlatform.GetTeamRepositoryClient();

        /// <summary>
        /// Set only in OnSearch from the trimmed text box; before a successful search it is null.
        /// </summary>
        private string namePattern;

        public ITeamRepository SearchRepository { get; private set; }

        public string OwnedUser { get; private set; }

        public string OwnedUserName { get; set; }

        public string NamePattern
        {
            get
            {
                // A blank pattern yields null instead of a match-everything pattern.
                if (string.IsNullOrEmpty(namePattern))
                {
                    return null;
                }

                return convertToQueryPattern(namePattern);
            }
        }

        /// <summary>
        /// Convert from a windows style wildcard string to a DB style wild card string
        /// </summary>
        private static string convertToQueryPattern(string text)
        {
            // Wraps the text in % unless it already starts or ends with *, maps * to % and ? to _,
            // and escapes literal %, _ and \ with a backslash. Example: "ab*" becomes "%a", then
            // "%ab", then "%ab%" with no extra trailing % because the last character is *; "a?c"
            // becomes "%a_c%". This loop needs at least one character, which NamePattern
            // guarantees.
            string sqlQueryText = string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                if (i == 0 && text[i] != '*')
                {
                    sqlQueryText += "%";
                }
                char ch = text[i];
                switch (ch)
                {
                    case '*':
                        sqlQueryText += "%";
                        break;
                    case '?':
                        sqlQueryText += "_";
                        break;
                    case '%':
                        sqlQueryText += "\\%";
                        break;
                    case '_':
                        sqlQueryText += "\\_";
                        break;
                    case '\\':
                        sqlQueryText += "\\\\";
                        break;
                    default:
                        sqlQueryText += ch;
                        break;
                }

                if (i == text.Length - 1 && text[i] != '*')
                {
                    sqlQueryText += "%";
                }
            }

            return sqlQueryText;
        }

        public bool SearchStreams
        {
            // "All above" counts as both streams and workspaces; an unset (null) check state
            // counts as false.
            get { return (streamsButton.IsChecked ?? false) || (allAboveButton.IsChecked ?? false); }
        }

        public bool SearchWorkspaces
        {
            get { return (workspacesButton.IsChecked ?? false) || (allAboveButton.IsChecked ?? false); }
        }

        public int MaxResults
        {
            // Read from the shared SearchPersistedData instance, which is also the data context of
            // the max-results text box, so it reflects what was typed there.
            get { return SearchPersistedData.Instance.MaxResults; }
        }

        private RepositoryInfo savedRepoSelection;

        private readonly ObservableCollection<UserData> ownedUserData;

        private readonly ObservableCollection<RepositoryInfo> repositoryData;

        public WorkspaceStreamSearchDialog(DependencyObject parent)
        {
            InitializeComponent();
            WPFUtil.ParentToWin32Window(parent, this);

            searchButton.IsEnabled = false;
            this.SearchRepository = null;
            this.OwnedUser = null;

            ownedUserData = new ObservableCollection<UserData>();
            ownedByCombo.DataContext = ownedUserData;
            AddUserSelections();
            ownedByCombo.SelectedIndex = 0;

            repositoryData = new ObservableCollection<RepositoryInfo>();
            repoCombo.DataContext = repositoryData;
            FillRepositoryInfo();

            maxResultsLabel.Content = FilesystemUIResources.MaxResults;
            maxResultsTextBox.DataContext = SearchPersistedData.Instance;
            integerValidtionRule.ErrorMessage = FilesystemUIResources.MaxResultsErrorMsg;
            integerValidtionRule.CheckForPositiveNumber = true;

            UpdateControls();
        }

        public void SetInitialInput(ITeamRepository repository, string itemId, string name, string userId, OwnerType type, bool searchStreams, bool searchWorkspaces)
        {
            // If the repository is not in the list, the index is -1 and the combo shows no
            // selection.
            repoCombo.SelectedIndex = GetSelectedRepositoryIndex(repository);
            UserData user = new UserData(itemId, name, userId, type);
            // The supplied owner goes to the top of the owner list, ahead of the fixed choices.
            ownedUserData.Insert(0, user);

            // Both flags together select "all above"; otherwise each button is set on its own.
            if (searchWorkspaces && searchStreams)
                allAboveButton.IsChecked = true;
            else
            {
                workspacesButton.IsChecked = searchWorkspaces;
                streamsButton.IsChecked = searchStreams;
            }
            UpdateControls();
        }

        private int GetSelectedRepositoryIndex(ITeamRepository repository)
        {
            for (int i = 0; i < repositoryData.Count; i++)
                if (Equals(repositoryData[i].GetRepository(), repository))
                    return i;

            // Matching uses Equals on the repository objects; -1 means not found.
            return -1;
        }

        private void FillRepositoryInfo()
        {
            ITeamRepository[] repos = repositoryClient.GetTeamRepositories();
            if (repos != null && repos.Length > 0)
            {
                for (int i = 0; i < repos.Length; i++)
                    repositoryData.Add(new RepositoryInfo(repos[i]));

                // The first real connection is selected only when one exists; with none, nothing
                // is selected.
                repoCombo.SelectedIndex = 0;
            }
            // The placeholder is always last, so new connections inserted at index 0 stay above
            // it.
            repositoryData.Add(new RepositoryInfo(null));
        }

        private void OnRepositorySelect(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            RepositoryInfo repositoryInfo = GetRepositoryInfo();
            if (repositoryInfo != null)
            {
                if (repositoryInfo.IsNewRepository())
                {
                    // Choosing the placeholder opens the new-connection dialog. On success the
                    // connection gets its own entry at the top and is selected; on cancel the
                    // selection goes back to the last real repository, which may be null.
                    ITeamRepository newRepo = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    if (newRepo != null)
                    {
                        repositoryInfo = new RepositoryInfo(newRepo);
                        repositoryData.Insert(0, repositoryInfo);
                        repoCombo.SelectedItem = repositoryInfo;
                    }
                    else
                        repoCombo.SelectedItem = savedRepoSelection;
                }
                else
                    savedRepoSelection = GetRepositoryInfo();

                UpdateControls();
            }
        }

        private void OnLogin(object sender, System.Windows.RoutedEventArgs e)
        {
            RepositoryInfo repoInfo = GetRepositoryInfo();
            if (repoInfo != null && !repoInfo.IsLoggedIn())
            {
                // A repository with no connection gets one through the new-connection dialog
                // instead of logging in. SetRepository ignores a null result.
                if (repoInfo.GetRepository() == null)
                {
                    ITeamRepository repo = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    repoInfo.SetRepository(repo);
                }
                else
                    repoInfo.Login(this);
            }

            UpdateControls();
        }

        private void MaxResultsTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateControls();
        }

        private void OnSearch(object sender, System.Windows.RoutedEventArgs e)
        {
            RepositoryInfo repoInfo = GetRepositoryInfo();
            if (repoInfo != null && repoInfo.IsLoggedIn())
            {
                // DialogResult is set before the output properties are filled.
                DialogResult = true;
                this.SearchRepository = repoInfo.GetRepository();
                namePattern = namePatternTextBox.Text.Trim();

                SetOwnedUserInfo();
                return;
            }

            DialogResult = false;
        }

        private void UpdateControls()
        {
            RepositoryInfo repoInfo = GetRepositoryInfo();
            if (repoInfo != null)
            {
                // Login applies only to an existing connection that is not logged in.
                loginButton.IsEnabled = !repoInfo.IsLoggedIn() && !repoInfo.IsNewRepository();
                // The owner combo follows login state. Search also needs a positive whole number
                // of max results. Example: "0" parses but fails the > 0 test, and "abc" fails to
                // parse and leaves maxResults at 0.
                searchButton.IsEnabled = ownedByCombo.IsEnabled = repoInfo.IsLoggedIn();
                int maxResults;
                searchButton.IsEnabled &= int.TryParse(maxResultsTextBox.Text, out maxResults);
                searchButton.IsEnabled &= (maxResults > 0);
            }
            else
            {
                loginButton.IsEnabled = false;
                searchButton.IsEnabled = false;
                ownedByCombo.IsEnabled = false;
            }
        }

        private RepositoryInfo GetRepositoryInfo()
        {
            return repoCombo.SelectedItem as RepositoryInfo;
        }

        private void SetOwnedUserInfo()
        {
            UserData selectedUser = ownedByCombo.SelectedItem as UserData;
            // No selection or "any user" clears the owner and reports the localized "unknown"
            // name.
            if (selectedUser == null || selectedUser.IsAnyUser)
            {
                this.OwnedUser = null;
                this.OwnedUserName = FilesystemUIResources.Unknown;
            }
            else if (selectedUser.IsCurrentUser)
            {
                // The current user is looked up from the repository at search time, not taken from
                // the combo entry.
                this.OwnedUser = GetRepositoryInfo().GetCurrentUserItemId();
                this.OwnedUserName = GetRepositoryInfo().GetCurrentUserName();
            }
            else
            {
                this.OwnedUser = selectedUser.ItemID;
                this.OwnedUserName = selectedUser.Name;
            }
        }

        private void AddUserSelections()
        {
            // The four fixed choices are appended after any concrete owners, so index 0 selects a
            // concrete owner when one exists.
            ownedUserData.Add(UserData.AnyUser);
            ownedUserData.Add(UserData.CurrentUserNode);
            ownedUserData.Add(UserData.OtherUserNode);
            ownedUserData.Add(UserData.OtherTeamPaArea);
        }

        private void FillUserList(List<ContributorWorkingCopy> contribList)
        {
            // Chosen contributors replace the whole list and are followed by the fixed choices. A
            // cancelled or empty pick leaves the list unchanged.
            if (contribList != null && contribList.Count > 0)
            {
                ownedUserData.Clear();
                foreach (var contrib in contribList)
                {
                    ownedUserData.Add(new UserData(contrib.ItemId, contrib.Name, contrib.UserId, OwnerType.CONTRIBUTOR));
                }
                AddUserSelections();
            }

            // Moves the selection to the first entry, either the first chosen contributor or the
            // current first item.
            ownedByCombo.SelectedIndex = 0;
        }

        private void OwnedByComboSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UserData selectedUser = ownedByCombo.SelectedItem as UserData;
            RepositoryInfo currentRepo = GetRepositoryInfo();

            if (selectedUser != null && currentRepo != null && currentRepo.IsLoggedIn())
            {
                // Selecting one of these two entries opens a picker, but only while a logged-in
                // repository is selected.
                if (selectedUser.IsOtherUser)
                {
                    List<ContributorWorkingCopy> contribList = GetContributors(currentRepo.GetRepository());
                    FillUserList(contribList);
                }
                else if (selectedUser.IsTeamPaArea)
                    GetTeamProjectArea(currentRepo.GetRepository());
            }
        }

        private List<ContributorWorkingCopy> GetContributors(ITeamRepository repository)
        {
            ContributorSelectionDialog contributorSelectionDialog = new ContributorSelectionDialog(this, repository, true, FilesystemUIResources.SelectUsers, FilesystemUIResources.SelectUsersForSearch);
            WPFUtil.ShowModalDialog(contributorSelectionDialog);
            if (contributorSelectionDialog.DialogResult ?? false)
            {
                return contributorSelectionDialog.GetSelectedContributors();
            }
            // null means the picker was cancelled.
            return null;
        }

        private void GetTeamProjectArea(ITeamRepository repository)
        {
            ProcessAreaPickerDialog dialog = new ProcessAreaPickerDialog(this, repository, true);
            WPFUtil.ShowModalDialog(dialog);

            if (dialog.DialogResult ?? false)
            {
                // On OK the list is rebuilt from the chosen project area and/or team area, with
                // the item ID also passed as the user ID, followed by the fixed choices. If
                // neither area was chosen, only the fixed choices remain.
                ownedUserData.Clear();
                if (dialog.SelectedProjectArea != null)
                    ownedUserData.Add(new UserData(dialog.SelectedProjectArea.DTO.ItemId, dialog.SelectedProjectArea.DTO.Name, dialog.SelectedProjectArea.DTO.ItemId, OwnerType.PROJECT_AREA));

                if (dialog.SelectedTeamArea != null)
                    ownedUserData.Add(new UserData(dialog.SelectedTeamArea.ItemId, dialog.SelectedTeamArea.Name, dialog.SelectedTeamArea.ItemId, OwnerType.TEAM_AREA));

                AddUserSelections();
            }
            // Reset on both OK and cancel, so the selection moves to the first entry.
            ownedByCombo.SelectedIndex = 0;
        }
    }
}
