/*
 * Lets the user choose who may read an item: public, private to one contributor, or scoped to a
 * project or team area. The PermissionData setter loads an existing AccessPermissionData into the
 * radio buttons and labels while the Checked handlers are detached, so loading a value raises no
 * events. After that, each radio handler or browse-dialog result writes the choice back into that
 * same AccessPermissionData object. It then raises PermissionSelectionComplete, or
 * PermissionSelectionInComplete when the scoped option still needs an area picked. Set Repository
 * before the private option or either browse button is used, because those paths read it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.process.common;
using com.ibm.team.repository;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.dialogs.processareapicker;

namespace com.ibm.team.scm.ui.usercontrols.readaccesspermission
{
    /// <summary>
    /// Interaction logic for AccessPermissionSelectionPage.xaml
    /// </summary>
    public partial class AccessPermissionSelectionPage : UserControl
    {
        #region Fields

        /// <summary>
        /// Used to find the logged-in contributor for the private-scope label and passed to both
        /// picker dialogs; null until the Repository property is set.
        /// </summary>
        private ITeamRepository repository;
        /// <summary>
        /// The handlers change fields on this instance in place and never replace it, so a caller
        /// holding the object it assigned sees every change.
        /// </summary>
        private AccessPermissionData permissionData;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised after public or private is checked, and after a browse dialog returns true.
        /// </summary>
        public event EventHandler<EventArgs> PermissionSelectionComplete;
        /// <summary>
        /// Raised when the scoped option is checked, before any area has been picked.
        /// </summary>
        public event EventHandler<EventArgs> PermissionSelectionInComplete;

        #endregion Events

        #region Constructors

        public AccessPermissionSelectionPage()
        {
            InitializeComponent();

            // Both browse buttons start disabled because no radio button is checked until
            // PermissionData is assigned or the user clicks one.
            _BrowseButton.IsEnabled = false;
            _ContributorBrowseButton.IsEnabled = false;
        }

        #endregion Constructors

        #region Properties

        public ITeamRepository Repository
        {
            get
            {
                return this.repository;
            }
            set
            {
                this.repository = value;
                // Shows the logged-in contributor's name as a default for the private label; when
                // the PermissionData setter later loads a private scope, it replaces this with the
                // stored owner label.
                Contributor contributor = TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(this.repository);
                ContributorTextBlock.Text = String.Format(SCMUILibraryResources.AccessPermission_ContributorMessage, contributor.Name);
            }
        }

        public AccessPermissionData PermissionData
        {
            get
            {
                return permissionData;
            }
            set
            {
                permissionData = value;
                // Handlers are detached while the radios are restored. Otherwise setting IsChecked
                // would run, for example, OnPrivateChecked, which would overwrite the stored owner
                // with the logged-in contributor and raise a completion event.
                _Public_Button.Checked -= OnPublicChecked;
                _Private_Button.Checked -= OnPrivateChecked;
                _Scoped_Button.Checked -= OnScopedChecked;

                // At most one branch matches. A scope value that matches none leaves the radios
                // and browse buttons unchanged, and a null value or null AccessScope throws here.
                if (permissionData.AccessScope.Equals(AccessPermissionData.PUBLIC_SCOPE))
                {
                    _Public_Button.IsChecked = true;
                    _BrowseButton.IsEnabled = false;
                    _ContributorBrowseButton.IsEnabled = false;
                }
                else if (permissionData.AccessScope.Equals(AccessPermissionData.PRIVATE_SCOPE))
                {
                    _Private_Button.IsChecked = true;
                    _ContributorBrowseButton.IsEnabled = true;
                    ContributorTextBlock.Text = String.Format(SCMUILibraryResources.AccessPermission_ContributorMessage, permissionData.ScopeOwnerlabel);
                    _BrowseButton.IsEnabled = false;
                }
                else if (permissionData.AccessScope.Equals(AccessPermissionData.PROJECT_AREA_SCOPE))
                {
                    // Project and team areas share the one scoped radio button and differ only in
                    // the icon shown beside the owner label.
                    _Scoped_Button.IsChecked = true;
                    _BrowseButton.IsEnabled = true;
                    _ContributorBrowseButton.IsEnabled = false;
                    ProjectAreaImage.Source = SCMImageCollection.GetImageSource("projectarea_obj.gif");
                    ProjectAreaDisplayLabel.Text = permissionData.ScopeOwnerlabel;
                }
                else if (permissionData.AccessScope.Equals(AccessPermissionData.TEAM_AREA_SCOPE))
                {
                    _Scoped_Button.IsChecked = true;
                    _ContributorBrowseButton.IsEnabled = false;
                    ProjectAreaImage.Source = SCMImageCollection.GetImageSource("teamarea_obj.gif");
                    _BrowseButton.IsEnabled = true;
                    ProjectAreaDisplayLabel.Text = permissionData.ScopeOwnerlabel;
                }
                // Handlers are reattached only after the radio state matches the data, so later
                // user clicks are handled again.
                _Public_Button.Checked += OnPublicChecked;
                _Private_Button.Checked += OnPrivateChecked;
                _Scoped_Button.Checked += OnScopedChecked;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Only the scope changes here; ScopeOwnerItemId and ScopeOwnerlabel keep whatever an
        /// earlier choice stored.
        /// </summary>
        private void OnPublicChecked(object sender, RoutedEventArgs e)
        {
            PermissionData.AccessScope = AccessPermissionData.PUBLIC_SCOPE;
            _BrowseButton.IsEnabled = false;
            _ContributorBrowseButton.IsEnabled = false;
            this.OnPermissionSelectionComplete();
        }

        /// <summary>
        /// Each time private is checked, the owner is reset to the logged-in contributor, replacing
        /// any contributor picked earlier; the contributor browse button becomes available to pick
        /// a different one.
        /// </summary>
        private void OnPrivateChecked(object sender, RoutedEventArgs e)
        {
            PermissionData.AccessScope = AccessPermissionData.PRIVATE_SCOPE;
            _ContributorBrowseButton.IsEnabled = true;
            _BrowseButton.IsEnabled = false;
            Contributor currentLoggedInContributor = TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(this.repository);
            ContributorTextBlock.Text = String.Format(SCMUILibraryResources.AccessPermission_ContributorMessage, currentLoggedInContributor.Name);
            permissionData.ScopeOwnerItemId = currentLoggedInContributor.ItemId;
            permissionData.ScopeOwnerlabel = currentLoggedInContributor.Name;
            this.OnPermissionSelectionComplete();
        }

        /// <summary>
        /// Scope is set to project area before any area is chosen. _BrowseButton_Click later fills
        /// in the owner and may switch the scope to team area.
        /// </summary>
        private void OnScopedChecked(object sender, RoutedEventArgs e)
        {
            PermissionData.AccessScope = AccessPermissionData.PROJECT_AREA_SCOPE;
            _ContributorBrowseButton.IsEnabled = false;
            _BrowseButton.IsEnabled = true;
            this.OnPermissionSelectionInComplete();
        }

        /// <summary>
        /// The handler is invoked only when at least one subscriber is attached; the null check
        /// avoids a NullReferenceException when none is.
        /// </summary>
        public void OnPermissionSelectionComplete()
        {
            if (PermissionSelectionComplete != null)
            {
                PermissionSelectionComplete(this, new EventArgs());
            }
        }

        public void OnPermissionSelectionInComplete()
        {
            if (PermissionSelectionInComplete != null)
            {
                PermissionSelectionInComplete(this, new EventArgs());
            }
        }

        private void _BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The picker gets this control's parent and the repository, and is shown modally, so
            // the lines below run after it closes.
            ProcessAreaPickerDialog dialog = new ProcessAreaPickerDialog(this.Parent, this.Repository, true);
            WPFUtil.ShowModalDialog(dialog);
            // If both a project area and a team area come back selected, the project area wins
            // because it is tested first.
            if (dialog.DialogResult == true && dialog.SelectedProjectArea != null)
            {
                permissionData.ScopeOwnerItemId = dialog.SelectedProjectArea.DTO.ItemId;
                permissionData.ScopeOwnerlabel = dialog.SelectedProjectArea.DTO.Name;
                PermissionData.AccessScope = AccessPermissionData.PROJECT_AREA_SCOPE;
                ProjectAreaImage.Source = SCMImageCollection.GetImageSource("projectarea_obj.gif");
            }
            else if (dialog.DialogResult == true && dialog.SelectedTeamArea != null)
            {
                permissionData.ScopeOwnerItemId = dialog.SelectedTeamArea.ItemId;
                permissionData.ScopeOwnerlabel = dialog.SelectedTeamArea.Name;
                PermissionData.AccessScope = AccessPermissionData.TEAM_AREA_SCOPE;
                ProjectAreaImage.Source = SCMImageCollection.GetImageSource("teamarea_obj.gif");
            }
            // Completion is raised for any true result, even when neither area was selected; in
            // that case the label shows the owner label permissionData already held.
            if (dialog.DialogResult == true)
            {
                ProjectAreaDisplayLabel.Text = permissionData.ScopeOwnerlabel;
                this.OnPermissionSelectionComplete();
            }
        }

        private void _ContributorBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            ContributorSelectionDialog dialog = new ContributorSelectionDialog(this, this.repository, false,
                SCMUILibraryResources.SelectUsers,
                SCMUILibraryResources.SelectUsersForSearch);
            WPFUtil.ShowModalDialog(dialog);
            if (dialog.DialogResult == true)
            {
                // A single contributor is read back, and its id and name become the private-scope
                // owner.
                ContributorWorkingCopy contributorWorkingCopy = dialog.GetSingleSelectedContributor();
                permissionData.ScopeOwnerItemId = contributorWorkingCopy.ItemId;
                permissionData.ScopeOwnerlabel = contributorWorkingCopy.Name;
                // Private scope is written again here, so the data ends up private even if
                // AccessScope held another value when the dialog opened.
                PermissionData.AccessScope = AccessPermissionData.PRIVATE_SCOPE;
                ContributorTextBlock.Text = String.Format(SCMUILibraryResources.AccessPermission_ContributorMessage, contributorWorkingCopy.Name);
                this.OnPermissionSelectionComplete();
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Display item that pairs a name with an icon URI chosen by scope type; any type other than
    /// project or team area leaves Icon null. Both setters are private, so an item cannot change
    /// after construction.
    /// </summary>
    public class ListBox_ScopedListItem
    {
        #region Fields

        private string name;
        private Uri icon;

        #endregion Fields

        #region Constructors

        public ListBox_ScopedListItem(String displayName, String type)
        {
            this.Name = displayName;
            // type is compared with Equals against the scope constants, so a null type throws.
            if (type.Equals(AccessPermissionData.PROJECT_AREA_SCOPE))
            {
                this.Icon = SCMImageCollection.GetImageUri("projectarea_obj.gif");
            }
            else if (type.Equals(AccessPermissionData.TEAM_AREA_SCOPE))
            {
                this.Icon = SCMImageCollection.GetImageUri("teamarea_obj.gif");
            }
        }

        #endregion Constructors

        #region Properties

        public String Name
        {
            get
            {
                return name;
            }
            private set
            {
                name = value;
            }
        }

        public Uri Icon
        {
            get
            {
                return icon;
            }
            private set
            {
                icon = value;
            }
        }

        #endregion Properties
    }
}
