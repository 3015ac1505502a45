using System;
using System.Drawing;

using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.dialogs.preferences;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.workitem.ui.resources;

using System.Windows;

namespace com.ibm.team.workitem.ui.editors.utils {
	/// <summary>
	/// Utility class to manage preferences for Editors
	/// </summary>
	internal class EditorPreferenceUtil {

		private const String UNSUPPORTED_WORK_ITEM_PREF = "donot_open_in_editor_unsupported_work_item";
		private const String DEFAULT_EDITOR_PREFS = "workitem_editor.prefs";
		private const String KEY = "do_not_ask_again";
		private const String VAL_TRUE = "true";
		private const String VAL_FALSE = "false";
				
		private static String GetOpenUnsupportedWIPref(String paId) {
			// Each project area gets its own key, e.g. paId "P1" gives
			// "donot_open_in_editor_unsupported_work_item_P1".
			return String.Format("{0}_{1}", UNSUPPORTED_WORK_ITEM_PREF, paId);
		}

		/// <summary>
		/// Check if the stored preference for given paid says to open UnsupportedWI in a webeditor without asking the user
		/// </summary>
		internal static bool ShouldOpenUnsupportedInWebWI(String paID) {
			// Any failure reading the preference store is treated as "no stored choice", so the
			// caller asks the user instead of failing.
			try {
				UserPreferences cPrefs = UserPreferences.GetCurrentPreferences(DEFAULT_EDITOR_PREFS);
				UserPreference[] cPrefArray = cPrefs.GetPreferences(GetOpenUnsupportedWIPref(paID));

				if(cPrefArray.Length == 0) {
					return false;
				}

				// Only the exact string "true" under KEY counts as a stored "open in web editor";
				// a missing value, "false" or any other text falls through to asking.
				return cPrefArray[0].Get(KEY) == VAL_TRUE;

			} catch(System.Exception ) {
				return false;
			}
		}

		/// <summary>
		/// Show Dialog for User Confirmation to open Unsupported WI
		/// </summary>
		/// <param name="parent">DependencyObject for parent Control</param>
		/// <param name="paItemId">PaId of Process Attachment</param>
		/// <returns>User's response</returns>
		internal static MessageBoxResult ShowUnsupportedWIDialog(DependencyObject parent, String paItemId) {
			// Built with the same key and file that ShouldOpenUnsupportedInWebWI reads, so a
			// stored choice is found by that lookup.
			DoNotAskAgainCheckbox cDoNotAskAgainCheckbox = new DoNotAskAgainCheckbox(GetOpenUnsupportedWIPref(paItemId), WorkItemUIResources.Editor_Unsupported_OptionReminder, DEFAULT_EDITOR_PREFS);
			BasicMessageDialog cBasicMessageDialog = new BasicMessageDialog(parent, WorkItemUIResources.Editor_Unsupported_Heading, String.Format("{0}\n{1}", WorkItemUIResources.Editor_Unsupported_Message1, WorkItemUIResources.Editor_Unsupported_Message2), SystemIcons.Information, BasicMessageDialog.Yes_No, MessageBoxResult.OK);
			cBasicMessageDialog.SetDialogContent(cDoNotAskAgainCheckbox.CreateDialogContent());
			WPFUtil.ShowModalDialog(cBasicMessageDialog);
			// On No the stored value is set to "false", so a later check still asks.
			if(cBasicMessageDialog.Result==MessageBoxResult.No) {
				cDoNotAskAgainCheckbox.SetPreference(VAL_FALSE);
			}
			return cBasicMessageDialog.Result;
		}
	}
}
