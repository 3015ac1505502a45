using System;
using System.Windows.Threading;

namespace com.ibm.team.foundation.notificationframework {
    /// <summary>
    /// One alert: its texts, the item it tells of (Detail), how important it is (Priority, and
    /// Severity as in <see cref="Notification.Severity"/>) and who opens its item.
    /// </summary>
    public class NotificationInfo {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Category { get; set; }
        public int Priority { get; set; }
        public int Severity { get; set; }
        public object Detail { get; set; }
        public Uri ImageUrl { get; set; }

        /// <summary>
        /// The dispatcher of the UI thread the alert is shown on.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        public IOpenNotificationEventHandler OpenNotificationEventHandler { get; set; }

        /// <summary>
        /// True when the other alert tells of the same thing, so a pop-up shows it once: the same
        /// Title, Message, Category and Detail.
        /// </summary>
        public virtual bool IsSameTo(NotificationInfo other) {
            return other != null && Equals(Title, other.Title) && Equals(Message, other.Message)
                && Equals(Category, other.Category) && Equals(Detail, other.Detail);
        }
    }
}
