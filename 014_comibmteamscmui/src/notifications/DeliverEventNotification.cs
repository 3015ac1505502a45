/*
 * Turns a batch of delivered-change news items for one workspace into a popup notification. The
 * constructor only stores the items, the workspace and the dispatcher. DisplayPopup builds a
 * DeliverEventNotificationInfo from them, attaches an image, the item list and an open handler,
 * and sends it under the delivery event type. The nested info class defines when two notifications
 * count as the same: it compares title, message and category, and also checks the other one's
 * Detail.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.text;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.notificationframework;
using com.ibm.team.scm.ui.resources;
using Workspace = com.ibm.team.scm.Workspace;
namespace com.ibm.team.scm.ui.notifications
{
    internal class DeliverEventNotification
    {
        private readonly IList<NewsItem> fNewsItems;
        private readonly Dispatcher fDispatcher;
        private readonly Workspace fWorkspace;

        public DeliverEventNotification(IList<NewsItem> newsItems, Workspace workspace, Dispatcher dispatcher)
        {
            fNewsItems = newsItems;
            this.fDispatcher = dispatcher;
            fWorkspace = workspace;
        }

        /// <summary>
        /// The category string equals the event type id that NotificationContributions registers.
        /// Priority 3 equals that trigger's MinPriority of 3.
        /// </summary>
        private NotificationInfo CreateNotificationItem(IList<NewsItem> newsItems, Workspace workspace)
        {
            // With exactly one item, the message is that item's XML title as plain text. Otherwise
            // the item count, including zero, is formatted into the NewsListener_ChangesDelivered
            // resource text.
            string message = newsItems.Count == 1 ? XMLString.createFromXMLText(newsItems[0].Title).getPlainText() : string.Format(ScmUIResources.NewsListener_ChangesDelivered, newsItems.Count);

            // The title is the resource text and the workspace name, a separator between them.
            return new DeliverEventNotificationInfo { Category = "com.ibm.team.scm.eventCategory.delivery", Message = message, Priority = 3, Severity = 2, Title = ScmUIResources.NewsListener_ChangesDeliveredTitle + ": " + workspace.Name };
        }

        public void DisplayPopup()
        {
            // No notification is built or sent if either the item list or the workspace is null.
            if (fNewsItems != null && fWorkspace != null)
            {
                NotificationInfo alert = CreateNotificationItem(fNewsItems, fWorkspace);
                alert.Dispatcher = fDispatcher;

                alert.OpenNotificationEventHandler = null;
                alert.ImageUrl = Icons.GetImageUri("images\\change_obj.gif");

                // Detail carries the whole news item list, not a single item.
                alert.Detail = fNewsItems;
                alert.OpenNotificationEventHandler = new OpenDeliverNotificationEventHandler();
                // It is sent under the same id that CreateNotificationItem puts in Category.
                Notification.send("com.ibm.team.scm.eventCategory.delivery", alert);
            }
        }

        private class DeliverEventNotificationInfo : NotificationInfo
        {
            /// <summary>
            /// Two notifications match only when the other's Detail is a NewsItem and Title,
            /// Message and Category are all equal. Two nulls count as equal.
            /// </summary>
            public override bool IsSameTo(NotificationInfo other)
            {
                object detail = other.Detail;
                // If the other notification's Detail is null or is not a NewsItem, the result is
                // false before any text is compared.
                if (detail == null || !(detail is NewsItem)) {
                    return false;
                }
                
                // Each field check follows the same rule: null matches only null, and otherwise an
                // ordinal, case-sensitive String.Equals is used.
                if (Title == null)
                {
                    if (other.Title != null)
                        return false;
                }
                else if (!Title.Equals(other.Title))
                    return false;

                if (Message == null)
                {
                    if (other.Message != null)
                        return false;
                }
                else if (!Message.Equals(other.Message))
                    return false;
                
                if (Category == null)
                {
                    if (other.Category != null)
                        return false;
                }
                else if (!Category.Equals(other.Category))
                    return false;

                return true;
            }
        }
    }
}
