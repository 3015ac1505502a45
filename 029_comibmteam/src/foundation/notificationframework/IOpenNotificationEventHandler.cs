namespace com.ibm.team.foundation.notificationframework {
    /// <summary>
    /// Opens the item an alert tells of; the alert hands over its Detail.
    /// </summary>
    public interface IOpenNotificationEventHandler {
        /// <summary>
        /// Opens the item, taking the repository from the item itself.
        /// </summary>
        void OpenNotification(object notification);

        void OpenNotification(object notification, string repositoryUri);
    }
}
