/*
 * Sets up how work item feeds are shown by the feeds framework. On construction it registers the
 * inline-comment categories with the FeedManager and subscribes to the mediator's FeedsInitialized
 * event. When that event fires, Configure adds category icons and viewer filters, and then
 * WorkitemViewerLabelProvider is registered for the CUSTOM feed type. Display filters match feed
 * categories and start enabled. Team filters wrap a TeamFilter role type and start disabled.
 */
using System;
using com.ibm.team.feeds.events;
using com.ibm.team.workitem.ui.feeds.filters;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.feeds.utils;
using com.ibm.team.feeds.view.labelprovider;
using com.ibm.team.feeds;

namespace com.ibm.team.workitem.ui.feeds
{
    public class WorkitemFilterProvider
    {
        /**
         * used for the team filters
         */
        internal const int TEAM_FILTER_TEAM = 0;
        /// <summary>
        /// These are the role types passed to TeamFilter; Configure writes 1, 2 and 3 as literals
        /// for owner, creator and subscriber.
        /// </summary>
        internal const int TEAM_FILTER_OWNER = 1;
        internal const int TEAM_FILTER_CREATOR = 2;
        internal const int TEAM_FILTER_SUBSCRIBER = 3;
        
        /// <summary>
        /// Assigned only by CreateInstance; the instance does its work through its event
        /// subscription.
        /// </summary>
        private static WorkitemFilterProvider INSTANCE;
        
        private WorkitemFilterProvider() {
            FeedsEventMediator mediator = FeedsEventMediator.DefaultInstance;
            mediator.FeedsInitialized += new EventHandler<EventArgs>(ContributeFilters);
            
            // Items in these categories, here only the work item change category, may take inline
            // comments.
            foreach (string category in  WorkItemFeedConstants.INLINE_COMMENT_CATEGORIES) {
                FeedManager.getDefault().AddInlineCommentCategory(category);
            }
        }
        
        /// <summary>
        /// The guard stops repeated calls from adding more FeedsInitialized handlers or registering
        /// the categories again.
        /// </summary>
        public static void CreateInstance() {
            if (INSTANCE == null) {
                INSTANCE = new WorkitemFilterProvider();
            }
        }
        
        private void ContributeFilters(object sender, EventArgs args) {
            // Icons and filters are registered before the label provider.
            Configure();
            ContributeLabelProvider();
        }
        
        public void Configure() {

            FeedsFilterRegistry reg = FeedsFilterRegistry.INSTANCE;
            FeedsIconRegistry iconReg = FeedsIconRegistry.INSTANCE;
            //approval change feed event
            
            iconReg.AddImage(WorkItemFeedConstants.APPROVAL_FEED_CATEGORY, WorkItemImagePool.GetImageUri("appr_generic.gif", "EnabledIcons/"));
            // The icon URI is the same one given to the category icon just above, so the filter
            // entry and its feed items show the same image.
            reg.AddFilter(createDisplayFilter(
                "com.ibm.team.feed.ui.internal.itemview.approvalFilter",
                WorkItemUIResources.WorkItemTypesItemViewUIAdvisor_APPROVALS,
                new string[] { WorkItemFeedConstants.APPROVAL_FEED_CATEGORY }, true, WorkItemImagePool.GetImageUri("appr_generic.gif", "EnabledIcons/")));
            //work item change feed event
            iconReg.AddImage(WorkItemFeedConstants.WORKITEM_FEED_CATEGORY, WorkItemImagePool.GetImageUri("wi_general.gif", "EnabledIcons/"));
            reg.AddFilter(createDisplayFilter(
                "com.ibm.team.feed.ui.internal.itemview.workitemFilter",
                WorkItemUIResources.WorkItemTypesItemViewUIAdvisor_WORKITEMS,
                new string[] { WorkItemFeedConstants.WORKITEM_FEED_CATEGORY }, true, WorkItemImagePool.GetImageUri("wi_general.gif", "EnabledIcons/")));

            //Team owner feed event
            reg.AddFilter(CreateTeamFilter(
                "com.ibm.team.feed.ui.internal.itemview.OwnerFilter",
                WorkItemUIResources.WorkItemTypesItemViewUIAdvisor_OWNER, 1, 1, null));
            //Team creator feed event
            reg.AddFilter(CreateTeamFilter(
                "com.ibm.team.feed.ui.internal.itemview.CreatorFilter",
                WorkItemUIResources.WorkItemTypesItemViewUIAdvisor_CREATOR, 2, 2, null));
            //Team subscriber feed event
            reg.AddFilter(CreateTeamFilter(
                "com.ibm.team.feed.ui.internal.itemview.SubscriberFilter",
                WorkItemUIResources.WorkItemTypesItemViewUIAdvisor_SUBSCRIBER, 3, 3, null));
        }

        private void ContributeLabelProvider() {
            FeedManager.getDefault().AddLabelProvider(FeedTypes.CUSTOM, new WorkitemViewerLabelProvider(), true);
        }
        
        /// <summary>
        /// Builds a filter in the scope group that selects items by the given role type; it is
        /// disabled by default.
        /// </summary>
        private ItemViewerFilter CreateTeamFilter(String id, String name,
            int type, int sortOrder, Uri imageUri) {
                IFilter filter = new TeamFilter(type);
                return new ItemViewerFilter(filter, id, name, ItemViewerFilter.GROUP_SCOPE, false, sortOrder, imageUri);
        }

        /// <summary>
        /// Builds a filter in the display group over the given feed categories; unlike team
        /// filters, it is given no sort order.
        /// </summary>
        private ItemViewerFilter createDisplayFilter(String id, String name, string[] categories,
            bool isEnabledByDefault, Uri imageUri) {
            DisplayFilter filter = new DisplayFilter(categories);
            return new ItemViewerFilter(filter, id, name, ItemViewerFilter.GROUP_DISPLAY, isEnabledByDefault, imageUri);
        }
    }
}
