using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.feeds;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.utils;
using com.ibm.team.workitem.ui.notifications;

namespace com.ibm.team.workitem.ui.feeds.listeners
{
    /// <summary>
    /// Shows a pop-up for each new message-at-me item that arrives on a work item feed.
    /// </summary>
    internal class MessagesAtMeNewsListener
    {
        /// <summary>
        /// Instance to the Message At Me listener
        /// </summary>
        private static MessagesAtMeNewsListener instance;

        #region constructor
        public static MessagesAtMeNewsListener Instance
        {
            get
            {
                // Instance and InitPersonalNewsListener both create lazily without locking.
                // Whichever runs first subscribes to NewsStatusChanged.
                return instance ?? (instance = new MessagesAtMeNewsListener());
            }
        }

        public static void InitPersonalNewsListener()
        {
            if (instance == null)
            {
                instance = new MessagesAtMeNewsListener();
            }
        }

        private MessagesAtMeNewsListener()
        {
            FeedsEventMediator.DefaultInstance.NewsStatusChanged += new EventHandler<NewsEventArgs>(OnNewsStatusChanged);
        }
        #endregion

        private void OnNewsStatusChanged(object sender, NewsEventArgs args)
        {
            // Only channels whose URL contains ITEM_TYPE_NAME=PROVIDER_WORKITEM are considered.
            if (IsNewsItemFromWorkitemProvider(args.Channel))
            {
                List<NewsItem> newsItemsToDisplay = CollectPersonalNews(args.AddedNews);
                DisplayNews(newsItemsToDisplay, args.Dispatcher);
            }
        }

        /// <summary>
        /// Checks if the channel given is belong to work item quick subscription
        /// </summary>
        ///<param name="channel"></param> <returns></returns>
        private bool IsNewsItemFromWorkitemProvider(Channel channel)
        {
            String url = channel.getUrl();
            String searchString = FeedsConstants.ITEM_TYPE_NAME + "=" + FeedsConstants.PROVIDER_WORKITEM;
            if (url.Contains(searchString))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects messages At Me whose category is the messages at me category
        /// and is newer than the last dowload time
        /// </summary>
        /// <param name="newsItems"></param>
        /// <returns></returns>
        private List<NewsItem> CollectPersonalNews(NewsItem[] newsItems)
        {
            // Replaced below whenever there is at least one item. For an empty array, the loop
            // adds nothing and this value is never compared.
            DateTime lastDownloadTime = new DateTime(0);
            List<NewsItem> newsToDisplay = new List<NewsItem>();

            if (newsItems == null)
            {
                return newsToDisplay;
            }

            if (newsItems.Length > 0)
            {
                // The cutoff comes from the first item's channel and that repository's current
                // user only. The whole batch is assumed to share them.
                NewsItem item = newsItems[0];
                string currentUsername = ClientFeedUtils.INSTANCE.GetCurrentUserForRepository(item.getChannel().Info.RepositoryId);
                // Converted to UTC to match the UTC update times compared in IsNewNewsItem.
                lastDownloadTime = FeedTimeStampManager.Instance.GetLastDownloadTime(item.getChannel().getUrl(), currentUsername).ToUniversalTime();
            }

            if (newsItems != null)
            {
                foreach (NewsItem item in newsItems)
                {
                    /// We need to extract the message that has relevant social 
                    // relation property and is newer than last download time
                    if ("com.ibm.team.feeds.messagesAtMe".Equals(item.getCategory()) &&
                        IsNewNewsItem(item, lastDownloadTime))
                    {
                        newsToDisplay.Add(item);
                    }
                }
                // Oldest first, so pop-ups appear in the order the messages were updated.
                newsToDisplay.Sort((n1, n2) => n1.LastUpdatedDate.CompareTo(n2.LastUpdatedDate));
            }
            return newsToDisplay;
        }


        /// <summary>
        /// Returns true if the newsItem's last updated time is newer than the lastDownloaded time
        /// </summary>
        ///<param name="newsItem"></param><param name="lastDownloadTime"></param> <returns></returns>
        private static bool IsNewNewsItem(NewsItem newsItem, DateTime lastDownloadTime)
        {
            // An item updated exactly at the last download time counts as new.
            return lastDownloadTime.CompareTo(newsItem.LastUpdatedDate.UtcDateTime) <= 0;
        }
       
        /// <summary>
        /// Displays Notification as a popup baloon
        /// </summary>
        ///<param name="newsItems"></param>
        private void DisplayNews(IEnumerable<NewsItem> newsItems, Dispatcher dispatcher)
        {
            foreach (NewsItem item in newsItems)
            {
                // A failing pop-up is traced as a warning and the remaining items are still shown.
                try
                {
                    MessageAtMeNotification notification = new MessageAtMeNotification(item, dispatcher);
                    notification.DisplayPopup();
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Failed to show pop-up notification for Message At Me Event" + e);
                }
            }
        } 
    }
}
