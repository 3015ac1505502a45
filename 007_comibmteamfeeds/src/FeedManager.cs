using System;
using System.Collections.Generic;
using System.Windows.Threading;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.filters;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.notifications;
using com.ibm.team.feeds.resources;
using com.ibm.team.feeds.teamartifact;
using com.ibm.team.feeds.text;
using com.ibm.team.feeds.utils;
using com.ibm.team.feeds.view.labelprovider;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.notificationframework;
using com.ibm.team.foundation.notificationframework.internalimpl;
using com.ibm.team.foundation.preference.data;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.feeds
{
    /// <summary>
    /// Keeps the feed model: the channels the user subscribes to and the news they hold. It adds
    /// and removes channels, loads them (through the load manager, in the background, only while
    /// their repository is connected), merges each download into its channel, and tells the feeds
    /// mediator of every change. New news of a download raises the incoming news alert. Started
    /// the first time it is asked for, it follows the repositories' connections from then on.
    /// </summary>
    public class FeedManager
    {
        public const string NEWS_EVENT_CATEGORY = "com.ibm.team.feed.core.NewsEvents";
        public const string INCOMING_NEWS_EVENT = "com.ibm.team.feed.core.IncomingNews";

        private static readonly object instanceLock = new object();
        private static FeedManager instance;

        private readonly LoadManager loadManager;
        private readonly FeedsEventMediator mediator = FeedsEventMediator.DefaultInstance;
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private readonly HashSet<string> inlineCommentCategories = new HashSet<string>();
        private readonly Dictionary<FeedTypes, IItemViewerLabelProvider> labelProviders = new Dictionary<FeedTypes, IItemViewerLabelProvider>();
        private FeedsRepositoryEventListener repositoryListener;

        private FeedManager()
        {
            loadManager = new LoadManager(this);
        }

        public static FeedManager getDefault()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new FeedManager();
                    instance.Start();
                }
                return instance;
            }
        }

        /// <summary>
        /// Follows the repositories from now on (and those already logged in), contributes the
        /// feeds' filters and their alert triggers.
        /// </summary>
        private void Start()
        {
            repositoryListener = new FeedsRepositoryEventListener();
            FeedsFilterRegistry registry = FeedsFilterRegistry.INSTANCE;
            registry.AddFilter(new ItemViewerFilter(new UnreadItemsFilter(), "com.ibm.team.feeds.unreadItemsFilter", FeedsResources.Filter_UnreadItems, ItemViewerFilter.GROUP_HIDE, false, null));
            registry.AddFilter(new ItemViewerFilter(new OldItemsFilter(), "com.ibm.team.feeds.oldItemsFilter", FeedsResources.Filter_OldItems, ItemViewerFilter.GROUP_HIDE, false, null));
            registry.AddFilter(new ItemViewerFilter(new ModifiedByMeFilter(), "com.ibm.team.feeds.modifiedByMeFilter", FeedsResources.Filter_ModifiedByMe, ItemViewerFilter.GROUP_HIDE, false, null));
            EventCategory category = new EventCategory(NEWS_EVENT_CATEGORY, FeedsResources.EventCategory_NewsEvents);
            category.addEventType(new EventType(category, INCOMING_NEWS_EVENT, FeedsResources.EventType_IncomingNews));
            NotificationManager.Instance.AddEventCategory(category);
            TriggerContributions.ContributeNewsitemTriggers();
            foreach (ITeamRepository repository in TeamPlatform.GetTeamRepositoryClient().GetConnectedTeamRepositories())
            {
                ConnectionManager.DefaultInstance.AddRepository(repository);
                OnLogin(repository);
            }
        }

        public Channel getChannel(string url)
        {
            return AllChannels().Find(channel => channel.getUrl() == url);
        }

        public void addChannel(Channel channel)
        {
            List<Channel> channels = FeedModel.DefaultInstance.GetChannels().GetInternalContents();
            lock (channels)
            {
                if (channels.Contains(channel))
                {
                    return;
                }
                channels.Add(channel);
            }
            mediator.OnChannelAdded(new ChannelEventArgs(channel, true));
        }

        /// <summary>
        /// Stops loading the channel, drops its news and takes it out of the model.
        /// </summary>
        public void removeChannel(Channel channel)
        {
            List<Channel> channels = FeedModel.DefaultInstance.GetChannels().GetInternalContents();
            lock (channels)
            {
                if (!channels.Remove(channel))
                {
                    return;
                }
            }
            loadManager.CancelChannel(channel);
            mediator.OnChannelRemoved(new ChannelEventArgs(channel, true));
        }

        /// <summary>
        /// The channel's settings changed: it is shown anew and reloaded. When its URL changed
        /// (the previous one is set), the news of the previous feed go first.
        /// </summary>
        public void editChannel(Channel channel)
        {
            if (channel.getPreviousURL() != null && channel.getPreviousURL() != channel.getUrl())
            {
                channel.clearNewsItems();
                channel.setPreviousURL(null);
            }
            fireChannelEditedEvent(new ChannelEventArgs(channel, true));
            channel.FilterManager.ApplyFilter();
            loadNews(channel);
        }

        /// <summary>
        /// Adds the channel to the repository's feeds, unless a feed of its URL is there, and loads
        /// it.
        /// </summary>
        public void AddFeedToRepository(ITeamRepository repository, Channel channel)
        {
            if (string.IsNullOrEmpty(channel.Info.RepositoryId))
            {
                channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
                channel.Info.RepositoryName = repository.ConnectionInfo.Name;
            }
            if (getChannel(channel.getUrl()) != null)
            {
                return;
            }
            addChannel(channel);
            fireRefreshFeedEvent(channel);
            loadNews(channel);
        }

        /// <summary>
        /// Loads the channel in the background, unless it is loading already or its repository
        /// is not connected; the load schedules the next one as the channel's update interval says.
        /// </summary>
        public void loadNews(Channel channel)
        {
            if (channel == null || ConnectionManager.DefaultInstance.GetRepository(channel.Info.RepositoryId) == null)
            {
                return;
            }
            lock (channel)
            {
                if (channel.isLoading())
                {
                    return;
                }
                channel.setIsLoading(true);
            }
            OperationRunner<Channel, object> runner = new OperationRunner<Channel, object>(new HiddenProgressViewer());
            runner.Run((ch, monitor) => { loadManager.LoadChannel(ch, monitor); return null; }, channel, (ch, result, cancelled, error) =>
            {
                ch.setIsLoading(false);
                fireChannelStatusChangedEvent(new ChannelEventArgs(ch, false));
            });
        }

        /// <summary>
        /// Merges a download into the channel: new entries are added unread, changed ones take the
        /// place of the old, and (with ReloadAll) entries gone from the feed go; then the item and
        /// age limits apply. Listeners are told of the news added, changed and removed, new news
        /// raises the incoming news alert, and the channel's view is filtered anew.
        /// </summary>
        public void AddNews(Channel channel, List<NewsItem> news)
        {
            List<NewsItem> added = new List<NewsItem>(), changed = new List<NewsItem>(), removed = new List<NewsItem>();
            lock (channel)
            {
                foreach (NewsItem item in news)
                {
                    NewsItem known = Array.Find(channel.getAllItems(), i => i.equals(item));
                    if (known == null)
                    {
                        channel.addNewsItem(item);
                        added.Add(item);
                    }
                    else if (!known.sameContent(item))
                    {
                        channel.removeNewsItem(known);
                        channel.addNewsItem(item);
                        changed.Add(item);
                    }
                    FeedsFilterRegistry.INSTANCE.AddToKnownCategories(item.getCategory() ?? string.Empty);
                }
                foreach (NewsItem item in channel.getAllItems())
                {
                    if ((channel.ReloadAll && !news.Exists(n => n.equals(item))) || IsBeyondLimits(channel, item))
                    {
                        channel.removeNewsItem(item);
                        removed.Add(item);
                    }
                }
                channel.setLastError(null);
                ((ChannelImpl)channel).UpdateUnreadCount();
            }
            added.RemoveAll(removed.Contains);
            fireNewsStatusChangedEvent(new NewsEventArgs(channel) { AddedNews = added.ToArray(), ChangedNews = changed.ToArray(), RemovedNews = removed.ToArray() });
            added.AddRange(changed);
            SendAlerts(channel, added);
            channel.FilterManager.ApplyFilter();
        }

        /// <summary>
        /// Marks the news read or unread; listeners are told of those whose state changed.
        /// </summary>
        public void MarkNewsRead(Channel channel, NewsItem[] news, bool read)
        {
            List<NewsItem> marked = new List<NewsItem>();
            foreach (NewsItem item in news)
            {
                if (item.isIsRead() != read)
                {
                    item.setIsRead(read);
                    marked.Add(item);
                }
            }
            ((ChannelImpl)channel).UpdateUnreadCount();
            NewsEventArgs args = new NewsEventArgs(channel);
            if (read)
            {
                args.ReadNews = marked.ToArray();
            }
            else
            {
                args.UnreadNews = marked.ToArray();
            }
            fireNewsStatusChangedEvent(args);
            channel.FilterManager.ApplyFilter();
        }

        public void fireNewsStatusChangedEvent(NewsEventArgs args)
        {
            if (args.Dispatcher == null)
            {
                args.Dispatcher = dispatcher;
            }
            mediator.OnNewsStatusChanged(args);
            if (args.IsMarkedAllRead)
            {
                mediator.OnAllNewsReadStateChanged(args);
            }
        }

        public void fireChannelStatusChangedEvent(ChannelEventArgs args)
        {
            mediator.OnChannelStatusChanged(args);
        }

        /// <summary>
        /// A channel's title or settings changed; the views show channels by their status, so they
        /// hear of it as a status change.
        /// </summary>
        public void fireChannelEditedEvent(ChannelEventArgs args)
        {
            mediator.OnChannelStatusChanged(args);
        }

        public void fireRefreshFeedEvent(Channel channel)
        {
            mediator.OnRefreshFeeds(new FeedsEventArgs(channel));
        }

        /// <summary>
        /// A new repository connection gets the default feeds, and the parts are told so they can
        /// add theirs.
        /// </summary>
        public void OnNewRepository(ITeamRepository repository)
        {
            foreach (Channel channel in FeedHelper.CreateDefaultFeedsOnNewConnection(repository).GetInternalContents())
            {
                AddFeedToRepository(repository, channel);
            }
            mediator.OnNewRepositoryAdded(new RepositoryOperationEventArgs(repository));
        }

        /// <summary>
        /// Adds the log-in feeds of the repository and loads its feeds that load on startup.
        /// </summary>
        public void OnLogin(ITeamRepository repository)
        {
            foreach (Channel channel in FeedHelper.CreateDefaultFeedsOnLogon(repository).GetInternalContents())
            {
                AddFeedToRepository(repository, channel);
            }
            foreach (Channel channel in ChannelsOf(repository))
            {
                if (channel.IsLoadOnStartup)
                {
                    loadNews(channel);
                }
            }
        }

        /// <summary>
        /// The repository's feeds stop loading and drop their news until the next log-in.
        /// </summary>
        public void OnLogout(ITeamRepository repository)
        {
            foreach (Channel channel in ChannelsOf(repository))
            {
                loadManager.CancelChannel(channel);
                fireChannelStatusChangedEvent(new ChannelEventArgs(channel, false));
            }
        }

        public void OnDeleteRepository(ITeamRepository repository)
        {
            foreach (Channel channel in ChannelsOf(repository))
            {
                removeChannel(channel);
            }
        }

        /// <summary>
        /// Each connected project area gets its feed.
        /// </summary>
        public void OnConnectProjectArea(List<ProjectAreaWorkingCopy> projectAreas)
        {
            foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
            {
                FeedFactory.DefaultInstance().AddProjectAreaFeed(projectArea);
            }
        }

        /// <summary>
        /// The feeds of a disconnected project area and of its team areas go.
        /// </summary>
        public void OnDisconnectProjectArea(List<ProjectAreaWorkingCopy> projectAreas)
        {
            foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
            {
                foreach (Channel channel in ChannelsOf(projectArea.Parent))
                {
                    if (channel.Info.ProjectAreaId == projectArea.DTO.ItemId)
                    {
                        removeChannel(channel);
                    }
                }
            }
        }

        /// <summary>
        /// News of this category takes comments in the feeds view.
        /// </summary>
        public void AddInlineCommentCategory(string category)
        {
            lock (inlineCommentCategories)
            {
                inlineCommentCategories.Add(category);
            }
        }

        public bool IsInlineCommentCategory(string category)
        {
            lock (inlineCommentCategories)
            {
                return category != null && inlineCommentCategories.Contains(category);
            }
        }

        /// <summary>
        /// The label provider of the feeds of that type; one given before stays unless replace.
        /// </summary>
        public void AddLabelProvider(FeedTypes feedType, IItemViewerLabelProvider provider, bool replace)
        {
            lock (labelProviders)
            {
                if (replace || !labelProviders.ContainsKey(feedType))
                {
                    labelProviders[feedType] = provider;
                }
            }
        }

        /// <summary>
        /// The label provider of the feeds of that type, or null.
        /// </summary>
        public IItemViewerLabelProvider GetLabelProvider(FeedTypes feedType)
        {
            IItemViewerLabelProvider provider;
            lock (labelProviders)
            {
                return labelProviders.TryGetValue(feedType, out provider) ? provider : null;
            }
        }

        private List<Channel> AllChannels()
        {
            List<Channel> channels = FeedModel.DefaultInstance.GetChannels().GetInternalContents();
            lock (channels)
            {
                return new List<Channel>(channels);
            }
        }

        private List<Channel> ChannelsOf(ITeamRepository repository)
        {
            return AllChannels().FindAll(channel => channel.Info.RepositoryId == repository.ConnectionInfo.RepositoryURI);
        }

        /// <summary>
        /// With the item limit on, only the newest items up to the limit stay; with the age limit
        /// on, items older than that many days go.
        /// </summary>
        private static bool IsBeyondLimits(Channel channel, NewsItem item)
        {
            if (channel.IsLimitAge && channel.getAgeLimit() > 0 && item.LastUpdatedDate < DateTimeOffset.Now.AddDays(-channel.getAgeLimit()))
            {
                return true;
            }
            if (channel.IsLimitItem && channel.getItemLimit() > 0)
            {
                int newer = Array.FindAll(channel.getAllItems(), other => other.LastUpdatedDate > item.LastUpdatedDate).Length;
                return newer >= channel.getItemLimit();
            }
            return false;
        }

        /// <summary>
        /// Alerts of the news updated since the feed's last download, unread, when alerts are on.
        /// Their priority follows the severity the news carries: blocker and critical 5, major 4,
        /// minor 2, any other 3.
        /// </summary>
        private void SendAlerts(Channel channel, List<NewsItem> news)
        {
            if (!Preferences.Instance.EnableNotification || news.Count == 0)
            {
                return;
            }
            string user = ClientFeedUtils.INSTANCE.GetCurrentUserForRepository(channel.Info.RepositoryId);
            DateTime lastDownload = FeedTimeStampManager.Instance.GetLastDownloadTime(channel.getUrl(), user).ToUniversalTime();
            foreach (NewsItem item in news)
            {
                if (item.isIsRead() || item.LastUpdatedDate.UtcDateTime < lastDownload)
                {
                    continue;
                }
                NotificationInfo info = new NotificationInfo
                {
                    Title = XMLString.createFromXMLText(item.getTitle()).getPlainText(),
                    Message = channel.getTitle(),
                    Category = item.getCategory() ?? "Unknown",
                    Priority = GetPriority(item),
                    Severity = Notification.Severity.Info,
                    Detail = item,
                    ImageUrl = FeedsIconRegistry.INSTANCE.GetImageUri(item.getCategory()),
                    Dispatcher = dispatcher,
                    OpenNotificationEventHandler = OpenNotificationEventHandler.Instance
                };
                Notification.send(INCOMING_NEWS_EVENT, info);
            }
        }

        private static int GetPriority(NewsItem item)
        {
            string severity = (item.getCustomAttribute(FeedsConstants.FEED_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_SEVERITY) ?? string.Empty).ToLowerInvariant();
            if (severity == FeedsConstants.SEVERITY_BLOCKER || severity == FeedsConstants.SEVERITY_CRITICAL)
            {
                return 5;
            }
            if (severity == FeedsConstants.SEVERITY_MAJOR)
            {
                return 4;
            }
            return severity == FeedsConstants.SEVERITY_MINOR ? 2 : 3;
        }
    }
}
