namespace com.ibm.team.foundation.core.data
{
    /// <summary>
    /// A simple data class containing information to be shown in a notification.
    /// </summary>
    public class NotificationData
    {
        /// <summary>
        /// Gets or sets the title of the notification
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets the multiline text of the notification
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a concret implementation of the INotificationProvider handle the Notification click
        /// </summary>
        public bool HandleClick { get; set; }
        /// <summary>
        /// Gets or sets the detailed Message - if you minimize the notification, this message apears in the dialog, which you should have to click [Details] to appear
        /// </summary>
        public string DetailedMessage { get; set; }
    }
}
