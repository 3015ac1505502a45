/*
 * Filter that hides aggregation bins whose most recent item was last updated more than one whole
 * day ago.
 */
using System;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.aggregator;

namespace com.ibm.team.feeds.filters
{
    public class OldItemsFilter : com.ibm.team.foundation.ui.filters.IFilter
    {
        public bool Include(Object item)
        {
            return !Exclude(item);
        }

        public bool Exclude(Object item)
        {
            return Exclude(item, 1);
        }

        private bool Exclude(Object item, int day)
        {
            if (item is NewsitemAggregationBin)
            {
                NewsItemWrapper wrapper = ((NewsitemAggregationBin)item).GetMostRecent();

                if (wrapper != null)
                {
                    DateTime lastupdate = wrapper.LastUpdateDate;

                    // TimeSpan.Days counts whole days and drops the rest. With day = 1, an update
                    // 47 hours ago gives 1 and is kept, while 48 hours ago gives 2 and is
                    // excluded.
                    int residual = DateTime.Now.Subtract(lastupdate).Days;

                    return (residual > day);
                }
            }
            // Items that are not bins, and bins with no most recent item, are always included.
            return false;
        }
    }
}
