/*
 * Collects change-set search criteria in a modal WPF window and hands them back through public
 * properties once the user presses Search. The repository combo drives the other controls:
 * choosing or logging into a repository resets the location, component and modifies-file choices.
 * UpdateControls recomputes which controls are enabled after each change. The location, component
 * and user combos hold special nodes (any, browse or other) next to concrete entries; picking a
 * browse or other node opens a picker dialog and inserts or fills in the real choice. OnSearch
 * turns the current selections into a ParmsChangeSetSearchCriteria, where special nodes become
 * null filters, and closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.service.rest;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.service;

namespace com.ibm.team.filesystem.ui.searchui {
    /// <summary>
    /// Interaction logic for ChangeSetSearchDialog.xaml
    /// </summary>
    public partial class ChangeSetSearchDialog : Window {
        /// <summary>
        /// Assigned together with SearchCriteria only in OnSearch, just before the dialog closes
        /// with a true result; both stay null when the dialog is cancelled or no logged-in
        /// repository is selected.
        /// </summary>
        public ITeamRepository SearchRepository {
            get;
            private set;
        }
        public ParmsChangeSetSearchCriteria SearchCriteria {
            get;
            private set;
        }
        /// <summary>
        /// Filled by GetSearchParms from the trimmed name box, so an empty or blank entry yields
        /// null rather than an empty string. It is kept apart from the criteria object, so callers
        /// read it separately.
        /// </summary>
        public string PrefixName {
            get;
            private set;
        }
        /// <summary>
        /// Reads the shared SearchPersistedData instance that the constructor binds to the
        /// max-results text box; GetSearchParms copies this value into the criteria length.
        /// </summary>
        public int MaxResults {
            get { return SearchPersistedData.Instance.MaxResults; }
        }
        /// <summary>
        /// Holds the item ID of the file picked through the browse button. ClearModifiesItem resets
        /// it whenever the repository, component or location changes, because the file was chosen
        /// within that scope.
        /// </summary>
        public string ModifiesItem {
            get;
            set;
        }

        private readonly ITeamRepositoryClient repositoryClient = TeamPlatform.GetTeamRepositoryClient();
        /// <summary>
        /// Reference point for GetTimeStampFromDate, which turns dates into milliseconds counted
        /// from the start of 1970.
        /// </summary>
        private readonly DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// Last repository entry selected in the normal way, restored when the user cancels
        /// creating a new connection.
        /// </summary>
        private RepositoryInfo savedRepoSelection = null;
        /// <summary>
        /// Full workspace or stream fetched by OnLocationSelect; CheckComponentAndWorksapce reads
        /// its component flows only while its ID is still the selected location.
        /// </summary>
        private Workspace selectedLocation = null;

        private readonly ObservableCollection<LocationData> locationData;
        private readonly ObservableCollection<ComponentData> componentData;
        private readonly ObservableCollection<UserData> creatorUserData;
        private readonly ObservableCollection<UserData> suspendedUserData;
        private readonly ObservableCollection<RepositoryInfo> repositoryData;

        public ChangeSetSearchDialog(DependencyObject parent) {
            InitializeComponent();
            this.createdAfterCheckLabel.Content = FilesystemUIResources.CreatedAfter;
            this.createdBeforeCheckLabel.Content = FilesystemUIResources.CreatedBefore;
            WPFUtil.ParentToWin32Window(parent, this);
            SearchRepository = null;
            SearchCriteria = null;
            this.searchButton.IsEnabled = false;

            // The collections are created and bound before FillRepositoryInfo, since selecting the
            // first repository there can run OnRepositorySelect, which clears and refills the
            // location and component lists.
            this.componentData = new ObservableCollection<ComponentData>();
            this.componentCombo.DataContext = componentData;
            this.locationData = new ObservableCollection<LocationData>();
            this.locationCombo.DataContext = locationData;
            this.creatorUserData = new ObservableCollection<UserData>();
            this.creatorCombo.DataContext = creatorUserData;
            this.suspendedUserData = new ObservableCollection<UserData>();
            this.suspendCombo.DataContext = suspendedUserData;
            this.repositoryData = new ObservableCollection<RepositoryInfo>();
            this.repoCombo.DataContext = repositoryData;

            FillRepositoryInfo();
            // Change-type checkboxes start disabled and then follow the searchByType box through
            // OnClickSearchByType.
            ToggleSearchByButtons(false);

            // Both user lists start with the same three special nodes. Index 0 is the any-user
            // node, so neither user filter applies by default.
            AddUserSelections(suspendCombo.DataContext as ObservableCollection<UserData>);
            AddUserSelections(creatorCombo.DataContext as ObservableCollection<UserData>);
            this.suspendCombo.SelectedIndex = this.creatorCombo.SelectedIndex = 0;

            maxResultsLabel.Content = FilesystemUIResources.MaxResults;
            maxResultsTextBox.DataContext = SearchPersistedData.Instance;
            integerValidtionRule.ErrorMessage = FilesystemUIResources.MaxResultsErrorMsg;
            integerValidtionRule.CheckForPositiveNumber = true; 

            InitializeComponentCombo();

            this.createdAfterDate.DropDownAlign = System.Windows.Forms.LeftRightAlignment.Right;
            this.createdBeforeDate.DropDownAlign = System.Windows.Forms.LeftRightAlignment.Right;

            this.modifiesLabel.Content = FilesystemUIResources.Modifies;
            this.browseModifiesButton.Content = FilesystemUIResources.Browse;
            this.clearModifiesButton.Content = FilesystemUIResources.ClearButton;

            // Runs last so the enabled states reflect the repository chosen above and the current
            // max-results text.
            UpdateControls();
        }

        /// <summary>
        /// Resets the list to just the any and browse nodes, with any selected. OnComponentSelect
        /// calls it before inserting a picked component, so at most one concrete component sits in
        /// the list.
        /// </summary>
        private void InitializeComponentCombo() {
            componentData.Clear();
            componentData.Add(ComponentData.AnyComponentNode);
            componentData.Add(ComponentData.BrowseComponetNode);
            componentCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds the location list for the selected repository: two special nodes first, then
        /// cached workspaces and streams, but only when that repository is logged in.
        /// </summary>
        private void InitializeLocationCombo() {
            locationData.Clear();
            locationData.Add(LocationData.AnyLocationNode);
            locationData.Add(LocationData.WorkspaceStreamLocationNode);

            RepositoryInfo info = GetRepositoryInfo();
            if (info != null && info.IsLoggedIn()) {
                LoadWorkspacesAndStreams(info.GetRepository(), locationData);
            }

            locationCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Only cached entries are listed, so nothing is added when the registry holds none.
        /// Workspaces come from the current contributor's cache for this repository. The cached
        /// stream list spans repositories and is filtered by comparing each stream's repository
        /// with repo using ==.
        /// </summary>
        private static void LoadWorkspacesAndStreams(ITeamRepository repo, ICollection<LocationData> collection) {
            if (repo != null) {
                com.ibm.team.filesystem.client.registry.WorkspaceRegistry workspaceRegistry
                    = com.ibm.team.filesystem.client.registry.WorkspaceRegistry.DefaultInstance;
                List<WorkspaceWorkingCopy> workspaces
                    = workspaceRegistry.GetCachedWorkspacesForCurrentContributor(repo);
                foreach (WorkspaceWorkingCopy wc in workspaces) {
                    collection.Add(
                        new LocationData(wc.DTO.ItemId, wc.DTO.Name, false)); // false = workspace
                }

                List<StreamWorkingCopy> streams = workspaceRegistry.GetCachedStreams();
                foreach (StreamWorkingCopy sc in streams) {
                    if (sc.Repository == repo) {
                        collection.Add(
                            new LocationData(sc.DTO.ItemId, sc.DisplayName, true)); // true = stream
                    }
                }
            }
        }

        /// <summary>
        /// Lists every known repository and selects the first. The trailing entry built with no
        /// repository is added in all cases; when no repositories exist, nothing is selected here.
        /// </summary>
        private void FillRepositoryInfo() {
            ITeamRepository[] repos = repositoryClient.GetTeamRepositories();
            if (repos != null && repos.Length > 0) {
                for (int idx = 0; idx < repos.Length; ++idx) {
                    repositoryData.Add(new RepositoryInfo(repos[idx]));
                }
                repoCombo.SelectedIndex = 0;
            }
            repositoryData.Add(new RepositoryInfo(null));
        }

        /// <summary>
        /// For an entry without a repository object, a new connection is created and attached to
        /// that entry; otherwise the existing repository is logged in. UpdateControls then enables
        /// the controls that depend on a login.
        /// </summary>
        private void OnLogin(object sender, RoutedEventArgs e) {
            RepositoryInfo info = GetRepositoryInfo();
            if (info != null && !info.IsLoggedIn()) {
                if (info.GetRepository() == null) {
                    ITeamRepository repo = RepositoryConnectionUtils
                        .CreateNewRepositoryConnection(this);
                    info.SetRepository(repo);
                } else {
                    info.Login(this);
                }
            }
            UpdateControls();
        }

        private void OnRepositorySelect(object sender, SelectionChangedEventArgs e) {
            RepositoryInfo info = GetRepositoryInfo();
            if (info != null) {
                // Choosing the new-repository entry opens the connection dialog. A created
                // connection becomes a new entry at the top of the list and is selected;
                // cancelling returns the combo to the last normal selection.
                if (info.IsNewRepository()) {
                    ITeamRepository repo = RepositoryConnectionUtils
                        .CreateNewRepositoryConnection(this);
                    if (repo != null) {
                        info = new RepositoryInfo(repo);
                        repositoryData.Insert(0, info);
                        repoCombo.SelectedItem = info;
                    } else {
                        repoCombo.SelectedItem = savedRepoSelection;
                    }
                } else {
                    savedRepoSelection = GetRepositoryInfo();
                }
                // Location, component and file choices are tied to the previous repository, so
                // every selection change resets them.
                InitializeLocationCombo();
                InitializeComponentCombo();
                ClearModifiesItem();
                UpdateControls();
            }
            e.Handled = true;
        }

        private void OnComponentSelect(object sender, SelectionChangedEventArgs e) {
            RepositoryInfo info = GetRepositoryInfo();
            if (info != null && info.IsLoggedIn()) {
                ComponentData comp = componentCombo.SelectedItem as ComponentData;
                // Browse opens the component list, scoped to the selected workspace or stream when
                // one is set. On success the list is reset and the chosen component is inserted at
                // index 0. On cancel, the item still shown in the selection box is reselected,
                // which keeps the earlier choice.
                if (comp != null && comp.IsBrowseNode) {
                    ComponentList browse = new ComponentList(this, info,
                        GetLocationIDIfWorkspaceStream());
                    browse.FetchComponents();
                    if (browse.DialogResult == true) {
                        InitializeComponentCombo();
                        componentData.Insert(0, browse.SelectedComponent);
                        this.componentCombo.SelectedItem = browse.SelectedComponent;
                    } else {
                        this.componentCombo.SelectedIndex = this.componentCombo.Items
                            .IndexOf(componentCombo.SelectionBoxItem);
                    }
                }
                // Changing the component invalidates a previously chosen file, and UpdateControls
                // rechecks that the component belongs to the picked workspace.
                ClearModifiesItem();
                UpdateControls();
            }
            e.Handled = true;
        }

        private void OnLocationSelect(object sender, SelectionChangedEventArgs e) {
            RepositoryInfo info = GetRepositoryInfo();
            if (info != null && info.IsLoggedIn()) {
                LocationData location = locationCombo.SelectedItem as LocationData;
                if (location != null && location.IsWorkspaceStreamNode) {
                    WorkspaceStreamPickerDataContext data
                        = new WorkspaceStreamPickerDataContext(info.GetRepository());
                    WorkspaceStreamPickerDialog picker
                        = new WorkspaceStreamPickerDialog(this, data);
                    WPFUtil.ShowModalDialog(picker);
                    // The picked workspace is resolved through its repository URL and fetched in
                    // full, so its component flows are available to CheckComponentAndWorksapce.
                    // Its Stream flag marks the new entry as a stream or a workspace.
                    if (picker.DialogResult == true && picker.SelectedWorkspace != null) {
                        var bw = picker.SelectedWorkspace;
                        var repo = TeamPlatform.GetTeamRepositoryClient()
                            .GetTeamRepository(bw.repositoryUrl);
                        selectedLocation = ScmClient.DefaultInstance
                            .GetWorkspace(repo, bw.ItemId, null).Workspace;
                        LocationData newLocation = new LocationData(
                            selectedLocation.ItemId, selectedLocation.Name, selectedLocation.Stream);
                        locationData.Insert(0, newLocation);
                        locationCombo.SelectedItem = newLocation;
                    } else {
                        // On cancel, or when nothing was picked, the entry still shown in the
                        // selection box is reselected.
                        locationCombo.SelectedIndex = locationCombo.Items
                            .IndexOf(locationCombo.SelectionBoxItem);
                    }
                }
                ClearModifiesItem();
                UpdateControls();
            }
            e.Handled = true;
        }

        private RepositoryInfo GetRepositoryInfo() {
            return repoCombo.SelectedItem as RepositoryInfo;
        }

        private void UpdateControls() {
            RepositoryInfo info = GetRepositoryInfo();
            if (info != null) {
                // Login is offered only for an existing, logged-out repository; the new-repository
                // entry is handled through selection instead.
                loginButton.IsEnabled = !info.IsLoggedIn() && !info.IsNewRepository();
                componentCombo.IsEnabled = locationCombo.IsEnabled = searchButton.IsEnabled = info.IsLoggedIn();
                creatorCombo.IsEnabled = suspendCombo.IsEnabled = info.IsLoggedIn();

                int result;
                // Search also needs a positive integer in the max-results box. For "abc", TryParse
                // fails and sets result to 0; "0" parses to 0. Both disable the button, while "25"
                // keeps it enabled.
                searchButton.IsEnabled &= (Int32.TryParse(maxResultsTextBox.Text, out result));
                searchButton.IsEnabled &= (result > 0);

                // Browsing for a file needs a concrete location, not the any-location node.
                browseModifiesButton.IsEnabled = (GetLocationID() != null);
                // Runs after the enable flags above so it can switch search and browse off again
                // when the component is missing from the workspace.
                CheckComponentAndWorksapce();
            } else {
                loginButton.IsEnabled = false;
                componentCombo.IsEnabled = locationCombo.IsEnabled = searchButton.IsEnabled = false;
                browseModifiesButton.IsEnabled = false;
                creatorCombo.IsEnabled = suspendCombo.IsEnabled = false;
            }
        }

        private void CheckComponentAndWorksapce() {
            errorText.Content = string.Empty;
            // Runs only when a real component and a real location are present and that location is
            // the picked workspace. If the component is not among the workspace's current component flows,
            // search and browse are disabled and the error is shown.
            if(GetComponentID() != null && GetLocationID() != null && selectedLocation != null
                && selectedLocation.ItemId.Equals(GetLocationID())) {
                string compID = GetComponentID();
                foreach (ComponentFlow comp in selectedLocation.CurrentComponentFlows) {
                    if (comp.Component.ItemId.Equals(compID)) {
                        return;
                    }
                }
                errorText.Content = FilesystemUIResources.LocationDoesNotContainComponent;
                searchButton.IsEnabled = browseModifiesButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Appends the any, current and other nodes in that order, after any contributors already
        /// in the list.
        /// </summary>
        private void AddUserSelections(ICollection<UserData> userList) {
            if (userList != null) {
                userList.Add(UserData.AnyUser);
                userList.Add(UserData.CurrentUserNode);
                userList.Add(UserData.OtherUserNode);
            }
        }

        /// <summary>
        /// Replaces the list only when contributors were picked: they come first, followed by the
        /// three special nodes. A cancelled picker returns null, so the list stays as it was.
        /// </summary>
        private void FillUserList(ObservableCollection<UserData> comboData,
            ICollection<ContributorWorkingCopy> contribList) {
            if (comboData == null) {
                return;
            }

            if (contribList != null && contribList.Count > 0) {
                comboData.Clear();
                foreach (ContributorWorkingCopy wc in contribList) {
                    comboData.Add(new UserData(wc.ItemId, wc.Name, wc.UserId, OwnerType.CONTRIBUTOR));
                }
                AddUserSelections(comboData);
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog, so the result properties are assigned
        /// first.
        /// </summary>
        private void OnSearch(object sender, RoutedEventArgs e) {
            RepositoryInfo info = this.GetRepositoryInfo();
            if (info != null && info.IsLoggedIn()) {
                this.SearchCriteria = GetSearchParms();
                this.SearchRepository = info.GetRepository();
                this.DialogResult = true;
            } else {
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Special combo nodes map to null IDs, meaning no filter on that field. Dates are optional
        /// millisecond timestamps. The item type fields are fixed to the filesystem file type that
        /// goes with ModifiesItem.
        /// </summary>
        private ParmsChangeSetSearchCriteria GetSearchParms() {
            var parms = new ParmsChangeSetSearchCriteria {
                componentItemId = GetComponentID(),
                authorContributorItemId = GetAuthorID(),
                changeType = GetChangeType(),
                suspendedByContributorItemId = GetSuspendedID(),
                contextHandleItemId = GetLocationID(),
                contextType = GetLocationIDType(),
                modifiedAfterTimestamp = GetCreatedAfterDate(),
                modifiedBeforeTimestamp = GetCreatedBeforeDate(),
                length = MaxResults,
                versionableItemType = "FileItem",
                versionableItemTypeNamespace = "com.ibm.team.filesystem",
                versionableItemId = ModifiesItem
            };
            // A zero mask comes from an unchecked type search, or from a checked one with no type
            // boxes ticked. It becomes null so that no change-type filter is sent.
            if (parms.changeType == 0) {
                parms.changeType = null;
            }
            // The name prefix is not part of the criteria object and is handed back through
            // PrefixName instead.
            this.PrefixName = GetPrefixName();
            return parms;
        }

        private string GetComponentID() {
            ComponentData data = componentCombo.SelectedItem as ComponentData;
            if (data == null || data.IsSpecial) {
                return null;
            }
            return data.ItemID;
        }

        private string GetLocationID() {
            LocationData data = locationCombo.SelectedItem as LocationData;
            if (data == null || data.IsSpecial) {
                return null;
            }
            return data.ItemID;
        }

        private string GetLocationIDIfWorkspaceStream() {
            LocationData data = locationCombo.SelectedItem as LocationData;
            if (data == null || data.IsSpecial || !data.IsWorkspaceStream) {
                return null;
            }
            return data.ItemID;
        }

        /// <summary>
        /// Supplies the context type that pairs with GetLocationID in the criteria; both are null
        /// for the any-location node.
        /// </summary>
        private string GetLocationIDType() {
            LocationData data = locationCombo.SelectedItem as LocationData;
            if (data == null || data.IsSpecial) {
                return null;
            }
            return data.IdType;
        }

        /// <summary>
        /// The any-user node gives no filter, the current-user node resolves to the logged-in
        /// user's item ID, and other entries are picked contributors. It is reached from OnSearch,
        /// after a logged-in repository has been confirmed.
        /// </summary>
        private string GetAuthorID() {
            UserData data = creatorCombo.SelectedItem as UserData;
            if (data == null || (data.IsSpecial && data.IsAnyUser)) {
                return null;
            }
            if (data.IsSpecial && data.IsCurrentUser) {
                return GetRepositoryInfo().GetCurrentUserItemId();
            }
            return data.ItemID;
        }

        /// <summary>
        /// Same mapping as GetAuthorID, applied to the suspended-by combo.
        /// </summary>
        private string GetSuspendedID() {
            UserData data = suspendCombo.SelectedItem as UserData;
            if (data == null || (data.IsSpecial && data.IsAnyUser)) {
                return null;
            }
            if (data.IsSpecial && data.IsCurrentUser) {
                return GetRepositoryInfo().GetCurrentUserItemId();
            }
            return data.ItemID;
        }

        private int GetChangeType() {
            return searchByType.IsChecked == true ? GetSearchType() : 0;
        }

        private string GetPrefixName() {
            string prefix = nameBeginsWith.Text.Trim();
            return string.IsNullOrEmpty(prefix) ? null : prefix;
        }

        /// <summary>
        /// Builds a bit mask from the ticked boxes: add 1, modify 2, rename 4, move 8, delete 16.
        /// Ticking add and modify gives 1 | 2 = 3.
        /// </summary>
        private int GetSearchType() {
            int type = 0;
            if (byAddType.IsChecked == true) {
                type |= 1;
            }
            if (byDeleteType.IsChecked == true) {
                type |= 16;
            }
            if (byRenameType.IsChecked == true) {
                type |= 4;
            }
            if (byMoveType.IsChecked == true) {
                type |= 8;
            }
            if (byModifyType.IsChecked == true) {
                type |= 2;
            }
            return type;
        }

        private void OnClickSearchByType(object sender, RoutedEventArgs e) {
            e.Handled = true;
            ToggleSearchByButtons((searchByType.IsChecked == true));
        }

        private void ToggleSearchByButtons(Boolean flag) {
            byAddType.IsEnabled = flag;
            byDeleteType.IsEnabled = flag;
            byModifyType.IsEnabled = flag;
            byMoveType.IsEnabled = flag;
            byRenameType.IsEnabled = flag;
        }

        /// <summary>
        /// Returns null when the picker's checkbox is cleared, so no lower bound is sent; otherwise
        /// the local value is converted to UTC first.
        /// </summary>
        private long? GetCreatedAfterDate() {
            return createdAfterDate.Checked
                ? GetTimeStampFromDate(createdAfterDate.Value.ToUniversalTime())
                : null;
        }

        private long? GetCreatedBeforeDate() {
            return createdBeforeDate.Checked
                ? GetTimeStampFromDate(createdBeforeDate.Value.ToUniversalTime())
                : null;
        }

        /// <summary>
        /// Counts milliseconds from the start of 1970, and the cast drops any fraction. One day
        /// after that point gives 86,400,000.
        /// </summary>
        private long GetTimeStampFromDate(DateTime date) {
            return (long)date.Subtract(date1970).TotalMilliseconds;
        }

        /// <summary>
        /// Picking the other-user node opens the contributor picker, refills the list and selects
        /// index 0. That is the first picked contributor, or, after a cancel, whatever entry was
        /// first before.
        /// </summary>
        private void SuspendComboSelectionChanged(object sender, SelectionChangedEventArgs e) {
            UserData data = suspendCombo.SelectedItem as UserData;
            RepositoryInfo info = GetRepositoryInfo();
            if (data != null && data.IsOtherUser && info != null && info.IsLoggedIn()) {
                FillUserList(suspendCombo.DataContext as ObservableCollection<UserData>,
                    GetContributors(info.GetRepository()));
                suspendCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Same flow as SuspendComboSelectionChanged, applied to the creator list.
        /// </summary>
        private void CreatorComboSelectionChanged(object sender, SelectionChangedEventArgs e) {
            UserData data = creatorCombo.SelectedItem as UserData;
            RepositoryInfo info = GetRepositoryInfo();
            if (data != null && data.IsOtherUser && info != null && info.IsLoggedIn()) {
                FillUserList(creatorCombo.DataContext as ObservableCollection<UserData>,
                    GetContributors(info.GetRepository()));
                creatorCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns the chosen contributors, or null when the picker is not confirmed.
        /// </summary>
        private List<ContributorWorkingCopy> GetContributors(ITeamRepository repository) {
            var dialog = new ContributorSelectionDialog(this, repository, true,
                FilesystemUIResources.SelectUsers, FilesystemUIResources.SelectUsersForSearch);
            WPFUtil.ShowModalDialog(dialog);
            if (dialog.DialogResult == true) {
                return dialog.GetSelectedContributors();
            }
            return null;
        }

        /// <summary>
        /// Keeps the search button in step with the max-results text as it is typed.
        /// </summary>
        private void MaxResultsTextBox_OnTextChanged(object sender, TextChangedEventArgs e) {
            UpdateControls();
        }

        /// <summary>
        /// Scopes the file picker to the selected location and, when one is set, the component. The
        /// displayed name and the stored item ID change only on a confirmed choice.
        /// </summary>
        private void BrowseModifiesButton_Click(object sender, RoutedEventArgs e) {
            RepositoryInfo repoInfo = GetRepositoryInfo();
            if (repoInfo != null && repoInfo.IsLoggedIn() && GetLocationID() != null) {
                var dialog = new RepositoryFileSelectionDialog(this,
                    repoInfo.GetRepository(), GetLocationID(), GetComponentID(), null);
                WPFUtil.ShowModalDialog(dialog);
                if (dialog.DialogResult == true && dialog.SelectedResource != null) {
                    this.modifiesTextBox.Text = dialog.SelectedResource.Name;
                    this.ModifiesItem = dialog.SelectedResource.ItemId;
                }
            }
        }

        private void ClearModifiesButton_Click(object sender, RoutedEventArgs e) {
            ClearModifiesItem();
        }

        /// <summary>
        /// Clears both the visible name and the ID that GetSearchParms sends as versionableItemId.
        /// </summary>
        private void ClearModifiesItem() {
            modifiesTextBox.Text = String.Empty;
            ModifiesItem = null;
        }
    }
}
