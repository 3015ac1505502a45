using System;
using System.IO;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.events;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.preference.args;
using com.ibm.team.foundation.preference.data;
using Xunit;

namespace Tests.preference
{
    public class PreferenceTests
    {
        private class TempStore : IApplicationPreferencesStore
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
            public string ApplicationDataFolder { get { return Folder; } }
        }

        [Fact]
        public void AlertOptionIsKeptInThePreferencesFile()
        {
            TempStore store = new TempStore();
            ClientEnvironment.CurrentApplicationPreferencesStore = store;
            Assert.True(Preferences.Instance.EnableNotification);

            Preferences.Instance.EnableNotification = false;
            UserPreferences.ReloadCurrentPreferences("notification.prefs");

            Assert.False(Preferences.Instance.EnableNotification);
            Assert.True(File.Exists(Path.Combine(store.Folder, "notification.prefs")));
        }

        [Fact]
        public void ChangedOptionsReachTheirListenersWithTheOptionsValue()
        {
            object received = null;
            bool cleared = false;
            EventHandler<EventArgs> onChange = (sender, e) => received = e;
            EventHandler<EventArgs> onClear = (sender, e) => cleared = true;
            CoreEventsMediator.DefaultInstance.CurrentWorkPreferenceChanged += onChange;
            CoreEventsMediator.DefaultInstance.ClearHistory += onClear;
            try
            {
                CoreEventsMediator.DefaultInstance.OnCurrentWorkPreferenceChanged(new CurrentWorkPreferenceEventArgs { IsCurrentWorkEnabled = false });
                CoreEventsMediator.DefaultInstance.OnClearHistory();
            }
            finally
            {
                CoreEventsMediator.DefaultInstance.CurrentWorkPreferenceChanged -= onChange;
                CoreEventsMediator.DefaultInstance.ClearHistory -= onClear;
            }
            Assert.Equal(false, ((CurrentWorkPreferenceEventArgs) received).IsCurrentWorkEnabled);
            Assert.True(cleared);
        }
    }
}
