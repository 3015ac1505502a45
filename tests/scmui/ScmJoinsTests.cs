/*
 * Drives the source-control package's feed hooks end to end. The constructor creates the
 * notification contributions, the deliver-news listener and the SCM filter provider, then fires
 * the feeds-initialized event, so a channel subscribed afterwards passes its news through them.
 * Each test publishes an Atom feed of News entries through the inherited feed helpers and
 * subscribes to it. It then checks either the alerts a collecting notifier received or the
 * channel's filtered items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.feeds;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.notificationframework;
using com.ibm.team.foundation.notificationframework.alerts;
using com.ibm.team.foundation.notificationframework.internalimpl;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.feeds;
using com.ibm.team.scm.ui.feeds.filters;
using com.ibm.team.scm.ui.notifications;
using com.ibm.team.scm.ui.resources;
using stubs.RepositoryServer;
using Tests.feeds;
using Xunit;

namespace Tests.scmui
{
    /// <summary>
    /// The source-control package's feed joins: the listener that turns the feeds' delivery news
    /// into deliver alerts, and the display filters of source-control news, as the package starts
    /// them, against the repository stand-in's feed service and SCM store.
    /// </summary>
    [Collection("repository")]
    public class ScmJoinsTests : FeedTestBase
    {
        /// <summary>
        /// SCM store on the shared server, used to register the workspace that the delivery news
        /// names.
        /// </summary>
        private readonly ScmService scm;

        public ScmJoinsTests()
        {
            // The host (WPF) knows the pack scheme of the alerts' images.
            if (!UriParser.IsKnownScheme("pack"))
            {
                // Guarded because each test's constructor reaches this line and registering a
                // scheme a second time throws; the -1 means the scheme has no default port.
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
            scm = new ScmService(server);
            NotificationContributions.Contribute();
            DeliverNewsListener.InitDeliverNewsListener();
            ScmFilterProvider.CreateInstance();
            // Fired only after the listener and the filter provider above exist, so both are in
            // place when feeds initialization is announced.
            FeedHelper.FireFeedsInitializedEvent();
        }

        /// <summary>
        /// Concatenates one Atom entry: the current UTC time as its update, the category as its
        /// term and the change set as j:itemId. A j:Workspace element is added only when workspace
        /// is not null. Values go in unescaped, so they must contain no XML markup.
        /// </summary>
        private static string News(string id, string title, string category, string changeSet, string workspace)
        {
            return "<entry><id>" + id + "</id><title>" + title + "</title><updated>" + System.Xml.XmlConvert.ToString(DateTime.UtcNow, System.Xml.XmlDateTimeSerializationMode.Utc)
                + "</updated><category term=\"" + category + "\"/><j:itemId>" + changeSet + "</j:itemId>" + (workspace == null ? "" : "<j:Workspace>" + workspace + "</j:Workspace>") + "</entry>";
        }

        [Fact]
        public void DeliveryNewsOfAStreamGiveOneAlertNamingItAndNewsOfAnUnknownStreamNone()
        {
            // The second argument is true here, unlike the workspaces of the other tests, and the
            // returned id is what the delivery news names as their workspace.
            string main = scm.AddWorkspace("Main", true);
            List<InfoPop> shown = new List<InfoPop>();
            // Collects each InfoPop the alert notifier would show, so the test can read its events
            // instead of a window appearing.
            NotificationManager.Instance.AddNotifier(new AlertNotifier(shown.Add));
            try
            {
                // Four entries: two deliveries on Main, one delivery naming a workspace the SCM
                // store does not have, and one work item change on Main.
                feeds.SetFeed(Atom("Main", News("d1", "Fix the parser", ScmEventConstants.EVENT_CATEGORY_DELIVERY, "_cs1", main),
                    News("d2", "Speed up the build", ScmEventConstants.EVENT_CATEGORY_DELIVERY, "_cs2", main),
                    News("d3", "Lost", ScmEventConstants.EVENT_CATEGORY_DELIVERY, "_cs3", "_nosuchstream"),
                    News("w1", "Work item changed", "com.ibm.team.feeds.workItemChange", "_w1", main)), "provider=scm", "stream=main");
                Subscribe("provider=scm&stream=main");
            }
            finally
            {
                // Runs even when setting the feed or subscribing throws, adding a plain
                // AlertNotifier after the collecting one.
                NotificationManager.Instance.AddNotifier(new AlertNotifier());
            }

            // Single requires exactly one delivery alert across all pops. d3's unknown workspace
            // and w1's other category must not add a second one.
            NotificationInfo alert = shown.SelectMany(pop => pop.GetEvents()).Single(e => e.Category == ScmEventConstants.EVENT_CATEGORY_DELIVERY);
            Assert.Equal(ScmUIResources.NewsListener_ChangesDeliveredTitle + ": Main", alert.Title);
            // The count formatted into the message is 2, for d1 and d2.
            Assert.Equal(string.Format(ScmUIResources.NewsListener_ChangesDelivered, 2), alert.Message);
            // The alert's Detail holds the news items themselves, in feed order.
            Assert.Equal(new[] { "d1", "d2" }, ((IList<NewsItem>)alert.Detail).Select(n => n.getId()));
        }

        [Fact]
        public void TheSourceControlChangesFilterHidesDeliveryNewsAndKeepsOtherNews()
        {
            // A team-area feed with one delivery, one new-stream and one work item entry, none of
            // them naming a workspace.
            feeds.SetFeed(Atom("Team", News("d1", "Delivered", ScmEventConstants.EVENT_CATEGORY_DELIVERY, "_cs1", null),
                News("n1", "New stream", ScmEventConstants.EVENT_CATEGORY_NEWSTREAM, "_s1", null),
                News("w1", "Work item changed", "com.ibm.team.feeds.workItemChange", "_w1", null)), "provider=team", "team_area=_scm");
            Channel channel = Subscribe("provider=team&team_area=_scm");
            // With the filters as the provider set them up, all three items pass.
            Assert.Equal(3, channel.FilteredItems.Count);

            // Looked up by id within the display group; the next line checks it is the one titled
            // as source-control changes.
            ItemViewerFilter changes = FeedsFilterRegistry.INSTANCE.GetFilterById("com.ibm.team.scm.ui.feeds.changesFilter", ItemViewerFilter.GROUP_DISPLAY);
            Assert.Equal(ScmUIResources.SOURCE_CONTROL_CHANGES, changes.Name);
            // ApplyFilter follows the change, and FilteredItems is only read after it.
            channel.FilterManager.SetFilterEnabled(changes, false);
            channel.FilterManager.ApplyFilter();

            // Sorted by title so the check does not depend on feed order; only the delivery entry
            // d1 is gone.
            Assert.Equal(new[] { "New stream", "Work item changed" }, Titles(channel.FilteredItems).OrderBy(t => t));
        }
    }
}
