/*
 * A dialog for editing an existing build property's value and description, with the name shown
 * read-only. For a workspace-kind property the provider can edit richly, the value box is locked
 * and a button opens the provider's picker, which sets both the shown value and a separate
 * internal value. The caller reads the outcome through GetEditedProperty.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.menucontributions;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.build.ui
{
	/// <summary>
	/// Interaction logic for EditBuildPropery.xaml
	/// </summary>
    public partial class EditBuildPropery : Window
    {
        /// <summary>
        /// Stays null unless the workspace path sets it, so GetEditedProperty falls back to the
        /// shown text.
        /// </summary>
        private string internalPropertyValue;
        private readonly ITeamRepository repository;
		public EditBuildPropery(DependencyObject parent, ITeamRepository repository, string name, string value, string description, string kind, string internalValue)
		{
			InitializeComponent();

            WPFUtil.ParentToWin32Window(parent, this);
			
            this.repository = repository;
			this.buildPropertyCtrl.propNameText.Text = name;
			this.buildPropertyCtrl.propValueText.Text = value;
            this.buildPropertyCtrl.propDescriptionText.Text = description;

			this.buildPropertyCtrl.propNameText.IsReadOnly = true;

            internalPropertyValue = null;
            // Rich editing needs a workspace kind, a repository to query and provider support;
            // otherwise the value is typed directly.
            if (BuildPropertyData.WORKSPACE_KIND.Equals(kind) && repository != null && RequestBuildProvider.BuildProvider.IsProprtyRichEditable(kind))
            {
                internalPropertyValue = internalValue;
                this.buildPropertyCtrl.propValueText.IsReadOnly = true;
                this.buildPropertyCtrl.SetEditValueButtonVisibility(System.Windows.Visibility.Visible, true);
                this.buildPropertyCtrl.SetEditValueButtonActionHandler(new RoutedEventHandler(this.EditWorspaceProperty));
            }
            System.Windows.Input.FocusManager.SetFocusedElement(this, this.buildPropertyCtrl.propValueText);
			// Subscribed only after the boxes are filled, so the initial text assignments do not
			// run the handler.
			this.buildPropertyCtrl.propNameText.TextChanged += new TextChangedEventHandler(this.Text_TextChanged);
			this.buildPropertyCtrl.propValueText.TextChanged += new TextChangedEventHandler(this.Text_TextChanged);
		}

        private void EditWorspaceProperty(object sender, RoutedEventArgs e)
        {
            string internalValue_tmp;
            string value_tmp;
            RequestBuildProvider.BuildProvider.GetPropertyFromUser(this, repository, out internalValue_tmp, out value_tmp);
            // A null from either output counts as a cancelled picker and leaves the current values
            // untouched.
            if (internalValue_tmp != null && value_tmp != null)
            {
                internalPropertyValue = internalValue_tmp;
                this.buildPropertyCtrl.propValueText.Text = value_tmp;
            }

        }


        void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.okButton.IsEnabled = (this.buildPropertyCtrl.propNameText.Text != null && this.buildPropertyCtrl.propValueText.Text != null);
        }
		
		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes the window and makes ShowDialog return true.
			this.DialogResult = true;
		}

        public BuildPropertyData GetEditedProperty()
        {
            // A directly typed value doubles as the internal value, so typing foo gives foo for
            // both.
            if (string.IsNullOrEmpty(internalPropertyValue))
            {
                internalPropertyValue = this.buildPropertyCtrl.propValueText.Text;
            }
            // The result is always marked ADD, and its last three constructor arguments are left
            // null.
            return new BuildPropertyData(this.buildPropertyCtrl.propNameText.Text, this.buildPropertyCtrl.propValueText.Text, internalPropertyValue, this.buildPropertyCtrl.propDescriptionText.Text, null, null, null) { Status = BuildPropertyStatus.ADD };
		}
	}
}
