using System;
using System.Windows;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.common;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.process.ui.usercontrols;

namespace com.ibm.team.process.ui.dialogs
{
    /// <summary>
    /// Provides a dialog that allows the user to browse for a specified contributor.
    /// </summary>
    public partial class ContributorSelectionDialog : RTCDialog
    {
        /// <summary>
        /// Owner handed to the search control and used to parent this dialog's native window; null
        /// is passed through unchanged.
        /// </summary>
        private readonly DependencyObject parent;
        private readonly ITeamRepository repository;

        private readonly Boolean multiSelection;
        private com.ibm.team.process.ui.usercontrols.SearchUsers searchUsersControl;

        /// <summary>
        /// Instantiate a new contributor selection dialog.
        /// </summary>
        /// <param name="parent">parent control of the dialog; may be null</param>
        /// <param name="repository">a connected repository handle; may not be null</param>
        /// <param name="multiSelection">true if selection should support multiple contributors</param>
        /// <param name="dialogTitle">title of the dialog</param>
        /// <param name="panelSummary">description of the purpose of the dialog</param>
        public ContributorSelectionDialog(DependencyObject parent, ITeamRepository repository, Boolean multiSelection, String dialogTitle, String panelSummary)
        {
            InitializeComponent();
            this.parent = parent;
            this.repository = repository;
            this.multiSelection = multiSelection;
            // Runs after the fields are set and before the child controls are built, so the dialog
            // is owned by the parent window before anything inside it is shown.
            WPFUtil.ParentToWin32Window(parent, this);
            this.InitializeDialogControls(dialogTitle, panelSummary);
        }

        /// <summary>
        /// Handles all the clicks in the users list box.
        /// </summary>
        private void matchingUsersListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Re-evaluated on every selection change so OK stays disabled until the search control
            // reports at least one selected contributor.
            this.ButtonPanel.EnableActionButton = this.searchUsersControl.HasElementsSelected();
        }

        /// <summary>
        /// Handles all the clicks in the users list box.
        /// </summary>
        private void selectedUsersListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only wired in multi-selection mode, where the second list holds the chosen
            // contributors and also decides whether OK is enabled.
            this.ButtonPanel.EnableActionButton = this.searchUsersControl.HasElementsSelected();
        }

        // Performs the dialog action when a contributor is double-clicked
        private void matchingUsersListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks on the scrollbar or empty area must not act, so walk up from the
            // clicked element until a list item is found.
            DependencyObject dep = (DependencyObject)e.OriginalSource;

            while ((dep != null) && !(dep is System.Windows.Controls.ListBoxItem))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            // Reaching the root without a ListBoxItem means the click was not on a contributor.
            if (dep == null)
            {
                return;
            }

            this.PerformAction();
        }

        /// <summary>
        /// In single-selection mode the result is still a list, holding exactly one entry, which
        /// may be null when nothing is selected.
        /// </summary>
        public List<ContributorWorkingCopy> GetSelectedContributors()
        {
            if (this.multiSelection)
            {
                return this.searchUsersControl.GetSelectedContributors();
            }
            else
            {
                List<ContributorWorkingCopy> result = new List<ContributorWorkingCopy>();
                result.Add(this.searchUsersControl.GetSelectedContributor());
                return result;
            }
        }

        public ContributorWorkingCopy GetSingleSelectedContributor()
        {
            return this.searchUsersControl.GetSelectedContributor();
        }

        /// <summary>
        /// Initialize the controls inside of the dialog.
        /// </summary>
        /// <param name="dialogTitle">populates title of dialog</param>
        /// <param name="panelSummary">populates summary of the dialog</param>
        private void InitializeDialogControls(String dialogTitle, String panelSummary)
        {
            this.Title = dialogTitle;
            this.InitializeTopPanel(panelSummary);
            // Button panel is set up before the search control, so the action button starts
            // disabled before any selection event can enable it.
            this.InitializeButtonPanel();
            this.InitializeUserControl();
        }

        /// <summary>
        /// Initialize the top panel of the dialog; i.e., dialog's title.
        /// </summary>
        /// <param name="panelSummary">content of dialog's panel summary</param>
        private void InitializeTopPanel(String panelSummary)
        {
            this.TopStackPanel.PanelName = ProcessUIResources.ContributorSelectionDialog_TOP_PANEL_NAME;
            this.TopStackPanel.PanelSummary = panelSummary;
        }

        /// <summary>
        /// Initialize the button panel of the dialog; i.e., the 'OK' and 'Cancel' buttons.
        /// </summary>
        private void InitializeButtonPanel()
        {
            this.ButtonPanel.SetActionHandler(this);
            this.ButtonPanel.EnableActionButton = false;
            this.ButtonPanel.EnableCancelButton = true;
        }

        /// <summary>
        /// Initialize the usercontrol that contains all search and results elements
        /// </summary>
        private void InitializeUserControl()
        {
            // The dialog title is set just before this call, so the search control receives the
            // final title.
            this.searchUsersControl = new com.ibm.team.process.ui.usercontrols.SearchUsers(parent, this.repository, this.multiSelection, this.Title);

            // Manage the enablement of the button panel
            this.searchUsersControl.matchingUsersListBox.SelectionChanged += matchingUsersListBox_SelectionChanged;
            // The selected-users list is only subscribed in multi-selection mode.
            if (multiSelection)
                this.searchUsersControl.selectedUsersListBox.SelectionChanged += selectedUsersListBox_SelectionChanged;
            this.searchUsersControl.matchingUsersListBox.MouseDoubleClick += matchingUsersListBox_MouseDoubleClick;

            // The control must be in the visual tree before it can take focus.
            searchUserGrid.Children.Add(this.searchUsersControl);

            this.searchUsersControl.SetInitialFocus();
        }
    }
}
