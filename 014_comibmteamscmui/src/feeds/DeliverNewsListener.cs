using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.feeds;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.utils;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.notifications;

namespace com.ibm.team.scm.ui.feeds
{
    /// <summary>
    /// Turns the news of change sets delivered that arrives on a feed into deliver alerts
    /// (DeliverEventNotification): one alert for the news of each workspace or stream delivered to.
    /// </summary>
    internal class DeliverNewsListener
    {
        private static DeliverNewsListener instance;

        public static void InitDeliverNewsListener()
        {
            if (instance == null)
            {
                instance = new DeliverNewsListener();
            }
        }

        private DeliverNewsListener()
        {
            FeedsEventMediator.DefaultInstance.NewsStatusChanged += new EventHandler<NewsEventArgs>(OnNewsStatusChanged);
        }

        private void OnNewsStatusChanged(object sender, NewsEventArgs args)
        {
            List<NewsItem> delivered = CollectDeliveryNews(args.AddedNews);
            // The news of one workspace, by the workspace's item id that each news carries.
            foreach (IGrouping<string, NewsItem> workspaceNews in delivered.GroupBy(item =>
                item.getCustomAttribute(FeedsConstants.DEFAULT_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_WORKSPACE)))
            {
                DisplayNews(workspaceNews.Key, workspaceNews.ToList(), args.Dispatcher);
            }
        }

        /// <summary>
        /// The news of change sets delivered that is newer than the last download of its feed,
        /// oldest first.
        /// </summary>
        private static List<NewsItem> CollectDeliveryNews(NewsItem[] newsItems)
        {
            List<NewsItem> delivered = new List<NewsItem>();
            if (newsItems == null || newsItems.Length == 0)
            {
                return delivered;
            }
            Channel channel = newsItems[0].getChannel();
            string user = ClientFeedUtils.INSTANCE.GetCurrentUserForRepository(channel.Info.RepositoryId);
            DateTime lastDownloadTime = FeedTimeStampManager.Instance.GetLastDownloadTime(channel.getUrl(), user).ToUniversalTime();
            foreach (NewsItem item in newsItems)
            {
                if (ScmEventConstants.EVENT_CATEGORY_DELIVERY.Equals(item.getCategory()) && lastDownloadTime.CompareTo(item.LastUpdatedDate.UtcDateTime) <= 0)
                {
                    delivered.Add(item);
                }
            }
            delivered.Sort((n1, n2) => n1.LastUpdatedDate.CompareTo(n2.LastUpdatedDate));
            return delivered;
        }

        /// <summary>
        /// Reads the workspace the news tell of from its repository and alerts of the news; news
        /// of a workspace that cannot be read is traced and left.
        /// </summary>
        private static void DisplayNews(string workspaceItemId, List<NewsItem> newsItems, Dispatcher dispatcher)
        {
            try
            {
                ITeamRepository repository = ConnectionManager.DefaultInstance.GetRepository(newsItems[0].getChannel().Info.RepositoryId);
                WorkspaceDTO workspace = repository == null || String.IsNullOrEmpty(workspaceItemId) ? null
                    : ScmClient.DefaultInstance.GetWorkspace(repository, workspaceItemId, new NullProgressMonitor());
                new DeliverEventNotification(newsItems, workspace == null ? null : workspace.Workspace, dispatcher).DisplayPopup();
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Failed to show the alert of the change sets delivered to " + workspaceItemId + ": " + e);
            }
        }
    }
}
