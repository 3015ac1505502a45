/*
 * Checks that SCM preferences are saved to a preferences file in a per-run folder, and that two
 * features read them: the pending-changes refresh and change-count settings, and the change set
 * link matcher. The static constructor installs a store with a fresh temporary folder before any
 * test reaches ScmPreferences.Instance. SavedFile reads the saved file back from that folder. Both
 * tests share the single preferences instance, so the link test puts its flag back when it is
 * done.
 */
using System;
using System.IO;
using com.ibm.team.foundation.core.client;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.scm.common.preferences;
using Xunit;

namespace Tests.scm
{
    /// <summary>
    /// The SCM user preferences, kept in dialogstore.prefs under a temporary application data folder.
    /// </summary>
    public class ScmPreferencesTests
    {
        /// <summary>
        /// Gives each run its own folder: a GUID in N format (32 hex digits, no dashes) is appended
        /// to the temp path, so files left by earlier runs cannot change the defaults the tests
        /// assert.
        /// </summary>
        private class TempPreferencesStore : IApplicationPreferencesStore
        {
            public string ApplicationDataFolder { get; } =
                Path.Combine(Path.GetTempPath(), "scmprefs-" + Guid.NewGuid().ToString("N"));
        }

        private static readonly string Folder;

        static ScmPreferencesTests()
        {
            // Before ScmPreferences is first touched, so its file lands in the temporary folder.
            TempPreferencesStore store = new TempPreferencesStore();
            ClientEnvironment.CurrentApplicationPreferencesStore = store;
            // Kept so SavedFile can build the file path without going back to the store.
            Folder = store.ApplicationDataFolder;
        }

        private static ScmPreferences Prefs
        {
            get { return ScmPreferences.Instance; }
        }

        /// <summary>
        /// Reads the whole file as text, so a check for a key name only shows that the key was
        /// written, not which value it holds.
        /// </summary>
        private static string SavedFile()
        {
            return File.ReadAllText(Path.Combine(Folder, Prefs.GetDefaultRepositoryPrefsFileName));
        }

        [Fact]
        public void PendingChangesRefreshSettingsAreSavedAndMaxChangesFallsBackOnBadValues()
        {
            // This default holds only on a fresh store, which the per-run folder provides.
            Assert.True(Prefs.RefreshRemoteChangesInPC);
            Prefs.RefreshSandboxAndRemoteChangesInPC = true;
            // Turning on the combined sandbox-and-remote refresh turns off the remote-only
            // refresh, so the two settings act as alternatives.
            Assert.False(Prefs.RefreshRemoteChangesInPC);
            Assert.Contains("refresh_sandbox_and_remote_changes_in_pc", SavedFile());

            Assert.Equal(1000, Prefs.MaxChangesInChangeset);
            Prefs.MaxChangesInChangeset = 250;
            Assert.Equal(250, Prefs.MaxChangesInChangeset);
            UserPreferences stored = UserPreferences.GetCurrentPreferences(Prefs.GetDefaultRepositoryPrefsFileName);
            // Writes raw strings straight into the stored preferences, bypassing the typed setter,
            // to show how the getter parses them: surrounding spaces are trimmed, so " 42 " reads
            // as 42, and a non-number such as "many" gives back the default 1000.
            UserPreferences.SetPreference(stored, Prefs.GetPendingChangesPrefsStoreName, "max_changes_in_changeset", " 42 ");
            Assert.Equal(42, Prefs.MaxChangesInChangeset);
            UserPreferences.SetPreference(stored, Prefs.GetPendingChangesPrefsStoreName, "max_changes_in_changeset", "many");
            Assert.Equal(1000, Prefs.MaxChangesInChangeset);
        }

        [Fact]
        public void ChangeSetWebLinksOpenInTheExplorerOnlyWhileThePreferenceAllowsIt()
        {
            // The change set explorer's matcher of web UI clicks (ChangeSetDisplay registers it).
            ChangeSetKeyMatcher matcher = new ChangeSetKeyMatcher();
            string link = "#action=com.ibm.team.scm.viewChangeSet&id=_cs1";
            // A link matches only when the repository URL is non-empty and the action views a
            // change set; a work item action or an empty URL is refused.
            Assert.True(matcher.Matches("https://localhost:9443/ccm", link));
            Assert.False(matcher.Matches("https://localhost:9443/ccm", "#action=com.ibm.team.workitem.viewWorkItem&id=1"));
            Assert.False(matcher.Matches("", link));
            Prefs.ShowChangeSetFromWebUILinks = false;
            Assert.False(matcher.Matches("https://localhost:9443/ccm", link));
            // Restores the flag, since every test in the class shares the preferences instance.
            Prefs.ShowChangeSetFromWebUILinks = true;
        }
    }
}
