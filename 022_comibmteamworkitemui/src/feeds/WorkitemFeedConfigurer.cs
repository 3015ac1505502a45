/*
 * Adds work item feed channels to the shared FeedManager in two ways. A default channel for each
 * repository is added when the feeds mediator reports a new repository, and a channel for a query
 * is added on demand through AddQueryFeed. Both ways build a channel URL and look it up in the
 * FeedManager. Only when no channel has that URL do they create one with CreateChannel, register
 * it, fire a refresh event and load its news. A single lazily created instance holds the mediator
 * subscription.
 */
using System;
using System.Linq;
using System.Text;
using com.ibm.team.feeds;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.utils;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.feeds
{
    public class WorkitemFeedConfigurer
    {
        /// <summary>
        /// Used as both the provider value and the parameter name in query channel URLs.
        /// </summary>
        private const String QUERY_FEED_PROVIDER_ID = "query";
        private const String QUERY_PARAMETER_WORKITEM_QUERY_UUID = "query";
        /// <summary>
        /// Stays null until CreateInstance or DefaultInstance is first used, and no repository
        /// events are handled before then.
        /// </summary>
        private static WorkitemFeedConfigurer Instance;
        
        private WorkitemFeedConfigurer() {
            FeedsEventMediator mediator = FeedsEventMediator.DefaultInstance;
            mediator.NewRepositoryAdded += new EventHandler<RepositoryOperationEventArgs>(RepositoryAdded);
        }
        
        /// <summary>
        /// Creates the instance only when none exists, so repeated calls leave one mediator
        /// subscription.
        /// </summary>
        public static void CreateInstance() {
            if (Instance == null) {
                Instance = new WorkitemFeedConfigurer();
            }
        }

        public static WorkitemFeedConfigurer DefaultInstance {
            get {
                CreateInstance();
                return Instance;
            }
        }
        
        /**
         * Add a default work item feed
         */
        private void RepositoryAdded(object sender, RepositoryOperationEventArgs e) {
            ITeamRepository repository = e.repository;
            AddDefaultWorkitemFeed(repository);
        }

        private void AddDefaultWorkitemFeed(ITeamRepository repository) {
            FeedManager feedManager = FeedManager.getDefault();
            // Builds the service path and query string from FeedsConstants and appends them to the
            // repository URI with no separator in between.
            StringBuilder uri = new StringBuilder(FeedsConstants.SERVICE);
            uri.Append(FeedsConstants.URI_SEPARATOR);
            uri.Append(FeedsConstants.FEED_SERVICE_NAME);
            uri.Append(FeedsConstants.URI_PARAMETER_SEPARATOR);
            uri.Append(FeedsConstants.ITEM_TYPE_NAME + "="
                + FeedsConstants.PROVIDER_WORKITEM);
            uri.Append(FeedsConstants.PARAMETER_SEPARATOR);
            uri.Append(FeedsConstants.USER_NAME + "="
                + FeedsConstants.USER_PARAMETER);
            String url = repository.ConnectionInfo.RepositoryURI + uri.ToString();
            // The URL is the lookup key: if this repository already has a channel, nothing is
            // created or refreshed.
            Channel channel = feedManager.getChannel(url);
            if (channel == null) {
                channel = CreateChannel(repository, url, FeedsConstants.DEFAULT_WORKITEM_FEED_TITLE, FeedsConstants.DEFAULT_WORKITEM_FEED_TITLE);
                feedManager.addChannel(channel);
                // The channel is registered first, so the refresh event and loadNews act on a
                // channel the manager already holds.
                feedManager.fireRefreshFeedEvent(channel);
                feedManager.loadNews(channel);
            }
        }

        /// <summary>
        /// Subscribing twice to one query yields one channel, because an existing channel for the
        /// query's URL is returned unchanged. Only a new channel gets the formatted name and
        /// description and is refreshed and loaded.
        /// </summary>
        public Channel AddQueryFeed(workitem.query.rest.dto.QueryDTO query, ITeamRepository repository) {
            FeedManager feedManager = FeedManager.getDefault();
            String url = GetWorkitemQueryChannelUrl(repository.ConnectionInfo.RepositoryURI, query.ItemId);
            Channel channel = feedManager.getChannel(url);
            if (channel == null) {
                channel = CreateChannel(repository, url,
                    String.Format(WorkItemUIResources.QueryFeedName, query.Name),
                    String.Format(WorkItemUIResources.QueryFeedDescription, query.Name)
                );
                channel.Info.Level = Level.ANY;
                channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
                channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
                channel.Info.RepositoryName = repository.ConnectionInfo.Name;
                feedManager.addChannel(channel);
                feedManager.fireRefreshFeedEvent(channel);
                feedManager.loadNews(channel);
            }
            return channel;
        }

        /// <summary>
        /// No separator is added after repositoryUri, so the result reads repositoryUri +
        /// "service/" + feed service name + "?provider=query&amp;query=" + queryItemId +
        /// "&amp;user=" + the user variable. It is well formed only if repositoryUri ends with a
        /// slash.
        /// </summary>
        private String GetWorkitemQueryChannelUrl(String repositoryUri, String queryItemId) {
            StringBuilder uri = new StringBuilder();
            uri.Append(repositoryUri);
            uri.Append("service/");
            uri.Append(FeedsConstants.FEED_SERVICE_NAME);
            uri.Append("?");
            uri.Append("provider");
            uri.Append("=");
            uri.Append(QUERY_FEED_PROVIDER_ID);
            uri.Append("&");
            uri.Append(QUERY_PARAMETER_WORKITEM_QUERY_UUID);
            uri.Append("=");
            uri.Append(queryItemId);
            // The query feed uses USER_VARIABLE here, while the default feed uses USER_PARAMETER.
            uri.Append("&user=").Append(FeedsConstants.USER_VARIABLE);
            return uri.ToString();
        }

        /// <summary>
        /// Settings shared by both kinds of channel: system category, automatic update, loading on
        /// startup, and at most 1000 items kept with no age limit.
        /// </summary>
        private Channel CreateChannel(ITeamRepository repository, String url, String title, String description) {
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();
            channel.setUrl(url);
            channel.setTitle(title);
            channel.setDescription(description);
            channel.setForceDownload(true);
            channel.setCategory(FeedsConstants.SYSTEM_FEED_CATEGORY);
            channel.setUpdateInterval(10);
            channel.IsAutoUpdate = true;
            channel.IsLoadOnStartup = true;
            channel.IsLimitItem = true;
            channel.IsLimitAge = false;
            channel.setItemLimit(1000);
            channel.setAgeLimit(0);
            channel.Info.Level = Level.ANY;
            channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
            channel.Info.RepositoryName = repository.ConnectionInfo.Name;
            // WorkitemFilterProvider registers WorkitemViewerLabelProvider for the CUSTOM feed
            // type, so items from these channels get its colors.
            channel.FeedType = FeedTypes.CUSTOM;
            return channel;
        }
    }
}
