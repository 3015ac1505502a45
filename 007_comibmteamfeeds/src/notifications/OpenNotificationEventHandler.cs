/*
 * Opens notifications that are NewsItem objects and ignores anything else. The one-argument
 * overload reads the repository id from the item's channel info and passes it to the two-argument
 * overload, which hands the item to FeedsUtils.OpenItem. Callers reach the handler through one
 * lazily created shared instance.
 */
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.notificationframework;

namespace com.ibm.team.feeds.notifications
{
    public class OpenNotificationEventHandler : IOpenNotificationEventHandler
    {
        private static OpenNotificationEventHandler instance;

        public static OpenNotificationEventHandler Instance
        {
            get
            {
                // The instance is created on first access and reused after that, because the
                // private constructor stops other code from creating more.
                return instance ?? (instance = new OpenNotificationEventHandler());
            }
        }

        private OpenNotificationEventHandler()
        {
            //Nothing to do
        }

        public void OpenNotification(object notification)
        {
            if (notification is NewsItem)
            {
                var theNotification = ((NewsItem)notification);
                // The channel's RepositoryId is used as the repository URI.
                var repoUrl = theNotification.getChannel().Info.RepositoryId;
                OpenNotification(notification, repoUrl);
            }
        }

        public void OpenNotification(object notification, string repositoryUri)
        {
            if (notification != null && notification is NewsItem)
            {
                FeedsUtils.OpenItem((NewsItem)notification, repositoryUri);
            }
        }

    }
}
