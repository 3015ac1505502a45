/*
 * Edits an existing build property in a modal WPF dialog, with the name shown read-only. For a
 * workspace-kind property with a repository, the value box is read-only and an edit button opens a
 * workspace/stream picker instead. A picked item's id is kept as the internal value while its name
 * is displayed. Clicking OK sets DialogResult to true, and GetEditedProperty then returns the
 * edited data marked as modified.
 */
using System;
using System.Windows.Input;

using com.ibm.team.repository.common;
using com.ibm.team.build.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.build.client.wrappers;

namespace com.ibm.team.scm.build.ui
{
    /// <summary>
    /// Interaction logic for EditBuildPropery.xaml
    /// </summary>
    public partial class EditBuildPropery
    {
        private bool isWorkspaceKind;
        /// <summary>
        /// Holds the picked workspace's item id, which is separate from the displayed name. It
        /// stays null when the property is not workspace-kind or there is no repository.
        /// </summary>
        private String internalPropertyValue;
        private ITeamRepository repository;
        public EditBuildPropery(System.Windows.DependencyObject parent, ITeamRepository repositorty, String name, String value, String description, String kind, String internalValue)
        {
            InitializeComponent();
            WPFUtil.ParentToWin32Window(parent, this);
            this.repository = repositorty;
            buildPropertyCtrl.propNameText.Text = name;
            buildPropertyCtrl.propValueText.Text = value;
            buildPropertyCtrl.propDescriptionText.Text = description;
            buildPropertyCtrl.propNameText.IsReadOnly = true;
            this.isWorkspaceKind = BuildPropertyData.WORKSPACE_KIND.Equals(kind);
            this.internalPropertyValue = null;

            // Both conditions are needed because the picker uses the repository. Without them, the
            // internalValue argument is discarded and the value is edited as plain text.
            if (this.isWorkspaceKind && this.repository != null)
            {
                this.internalPropertyValue = internalValue;
                buildPropertyCtrl.propValueText.IsReadOnly = true;
                buildPropertyCtrl.SetEditValueButtonVisibility(System.Windows.Visibility.Visible, true);
                buildPropertyCtrl.SetEditValueButtonActionHandler(editWorspaceProperty);
            }

            FocusManager.SetFocusedElement(this, buildPropertyCtrl.propValueText);
            buildPropertyCtrl.propNameText.TextChanged += Text_TextChanged;
            buildPropertyCtrl.propValueText.TextChanged += Text_TextChanged;
        }

        private void editWorspaceProperty(object sender, System.Windows.RoutedEventArgs e)
        {
            WorkspaceStreamPickerDataContext dataContext = new WorkspaceStreamPickerDataContext(this.repository, false);
            WorkspaceStreamPickerDialog dialog = new WorkspaceStreamPickerDialog(this, dataContext);
            WPFUtil.ShowModalDialog(dialog);

            // DialogResult is nullable, so only a true result with a selection updates the id and
            // the shown name. Cancelling keeps the previous values.
            if (dialog.DialogResult.HasValue && dialog.DialogResult.Value && dialog.SelectedWorkspace != null)
            {
                this.internalPropertyValue = dialog.SelectedWorkspace.ItemId;
                this.buildPropertyCtrl.propValueText.Text = dialog.SelectedWorkspace.Name;
            }
        }
        private void Text_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            okButton.IsEnabled = buildPropertyCtrl.propNameText.Text != null && buildPropertyCtrl.propValueText.Text != null;
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        public BuildPropertyData GetEditedProperty()
        {
            // With no picked id, the displayed text is used instead. For example, a plain property
            // whose value is "x" gets "x" as both its value and its internal value.
            if (string.IsNullOrEmpty(this.internalPropertyValue))
            {
                this.internalPropertyValue = buildPropertyCtrl.propValueText.Text;
            }
            return new BuildPropertyData(buildPropertyCtrl.propNameText.Text, buildPropertyCtrl.propValueText.Text, this.internalPropertyValue, buildPropertyCtrl.propDescriptionText.Text, null, null, null)
            {
                Status = BuildPropertyStatus.MODIFY
            };
        }
    }
}
