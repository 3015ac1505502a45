/*
 * Creating the single instance subscribes it to the feed mediator's FeedsInitialized event, and
 * the filters are built and added to the feed filter registry only when that event is raised. Each
 * filter pairs an id and a display name from the resources with the list of event categories it
 * covers. The filters therefore appear only if CreateInstance has subscribed before the mediator
 * raises the event.
 */
using System;
using com.ibm.team.feeds;
using com.ibm.team.feeds.events;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.feeds.filters
{
    /// <summary>
    /// Registers the display filters of source-control news (change sets and baselines delivered,
    /// components, streams) with the feed framework once feeds are initialised.
    /// </summary>
    public class ScmFilterProvider
    {
        /// <summary>
        /// Set once by CreateInstance; a second instance would subscribe again and add every filter
        /// twice.
        /// </summary>
        private static ScmFilterProvider INSTANCE;

        private ScmFilterProvider()
        {
            // The subscription is the constructor's only work, so an instance does nothing until
            // the mediator raises the event.
            FeedsEventMediator.DefaultInstance.FeedsInitialized += new EventHandler<EventArgs>(ContributeFilters);
        }

        /// <summary>
        /// Meant to be called once, from the package, so the filters are not registered twice.
        /// </summary>
        public static void CreateInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ScmFilterProvider();
            }
        }

        private void ContributeFilters(object sender, EventArgs args)
        {
            FeedsFilterRegistry reg = FeedsFilterRegistry.INSTANCE;
            // The changes filter covers 2 categories (change set and baseline delivery), the
            // component filter 4, and the stream filter 7, which include snapshots and locks as
            // well as stream changes.
            reg.AddFilter(CreateDisplayFilter("com.ibm.team.scm.ui.feeds.changesFilter", ScmUIResources.SOURCE_CONTROL_CHANGES,
                new string[] { ScmEventConstants.EVENT_CATEGORY_DELIVERY, ScmEventConstants.EVENT_CATEGORY_BASELINEDELIVERY }));
            reg.AddFilter(CreateDisplayFilter("com.ibm.team.scm.ui.feeds.componentFilter", ScmUIResources.SOURCE_CONTROL_COMPONENT,
                new string[] { ScmEventConstants.EVENT_CATEGORY_STREAM_NEW_COMPONENT, ScmEventConstants.EVENT_CATEGORY_STREAM_COMPONENTADDITION,
                    ScmEventConstants.EVENT_CATEGORY_STREAM_COMPONENTREMOVAL, ScmEventConstants.EVENT_CATEGORY_STREAM_COMPONENTREPLACED }));
            reg.AddFilter(CreateDisplayFilter("com.ibm.team.scm.ui.feeds.streamFilter", ScmUIResources.SOURCE_CONTROL_STREAM,
                new string[] { ScmEventConstants.EVENT_CATEGORY_NEWSTREAM, ScmEventConstants.EVENT_CATEGORY_DELETESTREAM, ScmEventConstants.EVENT_CATEGORY_STREAM_PROPERTYCHANGES,
                    ScmEventConstants.EVENT_CATEGORY_SNAPSHOT_ADD, ScmEventConstants.EVENT_CATEGORY_SNAPSHOT_REMOVE,
                    ScmEventConstants.EVENT_CATEGORY_LOCK_ACQUIRE, ScmEventConstants.EVENT_CATEGORY_LOCK_RELEASE }));
        }

        private static ItemViewerFilter CreateDisplayFilter(string id, string name, string[] categories)
        {
            // Every filter goes into the display group, and its DisplayFilter matches news by the
            // given category names.
            return new ItemViewerFilter(new DisplayFilter(categories), id, name, ItemViewerFilter.GROUP_DISPLAY, true, null);
        }
    }
}
