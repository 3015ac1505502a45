/*
 * Registers the work item "mentioned me" notification with the notification manager. Contribute
 * first adds a feeds category holding the personal-event type, then adds an enabled trigger bound
 * to that category and event id, routed to the alert notifier. The event id equals the one
 * MessageAtMeNotification sends under.
 */
using com.ibm.team.foundation.notificationframework.internalimpl;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.foundation.notificationframework;

namespace com.ibm.team.workitem.ui.notifications
{
    internal class NotificationContributions
    {
        private const string NEWS_EVENTS_ID = "com.ibm.team.feed.core.NewsEvents";
        private const string INCOMING_PERSONAL_EVENTS_ID = "com.ibm.team.workitem.rcp.ui.internal.IncomingPersonalEvent";
        private const string NotifierID = "com.ibm.team.jface.AlertNotifier";

        /// <summary>
        /// Categories are added before triggers, because the trigger refers to the category and
        /// event type ids created here.
        /// </summary>
        public static void Contribute()
        {
            ContributeCategories();
            ContributeTriggers();
        }

        private static void ContributeCategories()
        {
            EventCategory category = new EventCategory(NEWS_EVENTS_ID, WorkItemUIResources.NotificationCategoryFeeds);
            category.addEventType(new EventType(category, INCOMING_PERSONAL_EVENTS_ID, WorkItemUIResources.NotificationEventMessagesAtMe));
            NotificationManager.Instance.AddEventCategory(category);
        }

        private static void ContributeTriggers()
        {
            // MinPriority 3 matches the floor applied in MessageAtMeNotification. The trigger
            // shows info, warning and error levels and is marked as contributed rather than
            // user-created.
            NotificationTrigger trigger = new NotificationTrigger("com.ibm.team.workitem.common.PersonalEventNewsTrigger", NEWS_EVENTS_ID, INCOMING_PERSONAL_EVENTS_ID, NotifierID)
            {
                Name = WorkItemUIResources.Notification_MessageAtMeTrigger,
                Enabled = true,
                MinPriority = 3,
                ShowInfo = true,
                ShowWarning = true,
                ShowError = true,
                Contributed = true
            };

            NotificationManager.Instance.AddTrigger(trigger);
        }
    }
}
