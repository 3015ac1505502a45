/*
 * Builds permission and ownership dialogs on RTCDialog. PageDialog stacks one page above the
 * OK/Cancel panel, and its two subclasses wire the page's complete and incomplete events to the OK
 * button before handing the page its data, which the page then edits in place.
 * ComponentOwnerPickerDialog has no button panel: choosing a user or an area runs a nested picker
 * and, once something is picked, stores it and finishes the dialog at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.dialogs;
using com.ibm.team.process.ui.dialogs.processareapicker;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.usercontrols.readaccesspermission;
using com.ibm.team.scm.ui.usercontrols.workspacepermission;

namespace com.ibm.team.scm.ui.dialogs
{
    /// <summary>
    /// A dialog that holds one page and the OK and Cancel buttons; OK is enabled while the page
    /// reports a complete choice.
    /// </summary>
    public class PageDialog : RTCDialog
    {
        /// <summary>
        /// Protected so the subclasses can enable or disable OK from their page's events.
        /// </summary>
        protected readonly DialogButtonPanel Buttons = new DialogButtonPanel();

        protected PageDialog(DependencyObject parent, string title, UIElement page)
            : base(parent)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            DockPanel content = new DockPanel { Margin = new Thickness(8) };
            // Docking the buttons and adding them before the page lets the page, added last, fill
            // the rest of the panel.
            DockPanel.SetDock(Buttons, Dock.Bottom);
            content.Children.Add(Buttons);
            content.Children.Add(page);
            Content = content;
            Buttons.SetActionHandler(this);
        }
    }

    /// <summary>
    /// Who may read a repository workspace: edits the visibility data in place.
    /// </summary>
    public class WorkspacePermissionDialog : PageDialog
    {
        public WorkspacePermissionDialog(DependencyObject parent, VisibilityData visibilityData)
            : this(parent, visibilityData, new VisibilitySelectionPage())
        {
        }

        /// <summary>
        /// The public constructor chains here so the page it creates is both passed to the base
        /// constructor and kept for wiring the events below; a base-call argument could not be
        /// referred to otherwise.
        /// </summary>
        private WorkspacePermissionDialog(DependencyObject parent, VisibilityData visibilityData, VisibilitySelectionPage page)
            : base(parent, SCMUILibraryResources.READ_PERMISSION_PROPERTY, page)
        {
            // The handlers are attached before PermissionData is set, so a completeness report the
            // page makes on receiving the data still reaches the OK button.
            page.PermissionSelectionComplete += delegate { Buttons.EnableActionButton = true; };
            page.PermissionSelectionIncomplete += delegate { Buttons.EnableActionButton = false; };
            page.PermissionData = visibilityData;
        }
    }

    /// <summary>
    /// Who may read a file or folder (and, for a folder, what is below it).
    /// </summary>
    public class AccessPermissionSelectionDialog : PageDialog
    {
        public readonly AccessPermissionSelectionPage _Permission_Page;

        public AccessPermissionSelectionDialog(DependencyObject parent, ITeamRepository repository, AccessPermissionData data, bool isFolderSelected)
            : this(parent, repository, data, new AccessPermissionSelectionPage())
        {
            // The read access chosen for a folder applies to what is below it too.
            data.IncludeChildren = isFolderSelected;
        }

        /// <summary>
        /// This body runs before the public constructor's body, so the page has already received
        /// the data object when IncludeChildren is set on it.
        /// </summary>
        private AccessPermissionSelectionDialog(DependencyObject parent, ITeamRepository repository, AccessPermissionData data, AccessPermissionSelectionPage page)
            : base(parent, SCMUILibraryResources.READ_PERMISSION_PROPERTY, page)
        {
            _Permission_Page = page;
            page.PermissionSelectionComplete += delegate { Buttons.EnableActionButton = true; };
            page.PermissionSelectionInComplete += delegate { Buttons.EnableActionButton = false; };
            page.Repository = repository;
            page.PermissionData = data;
        }
    }

    /// <summary>
    /// Picks the new owner of a component: a user, or a project or team area (whose members
    /// alone may then read it, when RestrictedToTeamArea).
    /// </summary>
    public class ComponentOwnerPickerDialog : RTCDialog
    {
        private readonly ITeamRepository repository;
        private readonly DependencyObject parent;
        /// <summary>
        /// Unchecked by default; it only has an effect together with a team area pick, as
        /// RestrictedToTeamArea shows.
        /// </summary>
        private readonly CheckBox restrict = new CheckBox { Margin = new Thickness(0, 8, 0, 0), IsChecked = false };

        public ComponentOwnerPickerDialog(DependencyObject parent, ITeamRepository repository)
            : base(parent)
        {
            this.parent = parent;
            this.repository = repository;
            Title = SCMUILibraryResources.CHANGE_COMPONENT_OWNERSHIP_TITLE;
            SizeToContent = SizeToContent.WidthAndHeight;
            Button user = new Button { Content = SCMUILibraryResources.ResourceManager.GetString("OWNER_USER"), Margin = new Thickness(4), MinWidth = 160 };
            Button area = new Button { Content = SCMUILibraryResources.ResourceManager.GetString("OWNER_PROCESS_AREA"), Margin = new Thickness(4), MinWidth = 160 };
            // IsCancel makes Esc press this button, which cancels the dialog.
            Button cancel = new Button { Content = SCMUILibraryResources.Cancel, IsCancel = true, Margin = new Thickness(4), MinWidth = 75 };
            restrict.Content = SCMUILibraryResources.ResourceManager.GetString("OWNER_RESTRICT_TO_TEAM_AREA");
            // There is no OK button: each of the two choice buttons completes the dialog itself
            // once its picker returns a selection.
            user.Click += delegate { PickContributor(); };
            area.Click += delegate { PickProcessArea(); };
            cancel.Click += delegate { CancelAction(); };
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = SCMUILibraryResources.CHANGE_COMPONENT_OWNER_MESSAGE, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            panel.Children.Add(user);
            panel.Children.Add(area);
            panel.Children.Add(restrict);
            panel.Children.Add(cancel);
            Content = panel;
        }

        public ContributorDTO SelectedContributor { get; private set; }

        public ProjectAreaWorkingCopy SelectedProjectArea { get; private set; }

        public TeamAreaWorkingCopy SelectedTeamArea { get; private set; }

        /// <summary>True when only the members of the chosen team area may read the component.</summary>
        public bool RestrictedToTeamArea
        {
            // Checkbox and team area are both needed: checked with only a project area picked, or
            // unchecked with a team area, gives false.
            get { return restrict.IsChecked == true && SelectedTeamArea != null; }
        }

        private void PickContributor()
        {
            ContributorSelectionDialog dialog = new ContributorSelectionDialog(this, repository, false, Title, SCMUILibraryResources.CHANGE_COMPONENT_OWNER_MESSAGE);
            // A nested dialog closed without a contributor leaves this dialog open and its results
            // unchanged.
            if (WPFUtil.ShowModalDialog(dialog) == true && dialog.GetSingleSelectedContributor() != null)
            {
                ContributorWorkingCopy contributor = dialog.GetSingleSelectedContributor();
                // Copies the item id, name and email address into a ContributorDTO; the project
                // and team area properties are not touched.
                SelectedContributor = new ContributorDTO { ItemId = contributor.ItemId, Name = contributor.Name, EmailAddress = contributor.EmailAddress };
                PerformAction();
            }
        }

        private void PickProcessArea()
        {
            ProcessAreaPickerDialog dialog = new ProcessAreaPickerDialog(this, repository, true);
            if (WPFUtil.ShowModalDialog(dialog) == true && (dialog.SelectedTeamArea != null || dialog.SelectedProjectArea != null))
            {
                SelectedTeamArea = dialog.SelectedTeamArea;
                // A team area pick sets SelectedProjectArea to the team area's parent, while a
                // project area pick leaves SelectedTeamArea null; e.g. team area T in project area
                // P gives P and T.
                SelectedProjectArea = dialog.SelectedTeamArea != null ? dialog.SelectedTeamArea.Parent : dialog.SelectedProjectArea;
                PerformAction();
            }
        }
    }
}
