/*
 * Tests for the notification framework. Categories, event types, notifiers and triggers registered
 * on the shared NotificationManager decide which alerts sent through Notification.send reach a
 * notifier. AlertNotifier groups alerts into InfoPop pop-ups, caps how many are open at once, and
 * moves their state on by timeout, mouse position and the opening of alerts. Tests that register
 * on NotificationManager.Instance use ids of their own.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.notificationframework;
using com.ibm.team.foundation.notificationframework.alerts;
using com.ibm.team.foundation.notificationframework.internalimpl;
using Xunit;

namespace Tests.notifications
{
    public class NotificationTests
    {
        // The states of InfoPop, which keeps their names internal.
        private const int REQUEST_OPEN = 0, OPEN = 1, REQUEST_DISPOSE = 2;

        private class RecordingNotifier : Notifier
        {
            public readonly List<string> Alerts = new List<string>();
            public override void notify(string eventCategoryId, string eventTypeId, string triggerId, NotificationInfo notification)
            {
                // Each alert is recorded as category|type|trigger|title, so one comparison checks
                // both routing and content.
                Alerts.Add(eventCategoryId + "|" + eventTypeId + "|" + triggerId + "|" + notification.Title);
            }
        }

        private class RecordingHandler : IOpenNotificationEventHandler
        {
            public readonly List<object> Opened = new List<object>();
            public void OpenNotification(object notification) { Opened.Add(notification); }
            public void OpenNotification(object notification, string repositoryUri) { Opened.Add(notification); }
        }

        private static NotificationInfo Info(string title, int priority, int severity)
        {
            return new NotificationInfo { Title = title, Priority = priority, Severity = severity, Detail = title };
        }

        [Fact]
        public void SentAlertReachesTheNotifierOfEachTriggerThatLetsItThrough()
        {
            // Contributed as the work item UI contributes its mention alerts.
            EventCategory category = new EventCategory("test.category", "Test");
            category.addEventType(new EventType(category, "test.event", "Event"));
            NotificationManager.Instance.AddEventCategory(category);
            RecordingNotifier notifier = new RecordingNotifier { Id = "test.notifier" };
            NotificationManager.Instance.AddNotifier(notifier);
            // This trigger passes alerts of priority 3 or more with info or warning severity, and
            // no errors.
            NotificationManager.Instance.AddTrigger(new NotificationTrigger("test.trigger", "test.category", "test.event", "test.notifier")
            {
                Enabled = true, MinPriority = 3, ShowInfo = true, ShowWarning = true, ShowError = false
            });
            // Enabled is left unset, and the expected alerts hold none from this trigger, so an
            // unenabled trigger sends nothing even with a filter this wide.
            NotificationManager.Instance.AddTrigger(new NotificationTrigger("test.off", "test.category", "test.event", "test.notifier") { MinPriority = 0, ShowInfo = true });

            // Only "shown" passes. "low" is below priority 3, "error" is an error, and other.event
            // has no trigger.
            Notification.send("test.event", Info("shown", 3, Notification.Severity.Warning));
            Notification.send("test.event", Info("low", 2, Notification.Severity.Info));
            Notification.send("test.event", Info("error", 5, Notification.Severity.Error));
            Notification.send("other.event", Info("other", 5, Notification.Severity.Info));

            Assert.Equal(new[] { "test.category|test.event|test.trigger|shown" }, notifier.Alerts);
        }

        [Fact]
        public void CategoryContributedTwiceIsMergedIntoTheFirst()
        {
            EventCategory first = new EventCategory("test.merged", "First");
            // Unlike the test above, no addEventType call follows; yet contains("a") holds below,
            // so constructing an EventType with a category adds it to that category.
            new EventType(first, "a", "A");
            EventCategory second = new EventCategory("test.merged", "Second");
            new EventType(second, "b", "B");
            NotificationManager.Instance.AddEventCategory(first);
            // A second category with the same id is merged: the first object is kept, it takes the
            // second's name, and it holds the event types of both.
            NotificationManager.Instance.AddEventCategory(second);

            EventCategory known = NotificationManager.Instance.GetEventCategory("test.merged");
            Assert.Same(first, known);
            Assert.Equal("Second", known.Name);
            Assert.True(known.contains("a") && known.contains("b"));
        }

        [Fact]
        public void AlertsOfOneTriggerShareAPopupAndPopupsBeyondTheLimitWait()
        {
            List<InfoPop> shown = new List<InfoPop>();
            // shown.Add is called for each pop-up that is actually shown, so shown lists pop-ups
            // in the order they opened.
            AlertNotifier notifier = new AlertNotifier(shown.Add);
            // MAX_OPEN + 1 triggers get one pop-up each. The last one is over the limit and waits
            // unshown.
            for (int i = 0; i <= AlertNotifier.MAX_OPEN; i++)
            {
                notifier.notify("c", "e", "trigger" + i, Info("alert" + i, 3, Notification.Severity.Info));
            }
            notifier.notify("c", "e", "trigger0", Info("second", 3, Notification.Severity.Error));
            // Both alerts join trigger0's pop-up, but the repeat with the same title and severity
            // is not added again, leaving alert0 and "second": 2 events.
            notifier.notify("c", "e", "trigger0", Info("second", 3, Notification.Severity.Error));

            InfoPop first = shown[0];
            Assert.Equal(AlertNotifier.MAX_OPEN, shown.Count);
            Assert.Equal(2, first.GetEvents().Count);
            Assert.Equal(30000, first.AutoCloseTimeout);
            InfoPop waiting = notifier.GetInfoPops()[AlertNotifier.MAX_OPEN];
            Assert.Equal(REQUEST_OPEN, waiting.State);

            // Disposing an open pop-up frees a slot. The waiting pop-up opens and is passed to the
            // show callback.
            notifier.Disposed(first);
            Assert.Equal(OPEN, waiting.State);
            Assert.Same(waiting, shown[AlertNotifier.MAX_OPEN]);
            // A new alert of a disposed pop-up's trigger opens a new pop-up, which waits its turn.
            notifier.notify("c", "e", "trigger0", Info("third", 3, Notification.Severity.Info));
            InfoPop again = notifier.GetInfoPops()[AlertNotifier.MAX_OPEN];
            Assert.Equal("third", again.Event.Title);
            Assert.Equal(REQUEST_OPEN, again.State);
        }

        [Fact]
        public void PopupClosesAfterItsTimeoutUnlessTheMouseIsOnIt()
        {
            // State is set to OPEN directly and VisibleSince is pinned, so UpdateState can be
            // driven with chosen times.
            InfoPop infoPop = new InfoPop(Info("warning", 3, Notification.Severity.Warning)) { State = OPEN };
            DateTime start = DateTime.Now;
            infoPop.VisibleSince = start;

            // At 7999 ms a warning pop-up is still open. At 20 s it stays open only while the
            // mouse is on it.
            AlertNotifier.UpdateState(infoPop, start.AddMilliseconds(7999));
            Assert.Equal(OPEN, infoPop.State);
            infoPop.MouseInPopup = true;
            AlertNotifier.UpdateState(infoPop, start.AddSeconds(20));
            Assert.Equal(OPEN, infoPop.State);
            infoPop.MouseInPopup = false;
            AlertNotifier.UpdateState(infoPop, start.AddSeconds(20));
            Assert.Equal(REQUEST_DISPOSE, infoPop.State);
            infoPop.MouseInPopup = true;
            // Moving the mouse back onto a pop-up that has requested disposal returns it to OPEN.
            AlertNotifier.UpdateState(infoPop, start.AddSeconds(21));
            Assert.Equal(OPEN, infoPop.State);
        }

        [Fact]
        public void OpeningAnAlertOpensItsItemAndTheLastOneEndsThePopup()
        {
            RecordingHandler handler = new RecordingHandler();
            List<InfoPop> shown = new List<InfoPop>();
            AlertNotifier notifier = new AlertNotifier(shown.Add);
            NotificationInfo first = Info("first", 3, Notification.Severity.Info);
            NotificationInfo second = Info("second", 3, Notification.Severity.Info);
            first.OpenNotificationEventHandler = second.OpenNotificationEventHandler = handler;
            notifier.notify("c", "e", "t", first);
            notifier.notify("c", "e", "t", second);

            // The handler receives "second", which Info set as both title and detail. The pop-up
            // stays open while it still holds the other alert.
            AlertNotifier.Open(shown[0], second);
            Assert.Equal(new object[] { "second" }, handler.Opened);
            Assert.Equal(OPEN, shown[0].State);
            AlertNotifier.Open(shown[0], first);
            // Opening the last remaining alert ends the pop-up with a disposal request.
            Assert.Equal(REQUEST_DISPOSE, shown[0].State);
        }
    }
}
