/*
 * Opens feed notifications that arrive as lists of news items. When no repository is given, it
 * takes the repository id from the first item's channel. The first item's category then picks the
 * action. A delivery opens every change set named by the list's delivery items in a single call. A
 * baseline delivery hands the first item to the baseline helper, and any other category is
 * ignored. Input that is not a non-empty news item list does nothing.
 */
namespace com.ibm.team.scm.ui.notifications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using com.ibm.team.feeds.model;
    using com.ibm.team.foundation.notificationframework;
    using com.ibm.team.feeds;
    using com.ibm.team.scm.ui.feeds;
    using com.ibm.team.scm.ui.resources;

    internal class OpenDeliverNotificationEventHandler : IOpenNotificationEventHandler
    {
        public void OpenNotification(object notification)
        {
            // Anything that is not an IList<NewsItem>, including null, is ignored.
            if (notification is IList<NewsItem>)
            {
                IList<NewsItem> items = notification as IList<NewsItem>;
                if (items.Count < 1)
                    return;

                NewsItem item = items[0];
                // The channel's RepositoryId serves as the repository URI passed to the
                // two-argument overload.
                string repositoryUri = item.getChannel().Info.RepositoryId;
                this.OpenNotification(notification, repositoryUri);
            }
        }

        public void OpenNotification(object notification, string repositoryUri)
        {
            if (notification is IList<NewsItem>)
            {
                IList<NewsItem> items = notification as IList<NewsItem>;
                if (items.Count < 1)
                    return;

                NewsItem item = items[0];
                Context context = GetContext(item);

                // Only the first item's category decides; Default matches no case and so opens
                // nothing.
                switch (context)
                {
                    case Context.ChangeSet:
                        OpenChangesetNotification(items, repositoryUri);
                        break;
                    case Context.Baseline:
                        OpenScmEventUtils.OpenBaselineNotification(item, repositoryUri);
                        break;
                }
            }
        }

        private void OpenChangesetNotification(IList<NewsItem> newsItems, string repositoryUri)
        {
            IList<string> changeSetUuids = new List<string>(newsItems.Count);

            foreach (NewsItem item in newsItems)
            {
                // Items are filtered again because a list led by a delivery item may hold items of
                // other categories, which are skipped here.
                if (GetContext(item) == Context.ChangeSet)
                {
                    string uuid = item.getCustomAttribute(FeedsConstants.DEFAULT_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_ITEM_ID);
                    // Items without an id are dropped; for example, three delivery items, one with
                    // an empty id, open two change sets.
                    if (!String.IsNullOrEmpty(uuid))
                    {
                        changeSetUuids.Add(uuid);
                    }
                }
            }

            // No open call is made when no id was collected.
            if (changeSetUuids.Count > 0)
            {
                OpenScmEventUtils.OpenChangeSets(repositoryUri, changeSetUuids.ToArray());
            }
        }

        public enum Context
        {
            ChangeSet,
            Baseline,
            Default
        }

        /// <summary>
        /// Categories must match exactly; any other value maps to Default.
        /// </summary>
        public static Context GetContext(NewsItem item)
        {
            if (item.getCategory().Equals("com.ibm.team.scm.eventCategory.delivery"))
            {
                return Context.ChangeSet;
            }
            if (item.getCategory().Equals("com.ibm.team.scm.eventCategory.baselineDelivery"))
            {
                return Context.Baseline;
            }
            return Context.Default;
        }
    }
}
