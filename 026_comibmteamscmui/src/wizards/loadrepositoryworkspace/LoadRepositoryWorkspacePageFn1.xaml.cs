/*
 * First page of a load wizard: the user picks a load option and a local sandbox location, and each
 * choice is written into the shared LoadWizardData. The constructor sets up one of two layouts: a
 * relative-folder box for LOAD_AS, or the option radio buttons for every other operation. After
 * that, each edit to a wired control runs OnModification, which copies the control state into the
 * data, normalizes the path and calls UpdateStatus to set the message, Next and Finish. Next moves
 * to the page that the data supplies, and Finish and Cancel report their result through
 * data.OnReturn.
 */
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.dtos;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using Button = System.Windows.Controls.Button;
using Label = System.Windows.Controls.Label;
using RadioButton = System.Windows.Controls.RadioButton;
using Resources = com.ibm.team.scm.ui.resources.SCMUILibraryResources;
using MessageBox = System.Windows.MessageBox;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace {
	public partial class LoadRepositoryWorkspacePageFn1 : Page {
		private readonly LoadWizardData data;
		/// <summary>
		/// Result of the most recent ValidateAreaLocation run; UpdateStatus replaces it and reads
		/// it.
		/// </summary>
		private Status currentStatus;

		public LoadRepositoryWorkspacePageFn1(LoadWizardData data) {
			this.data = data;
			InitializeComponent();
			LoadWizardData.LoadRepoOption loadOp = data.LoadOperation;
			// In LOAD_AS mode the four option radios are hidden, so the operation never changes on
			// this page and only the relative folder and location can be edited.
			if (loadOp == LoadWizardData.LoadRepoOption.LOAD_AS) {
				WindowTitle = data.Title;
				_Label_Title.Content = data.Title;
				_Label_SubTitle.Content = data.SubTitle;

				_RadioButton_BrowseComponents.Visibility = Visibility.Collapsed;
				_RadioButton_BrowseFolders.Visibility = Visibility.Collapsed;
				_RadioButton_LoadRule.Visibility = Visibility.Collapsed;
				_RadioButton_ReloadOutOfSync.Visibility = Visibility.Collapsed;

				_Label_Folder.Visibility = Visibility.Visible;
				_Text_Folder.Visibility = Visibility.Visible;
				_Text_Folder.Text = data.RelativePath;
				// The handler is attached after Text is set, so filling the box during
				// construction does not fire OnModification.
				_Text_Folder.TextChanged += OnModification;

			} else {
				// At most one radio is checked; for other operations, such as TRACK_STREAM, none
				// is checked.
				_RadioButton_BrowseComponents.IsChecked = (loadOp == LoadWizardData.LoadRepoOption.COMPONENT_LOAD);
				_RadioButton_BrowseFolders.IsChecked = (loadOp == LoadWizardData.LoadRepoOption.BROWSE_FOLDERS_LOAD);
				_RadioButton_LoadRule.IsChecked = (loadOp == LoadWizardData.LoadRepoOption.LOAD_USING_LOADRULE);
				_RadioButton_ReloadOutOfSync.IsChecked = (loadOp == LoadWizardData.LoadRepoOption.RELOAD_OUT_OF_SYNC);

				// Only Checked is handled, and it is attached after the initial IsChecked values
				// so construction triggers no modification.
				_RadioButton_BrowseComponents.Checked += OnModification;
				_RadioButton_BrowseFolders.Checked += OnModification;
				_RadioButton_LoadRule.Checked += OnModification;
				_RadioButton_ReloadOutOfSync.Checked += OnModification;

			    // For TRACK_STREAM only the load-rule radio stays enabled, and the titles come
			    // from fixed resources instead of data.Title.
			    if (loadOp == LoadWizardData.LoadRepoOption.TRACK_STREAM) {
					_RadioButton_BrowseComponents.IsEnabled = false;
					_RadioButton_BrowseFolders.IsEnabled = false;
					_RadioButton_ReloadOutOfSync.IsEnabled = false;
					
					WindowTitle = global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.TRACK_STREAM_TITLE;
					_Label_Title.Content = global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.TRACK_STREAM_TITLE;
					_Label_SubTitle.Content = global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.TRACK_STREAM_IN_PC;
				}

			}

			// The location is filled before its handler is attached, so UpdateStatus is called
			// explicitly to give the buttons their initial state.
			_Area_Location.Text = this.data.LoadPath;
			_Area_Location.TextChanged += OnModification;
			_Area_Location.Focus();
			UpdateStatus();

		}

		/// <summary>
		/// If the folders need to be selected, go to the next page.
		/// </summary>
		private void OnClickNextButton(object sender, RoutedEventArgs e) {
		    // If populateDiscords fails, both buttons are disabled and the page stays open; they
		    // become usable again only when a later edit reruns UpdateStatus.
		    if (data.LoadOperation == LoadWizardData.LoadRepoOption.RELOAD_OUT_OF_SYNC && !data.populateDiscords(this)) {
		        MessageBox.Show(global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.NOT_OUT_OF_SYNC, global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.NOT_OUT_OF_SYNC_TITLE);
		        _Button_Finish.IsEnabled = false;
		        _Button_Next.IsEnabled = false;
		        return;
		    }
		    NavigationService.Navigate(data.GetSecondPage());
		}

		private void OnClickFinishButton(object sender, RoutedEventArgs e) {
            // Same out-of-sync check as Next, so Finish cannot bypass it.
            if (data.LoadOperation == LoadWizardData.LoadRepoOption.RELOAD_OUT_OF_SYNC && !data.populateDiscords(this)) {
                MessageBox.Show(global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.NOT_OUT_OF_SYNC, global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.NOT_OUT_OF_SYNC_TITLE);
                _Button_Finish.IsEnabled = false;
                _Button_Next.IsEnabled = false;
                return;
            }
            data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Finished, data));
		}

		private void OnClickCancelButton(object sender, RoutedEventArgs a) {
			data.OnReturn(this, new WizardReturnEventArgs(WizardResult.Canceled, data));
		}

		private void OnBrowseLocation(object sender, RoutedEventArgs e) {
			var browseDialog = new FolderBrowserDialog();
			browseDialog.SelectedPath = data.LoadPath;
			if (browseDialog.ShowDialog() == DialogResult.OK) {
				UpdateLoadPath(browseDialog.SelectedPath);
				// Assigning the text fires TextChanged, which runs OnModification and revalidates
				// the chosen folder.
				_Area_Location.Text = data.LoadPath;
			}
		}

		/// <summary>
		/// Strips surrounding blanks and every trailing separator of either kind, e.g. " D:\a/\ "
		/// becomes "D:\a"; a drive root keeps one separator, e.g. "D:\\" becomes "D:\".
		/// </summary>
		private string TrimPath(string path) {
			string trimmed = path.Trim();
			string result = trimmed.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			// Example: "D:\\" trims to "D:", and because the original was longer one separator is
			// put back, giving "D:\". Plain "D:" stays "D:" because trimmed.Length is 2.
			if (result.Length == 2 && result[1] == ':' && trimmed.Length > 2) {
				return result + Path.DirectorySeparatorChar;
			}
			return result;
		}

		private void UpdateLoadPath(string newPath) {
			newPath = TrimPath(newPath);
			data.LoadPath = newPath;
		}

		private void OnModification(object sender, RoutedEventArgs e) {
			// In radio mode the first checked radio decides the operation; if none is checked,
			// LoadOperation keeps its previous value.
			if (data.LoadOperation != LoadWizardData.LoadRepoOption.LOAD_AS) {
				if (_RadioButton_BrowseComponents.IsChecked == true) {
					data.LoadOperation = LoadWizardData.LoadRepoOption.COMPONENT_LOAD;
				} else if (_RadioButton_BrowseFolders.IsChecked == true) {
					data.LoadOperation = LoadWizardData.LoadRepoOption.BROWSE_FOLDERS_LOAD;
				} else if (_RadioButton_LoadRule.IsChecked == true) {
					data.LoadOperation = LoadWizardData.LoadRepoOption.LOAD_USING_LOADRULE;
				} else if (_RadioButton_ReloadOutOfSync.IsChecked == true) {
					data.LoadOperation = LoadWizardData.LoadRepoOption.RELOAD_OUT_OF_SYNC;
				}
				// Any earlier folder selection is discarded, because it may not match the new
				// option.
				data.FoldersToLoad = null;
			} else {
				data.RelativePath = TrimPath(_Text_Folder.Text);
			}
			// The location is re-trimmed on every modification, not just on edits to the location
			// box.
			UpdateLoadPath(_Area_Location.Text);
			UpdateStatus();
		}

		private void UpdateStatus() {
			currentStatus = ValidateAreaLocation();
			_StatusMessage.Text = currentStatus.Message;

			// A component load is treated as already done when initial component ids exist, and
			// Finish is then blocked.
			bool alreadyLoaded = data.InitialComponentItemIds != null && data.LoadOperation == LoadWizardData.LoadRepoOption.COMPONENT_LOAD;

			// A WARNING does not block Finish; folder browsing must go through Next.
			_Button_Finish.IsEnabled = currentStatus.Severity != Severity.ERROR && !alreadyLoaded &&
			    data.LoadOperation != LoadWizardData.LoadRepoOption.BROWSE_FOLDERS_LOAD;

			if (data.LoadOperation == LoadWizardData.LoadRepoOption.LOAD_USING_LOADRULE) {
				if (data.UseRemoteLoadRule) {
					// A remote load rule only needs a non-empty name, while a local one must pass
					// IsValidFile.
					_Button_Finish.IsEnabled &= !String.IsNullOrEmpty(data.RemoteLoadRuleFile);
				} else {
					_Button_Finish.IsEnabled &= LoadWizardData.IsValidFile(data.LocalLoadRuleFile);
				}
			}

			// Next is offered only for options that have a second page, and it also tolerates a
			// WARNING.
			_Button_Next.IsEnabled = currentStatus.Severity != Severity.ERROR
				&& (data.LoadOperation == LoadWizardData.LoadRepoOption.COMPLETE_LOAD || data.LoadOperation == LoadWizardData.LoadRepoOption.BROWSE_FOLDERS_LOAD || data.LoadOperation == LoadWizardData.LoadRepoOption.RELOAD_OUT_OF_SYNC || data.LoadOperation == LoadWizardData.LoadRepoOption.LOAD_USING_LOADRULE)
				&& data.LoadOperation != LoadWizardData.LoadRepoOption.LOAD_AS;
		}

		/// <summary>
		/// Checks the raw text box rather than the trimmed data.LoadPath. The first failing check
		/// wins, and any exception is reported as an invalid path.
		/// </summary>
		private Status ValidateAreaLocation() {
			try {
				var path = _Area_Location.Text;
				if (path.Length == 0) {
					return new Status(Severity.ERROR, global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.Error_enter_sandbox_location);
				}
				if (!PathUtil.IsValidAbsolutePath(path)) {
					return new Status(Severity.ERROR, global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.Error_not_absolute_path_in_sandbox_location);
				}
				// An existing file at the path cannot serve as the sandbox folder.
				if (File.Exists(path)) {
					return new Status(Severity.ERROR, global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.Error_invalid_path_in_sandbox_location);
				}
				var info = new DirectoryInfo(path);
				var root = info.Root;
				// Example: "Q:\work" with no Q: drive gives an error that names "Q:\".
				if (!root.Exists) {
					return new Status(Severity.ERROR, string.Format(global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.Error_invalid_drive_in_sandbox_location, root));
				}

				// An existing target folder gives only a WARNING that it will be overwritten;
				// otherwise the OK status uses TargetPath as its message.
				if (data.TargetPath != null && System.IO.Directory.Exists(data.TargetPath)) {
					return new Status(Severity.WARNING, String.Format(global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.FOLDER_EXISTS_OVERWRITTEN, data.TargetPath));
				} else {
					return new Status(Severity.OK, data.TargetPath);
				}

			} catch (Exception) {
				return new Status(Severity.ERROR, global::com.ibm.team.scm.ui.resources.SCMUILibraryResources.Error_invalid_path_in_sandbox_location);
			}
		}
	}
}
