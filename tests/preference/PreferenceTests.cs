using System;
using com.ibm.team.foundation.core.events;
using com.ibm.team.foundation.preference.args;
using Xunit;

namespace Tests.preference
{
    public class PreferenceTests
    {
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
