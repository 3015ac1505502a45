using System;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.utils;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds;

namespace com.ibm.team.workitem.ui.feeds.filters
{
    /// <summary>
    /// This class filters the newsitems depending upon whether the user wants to see subscribed, created or owned items.
    /// </summary>
    public class TeamFilter : IFilter
    {
        private readonly int fType;

        /// <summary>
        /// 3 keeps items the user subscribes to, 2 items the user created, and any other value
        /// items the user owns (relation "owner").
        /// </summary>
        public TeamFilter(int type)
        {
            fType = type;
        }

        public bool Include(object item)
        {
            if (item is NewsitemAggregationBin)
            {
                NewsItemWrapper mostRecent = ((NewsitemAggregationBin)item).GetMostRecent();
                if (mostRecent != null)
                {
                    NewsItem handle = mostRecent.Handle;
                    String relation = ClientFeedUtils.INSTANCE.getRelation(handle);
                    if (fType == 3)
                    {
                        return FeedsConstants.SUBJREL_SUBSCRIBER.Equals(relation);
                    }
                    else if (fType == 2)
                    {
                        return ClientFeedUtils.INSTANCE.IsCreator(handle);
                    }
                    else
                    {
                        return FeedsConstants.SUBJREL_OWNER.Equals(relation);
                    }
                }
            }
            // Non-bin items and bins without a most recent item are kept, the opposite of
            // DisplayFilter.
            return true;
        }

        public bool Exclude(object item)
        {
            return !Include(item);
        }
    }
}
