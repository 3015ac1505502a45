/*
 * Shows a desktop popup when a feed news item reports that someone mentioned the current user.
 * DisplayPopup turns the news item's XML title into plain text and splits it into a title and a
 * message. It maps the item's severity attribute to a priority and fills a notification record
 * that also carries the dispatcher, an icon and an open handler. It then sends the record under
 * the personal-event id, the same id NotificationContributions registers as an event type and uses
 * in its trigger. The nested info class decides when two popups count as the same by comparing
 * their title, message and category.
 */
using System;
using System.Windows.Threading;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.text;
using com.ibm.team.foundation.notificationframework;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.feeds.notifications;
using com.ibm.team.feeds;

namespace com.ibm.team.workitem.ui.notifications
{
    internal class MessageAtMeNotification
    {
        /// <summary>
        /// Popup record whose IsSameTo treats two notifications as duplicates only if the other one
        /// also carries a NewsItem and both have equal Title, Message and Category; Priority,
        /// Detail identity and the other fields are ignored.
        /// </summary>
        class MessageAtMeNotificationInfo : NotificationInfo
        {
            public override Boolean IsSameTo(NotificationInfo other)
            {
                Object detail = other.Detail;
                // A notification without a NewsItem detail never matches, whatever its text.
                if (detail == null || !(detail is NewsItem)) {
                    return false;
                }
                // Null-aware equality: two null titles match, but null never matches a non-null
                // title; the same pattern repeats for Message and Category.
                if (Title == null) {
                    if (other.Title != null) {
                        return false;
                    }
                } else if (!Title.Equals(other.Title)) {
                    return false;
                }
                if (Message == null) {
                    if (other.Message != null) {
                        return false;
                    }
                } else if (!Message.Equals(other.Message)) {
                    return false;
                }
                if (Category == null) {
                    if (other.Category != null) {
                        return false;
                    }
                } else if (!Category.Equals(other.Category)) {
                    return false;
                }
                return true;
            }
        }

        private const String SINGLE_PERSONAL_EVENT_NOTIFICATION_ID = "com.ibm.team.workitem.rcp.ui.internal.IncomingPersonalEvent";

        public MessageAtMeNotification(NewsItem newsItem, Dispatcher dispatcher)
        {
            this.fNewsItem = newsItem;
            this.fDispatcher = dispatcher;
        }

        public void DisplayPopup()
        {
            NotificationInfo notificationInfo = new MessageAtMeNotificationInfo();

            // The feed title arrives as XML text and is reduced to plain text before it is split.
            String title = XMLString.createFromXMLText(this.fNewsItem.Title).getPlainText();
            String message = null;
            int index = title.IndexOf('\n');
            // Splits only when a newline sits strictly inside the text: "Bob\nPlease review" has
            // index 3 and length 17, giving title "Bob" and message "Please review". A newline in
            // the first or last position leaves the title whole and the message null.
            if (index > 0 && index < title.Length - 1) {
                message = title.Substring(index + 1);
                title = title.Substring(0, index);
            }

            // String.Format renders a null argument as an empty string, so a missing modifier name
            // still yields a title.
            String eventModifierName = this.fNewsItem.getCustomAttribute("http://www.ibm.com/jazz/0.1.0/syndication", "com.ibm.team.workitem.messagesAtMeEventModifierName");

            notificationInfo.Title = String.Format(WorkItemUIResources.MessagesAtMeEventsNewsListener_MENTIONED_YOU, eventModifierName, title);
            notificationInfo.Message = message;
            notificationInfo.Detail = this.fNewsItem;

            String category = this.fNewsItem.getCategory();
            // Category is never null, because IsSameTo compares it and the popup groups by it.
            notificationInfo.Category = (category != null ? category : "Unknown");

            String severity = this.fNewsItem.getCustomAttribute(FeedsConstants.FEED_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_SEVERITY);
            // Severity names are matched case-insensitively, and a null severity matches none of
            // them because the constant is the receiver of Equals.
            if (FeedsConstants.SEVERITY_BLOCKER.Equals(severity, StringComparison.InvariantCultureIgnoreCase) ||
                    FeedsConstants.SEVERITY_CRITICAL.Equals(severity, StringComparison.InvariantCultureIgnoreCase))
            {
                notificationInfo.Priority = 5;
            } else if (FeedsConstants.SEVERITY_MAJOR.Equals(severity, StringComparison.InvariantCultureIgnoreCase))
            {
                notificationInfo.Priority = 4;
            } else if (FeedsConstants.SEVERITY_NORMAL.Equals(severity, StringComparison.InvariantCultureIgnoreCase))
            {
                notificationInfo.Priority = 3;
            } else if (FeedsConstants.SEVERITY_MINOR.Equals(severity, StringComparison.InvariantCultureIgnoreCase))
            {
                notificationInfo.Priority = 2;
            }
            // Raises any lower value to 3, so minor, unknown and missing severities all end up at
            // 3. This equals the MinPriority of 3 set on the trigger in NotificationContributions.
            if (notificationInfo.Priority < 3)
            {
                notificationInfo.Priority = 3;
            }
            notificationInfo.Dispatcher = this.fDispatcher;
            notificationInfo.ImageUrl = WorkItemImagePool.GetImageUri("messagesatme.gif", "EnabledIcons/");
            notificationInfo.OpenNotificationEventHandler = OpenNotificationEventHandler.Instance;

            // The id must match the event type registered by NotificationContributions for the
            // trigger to pick this popup up.
            Notification.send(SINGLE_PERSONAL_EVENT_NOTIFICATION_ID, notificationInfo);
        }

        private readonly NewsItem fNewsItem;
        private readonly Dispatcher fDispatcher;
    }
}
