/*
 * Reads and writes the SCM user settings kept in the "dialogstore.prefs" file through one shared
 * instance. Most boolean settings are stored under a named store and key as the lowercase text
 * "true" or "false", read with a default and compared exactly against "true". A few settings
 * manage their own nodes: the change summary prompt seeds and re-reads its store, and the symbolic
 * link warnings live as attributes on one node that is created and saved the first time it is
 * read. Several accessors save to disk as soon as they run, including some getters.
 */
using System;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.preferences;

namespace com.ibm.team.scm.common.preferences
{
    public class ScmPreferences
    {
        /// <summary>
        /// Built once when the type is first used; Instance always returns this object.
        /// </summary>
        private static readonly ScmPreferences instance = new ScmPreferences();
        private const string DEFAULT_REPOSITORY_PREFS = "dialogstore.prefs";
        /// <summary>
        /// Loaded once in the constructor; most accessors read and write through this cached object
        /// rather than reloading the file.
        /// </summary>
        private readonly UserPreferences repositoryPreferences;
        
        private const string VAL_TRUE = "true";
        private const string VAL_FALSE = "false";
        private const string DO_NOT_ASK_AGAIN = "do_not_ask_again";
        private const string ShowChangeSets = "ShowinCEForCSLinksinWebUI";
        private const string ShowChangeSetsKey = "show_CE_web_ui_links";
        private const string PENDING_CHANGES_PREFS_STORE = "pending.changes.prefs";
        private const string PORT_ACTION_PREFS_STORE = "port.action.prefs";
        private const string SYNC_PENDING_CHANGES_PREFS_STORE = "pending.changes.sync.prefs";
        private const string PC_REFRESH_SANDBOX_KEY = "refresh_sandbox_on_manual_refresh_in_pc";
        private const string PC_SHOW_PATCHES_KEY = "show_pending_patches_in_pc";
        private const string PC_SYNC_EVENTS_KEY = "sync_pending_changes_with_feeds";
        private const string PC_DECORATE_BUILD_ERRORS_KEY = "decorate_build_errors_in_pc";
        private const string SYNC_AUTOMATICALLY_EXTERNAL_CHANGES_KEY = "sync_external_changes_automatically";
        private const string CHECK_FOR_CHANGES_BEFORE_UPLOAD_KEY = "check_for_changes_before_upload";
        private const string MAX_CHANGES_IN_CHANGESET = "max_changes_in_changeset";
        private const string PC_REFRESH_REMOTE_CHANGES_KEY = "refresh_remote_changes_in_pc";
        private const string PC_REFRESH_SANDBOX_AND_REMOTE_CHANGES_KEY = "refresh_sandbox_and_remote_changes_in_pc";
        private const string PC_SHOW_PORTS_KEY = "show_ports_in_pc";
        public const string PORT_COMPARE_EDITOR_HIDE_PROMPT_FOR_HIDDEN_OUTGOING = "compare_change_hide_warning_outgoing_changes_hidded";
        public const string PORT_EDITOR_HIDE_PROMPT_FOR_CLOSING_EDITOR = "port_editor_will_close_warning";     
        private const string SANDBOX_PREFS_STORE = "sandbox.prefs";
        private const string PROMPT_USER_FOR_SOLUTION_OPEN_KEY = "prompt_user_for_solution_open";
        public const string CHANGE_SUMMARY_PREFS_STORE = "changesummary.prefs";
        public const string CHANGE_SUMMARY_PREF_KEY_NO_DETAILS_PANE_PROMPT_ON_INCOMPLETE_CHANGES = "changesummary.no_details_pane_prompt_on_incomplete_changes";
        private const string NEW_PATCH_ADDED_INTO_PC_PREFS_STORE = "patch.added.into.pc.prefs";
        private const string DONT_PROMPT_WHEN_PATCH_ADDED_INTO_KEY = "do_not_ask_again";
        private const string DELIVER_OPERATION_PREFS_STORE = "operation.deliver.prefs";
        private const string WARN_ON_BUILD_ERRORS_KEY = "warn_on_build_errors";
        private const string SYMBOLIC_LINK_WITH_WARNING_ACTION = "symbolic.link.with.warning.action";
        private const string WARN_ON_BROKEN_LINK = "warn_on_broken_link";
        private const string WARN_ON_NON_INTEROPERABLE_LINK = "warn_on_non_interoperable_link";
        private const string NEVER_PROMPT_ON_BROKEN_LINK = "never_warn_on_broken_link";
        /// <summary>
        /// Fixed id under which the one symbolic link node is stored, so every lookup finds the
        /// same node.
        /// </summary>
        private const string DUMMY_UNIQUE_ID = "1";

        public string GetDefaultRepositoryPrefsFileName { get { return DEFAULT_REPOSITORY_PREFS; } }


        /// <summary>
        /// Used both as the default text written for a missing max-changes entry and as the value
        /// returned when the stored text is empty or not a number.
        /// </summary>
        private int DEFAULT_MAX_CHANGES = 1000;
        

        // Initialization of the ScmPreferences instance.
        private ScmPreferences()
        {
            // Opens the same preferences file that the change summary accessors reload on each
            // call.
            repositoryPreferences = UserPreferences.GetCurrentPreferences(DEFAULT_REPOSITORY_PREFS);
        }

        /// <summary>
        /// Singleton operation.
        /// </summary>
        public static ScmPreferences Instance
        {
            get
            {
                return instance;
            }
        }


 
        

        /// <summary>
        /// Gets and sets the boolean value for whether to add ChangeEvidence urls in the "Goto Location" field in Work item Details.
        /// Use true to add the new links and false not to.
        /// </summary>
        public bool ShowChangeSetFromWebUILinks
        {
        	get
        	{
        		return GetChangeSetFromWebUILinks();
        	}
        	set
        	{
        		// bool.ToString() gives "True" or "False", so it is lowercased to match VAL_TRUE
        		// exactly when read back.
        		UserPreferences.SetPreference(repositoryPreferences, ShowChangeSets, ShowChangeSetsKey, value.ToString().ToLower());
        	}
        }


        /// <summary>
        /// Use UserPreferences to save the value of the "Goto Location" usage.
        /// Use true to add the new links and false not to.
        /// </summary>
        private bool GetChangeSetFromWebUILinks()
        {
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, ShowChangeSets, ShowChangeSetsKey, VAL_TRUE);
            // The comparison is exact and case-sensitive: any stored text other than "true" reads
            // as false, while the default passed here is VAL_TRUE.
            return VAL_TRUE.Equals(pref.Get(ShowChangeSetsKey));
        }

        public bool DetailsPanePromptOnIncompleteChanges
        {
            get
            {
                // Both properties share one stored value; this one is its inverse, so setting it
                // writes the opposite value.
                return !NoDetailsPanePromptOnIncompleteChanges;
            }

            set 
            { 
               NoDetailsPanePromptOnIncompleteChanges = !value;
            }
        }

        public bool NoDetailsPanePromptOnIncompleteChanges
        {
            get
            {
                // Stays false if parsing fails, which matches the value the fallback branch
                // returns.
                bool result = false;

                // Reloads the file on each read instead of using the cached repositoryPreferences
                // field.
                UserPreferences preferences = UserPreferences.GetCurrentPreferences(DEFAULT_REPOSITORY_PREFS);
                UserPreference[] prefs = preferences.GetPreferences(CHANGE_SUMMARY_PREFS_STORE);
                // When values are not set, assign the pref values to defaults though fall back defaults set in code can remain.
                if (prefs == null || prefs.Length <= 0)
                {
                    // Seeds the store with "False" on first read, so later calls to the setter
                    // find an entry to update.
                    UserPreference newPref = new UserPreference(CHANGE_SUMMARY_PREFS_STORE, CHANGE_SUMMARY_PREFS_STORE);
                    newPref.Put(CHANGE_SUMMARY_PREF_KEY_NO_DETAILS_PANE_PROMPT_ON_INCOMPLETE_CHANGES, false.ToString());

                    preferences.AddPreference(newPref);
                    // Save preferences immediately.
                    preferences.Save();   
                }

                // Reloads after the possible save so the parse below sees what is on disk.
                preferences = UserPreferences.GetCurrentPreferences(DEFAULT_REPOSITORY_PREFS);
                // bool.TryParse ignores case, so the "False" written above by false.ToString()
                // parses.
                prefs = preferences.GetPreferences(CHANGE_SUMMARY_PREFS_STORE);
                // When values are not set, assign the pref values to defaults though fall back defaults set in code can remain.
                if (prefs == null || prefs.Length <= 0 || !bool.TryParse(prefs[0].Get(CHANGE_SUMMARY_PREF_KEY_NO_DETAILS_PANE_PROMPT_ON_INCOMPLETE_CHANGES), out result))
                {
                    // Reached when the store is still absent or its text is not a boolean; the
                    // prompt then counts as not suppressed.
                    return false;
                }
                return result;
            }

            set
            {
                UserPreferences preferences = UserPreferences.GetCurrentPreferences(DEFAULT_REPOSITORY_PREFS);
                UserPreference[] prefs = preferences.GetPreferences(CHANGE_SUMMARY_PREFS_STORE);
                // The store is created only by the getter, so a set before any read is dropped
                // with just a trace message.
                if (prefs == null || prefs.Length <= 0 )
                {
                    RTCTrace.Msg(TraceLevel.Error, "ScmPreferences.set_NoDetailsPanePromptOnIncompleteChanges(): Preference not found!!!");
                    return;
                }

                bool temp = value;
                // Only the first entry of the store is read or written; further entries are left
                // untouched.
                prefs[0].Put(CHANGE_SUMMARY_PREF_KEY_NO_DETAILS_PANE_PROMPT_ON_INCOMPLETE_CHANGES, temp.ToString());
                preferences.UpdatePreference(prefs[0]);   

                // Save preferences immediately.
                preferences.Save();
            }
        }


        public string GetPendingChangesPrefsStoreName
        {
            get
            {
                return PENDING_CHANGES_PREFS_STORE;
            }
        }

        public string GetPortActionPrefsStoreName
        {
            get
            {
                return PORT_ACTION_PREFS_STORE;
            }
        }


        public bool RefreshSandboxOnManualRefreshInPC
        {
            get
            {
                return GetRefreshSandboxOnManualRefresh();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_REFRESH_SANDBOX_KEY, value.ToString().ToLower());
            }
        }

        private bool GetRefreshSandboxOnManualRefresh()
        {
            // Defaults to VAL_TRUE, so sandbox refresh on manual refresh is on until a "false" is
            // stored.
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_REFRESH_SANDBOX_KEY, VAL_TRUE);
            return VAL_TRUE.Equals(pref.Get(PC_REFRESH_SANDBOX_KEY));
        }




        public bool ShowPendingPatchedInPC
        {
            get
            {
                return GetShowPendingPatchedInPC();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_SHOW_PATCHES_KEY, value.ToString().ToLower());
            }
        }
        
        /// <summary>
        /// Has no setter; it is true exactly when the combined sandbox and remote refresh is off,
        /// so the two can never both read true.
        /// </summary>
        public bool RefreshRemoteChangesInPC
        {
            get
            {
                return !RefreshSandboxAndRemoteChangesInPC;
            }
        }

        public bool RefreshSandboxAndRemoteChangesInPC
        {
            get
            {
                return GetRefreshSandboxAndRemoteChanges();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_REFRESH_SANDBOX_AND_REMOTE_CHANGES_KEY, value.ToString().ToLower());
            }
        }

        private bool GetRefreshSandboxAndRemoteChanges()
        {
            // Defaults to VAL_FALSE, which makes RefreshRemoteChangesInPC read true by default.
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_REFRESH_SANDBOX_AND_REMOTE_CHANGES_KEY, VAL_FALSE);
            return VAL_TRUE.Equals(pref.Get(PC_REFRESH_SANDBOX_AND_REMOTE_CHANGES_KEY));
        }


        public bool SyncPCWithFeedsDeliverEvents
        {
            get
            {
                return GetSyncPCWithFeedsDeliverEvents();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, SYNC_PENDING_CHANGES_PREFS_STORE, PC_SYNC_EVENTS_KEY, value.ToString().ToLower());
            }
        }

        public bool SyncExternalChangesAutomatically
        {
            get
            {
                return GetSyncExternalChangesAutomatically();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, SYNC_PENDING_CHANGES_PREFS_STORE, SYNC_AUTOMATICALLY_EXTERNAL_CHANGES_KEY, value.ToString().ToLower());
            }
        }


        public bool CheckForChangesBeforeUpload
        {
            get
            {
                return GetCheckForChangesBeforeUpload();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, CHECK_FOR_CHANGES_BEFORE_UPLOAD_KEY, value.ToString().ToLower());
            }
        }

        public bool HideWarningForHiddenOutgoingChangesInCompare
        {
            get
            {
                return GetPreferenceForHiddenOutgoing();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, PORT_ACTION_PREFS_STORE, PORT_COMPARE_EDITOR_HIDE_PROMPT_FOR_HIDDEN_OUTGOING, value.ToString().ToLower());
            }
        }

        public bool HideWarningForPortEditorClosingAutomatically
        {
            get
            {
                return GetPreferenceForEditorClosing();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, PORT_ACTION_PREFS_STORE, PORT_EDITOR_HIDE_PROMPT_FOR_CLOSING_EDITOR, value.ToString().ToLower());
            }
        }

        public int MaxChangesInChangeset
        {
            get
            {
                return GetMaxChangesInChangeset();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, MAX_CHANGES_IN_CHANGESET, value.ToString().ToLower());
            }
        }

        private bool GetShowPendingPatchedInPC()
        {
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_SHOW_PATCHES_KEY, VAL_TRUE);
            return VAL_TRUE.Equals(pref.Get(PC_SHOW_PATCHES_KEY));
        }

        private bool GetSyncPCWithFeedsDeliverEvents()
        {
            // The three sync and upload settings that follow default to off; only a stored "true"
            // turns them on.
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, SYNC_PENDING_CHANGES_PREFS_STORE, PC_SYNC_EVENTS_KEY, VAL_FALSE);
            return VAL_TRUE.Equals(pref.Get(PC_SYNC_EVENTS_KEY));
        }

        private bool GetSyncExternalChangesAutomatically()
        {
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, SYNC_PENDING_CHANGES_PREFS_STORE, SYNC_AUTOMATICALLY_EXTERNAL_CHANGES_KEY, VAL_FALSE);
            return VAL_TRUE.Equals(pref.Get(SYNC_AUTOMATICALLY_EXTERNAL_CHANGES_KEY));
        }

        private bool GetCheckForChangesBeforeUpload()
        {
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, CHECK_FOR_CHANGES_BEFORE_UPLOAD_KEY, VAL_FALSE);
            return VAL_TRUE.Equals(pref.Get(CHECK_FOR_CHANGES_BEFORE_UPLOAD_KEY));
        }
               
        private int GetMaxChangesInChangeset()
        {

            // The default is passed as text, "1000", because the store holds strings.
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, MAX_CHANGES_IN_CHANGESET, DEFAULT_MAX_CHANGES.ToString());
            Int32 count = -1;
            string str = pref.Get(MAX_CHANGES_IN_CHANGESET);
            // A missing or empty entry skips parsing and falls through to DEFAULT_MAX_CHANGES.
            if (!string.IsNullOrEmpty(str))
            {
                // Trimming lets an entry such as " 250 " parse as 250.
                str = str.Trim();

                bool parsed = true;
                if (!string.IsNullOrEmpty(str))
                {
                    // Text that is not a valid Int32, such as "abc" or a number past
                    // Int32.MaxValue, makes TryParse fail and leads to the default of 1000.
                    parsed = Int32.TryParse(str, out count);
                }

                if (parsed)
                {
                    // The parsed number is returned as it is, with no range check, so zero or a
                    // negative stored value comes back unchanged.
                    return count;
                }
            }
            return DEFAULT_MAX_CHANGES;
        }


        public bool DecoratePCWithBuildErrors
        {
            get
            {
                return GetDecoratePCWithBuildErrors();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_DECORATE_BUILD_ERRORS_KEY, value.ToString().ToLower());
            }
        }

        private bool GetDecoratePCWithBuildErrors()
        {
            // Defaults to VAL_TRUE, so pending changes are decorated with build errors unless
            // "false" is stored.
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_DECORATE_BUILD_ERRORS_KEY, VAL_TRUE);
            return VAL_TRUE.Equals(pref.Get(PC_DECORATE_BUILD_ERRORS_KEY));
        }

        private bool GetShowPortsInPendingChangesPreference()
        {
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PENDING_CHANGES_PREFS_STORE, PC_SHOW_PORTS_KEY, VAL_FALSE);
            return VAL_TRUE.Equals(pref.Get(PC_SHOW_PORTS_KEY));
        }

        private bool GetPreferenceForHiddenOutgoing()
        {
            // Both port prompt settings default to VAL_FALSE, so the warnings are shown until a
            // "true" is stored.
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PORT_ACTION_PREFS_STORE, PORT_COMPARE_EDITOR_HIDE_PROMPT_FOR_HIDDEN_OUTGOING, VAL_FALSE);
            return VAL_TRUE.Equals(pref.Get(PORT_COMPARE_EDITOR_HIDE_PROMPT_FOR_HIDDEN_OUTGOING));
        }

        private bool GetPreferenceForEditorClosing()
        {
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, PORT_ACTION_PREFS_STORE, PORT_EDITOR_HIDE_PROMPT_FOR_CLOSING_EDITOR, VAL_FALSE);
            return VAL_TRUE.Equals(pref.Get(PORT_EDITOR_HIDE_PROMPT_FOR_CLOSING_EDITOR));
        }
                
        
        public bool ShowWarningForBrokenSymbolicLinks
        {
            get
            {
                // Reading can write: if the node is missing, GetPreferenceNode creates it and
                // saves the file.
                UserPreference node = GetPreferenceNode(repositoryPreferences, SYMBOLIC_LINK_WITH_WARNING_ACTION, DUMMY_UNIQUE_ID);
                if(node != null)
                {
                    // Defaults to VAL_TRUE, so the broken link warning is shown on first use, and
                    // that default is written into the node.
                    string value = GetAttributeValue(repositoryPreferences, node, WARN_ON_BROKEN_LINK, VAL_TRUE);
                    return VAL_TRUE.Equals(value);
                }

                return false;
            }
            set
            {
                UserPreference node = GetPreferenceNode(repositoryPreferences, SYMBOLIC_LINK_WITH_WARNING_ACTION, DUMMY_UNIQUE_ID);
                if(node != null)
                {
                    // Lowercased so the getter's exact comparison with VAL_TRUE matches.
                    SetAttributeValue(repositoryPreferences, node, WARN_ON_BROKEN_LINK, value.ToString().ToLower());
                }
            }
        }

        public bool ShowWarningForNonInteroperableLinks
        {
            get
            {
                UserPreference node = GetPreferenceNode(repositoryPreferences, SYMBOLIC_LINK_WITH_WARNING_ACTION, DUMMY_UNIQUE_ID);
                if (node != null)
                {
                    // Unlike the broken link warning, this one defaults to VAL_FALSE and stays off
                    // until set.
                    string value = GetAttributeValue(repositoryPreferences, node, WARN_ON_NON_INTEROPERABLE_LINK, VAL_FALSE);
                    return VAL_TRUE.Equals(value);
                }

                return false;
            }
            set
            {
                UserPreference node = GetPreferenceNode(repositoryPreferences, SYMBOLIC_LINK_WITH_WARNING_ACTION, DUMMY_UNIQUE_ID);
                if (node != null)
                {
                    SetAttributeValue(repositoryPreferences, node, WARN_ON_NON_INTEROPERABLE_LINK, value.ToString().ToLower());
                }
            }
        }

        public bool NeverPromptForBrokenLinks
        {
            get
            {
                UserPreference node = GetPreferenceNode(repositoryPreferences, SYMBOLIC_LINK_WITH_WARNING_ACTION, DUMMY_UNIQUE_ID);
                if (node != null)
                {
                    // Defaults to VAL_FALSE, so the prompt for broken links is shown until this is
                    // set.
                    string value = GetAttributeValue(repositoryPreferences, node, NEVER_PROMPT_ON_BROKEN_LINK, VAL_FALSE);
                    return VAL_TRUE.Equals(value);
                }

                return false;
            }
            set
            {
                UserPreference node = GetPreferenceNode(repositoryPreferences, SYMBOLIC_LINK_WITH_WARNING_ACTION, DUMMY_UNIQUE_ID);
                if (node != null)
                {
                    SetAttributeValue(repositoryPreferences, node, NEVER_PROMPT_ON_BROKEN_LINK, value.ToString().ToLower());
                }
            }
        }

        /// <summary>
        /// Looks up the node by key and id; a missing node is added empty and saved at once, so a
        /// node is always returned.
        /// </summary>
        private UserPreference GetPreferenceNode(UserPreferences parent, string nodeKey, string id)
        {
            UserPreference node = parent.GetPreferences(nodeKey, id);
            if(node == null)
            {
                node = new UserPreference(nodeKey, id);
                repositoryPreferences.AddPreference(node);
                repositoryPreferences.Save();                
            }            
            return node;
        }

        private string GetAttributeValue(UserPreferences parent, UserPreference node, string attributeName, string attributeValue)
        {
            // Returns a stored value unchanged; only when the attribute is absent is the default
            // put into the node, the node updated and the file saved.
            string existingValue = node.Get(attributeName);
            if(existingValue != null)
            {
                return existingValue;
            }

            node.Put(attributeName, attributeValue);
            parent.UpdatePreference(node);
            parent.Save();
            return attributeValue;
        }

        private void SetAttributeValue(UserPreferences parent, UserPreference node, string attributeName, string attributeValue)
        {
            // Removes any old value before putting the new one, then updates the node and saves
            // the file, so every set goes straight to disk.
            string existingValue = node.Get(attributeName);
            if(existingValue != null)
            {
                node.Remove(attributeName);
            }

            node.Put(attributeName, attributeValue);
            parent.UpdatePreference(node);
            parent.Save();
        }

        public bool PromptUserForSolutionOpen
        {
            get
            {
                return GetPromptUserForSolutionOpen();
            }
            set
            {
                UserPreferences.SetPreference(repositoryPreferences, SANDBOX_PREFS_STORE, PROMPT_USER_FOR_SOLUTION_OPEN_KEY, value.ToString().ToLower());
            }
        }

        private bool GetPromptUserForSolutionOpen()
        {
            // Defaults to VAL_TRUE, so the user is prompted about opening a solution until "false"
            // is stored.
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, SANDBOX_PREFS_STORE, PROMPT_USER_FOR_SOLUTION_OPEN_KEY, VAL_TRUE);
            return VAL_TRUE.Equals(pref.Get(PROMPT_USER_FOR_SOLUTION_OPEN_KEY));
        }

        #region New Patch Added Into Pending Changes Preference Page
        public string GetNewPatchAddedIntoPCPrefsStoreName 
        {
            get 
            {
                return NEW_PATCH_ADDED_INTO_PC_PREFS_STORE;
            }
        }

        public bool PromptWhenNewPatchAddedInPC
        {
            get
            {
                return GetPromptWhenNewPatchAddedInPC();
            }
            set
            {
                // The key holds a "do not ask again" flag, so the stored text is the inverse of
                // the property: setting true stores "false".
                UserPreferences.SetPreference(repositoryPreferences, NEW_PATCH_ADDED_INTO_PC_PREFS_STORE, DONT_PROMPT_WHEN_PATCH_ADDED_INTO_KEY, (!value).ToString().ToLower());
            }
        }

        private bool GetPromptWhenNewPatchAddedInPC()
        {
            UserPreference pref = UserPreferences.GetPreference(repositoryPreferences, NEW_PATCH_ADDED_INTO_PC_PREFS_STORE, DONT_PROMPT_WHEN_PATCH_ADDED_INTO_KEY, VAL_FALSE);
            // Prompts only when the stored text is exactly "false", which is also the default, so
            // prompting is on by default.
            return VAL_FALSE.Equals(pref.Get(DONT_PROMPT_WHEN_PATCH_ADDED_INTO_KEY));
        }
        #endregion
    }
}
