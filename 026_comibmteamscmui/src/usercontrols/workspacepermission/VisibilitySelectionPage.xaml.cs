/*
 * Lets the user choose a visibility scope of public, private, or contributor and owned project
 * areas, and keeps a VisibilityData object in step with that choice. Setting PermissionData fills
 * the project area list, checks the radio button that matches the stored visibility, and makes the
 * data the binding context. The Checked handlers and the list's selection handler write the choice
 * back into that same object. They then raise PermissionSelectionComplete or
 * PermissionSelectionIncomplete so a host can tell whether the selection is usable. The list is
 * enabled only for the scoped choice, and selection changes made while it is disabled are ignored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.process.common;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.scm.ui.usercontrols.workspacepermission
{
    /// <summary>
    /// Interaction logic for VisibilitySelectionPage.xaml
    /// </summary>
    public partial class VisibilitySelectionPage : UserControl
    {
        /// <summary>
        /// Shared by every handler through PermissionData; the handlers dereference it without a
        /// null check, so PermissionData must be set before any radio button or list event fires.
        /// </summary>
        private VisibilityData permissionData;
        /// <summary>
        /// Raised when scoped visibility is chosen but no project area is selected, or when the
        /// list selection is cleared while enabled.
        /// </summary>
        public event EventHandler<EventArgs> PermissionSelectionIncomplete;
        public event EventHandler<EventArgs> PermissionSelectionComplete;
        /// <summary>
        /// Holds one item per project area in scope and is the list box's ItemsSource;
        /// OnScopedChecked uses its count to decide whether to show the no-project-areas error.
        /// </summary>
        public WorkerThreadObservableCollection<ListBox_ProjectAreaDetailItem> ProjectAreaDetailItems = new WorkerThreadObservableCollection<ListBox_ProjectAreaDetailItem>();
        
        public VisibilitySelectionPage()
        {
            InitializeComponent();
            // Starts disabled so selection changes raised while filling the list are ignored; only
            // the scoped choice enables it.
            this._ListBox_Project_Areas.IsEnabled = false;
        }

        public VisibilityData PermissionData
        {
            get
            {
                return this.permissionData;
            }
            set
            {
                // The field must be stored first because FillInProjectAreas reads it, and the list
                // must be filled before a radio button is checked, since checking the scoped
                // button runs OnScopedChecked, which counts the items and reads the selection.
                this.permissionData = value;
                this.FillInProjectAreas();

                // Setting IsChecked to true raises the button's Checked event, so the matching
                // handler runs immediately and fires a completion event; an unrecognised
                // visibility checks no button.
                if (object.Equals(permissionData.Visibility, VisibilityData.PUBLIC_SCOPE))
                {
                    this._Public_Button.IsChecked = true;
                }
                else if(object.Equals(permissionData.Visibility, VisibilityData.PRIVATE_SCOPE))
                {
                    this._Private_Button.IsChecked = true;
                }
                else if (object.Equals(permissionData.Visibility, VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE))
                {
                    this._Scoped_Button.IsChecked = true;
                    this._ListBox_Project_Areas.IsEnabled = true;
                }

                // Set last so bindings see the data only after the selection state has been
                // applied.
                this.DataContext = this.permissionData;
            }
        }

        /// <summary>
        /// Fills in the project areas in scope and selects the current one.
        /// </summary>
        private void FillInProjectAreas()
        {
            // With no areas in scope nothing is added, but the empty collection still becomes the
            // ItemsSource.
            if (this.permissionData.ProjectAreasInScope.Count > 0)
            {
                foreach (ProjectAreaWorkingCopy projectArea in this.permissionData.ProjectAreasInScope)
                {
                    this.ProjectAreaDetailItems.Add(new ListBox_ProjectAreaDetailItem(projectArea));
                }
            }

            this._ListBox_Project_Areas.ItemsSource = this.ProjectAreaDetailItems;

            if (this.permissionData.ProjectAreasInScope.Count > 0)
            {
                // Cleared first so that when no item matches ProjectAreaScope, including when it
                // is null, nothing stays selected. For example, with three areas where the second
                // matches, the loop stops with i at 1.
                this._ListBox_Project_Areas.SelectedIndex = -1;
                int i = 0;
                foreach (ListBox_ProjectAreaDetailItem information in this.ProjectAreaDetailItems)
                {
                    if (information.Handle.DTO.ItemId.Equals(this.permissionData.ProjectAreaScope))
                    {
                        this._ListBox_Project_Areas.SelectedIndex = i;
                        break;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Occurs when public is selected for permissions
        /// </summary>
        /// <param name="sender">Object that sent the Checked event.</param>
        /// <param name="e">Event arguments associated with the Checked event.</param>
        private void OnPublicChecked(object sender, RoutedEventArgs e)
        {
            // Hides any error left from choosing the scoped option with no project areas.
            this._Error_Stack_Panel.Visibility = Visibility.Hidden;
            this.PermissionData.Visibility = VisibilityData.PUBLIC_SCOPE;
            // Only scoped visibility uses a project area, so the scope is cleared; disabling the
            // list makes the selection handler ignore later changes.
            this.PermissionData.ProjectAreaScope = null;
            this._ListBox_Project_Areas.IsEnabled = false;
            // Public needs no further input, so the selection is always complete.
            this.OnPermissionSelectionComplete();
        }

        /// <summary>
        /// Occurs when private is selected for permissions.
        /// </summary>
        /// <param name="sender">Object that sent the Checked event.</param>
        /// <param name="e">Event arguments associated with the Checked event.</param>
        private void OnPrivateChecked(object sender, RoutedEventArgs e)
        {
            // Same steps as the public case, for private visibility.
            this._Error_Stack_Panel.Visibility = Visibility.Hidden;
            this.PermissionData.Visibility = VisibilityData.PRIVATE_SCOPE;
            this.PermissionData.ProjectAreaScope = null;
            this._ListBox_Project_Areas.IsEnabled = false;
            this.OnPermissionSelectionComplete();
        }

        /// <summary>
        /// Occurs when Contributor and owned project areas is selected for permissions.
        /// </summary>
        /// <param name="sender">Object that sent the Checked event.</param>
        /// <param name="e">Event arguments associated with the Checked event.</param>
        private void OnScopedChecked(object sender, RoutedEventArgs e)
        {
            // The visibility is stored before the area check, so it stays scoped even when there
            // are no areas to pick.
            this.PermissionData.Visibility = VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE;
            this._ListBox_Project_Areas.IsEnabled = true;
            ListBox_ProjectAreaDetailItem item = null;

            // With no areas, the error is shown and the method returns without raising either
            // event.
            if (this.ProjectAreaDetailItems.Count <= 0)
            {
                this._Error_Stack_Panel.Visibility = Visibility.Visible;
                this._Error_Stack_Panel.ErrorText = string.Format(SCMUILibraryResources.NO_CONNECTED_PROJECT_AREAS);
                return;
            }
            else
            {
                this._Error_Stack_Panel.Visibility = Visibility.Hidden;
                // With no stored scope the selection is cleared so item stays null; with a scope,
                // the current selection, which FillInProjectAreas set, is read.
                if (this.PermissionData.ProjectAreaScope == null)
                {
                    // nothing in list box is selected.
                    this._ListBox_Project_Areas.SelectedIndex = -1;
                }
                else
                {
                    item = this._ListBox_Project_Areas.SelectedItem as ListBox_ProjectAreaDetailItem;
                }
            }

            // Complete only when an area is actually selected.
            if (item != null)
            {
                this.OnPermissionSelectionComplete();
            }
            else
            {
                this.OnPermissionSelectionIncomplete();
            }
        }

        /// <summary>
        /// Raises PermissionSelectionIncomplete with empty arguments if anyone subscribes.
        /// </summary>
        public void OnPermissionSelectionIncomplete()
        {
            if (this.PermissionSelectionIncomplete != null)
            {
                this.PermissionSelectionIncomplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises PermissionSelectionComplete with empty arguments if anyone subscribes.
        /// </summary>
        public void OnPermissionSelectionComplete()
        {
            if (this.PermissionSelectionComplete != null)
            {
                this.PermissionSelectionComplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// Occurs when the selected project area has changed.
        /// </summary>
        /// <param name="sender">Object that sent the SelectionChanged event.</param>
        /// <param name="e">Event arguments associated with the SelectionChanged event.</param>
        private void _ListBox_Project_Areas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while disabled, so selections made during filling or in the public and
            // private states do not change the data.
            if (this._ListBox_Project_Areas.IsEnabled)
            {
                ListBox_ProjectAreaDetailItem item = this._ListBox_Project_Areas.SelectedItem as ListBox_ProjectAreaDetailItem;
                if (item != null)
                {
                    // Copies the area's id and name into the data; a cleared selection leaves the
                    // previous scope in place but reports the selection as incomplete.
                    this.PermissionData.ProjectAreaScope = item.Handle.DTO.ItemId;
                    this.PermissionData.ProjectAreaName = item.Handle.DTO.Name;
                    this.OnPermissionSelectionComplete();
                }
                else
                {
                    this.OnPermissionSelectionIncomplete();
                }
            }
        }
    }
}
