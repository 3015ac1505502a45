/*
 * Registers delivery notifications with NotificationManager. Contribute first adds a category
 * holding one change-set-delivered event type. It then adds an enabled trigger that names that
 * category and event type ids and routes matching events to an alert notifier. The event type id
 * is the one DeliverEventNotification sends with.
 */
using com.ibm.team.foundation.notificationframework;
using com.ibm.team.foundation.notificationframework.internalimpl;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.notifications
{
    /// <summary>
    /// Class to "contribute" or add the notification categories and triggers needed for the
    /// SCM (file-system) streams.
    /// </summary>
    public class NotificationContributions
    {
        /// <summary>
        /// Adds the categories and triggers needed for sending notifications.
        /// </summary>
        public static void Contribute()
        {
            ContributeCategories();
            ContributeTriggers();
        }

        private static void ContributeCategories()
        {
            // The category id registered here is the one the trigger below refers to.
            EventCategory category = new EventCategory("com.ibm.team.filesystem.notificationCategory.deliver", ScmUIResources.NotificationCategoryDeliver);
            category.addEventType(new EventType(category, "com.ibm.team.scm.eventCategory.delivery", ScmUIResources.NotificationEventChangeSetDelivered));
            NotificationManager.Instance.AddEventCategory(category);
        }

        private static void ContributeTriggers()
        {
            // The second and third ids match the category and event type registered in
            // ContributeCategories.
            NotificationTrigger trigger = new NotificationTrigger("com.ibm.team.filesystem.notification.trigger", "com.ibm.team.filesystem.notificationCategory.deliver", "com.ibm.team.scm.eventCategory.delivery", "com.ibm.team.jface.AlertNotifier");
            trigger.Name = ScmUIResources.NOTIFICATION_DELIVER_TRIGGER;
            trigger.Enabled = true;
            // DeliverEventNotification sends with priority 3, which meets this minimum.
            trigger.MinPriority = 3;
            trigger.ShowInfo = true; trigger.ShowWarning = true; trigger.ShowError = true;
            trigger.Contributed = true;
            NotificationManager.Instance.AddTrigger(trigger);
        }
    }
}
