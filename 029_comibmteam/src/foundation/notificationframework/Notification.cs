using com.ibm.team.foundation.notificationframework.internalimpl;
using StatusSeverity = com.ibm.team.foundation.core.status.Severity;

namespace com.ibm.team.foundation.notificationframework {
    /// <summary>
    /// Where the parts send their alerts.
    /// </summary>
    public static class Notification {
        /// <summary>
        /// The severities of an alert, on the scale of the status severities.
        /// </summary>
        public static class Severity {
            public const int Info = (int) StatusSeverity.INFO;
            public const int Warning = (int) StatusSeverity.WARNING;
            public const int Error = (int) StatusSeverity.ERROR;
        }

        /// <summary>
        /// Sends the alert of the event type to every trigger of that type that lets it through.
        /// </summary>
        public static void send(string eventTypeId, NotificationInfo notification) {
            NotificationManager.Instance.Notify(eventTypeId, notification);
        }
    }
}
