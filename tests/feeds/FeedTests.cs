/*
 * Exercises the feed client against an in-process RepositoryServer whose FeedService answers feed
 * requests with canned Atom or RSS documents, each chosen by the query parameters it was
 * registered under. FeedTestBase builds a fresh server, feed service, default FeedManager and
 * logged-in repository connection for every test, and Dispose tears down the connection and then
 * the server. A test builds feed XML with Atom and Entry, registers it with feeds.SetFeed, makes a
 * channel exist (by subscribing or through a factory or process event), then polls with WaitLoaded
 * before checking items, unread counts, filters and raised events. The channel model and event
 * mediators are shared singletons, so handlers are detached in finally blocks, and every class
 * sits in the xUnit collection "repository", whose tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml;
using com.ibm.team.feeds;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.resources;
using com.ibm.team.foundation.notificationframework;
using com.ibm.team.foundation.notificationframework.alerts;
using com.ibm.team.foundation.notificationframework.internalimpl;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using stubs.RepositoryServer;
using Xunit;

namespace Tests.feeds
{
    /// <summary>
    /// Starts the repository stand-in with its feed service, starts the feeds as the team
    /// artifacts view does, and logs in as the UI does.
    /// </summary>
    public abstract class FeedTestBase : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own server, user and
        /// recorded requests.
        /// </summary>
        protected readonly RepositoryServer server = new RepositoryServer();
        protected readonly FeedService feeds;
        protected readonly ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
        protected readonly ITeamRepository repo;
        protected readonly FeedManager manager;
        /// <summary>
        /// Captured once per instance so that every Entry in a test measures hoursAgo from the same
        /// instant; entries made with 2 and 1 hours therefore end up exactly one hour apart,
        /// whatever time passes while the XML is built.
        /// </summary>
        private readonly DateTime now = DateTime.UtcNow;

        protected FeedTestBase()
        {
            // The user has to exist on the server before the login below can succeed.
            server.AddUser("alice", "pw", "Alice");
            feeds = new FeedService(server);
            FeedHelper.FireFeedsInitializedEvent();
            manager = FeedManager.getDefault();
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = server.Url;
            info.UserName = "alice";
            info.Password = "pw";
            // After the login this connection is what ConnectionManager returns for server.Url,
            // which the connection test asserts.
            repo = client.CreateNewRepositoryConnection(info);
            repo.Login(null);
        }

        public void Dispose()
        {
            // Teardown runs in reverse order of setup: the client drops the connection first, then
            // the server stops.
            client.RemoveTeamRepository(repo);
            server.Dispose();
        }

        /// <summary>
        /// Declares the j and t prefixes with the feed extension namespaces so that the j:itemId
        /// and t: tags written by Entry resolve; the id is "urn:" plus the title. The title is
        /// inserted without escaping, so it must not contain XML special characters.
        /// </summary>
        protected static string Atom(string title, params string[] entries)
        {
            return "<feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:j=\"" + FeedsConstants.DEFAULT_EXTENSION_NAMESPACE_URI + "\" xmlns:t=\"" + FeedsConstants.FEED_EXTENSION_NAMESPACE_URI
                + "\"><title>" + title + "</title><id>urn:" + title + "</id><updated>" + Date(DateTime.UtcNow) + "</updated>" + string.Concat(entries) + "</feed>";
        }

        /// <summary>
        /// An entry updated that many hours ago, telling of the artifact (its id), with extension
        /// elements of the team namespace (prefix t) such as severity or modifier.
        /// </summary>
        protected string Entry(string id, string title, double hoursAgo, string artifact, string teamTags = "")
        {
            // Entries that share an artifact get the same item link and the same j:itemId, which
            // is what puts b1 and b2 in one bin in the news test.
            return "<entry><id>" + id + "</id><title>" + title + "</title><updated>" + Date(now.AddHours(-hoursAgo)) + "</updated><link href=\"" + server.Url + "resource/itemOid/" + artifact
                + "\"/><category term=\"com.ibm.team.feeds.workItemChange\"/><j:itemId>" + artifact + "</j:itemId>" + teamTags + "</entry>";
        }

        private static string Date(DateTime time)
        {
            // Writes ISO 8601 in UTC with a trailing Z, the date form Atom expects in updated.
            return XmlConvert.ToString(time, XmlDateTimeSerializationMode.Utc);
        }

        protected string FeedUrl(string query)
        {
            // The connection test compares a factory-built channel URL with this value, so it has
            // the same shape as the URLs the feed code itself builds.
            return server.Url + "service/" + FeedsConstants.FEED_SERVICE_NAME + "?" + query + "&user=" + FeedsConstants.USER_PARAMETER;
        }

        /// <summary>
        /// Subscribes to the feed as the team artifacts view does and waits for its first load.
        /// </summary>
        protected Channel Subscribe(string query)
        {
            // The channel starts without a title or repository; AddFeedToRepository ties it to
            // this connection, and the method only returns after WaitLoaded.
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();
            channel.setUrl(FeedUrl(query));
            manager.AddFeedToRepository(repo, channel);
            return WaitLoaded(channel);
        }

        protected static Channel WaitLoaded(Channel channel)
        {
            // Polls at most 300 times, 50 ms apart, about 15 seconds in all; the assertion then
            // fails the test rather than handing back a channel that is still loading.
            for (int i = 0; i < 300 && channel.isLoading(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.False(channel.isLoading());
            return channel;
        }

        protected List<Channel> ChannelsOfServer()
        {
            // The model is shared by every channel, so only those whose RepositoryId equals this
            // server's URL are returned.
            return FeedModel.DefaultInstance.GetChannels().GetInternalContents().FindAll(c => c.Info.RepositoryId == server.Url);
        }

        protected static string[] Titles(IEnumerable<NewsitemAggregationBin> bins)
        {
            // Each bin is represented by the title of its most recent item, and the bins keep the
            // order they are given in.
            return bins.Select(bin => bin.GetMostRecent().Handle.getTitle()).ToArray();
        }

        protected static NewsItem Item(Channel channel, string id)
        {
            // First throws when the channel has no item with that id, which fails the calling
            // test.
            return channel.getAllItems().First(item => item.getId() == id);
        }
    }

    [Collection("repository")]
    public class FeedLoadingTests : FeedTestBase
    {
        [Fact]
        public void TeamAreaFeedLoadsFromTheFeedServiceAndARefreshAddsOnlyNewNews()
        {
            // The feed is registered under provider=team and team_area=_ta1; AddTeamAreaFeed makes
            // the channel itself, and Single also asserts that it made exactly one.
            feeds.SetFeed(Atom("Team", Entry("e1", "First", 2, "_w1"), Entry("e2", "Second", 1, "_w2")), "provider=team", "team_area=_ta1");
            FeedFactory.DefaultInstance().AddTeamAreaFeed(repo, "_pa1", "_ta1", "Team One");
            Channel channel = WaitLoaded(ChannelsOfServer().Single());

            // The team-area feed must be fetched through the feedContent endpoint, carrying the
            // logged-in user in the user query field.
            StandInRequest request = server.Requests.Last(r => r.Path.StartsWith(FeedService.PATH));
            Assert.Equal(FeedService.PATH + "feedContent", request.Path);
            Assert.Equal("alice", request.Query["user"]);
            // The title comes from the resource format filled with the team name, not from the
            // Atom title "Team".
            Assert.Equal(string.Format(FeedsResources.Title_TeamArea_Feed, "Team One"), channel.getTitle());
            Assert.Equal(new[] { "e1", "e2" }, channel.getAllItems().Select(i => i.getId()));
            Assert.Equal(2, channel.getUnreadCount());
            Assert.Null(channel.getLastError());

            NewsEventArgs news = null;
            // The mediator is shared, so events are kept only when they belong to this channel.
            EventHandler<NewsEventArgs> record = (s, e) => { if (e.Channel == channel) news = e; };
            FeedsEventMediator.DefaultInstance.NewsStatusChanged += record;
            try
            {
                // The second document repeats e1 and e2 and adds e3; after the refresh AddedNews
                // holds only e3 and ChangedNews is empty, so unchanged entries are not reported
                // again, and the unread count goes from 2 to 3.
                feeds.SetFeed(Atom("Team", Entry("e1", "First", 2, "_w1"), Entry("e2", "Second", 1, "_w2"), Entry("e3", "Third", 0, "_w3")), "provider=team", "team_area=_ta1");
                FeedHelper.RefreshFeed(channel);
                WaitLoaded(channel);
            }
            finally
            {
                FeedsEventMediator.DefaultInstance.NewsStatusChanged -= record;
            }
            Assert.Equal(new[] { "e3" }, news.AddedNews.Select(i => i.getId()));
            Assert.Empty(news.ChangedNews);
            Assert.Equal(3, channel.getUnreadCount());
        }

        [Fact]
        public void RssFeedGivesAnUntitledChannelItsTitleAndAFailedLoadKeepsTheError()
        {
            // Subscribe builds the channel from a bare URL with no title, so after the load the
            // title comes from the RSS channel title.
            feeds.SetFeed("<rss version=\"2.0\"><channel><title>Query results</title><link>" + server.Url + "</link><description>d</description><item><title>Found</title><link>"
                + server.Url + "resource/itemOid/_q1</link><guid>q1</guid><pubDate>" + DateTime.UtcNow.ToString("r") + "</pubDate></item></channel></rss>", "provider=query", "query=_q");
            Channel channel = Subscribe("provider=query&query=_q");

            // A subscribed URL is fetched through contentFromUrl, whereas the team-area feed above
            // went through feedContent.
            Assert.Equal(FeedService.PATH + "contentFromUrl", server.Requests.Last(r => r.Path.StartsWith(FeedService.PATH)).Path);
            Assert.Equal("Query results", channel.getTitle());
            Assert.Equal("Found", channel.getAllItems().Single().getTitle());

            // With no document registered the server answers without a feed; the refresh then
            // records an error containing "no feed" and keeps the title and the one item from the
            // earlier load.
            feeds.SetFeed(null, "provider=query", "query=_q");
            FeedHelper.RefreshFeed(channel);
            WaitLoaded(channel);
            Assert.Contains("no feed", channel.getLastError());
            Assert.Equal("Query results", channel.getTitle());
            Assert.Single(channel.getAllItems());
        }
    }

    [Collection("repository")]
    public class FeedConnectionTests : FeedTestBase
    {
        [Fact]
        public void ConnectedProjectAreaGetsItsFeedAndDisconnectRemovesItsFeeds()
        {
            Assert.Same(repo, ConnectionManager.DefaultInstance.GetRepository(server.Url));
            feeds.SetFeed(Atom("Project", Entry("p1", "Planned", 1, "_w1")), "provider=team", "project_area_id=_pa1");
            // Announcing a connected project area through ProcessEventMediator is what makes the
            // feed code add a project-area channel, with no factory call from the test.
            ProjectAreaWorkingCopy projectArea = new ProjectAreaWorkingCopy(repo, new ProjectAreaDTO { ItemId = "_pa1", Name = "Project One" }, ProjectAreaState.LIVE);
            ProcessEventMediator.DefaultInstance.OnProjectAreasConnected(new List<ProjectAreaWorkingCopy> { projectArea });

            Channel channel = WaitLoaded(ChannelsOfServer().Single());
            Assert.Equal(Level.PROJECT_AREA, channel.Info.Level);
            // The channel URL carries the area name, URL-encoded as "Project%20One", as well as
            // the area id.
            Assert.Equal(FeedUrl("provider=team&project_area=Project%20One&project_area_id=_pa1"), channel.getUrl());
            Assert.Equal("Planned", channel.getAllItems().Single().getTitle());

            // The team-area channel belongs to the same project area, so the disconnect below has
            // to remove both channels.
            FeedFactory.DefaultInstance().AddTeamAreaFeed(new TeamAreaWorkingCopy(projectArea, "_ta1", "Team One"));
            Assert.Equal(2, ChannelsOfServer().Count);
            List<Channel> removed = new List<Channel>();
            EventHandler<ChannelEventArgs> record = (s, e) => removed.Add(e.Channel);
            FeedsEventMediator.DefaultInstance.ChannelRemoved += record;
            try
            {
                // Disconnecting the project area raises ChannelRemoved once for each of its two
                // channels and clears the items of the removed project-area channel.
                ProcessEventMediator.DefaultInstance.OnProjectAreaDisconnected(new List<ProjectAreaWorkingCopy> { projectArea });
            }
            finally
            {
                FeedsEventMediator.DefaultInstance.ChannelRemoved -= record;
            }
            Assert.Empty(ChannelsOfServer());
            Assert.Equal(2, removed.Count);
            Assert.Empty(channel.getAllItems());

            // Logging out takes the connection out of ConnectionManager.
            repo.Logout();
            Assert.Null(ConnectionManager.DefaultInstance.GetRepository(server.Url));
        }
    }

    [Collection("repository")]
    public class FeedSubscriptionTests : FeedTestBase
    {
        [Fact]
        public void FeedIsAddedThenPointedAtAnotherFeedThenDeleted()
        {
            feeds.SetFeed(Atom("Builds", Entry("x1", "Built", 1, "_r1")), "provider=build");
            feeds.SetFeed(Atom("Work", Entry("y1", "Changed", 1, "_w1")), "itemType=WorkItem");
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();
            channel.setUrl(FeedUrl("provider=build"));
            // Set by hand because the channel is not added through AddFeedToRepository.
            channel.Info.RepositoryId = server.Url;
            // AddFeed puts the channel in the model where getChannel finds it by URL; the content
            // is loaded by the RefreshFeed that follows.
            FeedHelper.AddFeed(channel);
            FeedHelper.RefreshFeed(channel);
            Assert.Same(channel, manager.getChannel(FeedUrl("provider=build")));
            Assert.Equal("Built", WaitLoaded(channel).getAllItems().Single().getTitle());

            // The old URL is recorded before setUrl replaces it, and after EditChannel the channel
            // reloads from the WorkItem feed.
            channel.setPreviousURL(channel.getUrl());
            channel.setUrl(FeedUrl("itemType=WorkItem"));
            FeedHelper.EditChannel(channel);
            Assert.Equal("Changed", WaitLoaded(channel).getAllItems().Single().getTitle());

            // Deleting removes the channel from the shared model and clears its items.
            FeedHelper.DeleteFeed(channel);
            Assert.DoesNotContain(channel, FeedModel.DefaultInstance.GetChannels().GetInternalContents());
            Assert.Empty(channel.getAllItems());
        }

        /// <summary>
        /// The new team event subscription (NewTeamSubscriptionHandler) adds a feed for the project
        /// area and one for the team area that the picker gives; a feed already there is not added twice.
        /// </summary>
        [Fact]
        public void TeamEventSubscriptionAddsAFeedPerChosenAreaOnce()
        {
            feeds.SetFeed(Atom("Project", Entry("p1", "Planned", 1, "_w1")), "provider=team", "project_area_id=_pa2");
            ProjectAreaWorkingCopy projectArea = new ProjectAreaWorkingCopy(repo, new ProjectAreaDTO { ItemId = "_pa2", Name = "Two" }, ProjectAreaState.LIVE);
            FeedFactory.DefaultInstance().AddProjectAreaFeed(projectArea);
            FeedFactory.DefaultInstance().AddTeamAreaFeed(new TeamAreaWorkingCopy(projectArea, "_ta2", "Team Two"));
            // The second AddProjectAreaFeed for the same area adds no channel, so exactly one
            // project-area and one team-area channel exist, in that order.
            FeedFactory.DefaultInstance().AddProjectAreaFeed(projectArea);

            Assert.Equal(new[] { Level.PROJECT_AREA, Level.TEAM_AREA }, ChannelsOfServer().Select(c => c.Info.Level).ToArray());
            Assert.Equal("Planned", WaitLoaded(ChannelsOfServer()[0]).getAllItems().Single().getTitle());
            // The team-area channel takes its project area id from the working copy it was built
            // from.
            Assert.Equal("_pa2", ChannelsOfServer()[1].Info.ProjectAreaId);
        }
    }

    [Collection("repository")]
    public class FeedNewsTests : FeedTestBase
    {
        [Fact]
        public void NewsOfOneArtifactShareABinAndTheUnreadCountCountsBins()
        {
            // b1 and b2 both describe artifact _r1 and b3 describes _r2, so the three items fall
            // into two bins ordered newest first: "Build 1 fixed" (1 hour) before "Build 2" (3
            // hours).
            feeds.SetFeed(Atom("Builds", Entry("b1", "Build 1 failed", 2, "_r1"), Entry("b2", "Build 1 fixed", 1, "_r1"), Entry("b3", "Build 2", 3, "_r2")), "provider=build");
            Channel channel = Subscribe("provider=build");

            List<NewsitemAggregationBin> bins = channel.AggregatedNewsItems.GetAllElements();
            Assert.Equal(new[] { "Build 1 fixed", "Build 2" }, Titles(bins));
            Assert.Equal(2, bins[0].GetSize());
            Assert.Equal(new[] { "b1" }, channel.getRelated(Item(channel, "b2")).Select(i => i.getId()));
            // Three unread items but two bins give an unread count of 2.
            Assert.Equal(2, channel.getUnreadCount());

            List<NewsEventArgs> events = new List<NewsEventArgs>();
            EventHandler<NewsEventArgs> record = (s, e) => { if (e.Channel == channel) events.Add(e); };
            FeedsEventMediator.DefaultInstance.NewsStatusChanged += record;
            try
            {
                // Reading b2, the newest item of the _r1 bin, drops the count from 2 to 1;
                // mark-all then gives 0, and marking b3 unread again gives 1.
                manager.MarkNewsRead(channel, new[] { Item(channel, "b2") }, true);
                Assert.Equal(1, channel.getUnreadCount());
                FeedHelper.MarkAllNewsRead(channel);
                Assert.Equal(0, channel.getUnreadCount());
                manager.MarkNewsRead(channel, new[] { Item(channel, "b3") }, false);
            }
            finally
            {
                FeedsEventMediator.DefaultInstance.NewsStatusChanged -= record;
            }
            Assert.Equal(1, channel.getUnreadCount());
            // events[1] comes from the mark-all and lists only b3 in ReadNews, yet b1 is read at
            // the end.
            Assert.True(events[1].IsMarkedAllRead);
            Assert.Equal(new[] { "b3" }, events[1].ReadNews.Select(i => i.getId()));
            Assert.Equal(new[] { "b3" }, events[2].UnreadNews.Select(i => i.getId()));
            Assert.True(Item(channel, "b1").isIsRead());
        }

        [Fact]
        public void FiltersHideReadOldAndMyOwnNewsAndTheSearchKeepsMatchingTitles()
        {
            // The logged-in user's contributor item id is written as the modifier of w3, which the
            // modified-by-me filter matches.
            string me = client.GetCurrentLoggedInContributor(repo).ItemId;
            feeds.SetFeed(Atom("Work", Entry("w1", "Fresh item", 1, "_w1"), Entry("w2", "Old item", 72, "_w2"),
                Entry("w3", "Mine", 2, "_w3", "<t:modifier>" + me + "</t:modifier>"), Entry("w4", "Seen", 3, "_w4")), "itemType=WorkItem");
            Channel channel = Subscribe("itemType=WorkItem");
            // Unfiltered, items are listed newest first: 1, 2, 3 and 72 hours old.
            Assert.Equal(new[] { "Fresh item", "Mine", "Seen", "Old item" }, Titles(channel.FilteredItems));

            // The search ignores case: "ITEM" keeps "Fresh item" and "Old item" and drops "Mine"
            // and "Seen".
            channel.FilterManager.SearchText = "ITEM";
            channel.FilterManager.ApplyFilter();
            Assert.Equal(new[] { "Fresh item", "Old item" }, Titles(channel.FilteredItems));

            channel.FilterManager.SearchText = null;
            manager.MarkNewsRead(channel, new[] { Item(channel, "w4") }, true);
            // With the search cleared, the unread filter hides Seen (w4, read above), the
            // old-items filter hides the 72-hour item and the modified-by-me filter hides Mine,
            // leaving only Fresh item.
            foreach (string id in new[] { "unreadItemsFilter", "oldItemsFilter", "modifiedByMeFilter" })
            {
                channel.FilterManager.SetFilterEnabled(FeedsFilterRegistry.INSTANCE.GetFilterById("com.ibm.team.feeds." + id, ItemViewerFilter.GROUP_HIDE), true);
            }
            channel.FilterManager.ApplyFilter();
            Assert.Equal(new[] { "Fresh item" }, Titles(channel.FilteredItems));
        }
    }

    [Collection("repository")]
    public class FeedAlertTests : FeedTestBase
    {
        /// <summary>
        /// Claims every URL that starts with Prefix and records it instead of opening it, always
        /// reporting success.
        /// </summary>
        private class UrlRecorder : IOpenUrlListener
        {
            public string Prefix;
            public readonly List<string> Opened = new List<string>();
            public bool CanOpen(string url) { return url.StartsWith(Prefix); }
            public bool Open(DependencyObject dependencyObject, string url) { Opened.Add(url); return true; }
        }

        [Fact]
        public void MajorNewsPopsUpAndOpeningTheAlertOpensItsItem()
        {
            // Pop-ups depend on the news trigger being enabled, so it is checked first.
            Assert.True(NotificationManager.Instance.GetTrigger("com.ibm.team.feed.core.NewsTrigger").Enabled);
            List<InfoPop> shown = new List<InfoPop>();
            // The notifier hands each pop-up it would show to the shown list.
            NotificationManager.Instance.AddNotifier(new AlertNotifier(shown.Add));
            UrlRecorder recorder = new UrlRecorder { Prefix = server.Url };
            OpenUrlListenerRegistry.DefaultInstance.Register(recorder);
            try
            {
                // Only a1 carries a severity; the pop-up holds a single event, so the untagged a2
                // raises none.
                feeds.SetFeed(Atom("Team", Entry("a1", "Server down", 0, "_w1", "<t:severity>Major</t:severity>"), Entry("a2", "Typo", 0, "_w2")), "provider=team", "team_area=_ta9");
                Subscribe("provider=team&team_area=_ta9");
            }
            finally
            {
                // Registers a notifier built without the recording callback once the feed has
                // loaded.
                NotificationManager.Instance.AddNotifier(new AlertNotifier());
            }

            NotificationInfo alert = shown[0].GetEvents().Single();
            Assert.Equal("Server down", alert.Title);
            // A Major severity becomes alert priority 4.
            Assert.Equal(4, alert.Priority);
            // Opening the alert sends the item link of a1 through the URL listener registry, where
            // the recorder claims it by the server prefix.
            AlertNotifier.Open(shown[0], alert);
            Assert.Equal(new[] { server.Url + "resource/itemOid/_w1" }, recorder.Opened);
        }
    }
}
