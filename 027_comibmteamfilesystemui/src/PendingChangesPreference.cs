/*
 * Holds one shared on/off setting for showing pending patches, stored as the text "true" or
 * "false" under one key in a named preference record. The single instance is built when the type
 * is first used, and its constructor either loads that record from the preference store or creates
 * and saves one that defaults to shown. The query compares the stored text, while the show and
 * hide methods rewrite the key and save only when the value changes, logging errors instead of
 * throwing them.
 */
using System;
using System.Windows;

using System.Diagnostics;

using com.ibm.team.foundation.core.preferences;

using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// Handles the flag that specifies the user's preference to be informed about pending changes
    /// </summary>
    public class PendingChangesPreference
    {
        // constants
        private const string DEFAULT_REPOSITORY_PREFS = "dialogstore.prefs"; 

        private const string PENDING_CHANGES_PREFS = "pending.changes.prefs"; 
        private const string KEY_SHOW_PENDING_PATCHES = "show_pending_patches";
        private const string VAL_TRUE = "true";
        private const string VAL_FALSE = "false";

        /// <summary>
        /// Static, but assigned only by the private constructor, which runs once through the static
        /// instance initializer.
        /// </summary>
        private static UserPreferences repositoryPreferences;
        private static UserPreference preference;

        /// <summary>
        /// We're implementing the Singleton pattern (http://en.wikipedia.org/wiki/Singleton_pattern) here,
        /// so create the instance.
        /// </summary>
        private static readonly PendingChangesPreference instance = new PendingChangesPreference();

        private PendingChangesPreference()
        {
            repositoryPreferences = UserPreferences.GetCurrentPreferences(DEFAULT_REPOSITORY_PREFS);
            UserPreference[] prefs = repositoryPreferences.GetPreferences(PENDING_CHANGES_PREFS);
            // No stored record yet means first use, so one is created, registered and saved at
            // once with the flag on.
            if (prefs.Length == 0)
            { 
                //new - default is true
                preference = new UserPreference(PENDING_CHANGES_PREFS);
                preference.Put(KEY_SHOW_PENDING_PATCHES, VAL_TRUE);
                repositoryPreferences.AddPreference(preference); 
                repositoryPreferences.UpdatePreference(preference);
                repositoryPreferences.Save(); 
            }
            else
            {
                // When several records share the name, only the first is used.
                preference = prefs[0];
            }
        }

        public static PendingChangesPreference Instance
        {
            get
            {
                return instance;
            }
        }

        public bool IsPendingPatchesVisible()
        {
            // Any value other than exactly "true", including a missing key, reads as hidden.
            return preference.Get(KEY_SHOW_PENDING_PATCHES) == VAL_TRUE;
        }

		public void ShowPendingPatches()
		{
			RTCTrace.Msg(TraceLevel.Info, "Executing PendingChangesPreference.ShowPendingPatches()...");
			try
			{
				String s = preference.Get(KEY_SHOW_PENDING_PATCHES);
				// When the key is absent, nothing is written and the flag stays as read.
				if (s != null)
				{
					// Already shown, so returning here skips a save that would change nothing.
					if (s.Equals(VAL_TRUE))
						return;
					preference.Remove(KEY_SHOW_PENDING_PATCHES);
					preference.Put(KEY_SHOW_PENDING_PATCHES, VAL_TRUE);
					repositoryPreferences.UpdatePreference(preference);
					repositoryPreferences.Save();
				}
			}
			catch (Exception e)
			{
				RTCTrace.Msg(TraceLevel.Warning, "Problems saving the pending changes preference: " + e);
			}
		}

        public void HidePendingPatches()
        {
            try
            {
                String s = preference.Get(KEY_SHOW_PENDING_PATCHES);
                if (s != null)
                {
                    // Mirrors ShowPendingPatches with the value "false"; an absent key likewise
                    // leaves the store untouched.
                    if (s.Equals(VAL_FALSE))
                        return;
                    preference.Remove(KEY_SHOW_PENDING_PATCHES);
                    preference.Put(KEY_SHOW_PENDING_PATCHES, VAL_FALSE);
                    repositoryPreferences.UpdatePreference(preference);
                    repositoryPreferences.Save();
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Problems saving the pending changes preference: " + e);
            }
        }
    }
}
