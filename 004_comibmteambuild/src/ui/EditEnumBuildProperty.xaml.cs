/*
 * Opens a dialog that picks a build property's value from a fixed list. The list is read from the
 * delimited part of the property's description. An empty entry is shown as "--None--" and turned
 * back into an empty string when GetEditedProperty builds the result. OK becomes enabled only once
 * an item is selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.common;
using com.ibm.team.build.common.model;
using com.ibm.team.repository.common;

namespace com.ibm.team.build.ui
{
	/// <summary>
	/// Interaction logic for EditEnumBuildProperty.xaml
	/// </summary>
	public partial class EditEnumBuildProperty : BuildPropertyEditor
	{
		private string _internalValue = string.Empty;
		/// <summary>
		/// Shown in the list for an empty choice and mapped back to an empty string on return.
		/// </summary>
		private readonly String _NONE_VALUE = "--None--";
		private readonly BuildPropertyData bpData;

		public EditEnumBuildProperty(DependencyObject parent,
				ITeamRepository repository, BuildPropertyData bpData)
		{
			this.InitializeComponent();
			this.bpData = bpData;

			propNameText.Text = bpData.Name;
			propDescriptionText.Text = bpData.Description;
			this._internalValue = bpData.InternalValue;
			this.PopulateValues(bpData.Description);
		}

		/// <summary>
		/// Get the edited property
		/// </summary>
		/// <returns></returns>
		public override BuildPropertyData GetEditedProperty()
		{
			// SelectedItem is set here because OK is enabled only after
			// propValues_SelectionChanged sees a selection. A non-empty loaded internal value is
			// kept; otherwise the selected value is used for both the value and the internal
			// value.
			string propVal = ConvertDisplayToPropValue(propValues.SelectedItem.ToString());
			
			BuildPropertyData editedProperty = 
				new BuildPropertyData(propNameText.Text,
									  propVal,
									  String.IsNullOrEmpty(this._internalValue) ? propVal : this._internalValue,
									  propDescriptionText.Text,
									  bpData.Kind,
									  null, null);
			
			return editedProperty;
		}
		
		/// <summary>
		/// we have a pull down treat as enum, use the description field to popluate the possibile values
		/// </summary>
		/// <param name="_description"></param>
		private void PopulateValues(String _description)
		{
			// add values based on delimited string
			_description = _description.Trim();
			int start = _description.IndexOf(BuildPropertyData.PULLDOWN_PROPERTY_START_DELIM);
			int end = _description.IndexOf(BuildPropertyData.PULLDOWN_PROPERTY_END_DELIM);
			// Without both delimiters, the list stays empty and nothing can be chosen.
			if (start == -1 || end == -1) return;
			// start+1 skips a one-character start delimiter, and the length stops just before the
			// end delimiter; for example, start 4 and end 9 take the four characters at positions
			// 5 to 8.
			string properties = _description.Substring(start+1, end-start-1);
			properties = properties.Trim();
			string[] propArray = properties.Split(BuildPropertyData.PULLDOWN_PROPERTY_SEPARATOR_CHAR);
			if (propArray == null) return;
			String displayValue;
			foreach (String propValue in propArray)
			{
				string trimmedValue = propValue.Trim();
				displayValue = ConvertPropToDisplayValue(trimmedValue);
				propValues.Items.Add(displayValue);
			}
		}

		private String ConvertPropToDisplayValue(string propValue)
		{
			if (String.IsNullOrEmpty(propValue)) return _NONE_VALUE;
			return propValue;
		}
		
		private String ConvertDisplayToPropValue(string displayValue)
		{
			if (_NONE_VALUE.Equals(displayValue)) return string.Empty;
			return displayValue;
		}
		
		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void propValues_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.okButton.IsEnabled = this.propValues.SelectedItem != null;				

		}
	}
}
