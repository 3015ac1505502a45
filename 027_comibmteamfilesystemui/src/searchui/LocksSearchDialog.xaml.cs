/*
 * Modal window that collects lock search criteria: repository, stream location, component, lock
 * owner, modified file and the maximum number of results. Each selection handler resets the
 * choices that depend on it and then calls UpdateControls, which enables controls from the login
 * state, the max-results text and whether the picked stream holds the picked component. Special
 * combo entries such as Any map to null ids, and the Browse, Stream and Other entries open a
 * picker dialog. OnSearch builds ParmsLockSearchCriteria from the current selections and sets
 * SearchRepository and DialogResult for the caller to read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.service.rest;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
using System.Collections.ObjectModel;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for LocksSearchDialog.xaml
    /// </summary>
    public partial class LocksSearchDialog : Window
    {
        /// <summary>
        /// The selected repository for search UI
        /// </summary>
        public ITeamRepository SearchRepository { get; private set; }

        /// <summary>
        /// The previously selected repository
        /// </summary>
        private RepositoryInfo savedRepoSelection = null;

        /// <summary>
        /// thie takes the max results in the search
        /// </summary>
        public int MaxResults
        {
            // The value comes from the shared persisted instance, which is also the text box's
            // DataContext, so it follows what the user typed.
            get
            { return SearchPersistedData.Instance.MaxResults; }
        }

        /// <summary>
        /// As file selector, from the local stream workspace drop-down
        /// </summary>
        public string ModifiesItem { get; set; }

        /// <summary>
        /// new locks search criteria
        /// </summary>
        public ParmsLockSearchCriteria SearchCriteria { get; private set; }

        /// <summary>
        /// Holds the workspace fetched through the stream picker, so its component flows can be
        /// checked against the chosen component.
        /// </summary>
        private Workspace selectedLocation = null;

        private readonly ObservableCollection<LocationData> locationData;
        private readonly ObservableCollection<ComponentData> componentData;
        private readonly ObservableCollection<UserData> ownedByUserData;
        private readonly ObservableCollection<RepositoryInfo> repositoryData;
        private readonly ITeamRepositoryClient repositoryClient = TeamPlatform.GetTeamRepositoryClient();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Automation Peer of the Parent UI</param>
        public LocksSearchDialog(DependencyObject parent)
        {
            InitializeComponent();
            WPFUtil.ParentToWin32Window(parent, this);
            SearchRepository = null;
            // Search stays disabled until UpdateControls finds a logged-in repository and a valid
            // result count.
            searchButton.IsEnabled = false;

            // populate drop down lists
            componentData = new ObservableCollection<ComponentData>();
            componentCombo.DataContext = componentData;
            locationData = new ObservableCollection<LocationData>();
            locationCombo.DataContext = locationData;
            ownedByUserData = new ObservableCollection<UserData>();
            ownedByCombo.DataContext = ownedByUserData;
            repositoryData = new ObservableCollection<RepositoryInfo>();
            repoCombo.DataContext = repositoryData;

            // populate drop down lists and other defaults
            FillRepositoryInfo();

            // Adds the Any, Current and Other user entries; index 0 selects Any.
            AddUserSelections(ownedByCombo.DataContext as ObservableCollection<UserData>);

            ownedByCombo.SelectedIndex = 0;

            maxResultsLabel.Content = FilesystemUIResources.MaxResults;
            maxResultsTextBox.DataContext = SearchPersistedData.Instance;
            integerValidtionRule.ErrorMessage = FilesystemUIResources.MaxResultsErrorMsg;
            // Rejects zero and negative counts in the text box, matching the check in
            // UpdateControls.
            integerValidtionRule.CheckForPositiveNumber = true;

            InitializeComponentCombo();
            browseModifiesFileButton.Content = FilesystemUIResources.Browse;
            clearModifiesFileButton.Content = FilesystemUIResources.ClearButton;
            // Sets the starting enabled state from whatever repository FillRepositoryInfo left
            // selected.
            UpdateControls();
        }

        /// <summary>
        /// Resets the component combo to its two special entries, Any and Browse, with Any
        /// selected.
        /// </summary>
        private void InitializeComponentCombo()
        {
            componentData.Clear();
            componentData.Add(ComponentData.AnyComponentNode);
            componentData.Add(ComponentData.BrowseComponetNode);
            componentCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds the location combo as Any, the Stream picker entry, then this repository's
        /// cached streams if it is logged in.
        /// </summary>
        private void InitializeLocationCombo()
        {
            locationData.Clear();
            locationData.Add(LocationData.AnyLocationNode);
            locationData.Add(LocationData.StreamLocationNode);

            // add the cached streams of the selected repository.
            var info = GetRepositoryInfo();
            if (info != null && info.IsLoggedIn())
            {
                LoadStreams(info.GetRepository(), locationData);
            }
            locationCombo.SelectedIndex = 0;
        }

        private static void LoadStreams(ITeamRepository repo, ICollection<LocationData> collection)
        {
            if (repo != null)
            {
                var workspaceRegistry = WorkspaceRegistry.DefaultInstance;
                var localStreams = workspaceRegistry.GetCachedStreams();

                foreach (var localInfo in localStreams)
                {
                    // Repositories are compared by reference, so only streams cached for this same
                    // repository object are listed.
                    if (localInfo.Repository == repo)
                    {
                        collection.Add(new LocationData(localInfo.DTO.ItemId, localInfo.DisplayName, true));
                    }
                }
            }
        }

        /// <summary>
        /// Adds one entry per known repository and then a final entry wrapping null, which is added
        /// even when no repository exists; index 0 is selected only when at least one repository
        /// exists.
        /// </summary>
        private void FillRepositoryInfo()
        {
            var repos = repositoryClient.GetTeamRepositories();
            if (repos != null && repos.Length > 0)
            {
                for (int i = 0; i < repos.Length; i++)
                {
                    repositoryData.Add(new RepositoryInfo(repos[i]));
                }
                repoCombo.SelectedIndex = 0;
            }

            repositoryData.Add(new RepositoryInfo(null));
        }

        /// <summary>
        /// An entry with no repository gets a new connection stored in it; otherwise the existing
        /// repository logs in.
        /// </summary>
        private void OnLogin(object sender, RoutedEventArgs e)
        {
            var info = GetRepositoryInfo();
            if (info != null && !info.IsLoggedIn())
            {
                if (info.GetRepository() == null)
                {
                    // create a new repository if none exists
                    var repo = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    info.SetRepository(repo);
                }
                else
                {
                    info.Login(this);
                }
            }
            UpdateControls();
        }

        private void OnRepositorySelect(object sender, SelectionChangedEventArgs e)
        {
            var info = GetRepositoryInfo();
            if (info != null)
            {
                // Choosing the new-repository entry creates a connection, inserts it at the top
                // and selects it; cancelling goes back to the last real selection.
                if (info.IsNewRepository())
                {
                    var repo = RepositoryConnectionUtils.CreateNewRepositoryConnection(this);
                    if (repo != null)
                    {
                        info = new RepositoryInfo(repo);
                        repositoryData.Insert(0, info);
                        repoCombo.SelectedItem = info;
                    }
                    else
                    {
                        // If no real repository was selected before, this clears the selection and
                        // UpdateControls disables every control.
                        repoCombo.SelectedItem = savedRepoSelection;
                    }
                }
                else
                {
                    // Remembered so that cancelling a later new connection can return here.
                    savedRepoSelection = GetRepositoryInfo();
                }

                // A repository change makes the stream list, the component and any chosen file
                // out of date, so all are reset.
                InitializeLocationCombo();
                InitializeComponentCombo();
                ClearModifiesItem();
                UpdateControls();
            }
            // Marks the routed event handled so that elements higher in the tree don't react to
            // it.
            e.Handled = true;
        }

        private void OnComponentSelect(object sender, SelectionChangedEventArgs e)
        {
            RepositoryInfo info = GetRepositoryInfo();
            if (info != null && info.IsLoggedIn())
            {
                var ci = componentCombo.SelectedItem as ComponentData;
                if (ci != null && ci.IsBrowseNode)
                {
                    // The component list gets a stream id only when the location is a workspace
                    // stream; otherwise it gets null.
                    var b = new ComponentList(this, info, GetLocationIDIfWorkspaceStream());
                    b.FetchComponents();
                    if (b.DialogResult == true)
                    {
                        InitializeComponentCombo();
                        // The picked component goes in at index 0, ahead of the Any and Browse
                        // entries.
                        componentData.Insert(0, b.SelectedComponent);
                        componentCombo.SelectedItem = b.SelectedComponent;
                    }
                    else
                    {
                        // On cancel, the selection goes back to the item shown in the selection
                        // box, so Browse does not stay selected.
                        componentCombo.SelectedIndex = componentCombo.Items.IndexOf(componentCombo.SelectionBoxItem);
                    }
                }
                // A file chosen earlier may not belong to the new component, so it is cleared.
                ClearModifiesItem();
                UpdateControls();
            }
            e.Handled = true;
        }


        private void OnLocationSelect(object sender, SelectionChangedEventArgs e)
        {
            RepositoryInfo info = GetRepositoryInfo();
            if (info != null && info.IsLoggedIn())
            {
                var loc = locationCombo.SelectedItem as LocationData;
                if (loc != null && loc.IsStreamNode)
                {
                    var dialog = new WorkspaceStreamPickerDialog(this, new WorkspaceStreamPickerDataContext(info.GetRepository(), false, true, false));
                    WPFUtil.ShowModalDialog(dialog);
                    if (dialog.DialogResult.HasValue && dialog.DialogResult.Value && dialog.SelectedWorkspace != null)
                    {
                        BasicWorkspaceDetails details = dialog.SelectedWorkspace;
                        // The repository is looked up from the picked workspace's URL rather than
                        // taken from the combo entry.
                        ITeamRepository r = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(details.repositoryUrl);
                        // The full workspace is kept because CheckComponentAndWorksapce needs its
                        // component flows.
                        selectedLocation = ScmClient.DefaultInstance.GetWorkspace(r, details.ItemId, null).Workspace;
                        var data = new LocationData(selectedLocation.ItemId, selectedLocation.Name, selectedLocation.Stream);
                        locationData.Insert(0, data);
                        locationCombo.SelectedItem = data;
                    }
                    else
                    {
                        locationCombo.SelectedIndex = locationCombo.Items.IndexOf(locationCombo.SelectionBoxItem);
                    }
                }

                ClearModifiesItem();
                UpdateControls();
            }
            e.Handled = true;
        }

        private RepositoryInfo GetRepositoryInfo()
        {
            return repoCombo.SelectedItem as RepositoryInfo;
        }

        /// <summary>
        /// Search is enabled only when the repository is logged in, the max-results text is a
        /// positive integer and the component check passes. For example, "0" parses but fails the
        /// sign check, and "abc" fails to parse.
        /// </summary>
        private void UpdateControls()
        {
            RepositoryInfo item = GetRepositoryInfo();
            if (item != null)
            {
                // Login is offered only for an existing repository that is not logged in.
                loginButton.IsEnabled = !item.IsLoggedIn() && !item.IsNewRepository();
                componentCombo.IsEnabled = locationCombo.IsEnabled = searchButton.IsEnabled = item.IsLoggedIn();
                ownedByCombo.IsEnabled = item.IsLoggedIn();

                int maxResults;
      
                // When parsing fails, maxResults is 0, so the next check also leaves search
                // disabled.
                searchButton.IsEnabled &= int.TryParse(maxResultsTextBox.Text, out maxResults);

                searchButton.IsEnabled &= (maxResults > 0);

                // Browsing for a file needs a real location, not the Any or Stream entry.
                browseModifiesFileButton.IsEnabled = (GetLocationID() != null);
                // This must come last, because it may switch off the search and browse buttons set
                // above.
                CheckComponentAndWorksapce();
            }
            else
            {
                loginButton.IsEnabled = false;
                componentCombo.IsEnabled = locationCombo.IsEnabled = searchButton.IsEnabled = false;
                browseModifiesFileButton.IsEnabled = false;
                ownedByCombo.IsEnabled = false;
            }
        }

        //This function checks to see if the component selection is valid.
        private void CheckComponentAndWorksapce()
        {
            this.errorText.Content = string.Empty;

            // Both ids are null when their combo shows a special entry.
            string compId = GetComponentID();
            string wrkId = GetLocationID();

            // Checked only when a real component and stream are chosen and the chosen stream is
            // the stored picked stream. Cached streams that were never picked don't set selectedLocation, so they
            // aren't checked.
            if (compId != null && wrkId != null && selectedLocation != null && selectedLocation.ItemId.Equals(wrkId))
            {
                // A matching component flow returns early, leaving the error text empty and the
                // buttons as already set.
                foreach (ComponentFlow f in selectedLocation.CurrentComponentFlows)
                {
                    if (f.Component.ItemId.Equals(compId))
                    {
                        return;
                    }
                }
                this.errorText.Content = FilesystemUIResources.LocationDoesNotContainComponent;
                searchButton.IsEnabled = this.browseModifiesFileButton.IsEnabled = false;
            }
        }

        private void AddUserSelections(ICollection<UserData> userList)
        {
            if (userList != null)
            {
                userList.Add(UserData.AnyUser);
                userList.Add(UserData.CurrentUserNode);
                userList.Add(UserData.OtherUserNode);
             }
        }

        /// <summary>
        /// Replaces the entries with the chosen contributors followed by the three special entries.
        /// A null or empty choice leaves the list as it was.
        /// </summary>
        private void FillUserList(ObservableCollection<UserData> comboData, ICollection<ContributorWorkingCopy> contribList)
        {
            if (comboData == null)
            {
                return;
            }

            if (contribList != null && contribList.Count > 0)
            {
                comboData.Clear();

                foreach (var cwc in contribList)
                {
                    comboData.Add(new UserData(cwc.ItemId, cwc.Name, cwc.UserId, OwnerType.CONTRIBUTOR));
                }

                AddUserSelections(comboData);
            }
        }

        private string GetComponentID()
        {
            var item = componentCombo.SelectedItem as ComponentData;
            return item == null || item.IsSpecial ? null : item.ItemID;
        }

        private string GetLocationID()
        {
            var item = locationCombo.SelectedItem as LocationData;
            return item == null || item.IsSpecial ? null : item.ItemID;
        }

        private string GetLocationIDIfWorkspaceStream()
        {
            var item = locationCombo.SelectedItem as LocationData;
            return item == null || item.IsSpecial || !item.IsWorkspaceStream ? null : item.ItemID;
        }

        /// <summary>
        /// Any gives null, so results are not filtered by owner. Current gives the logged-in user's
        /// item id, and any other entry gives its own ItemID.
        /// </summary>
        private string GetAuthorID()
        {
            var item = ownedByCombo.SelectedItem as UserData;
            if (item == null || (item.IsSpecial && item.IsAnyUser))
            {
                return null;
            }
            if (item.IsSpecial && item.IsCurrentUser)
            {
                return GetRepositoryInfo().GetCurrentUserItemId();
            }
            return item.ItemID;
        }

        private void CreatorComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ownedByCombo.SelectedItem as UserData;
            var info = GetRepositoryInfo();
            if (item != null && item.IsOtherUser && info != null && info.IsLoggedIn())
            {
                FillUserList(ownedByCombo.DataContext as ObservableCollection<UserData>, GetContributors(info.GetRepository()));
                // After a pick this selects the first chosen contributor. After a cancel it
                // selects whatever entry is first, which is Any at the start or the first
                // contributor from an earlier pick.
                ownedByCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns null when the dialog is cancelled, which FillUserList treats as no change.
        /// </summary>
        private List<ContributorWorkingCopy> GetContributors(ITeamRepository repository)
        {
            ContributorSelectionDialog userDialog = new ContributorSelectionDialog(this, repository, true, FilesystemUIResources.SelectUsers, FilesystemUIResources.SelectUsersForSearch);
            WPFUtil.ShowModalDialog(userDialog);
            if (userDialog.DialogResult == true)
            {
                return userDialog.GetSelectedContributors();
            }
            else
            {
                return null;
            }
        }

        private void MaxResultsTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateControls();
        }

        private void BrowseModifiesFileButton_Click(object sender, RoutedEventArgs e)
        {
            var info = GetRepositoryInfo();
            if (info != null && info.IsLoggedIn() && GetLocationID() != null)
            {
                // The component id may be null, in which case the file dialog gets no component
                // restriction.
                var fileSelectionDialog = new RepositoryFileSelectionDialog(this, info.GetRepository(), GetLocationID(), GetComponentID(), null);
                WPFUtil.ShowModalDialog(fileSelectionDialog);
                if (fileSelectionDialog.DialogResult.HasValue && fileSelectionDialog.DialogResult.Value && fileSelectionDialog.SelectedResource != null)
                {
                    this.modifiesFileTextBox.Text = fileSelectionDialog.SelectedResource.Name;
                    // The text box shows only the name, while ModifiesItem holds the item id used
                    // by the search.
                    ModifiesItem = fileSelectionDialog.SelectedResource.ItemId;
                }
            }
        }

        private void ClearModifiesFileButton_Click(object sender, RoutedEventArgs e)
        {
            ClearModifiesItem();
        }

        private void ClearModifiesItem()
        {
            this.modifiesFileTextBox.Text = string.Empty;
            ModifiesItem = null;
        }

        private void OnSearch(object sender, RoutedEventArgs e)
        {
            RepositoryInfo item = GetRepositoryInfo();
            if (item != null && item.IsLoggedIn())
            {
                SearchCriteria = GetSearchParms();
                SearchRepository = item.GetRepository();
                // Setting DialogResult closes the window when it was shown modally; the caller
                // then reads SearchCriteria and SearchRepository.
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }

        /// <summary>
        /// Each criterion is a one-element array, so a choice left at Any gives an array holding
        /// null, for example componentItemIds = { null }. The item type is fixed to filesystem file
        /// items.
        /// </summary>
        private ParmsLockSearchCriteria GetSearchParms()
        {
            var searchCriteria = new ParmsLockSearchCriteria
            {
                componentItemIds = new string[] { GetComponentID() },
                length = MaxResults,
                lockedByContributorId = GetAuthorID(),
                streamItemIds = new string[] { GetLocationID() },
                versionableItemId = new string[] { ModifiesItem },
                versionableItemType = new string[] { "FileItem" },
                versionableItemTypeNamespace = new string[] { "com.ibm.team.filesystem" },
            };

            return searchCriteria;
        }
    }
}
