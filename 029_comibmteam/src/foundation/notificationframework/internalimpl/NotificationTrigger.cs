namespace com.ibm.team.foundation.notificationframework.internalimpl {
    /// <summary>
    /// Decides which alerts of one event type go to one notifier: only while enabled, from
    /// MinPriority up, and only for the severities it shows.
    /// </summary>
    public class NotificationTrigger {

        public NotificationTrigger(string id, string eventCategoryId, string eventTypeId, string notifierId) {
            Id = id;
            EventCategoryId = eventCategoryId;
            EventTypeId = eventTypeId;
            NotifierId = notifierId;
            Name = id;
        }

        public string Id { get; private set; }
        public string EventCategoryId { get; private set; }
        public string EventTypeId { get; private set; }
        public string NotifierId { get; private set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public int MinPriority { get; set; }
        public bool ShowInfo { get; set; }
        public bool ShowWarning { get; set; }
        public bool ShowError { get; set; }

        /// <summary>
        /// True for the triggers the parts contribute as defaults.
        /// </summary>
        public bool Contributed { get; set; }

        /// <summary>
        /// True when an alert of the event type is to go to the notifier. A severity that is
        /// neither warning nor error counts as info.
        /// </summary>
        public bool Accepts(string eventTypeId, NotificationInfo info) {
            if (!Enabled || EventTypeId != eventTypeId || info.Priority < MinPriority) {
                return false;
            }
            if (info.Severity == Notification.Severity.Error) {
                return ShowError;
            }
            if (info.Severity == Notification.Severity.Warning) {
                return ShowWarning;
            }
            return ShowInfo;
        }
    }
}
