using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.preferences;

namespace com.ibm.team.foundation.ui.dialogs.preferences
{
    /// <summary>
    /// The "do not ask again" choice of a question: a check box for the question's dialog, whose
    /// state is stored at once as "true" or "false" under a key of a preference (by default
    /// "do_not_ask_again" in the dialog store, "dialogstore.prefs").
    /// </summary>
    public class DoNotAskAgainCheckbox
    {
        public const string DEFAULT_PREFERENCES_FILE = "dialogstore.prefs";
        public const string DEFAULT_KEY = "do_not_ask_again";

        private readonly string preferenceType;
        private readonly string label;
        private readonly string fileName;
        private readonly string key;
        private readonly string id;

        public DoNotAskAgainCheckbox(string preferenceType, string label)
            : this(preferenceType, label, DEFAULT_PREFERENCES_FILE)
        {
        }

        public DoNotAskAgainCheckbox(string preferenceType, string label, string fileName)
            : this(preferenceType, label, fileName, DEFAULT_KEY, preferenceType)
        {
        }

        /// <summary>
        /// id names the preference when it has to be made; an empty id takes the type's name.
        /// </summary>
        public DoNotAskAgainCheckbox(string preferenceType, string label, string fileName, string key, string id)
        {
            this.preferenceType = preferenceType;
            this.label = label;
            this.fileName = fileName;
            this.key = key;
            this.id = String.IsNullOrEmpty(id) ? preferenceType : id;
        }

        /// <summary>
        /// True when "true" is stored: the question is not to be asked.
        /// </summary>
        public bool DoNotShowAgain()
        {
            UserPreference[] stored = UserPreferences.GetCurrentPreferences(fileName).GetPreferences(preferenceType);
            return stored != null && stored.Length > 0 && "true".Equals(stored[0].Get(key), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores the value under the key and saves the store.
        /// </summary>
        public void SetPreference(string value)
        {
            UserPreferences prefs = UserPreferences.GetCurrentPreferences(fileName);
            UserPreference[] stored = prefs.GetPreferences(preferenceType);
            if (stored != null && stored.Length > 0)
            {
                stored[0].Put(key, value);
                prefs.UpdatePreference(stored[0]);
            }
            else
            {
                UserPreference preference = new UserPreference(preferenceType, id);
                preference.Put(key, value);
                prefs.AddPreference(preference);
            }
            prefs.Save();
        }

        /// <summary>
        /// A check box showing the stored choice; checking or unchecking it stores the new choice.
        /// </summary>
        public UIElement CreateDialogContent()
        {
            CheckBox box = new CheckBox { Content = label, IsChecked = DoNotShowAgain() };
            box.Click += delegate { SetPreference(box.IsChecked == true ? "true" : "false"); };
            return box;
        }
    }
}
