/*
 * Asks the user to confirm an ignore-and-remove action, returning whether to go on. The question
 * is shown only when the given paths have pending changes, and a stored "don't ask again" choice
 * skips it entirely.
 */
namespace com.ibm.team.scm.ui.util {
	using System.Collections.Generic;

	using com.ibm.team.foundation.ui.dialogs;
	using com.ibm.team.foundation.ui.dialogs.preferences;
	using com.ibm.team.foundation.ui.wpf;
	using com.ibm.team.scm.ui.resources;

	using Microsoft.Win32;
	using System.Drawing;

	public class PreferencesUtil {

		private const string IGNORE_STORE_NAME = "IgnoreAndRemove";
		
		public static bool ConfirmPendingChanges(IList<string> paths) {
			// The checkbox is keyed by IGNORE_STORE_NAME, so every call of this method reads and
			// writes the same stored choice.
			DoNotAskAgainCheckbox doNotAskAgainCB = new DoNotAskAgainCheckbox(IGNORE_STORE_NAME, SCMUILibraryResources.DONT_SHOW_AGAIN);

			if (doNotAskAgainCB.DoNotShowAgain()) {
				return true;
			}

			if (FilesystemUtil.HasPendingChanges(paths)) {
				BasicMessageDialog win = new BasicMessageDialog(null, SCMUILibraryResources.IGNORE_AND_REMOVE,
					SCMUILibraryResources.IGNORE_AND_REMOVE_MESSAGE,
					SystemIcons.Question, // icon - see BasicMessageDialog constructor
					BasicMessageDialog.OK_Cancel,	// button definitions - see BasicMessageDialog constructor
					System.Windows.MessageBoxResult.Cancel); // default button

				win.SetDialogContent(doNotAskAgainCB.CreateDialogContent());
				WPFUtil.ShowModalDialog(win);
				// Any result other than OK counts as a refusal, including closing the dialog;
				// Cancel is also the default button.
				if (win.Result != System.Windows.MessageBoxResult.OK) {
					return false;
				}
			}

			return true;
		}
	}
}
