/*
 * Static helpers that the feeds UI calls to act on channels and to build default channels. Adding,
 * deleting, editing and refreshing a feed are passed on to the shared FeedManager or
 * FeedsEventMediator instance. Opening a feed reuses a tool window from FeedsToolWindowCache,
 * keyed by the channel URL, or creates and registers one through the given provider. The Create*
 * methods take a blank channel from FeedFactory, build its URL by appending a service path and
 * query parameters to the repository URI, record the scope level and ids in channel.Info, and
 * finish with shared default settings. Marking all news read updates item flags, the channel's
 * unread count, listeners and the filter, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.ibm.team.feeds;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.feeds.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.@internal.common.rest;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.feeds.events;

namespace com.ibm.team.feeds
{
    public class FeedHelper
    {
        /// <summary>
        /// Returns a URI for accessing a model file with a default filename.
        /// </summary>
        public static System.Uri getModelURI(string relativeUri)
        {
    	    return getModelURI(relativeUri, "data.xml");
        }

        public static System.Uri getModelURI(string relativeUri, string filename)
        {
    	    return null;
        }

        public static FeedModel LoadFeedModel(System.Uri storageUri, System.Uri backupUri)
        {
    	    return null;
        }

        public static void StoreFeedModel(System.Uri uri) {

        }

        /// <summary>
        /// Returns at once for a null channel. Otherwise ApplyFilter runs last, after the read
        /// flags, the unread count and the event have all been updated.
        /// </summary>
        public static void MarkAllNewsRead(com.ibm.team.feeds.model.Channel channel)
        {
            if (channel == null)
                return;

            // The event arguments are created up front with the channel and are filled in only
            // after both loops have run.
            NewsEventArgs args = new NewsEventArgs(channel);
            List<NewsItem> readItems = new List<NewsItem>();
            // Each aggregation bin adds at most one entry: its most recent item, and only when the
            // bin is non-empty and that item is still unread. This loop runs before the marking
            // loop, so it reads the flags as they were when the call began.
            foreach(NewsitemAggregationBin bin in channel.AggregatedNewsItems.GetAllElements())
            {
                NewsItemWrapper item = bin.GetMostRecent();
                if (bin.GetItems().Count > 0 && item != null && !item.Handle.isIsRead())
                {
                    readItems.Add(bin.GetMostRecent().Handle);
                }
            }

            // Marks every unread item in the channel's own contents. Items that are already read
            // are left alone.
            foreach(NewsItem news in channel.getInternalContents())
            {
                if (!news.isIsRead())
                    news.setIsRead(true);
            }

            ((com.ibm.team.feeds.impl.ChannelImpl)channel).increaseUnreadCount(-1 * readItems.Count);

            // The unread count was lowered by the number of bins collected above, not by the
            // number of items flagged. For example, with three bins whose newest item is unread
            // and one whose newest item is read, the count drops by 3. That cast requires the
            // channel to be a ChannelImpl. The same collected items go to listeners, with
            // IsMarkedAllRead set.
            args.ReadNews = readItems.ToArray();
            args.IsMarkedAllRead = true;
            FeedManager.getDefault().fireNewsStatusChangedEvent(args);
            channel.FilterManager.ApplyFilter();
        }

        /// <summary>
        /// Deletes the given feed.
        /// </summary>
        /// <param name="channel"></param>
        public static void DeleteFeed(com.ibm.team.feeds.model.Channel channel)
        {
            if (channel == null)
                return;

            FeedManager.getDefault().removeChannel(channel);
        }

        public static void AddFeed(com.ibm.team.feeds.model.Channel channel)
        {
            if (channel != null)
                FeedManager.getDefault().addChannel(channel);
        }

        public static void EditChannel(com.ibm.team.feeds.model.Channel channel)
        {
            // Unlike the delete, add and refresh helpers, this passes the channel on without a
            // null check.
            FeedManager.getDefault().editChannel(channel);
        }

        public static void RefreshFeedsFolder()
        {
            // Raises the refresh event with null as the event arguments, so handlers receive no
            // channel.
            FeedsEventMediator.DefaultInstance.OnRefreshFeeds(null);
        }

        public static void RefreshFeed(com.ibm.team.feeds.model.Channel channel)
        {
            if (channel == null)
                return;

            FeedManager.getDefault().loadNews(channel);
        }

        public static void OpenSelectedFeed(TreeItem selectedTreeItem, IFeedsToolWindowProvider provider)
        {
            // Only a FeedTreeItem whose Handle is a Channel opens a window. Any other selection,
            // including null, does nothing.
            if (selectedTreeItem != null && selectedTreeItem is FeedTreeItem)
            {
                FeedTreeItem feedTreeItem = (FeedTreeItem)selectedTreeItem;
                Channel channel = feedTreeItem.Handle as Channel;
                if (channel == null)
                    return;

                FeedsToolWindowCache cache = FeedsToolWindowCache.DefaultInstance;
                FeedsToolWindow twindow = null;
                // Tool windows are cached per channel URL, so two channels with the same URL share
                // one window.
                if (cache.ExistsToolWindow(channel.getUrl()))
                {
                    twindow = cache.GetToolWindow(channel.getUrl());
                }

                // A cached window without a FeedsView counts as unusable. A new window is created
                // and added to the cache under the same URL.
                if (twindow == null || twindow.GetFeedsView() == null)
                {
                    twindow = CreateFeedsToolWindow(provider, channel);
                }
                
                // The window taken from the cache or the newly created one is shown here.
                if( twindow != null && twindow.Frame != null && twindow.Frame is IVsWindowFrame )
                    ((IVsWindowFrame)twindow.Frame).Show();
            }
        }

        /// <summary>
        /// Returns null when no provider is given. Otherwise the new window gets the channel title
        /// as its caption and is added to the cache before its view loads the channel. It is
        /// returned even if it has no view.
        /// </summary>
        private static FeedsToolWindow CreateFeedsToolWindow( IFeedsToolWindowProvider provider, Channel channel)
        {
            FeedsToolWindow window = null;
            if (provider != null)
            {
                window = provider.CreateFeedsToolWindow();
                window.Caption = channel.getTitle();
                FeedsToolWindowCache.DefaultInstance.AddToolWindow(channel.getUrl(), window);

                com.ibm.team.feeds.view.FeedsView view = window.GetFeedsView();
                if (view != null)
                    view.LoadChannel(channel);
            }
            return window;
        }

        /// <summary>
        /// Returns the factory's new channel collection without adding any channel to it, unlike
        /// CreateDefaultFeedsOnProjArea.
        /// </summary>
        public static com.ibm.team.feeds.model.Channels CreateDefaultFeedsOnNewConnection(ITeamRepository repository)
        {
            Channels chnls = FeedFactory.DefaultInstance().CreateChannels();

            return chnls;
        }

        public static com.ibm.team.feeds.model.Channels CreateDefaultFeedsOnLogon(ITeamRepository repository)
        {
            return FeedFactory.DefaultInstance().CreateChannels();
        }

        public static com.ibm.team.feeds.model.Channels CreateDefaultFeedsOnProjArea(ITeamRepository repository, ProjectAreaDTO dto)
        {
            Channels chnls = FeedFactory.DefaultInstance().CreateChannels();
            // Adds the single project-area feed to the new collection's internal contents.
            chnls.GetInternalContents().Add(CreateDefaultProjectAreaFeed(repository, dto));
            return chnls;
        }

        public static com.ibm.team.feeds.model.Channel CreateFeedForProjectArea(ITeamRepository repository, ProjectAreaDTO dto)
        {
            return CreateDefaultProjectAreaFeed(repository, dto);
        }

        public static com.ibm.team.feeds.model.Channel CreateFeedForTeamArea(ITeamRepository repository, TeamAreaWorkingCopy taDto)
        {
            // The project area comes from the working copy's parent, so taDto.Parent and its DTO
            // must be non-null.
            return CreateDefaultTeamAreaFeed(repository, taDto.Parent.DTO, taDto);
        }

        public static void RemoveFeedsOnDeleteConnection(ITeamRepository repository)
        {
        }

        /// <summary>
        /// Called by the view that lists the feeds when it starts: the feed manager starts first.
        /// </summary>
        public static void FireFeedsInitializedEvent()
        {
            // The result is discarded. The call only makes sure the default manager has been
            // obtained before OnFeedsInitialized notifies listeners.
            FeedManager.getDefault();
            FeedsEventMediator.DefaultInstance.OnFeedsInitialized(new EventArgs());
        }

        /// <summary>
        /// Builds the repository-level work item feed. Its URL is RepositoryURI, then SERVICE,
        /// URI_SEPARATOR, FEED_SERVICE_NAME and URI_PARAMETER_SEPARATOR, then name=value parameters
        /// joined by PARAMETER_SEPARATOR. This feed selects by ITEM_TYPE_NAME rather than
        /// PROVIDER_NAME.
        /// </summary>
        private static Channel CreateDefaultWorkitemFeed(ITeamRepository repository)
        {
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();

            StringBuilder queryString = new StringBuilder(FeedsConstants.SERVICE);
            queryString.Append(FeedsConstants.URI_SEPARATOR);
            queryString.Append(FeedsConstants.FEED_SERVICE_NAME);
            queryString.Append(FeedsConstants.URI_PARAMETER_SEPARATOR);            
            queryString.Append(FeedsConstants.ITEM_TYPE_NAME + "=" + FeedsConstants.PROVIDER_WORKITEM);
            queryString.Append(FeedsConstants.PARAMETER_SEPARATOR);
            // USER_PARAMETER is inserted unchanged as the value of USER_NAME; no user id is filled
            // in here.
            queryString.Append(FeedsConstants.USER_NAME + "=" + FeedsConstants.USER_PARAMETER);
            
            string url = repository.ConnectionInfo.RepositoryURI + queryString.ToString();
            channel.setUrl(url);

            channel.setTitle(FeedsResources.Title_Workitem_Feed);

            // determine the level (see also: FeedManager.setModel() )
            channel.Info.Level = Level.REPOSITORY;
            // RepositoryId holds the repository URI, not a separate identifier.
            channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
            channel.Info.RepositoryName = repository.ConnectionInfo.Name;

            ((ChannelImpl)channel).ChildIcon = FeedImagePool.GetImageUri(FeedsConstants.WORKITEM_ICON);
            SetFeedDefaultProperties(channel);
            
            return channel;
        }

        /// <summary>
        /// Same layout as the work item feed, but it selects the build provider through
        /// PROVIDER_NAME and uses the build icon.
        /// </summary>
        private static Channel CreateDefaultBuildFeed(ITeamRepository repository)
        {
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();

            StringBuilder queryString = new StringBuilder(FeedsConstants.SERVICE);
            queryString.Append(FeedsConstants.URI_SEPARATOR);
            queryString.Append(FeedsConstants.FEED_SERVICE_NAME);
            queryString.Append(FeedsConstants.URI_PARAMETER_SEPARATOR);
            queryString.Append(FeedsConstants.PROVIDER_NAME + "=" + FeedsConstants.PROVIDER_BUILD);
            queryString.Append(FeedsConstants.PARAMETER_SEPARATOR);
            queryString.Append(FeedsConstants.USER_NAME + "=" + FeedsConstants.USER_PARAMETER);

            string url = repository.ConnectionInfo.RepositoryURI + queryString.ToString();
            channel.setUrl(url);

            channel.setTitle(FeedsResources.Title_Build_Feed);

            // determine the level (see also: FeedManager.setModel() )
            channel.Info.Level = Level.REPOSITORY;
            channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
            channel.Info.RepositoryName = repository.ConnectionInfo.Name;

            ((ChannelImpl)channel).ChildIcon = FeedImagePool.GetImageUri(FeedsConstants.BUILD_ICON);
            SetFeedDefaultProperties(channel);

            return channel;
        }

        /// <summary>
        /// Differs from the build feed in three ways: the title is formatted with the connection's
        /// display name, the level is LOGIN rather than REPOSITORY, and no child icon is set.
        /// </summary>
        private static Channel CreateDefaultScmFeed(ITeamRepository repository)
        {
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();

            StringBuilder queryString = new StringBuilder(FeedsConstants.SERVICE);
            queryString.Append(FeedsConstants.URI_SEPARATOR);
            queryString.Append(FeedsConstants.FEED_SERVICE_NAME);
            queryString.Append(FeedsConstants.URI_PARAMETER_SEPARATOR);
            queryString.Append(FeedsConstants.PROVIDER_NAME + "=" + FeedsConstants.PROVIDER_SCM);
            queryString.Append(FeedsConstants.PARAMETER_SEPARATOR);
            queryString.Append(FeedsConstants.USER_NAME + "=" + FeedsConstants.USER_PARAMETER);

            string url = repository.ConnectionInfo.RepositoryURI + queryString.ToString();
            channel.setUrl(url);

            channel.setTitle(String.Format(FeedsResources.Title_Scm_Feed, repository.ConnectionInfo.DisplayName));

            // determine the level (see also: FeedManager.setModel() )
            channel.Info.Level = Level.LOGIN;
            channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
            channel.Info.RepositoryName = repository.ConnectionInfo.Name;

            SetFeedDefaultProperties(channel);

            return channel;
        }

        /// <summary>
        /// The project-area feed's URL carries the team provider, the area name and the area item
        /// id. Info also stores ProjectAreaId.
        /// </summary>
        private static Channel CreateDefaultProjectAreaFeed(ITeamRepository repository, ProjectAreaDTO dto)
        {
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();

            StringBuilder queryString = new StringBuilder(FeedsConstants.SERVICE);
            queryString.Append(FeedsConstants.URI_SEPARATOR);
            queryString.Append(FeedsConstants.FEED_SERVICE_NAME);
            queryString.Append(FeedsConstants.URI_PARAMETER_SEPARATOR);
            
            queryString.Append(FeedsConstants.PROVIDER_NAME + "=" + FeedsConstants.PROVIDER_TEAM);

            queryString.Append(FeedsConstants.PARAMETER_SEPARATOR);            
            // Only the name goes through EncodeURLPart. ItemId is appended unchanged.
            queryString.Append(FeedsConstants.PROJECT_AREA_NAME + "=" + FeedsUtils.EncodeURLPart(dto.Name));

            queryString.Append(FeedsConstants.PARAMETER_SEPARATOR);
            queryString.Append(FeedsConstants.PROJECT_AREA_ID + "=" + dto.ItemId);

            queryString.Append(FeedsConstants.PARAMETER_SEPARATOR);            
            queryString.Append(FeedsConstants.USER_NAME + "=" + FeedsConstants.USER_PARAMETER);

            string url = repository.ConnectionInfo.RepositoryURI + queryString.ToString();
            channel.setUrl(url);

            channel.setTitle(String.Format(FeedsResources.Title_ProjectArea_Feed, dto.Name));

            // determine the level (see also: FeedManager.setModel() )
            channel.Info.Level = Level.PROJECT_AREA;
            channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
            channel.Info.RepositoryName = repository.ConnectionInfo.Name;
            channel.Info.ProjectAreaId = dto.ItemId; 

            SetFeedDefaultProperties(channel);

            return channel;
        }

        /// <summary>
        /// The URL carries only the team area id. The project area id is stored in Info alone, and
        /// the team name appears only in the title.
        /// </summary>
        public static Channel CreateDefaultTeamAreaFeed(ITeamRepository repository, string projectAreaId, string teamAreaId, string teamAreaName)
        {
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();

            StringBuilder queryString = new StringBuilder(FeedsConstants.SERVICE);
            queryString.Append(FeedsConstants.URI_SEPARATOR);
            queryString.Append(FeedsConstants.FEED_SERVICE_NAME);
            queryString.Append(FeedsConstants.URI_PARAMETER_SEPARATOR);

            queryString.Append(FeedsConstants.PROVIDER_NAME + "=" + FeedsConstants.PROVIDER_TEAM);

            queryString.Append(FeedsConstants.PARAMETER_SEPARATOR);
            queryString.Append(FeedsConstants.TEAM_AREA_ID + "=" + teamAreaId);

            queryString.Append(FeedsConstants.PARAMETER_SEPARATOR);
            queryString.Append(FeedsConstants.USER_NAME + "=" + FeedsConstants.USER_PARAMETER);

            string url = repository.ConnectionInfo.RepositoryURI + queryString.ToString();
            channel.setUrl(url);

            channel.setTitle(String.Format(FeedsResources.Title_TeamArea_Feed, teamAreaName));

            // determine the level (see also: FeedManager.setModel() )
            channel.Info.Level = Level.TEAM_AREA;
            channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
            channel.Info.RepositoryName = repository.ConnectionInfo.Name;
            channel.Info.ProjectAreaId = projectAreaId;
            channel.Info.TeamAreaId = teamAreaId; 

            SetFeedDefaultProperties(channel);

            return channel;
        }


        /// <summary>
        /// Takes the project id from the project DTO, and the team id and name from the working
        /// copy, then calls the public overload.
        /// </summary>
        private static Channel CreateDefaultTeamAreaFeed(ITeamRepository repository, ProjectAreaDTO paDto, TeamAreaWorkingCopy dto)
        {
            return CreateDefaultTeamAreaFeed(repository, paDto.ItemId, dto.ItemId, dto.Name);
        }

        /// <summary>
        /// Applied last by every Create* method here. It turns on auto update and load on startup,
        /// caps items at 1000, and sets the update interval to 10. The age limit is off: IsLimitAge
        /// is false and the limit is 0.
        /// </summary>
        private static void SetFeedDefaultProperties(Channel channel)
        {
            channel.IsAutoUpdate = true;
            channel.IsLoadOnStartup = true;
            channel.IsLimitItem = true;
            channel.IsLimitAge = false;
            channel.setUpdateInterval(10);
            channel.setItemLimit(1000);
            channel.setAgeLimit(0L);
        }
    }
}
