/*
 * Opens a dialog that edits an existing build property. The name is read-only, and the value and
 * description can be changed. Workspace-kind properties get their value from a picker that returns
 * both a display value and an internal value. Hidden string properties show only a placeholder and
 * take their real value from a separate dialog. After OK sets DialogResult, the caller reads
 * GetEditedProperty, which builds a new BuildPropertyData marked MODIFY from the fields and the
 * stored values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.common;
using com.ibm.team.build.common.model;
using static com.ibm.team.build.menucontributions.RequestBuildProvider;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using WPFUtil = com.ibm.team.foundation.ui.wpf.WPFUtil;

namespace com.ibm.team.build.ui
{
	/// <summary>
	/// Interaction logic for EditBuildProperty.xaml
	/// </summary>
	public partial class EditBuildProperty : BuildPropertyEditor
	{
		/// <summary>
		/// Internal value of the property, set by the workspace picker; when empty,
		/// GetEditedProperty fills it from the displayed text.
		/// </summary>
		string internalPropertyValue = null;
		/// <summary>
		/// Real value typed for a hidden property; while it is null, the displayed text is used as
		/// the value.
		/// </summary>
		string hiddenPropertyValue = null;
		private readonly BuildPropertyData bpData;
		private readonly ITeamRepository repository;

		public EditBuildProperty(DependencyObject parent,
				ITeamRepository repository, BuildPropertyData bpData)
		{
			this.InitializeComponent();
			WPFUtil.ParentToWin32Window(parent, this);
			this.repository = repository;
			this.bpData = bpData;

			this.buildPropertyCtrl.propNameText.Text = bpData.Name;
			this.buildPropertyCtrl.propValueText.Text = bpData.Value;
			this.buildPropertyCtrl.propDescriptionText.Text = bpData.Description;
			this.buildPropertyCtrl.propNameText.IsReadOnly = true;

			//Special case for workspace kind
			this.internalPropertyValue = null;

			// Workspace properties are picked rather than typed, and the picker needs a repository
			// to query, so the text box is locked and the button opens EditWorkspaceProperty.
			if ((BuildPropertyData.WORKSPACE_KIND.Equals(bpData.Kind))
			    && (this.repository != null) && BuildProvider.IsProprtyRichEditable(bpData.Kind))
					
			{
				this.internalPropertyValue = bpData.InternalValue;
				this.buildPropertyCtrl.propValueText.IsReadOnly = true;
				this.buildPropertyCtrl.SetEditValueButtonVisibility(Visibility.Visible, true);
				this.buildPropertyCtrl.SetEditValueButtonActionHandler(new RoutedEventHandler(EditWorkspaceProperty));
			}
			else if ((BuildPropertyData.STRING_KIND.Equals(bpData.Kind)) 
					&& (bpData.HiddenProperty ))
			{
				// Hidden string properties show only the placeholder, and OK stays disabled until
				// a value comes from EditHiddenProperty.
				this.buildPropertyCtrl.propValueText.Text = BuildPropertyData.DEFAULT_HIDDEN_VALUE;
				this.buildPropertyCtrl.propValueText.IsReadOnly = true;
				this.buildPropertyCtrl.SetEditValueButtonVisibility(Visibility.Visible, true);
				this.buildPropertyCtrl.SetEditValueButtonActionHandler(new RoutedEventHandler(EditHiddenProperty));
				this.okButton.IsEnabled = false;
			}
			FocusManager.SetFocusedElement(this, this.buildPropertyCtrl.propValueText);

			// These handlers are added after the fields are filled, so the first assignments do
			// not raise TextChanged, and OK stays disabled in the hidden case.
			this.buildPropertyCtrl.propNameText.TextChanged += new TextChangedEventHandler(Text_TextChanged);
			this.buildPropertyCtrl.propValueText.TextChanged += new TextChangedEventHandler(Text_TextChanged);
		}

		private void EditWorkspaceProperty(object sender, RoutedEventArgs e)
		{
			string wsPropValue;
			string wsInternalValue;
			BuildProvider.GetPropertyFromUser(this, this.repository, out wsInternalValue, out wsPropValue);
			// The stored internal value and the shown text are replaced only when both outputs are
			// set; otherwise the earlier values stay.
			if (wsInternalValue != null && wsPropValue != null)
			{
				this.internalPropertyValue = wsInternalValue;
				this.buildPropertyCtrl.propValueText.Text = wsPropValue;
			}
		}

		/// <summary>
		/// Check for hidden property values.  handle this by substituting ****** for the value of a hidden property
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditHiddenProperty(object sender, RoutedEventArgs e)
		{
			var inputHiddenPropValueDialog = new InputHiddenPropValue();
			WPFUtil.ShowModalDialog(inputHiddenPropValueDialog);
			if ((inputHiddenPropValueDialog.DialogResult != null) && ((bool)inputHiddenPropValueDialog.DialogResult) )
			{
				this.hiddenPropertyValue = inputHiddenPropValueDialog.GetHiddenPropertyValue();
				// Clearing the text first turns the placeholder assignment into a real change, so
				// TextChanged fires and Text_TextChanged enables OK even though the shown text
				// looks the same.
				this.buildPropertyCtrl.propValueText.Text = String.Empty;
				this.buildPropertyCtrl.propValueText.Text = BuildPropertyData.DEFAULT_HIDDEN_VALUE;
			}		
		}

		private void SetPropertyValue()
		{
		}

		private void Text_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			okButton.IsEnabled = (buildPropertyCtrl.propNameText.Text != null)
					&& (buildPropertyCtrl.propValueText.Text != null);
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		#region GetEditedProperty()
		public override BuildPropertyData GetEditedProperty()
		{
			// Example: a picked workspace leaves a non-empty internal value, which is kept; a
			// plain string property has none, so its internal and displayed values both become the
			// typed text.
			if (String.IsNullOrEmpty(internalPropertyValue))
			{
				internalPropertyValue = buildPropertyCtrl.propValueText.Text;
			}

			//If this is a Hidden value, the entered value replaces the displayed placeholder.
			var buildPropValue = buildPropertyCtrl.propValueText.Text;
			if (hiddenPropertyValue != null)
			{
				buildPropValue = hiddenPropertyValue;
				internalPropertyValue = hiddenPropertyValue;
			}

			return new BuildPropertyData(buildPropertyCtrl.propNameText.Text,
								buildPropValue, internalPropertyValue,
                                 buildPropertyCtrl.propDescriptionText.Text, 
								 bpData.Kind, null, null)
				        { Status = BuildPropertyStatus.MODIFY };
		}

		#endregion
	}
}
