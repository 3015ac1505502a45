/*
 * Lets the user pick a load rule file either from disk or from the repository workspace and
 * records the choice in the shared LoadWizardData. Radio changes go through UpdateRadioGroup,
 * which sets UseRemoteLoadRule and enables the matching controls. Each path change ends in
 * UpdateFinishButton. Finish and Cancel both hand data back through its OnReturn with the matching
 * WizardResult.
 */
namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    using System.Collections.Generic;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
	using System.Windows.Forms;



	using com.ibm.team.scm.common;
	using com.ibm.team.scm.client;

	using com.ibm.team.repository.common;
	using com.ibm.team.repository.client;


	using com.ibm.team.foundation.common.util;
	using com.ibm.team.foundation.core.io;
	using com.ibm.team.foundation.core.operationrunner;
	using com.ibm.team.foundation.ui;
	using com.ibm.team.foundation.ui.wpf;

    using com.ibm.team.scm.ui.resources;
    using com.ibm.team.foundation.ui.wizards;

    /// <summary>
    /// Interaction logic for LoadRepositoryWorkspaceLoadRulePageFn2.xaml
    /// </summary>
    public partial class LoadRepositoryWorkspaceLoadRulePageFn2 : Page
    {
        public readonly LoadWizardData data;

	    public LoadRepositoryWorkspaceLoadRulePageFn2( LoadWizardData data )
		{
			this.data = data;
			this.InitializeComponent();

			localPathTextbox.Text = data.LocalLoadRuleFile;
			remotePathTextbox.Text = data.RemoteLoadRuleFile;

			// Handlers are attached before the radios are set, so checking one runs
			// UpdateRadioGroup and brings data.UseRemoteLoadRule and the enabled controls in line
			// with the loaded value.
			chooseLocalRadio.Checked += OnModification;
			chooseRemoteRadio.Checked += OnModification;
			chooseLocalRadio.IsChecked = !data.UseRemoteLoadRule;
			chooseRemoteRadio.IsChecked = data.UseRemoteLoadRule;

			// Sets Finish from the loaded data even if no Checked event fired above.
			UpdateFinishButton();
		}

		private void BrowseLocal( object sender, RoutedEventArgs e )
		{
			OpenFileDialog dlg = new OpenFileDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// The chosen path is trimmed of surrounding spaces and trailing separators before
				// it is stored.
				data.LocalLoadRuleFile = TrimPath(dlg.FileName);
				localPathTextbox.Text = data.LocalLoadRuleFile;
				UpdateFinishButton();
			}
		}

		private void BrowseRemote( object sender, RoutedEventArgs e )
		{
			dialogs.RepositoryFileSelectionDialog dlg = new dialogs.RepositoryFileSelectionDialog( this.Parent, data.Repository, data.WorkspaceItemId, null, null );
			dlg.ShowModalDialog();
			Boolean? result = dlg.DialogResult;
			// Only a confirmed dialog with a selected resource is taken; that resource's component
			// and item ids are stored along with its path.
			if (result.GetValueOrDefault() && result.HasValue && dlg.SelectedResource != null)
			{
				data.RemoteLoadRuleFile = TrimPath(dlg.SelectedPath);
				remotePathTextbox.Text = data.RemoteLoadRuleFile;
				data.LoadRuleComponentId = dlg.ParentComponentId;
				data.LoadRuleFileItemId = dlg.SelectedResource.ItemId;
				UpdateFinishButton();
			}
		}

		private void OnClickNextButton( object sender, RoutedEventArgs e )
		{
		}

		private void OnClickBackButton( object sender, RoutedEventArgs e )
		{
			this.NavigationService.GoBack();
		}

		private void OnClickCancelButton(object sender, RoutedEventArgs a)
		{
			data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Canceled, data));
		}

		private void OnClickFinishButton( object sender, RoutedEventArgs e )
		{
			data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finished, data));
		}

		private String TrimPath(String path)
		{
			// For example, " C:\rules\ " becomes "C:\rules"; a path without trailing separators
			// loses only its surrounding whitespace.
			return path.Trim().TrimEnd(new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar });
		}

		private void OnModification( object sender, RoutedEventArgs e )
		{
			if (sender is System.Windows.Controls.RadioButton)
			{
				UpdateRadioGroup();
			}
		}

		private void UpdateRadioGroup()
		{
			if (chooseLocalRadio.IsChecked == true)
			{
				data.UseRemoteLoadRule = false;
				localPathTextbox.IsEnabled = true;
				browseLocalButton.IsEnabled = true;
				BrowseRemoteButton.IsEnabled = false;
				UpdateFinishButton();
			}
			else if (chooseRemoteRadio.IsChecked == true)
			{
				data.UseRemoteLoadRule = true;
				localPathTextbox.IsEnabled = false;
				browseLocalButton.IsEnabled = false;
				BrowseRemoteButton.IsEnabled = true;
				UpdateFinishButton();
			}
		}

		private void LocalFilePathModification( object sender, TextChangedEventArgs e )
		{
			// Typing in the local path box selects the local source, whose Checked handler
			// switches the mode; the text is stored as typed, without trimming.
			chooseLocalRadio.IsChecked = true;
			data.LocalLoadRuleFile = localPathTextbox.Text;
			UpdateFinishButton();
		}

		private void UpdateFinishButton()
		{
			// A remote path only needs to be non-empty, while a local path must pass
			// LoadWizardData.IsValidFile.
			if (data.UseRemoteLoadRule)
			{
				_Button_Finish.IsEnabled = !string.IsNullOrEmpty(data.RemoteLoadRuleFile);
			}
			else
			{
				_Button_Finish.IsEnabled = LoadWizardData.IsValidFile(data.LocalLoadRuleFile);
			}
		}
    }
}
