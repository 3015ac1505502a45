/*
 * Filter that hides aggregation bins whose newest news item was last modified by the current user.
 * It compares the contributor id from ClientFeedUtils with the item's modifier custom attribute.
 * Include is simply the negation of Exclude.
 */
using System;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.utils;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
namespace com.ibm.team.feeds.filters
{
    public class ModifiedByMeFilter : com.ibm.team.foundation.ui.filters.IFilter
    {
        public bool Include(object item)
        {
            return !Exclude(item);
        }

        /// <summary>
        /// An element stays included if it is not a bin, the bin is empty, the current user is
        /// unknown, or the modifier is missing.
        /// </summary>
        public bool Exclude(object element)
        {
            if (element is NewsitemAggregationBin)
            {
                NewsItemWrapper bin = ((NewsitemAggregationBin)element).GetMostRecent();
                if (bin != null)
                {
                    NewsItem mostRecent = bin.Handle;
                    string userId = ClientFeedUtils.INSTANCE.GetCurrentContributorId(mostRecent);
                    if (userId == null)
                        return false;

                    string modifier = mostRecent.getCustomAttribute (FeedsConstants.FEED_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_MODIFIER);
                    if (userId.Equals(modifier))
                         return true;
                }
            }
            return false;
        }
    }
}
