/*
 * Hides a bin when its newest item is marked read, so a bin is judged only by that one item.
 * Anything that is not a bin, and a bin with no newest item, is never excluded, and Include is the
 * negation of Exclude.
 */
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.aggregator;

namespace com.ibm.team.feeds.filters
{
    public class UnreadItemsFilter : com.ibm.team.foundation.ui.filters.IFilter
    {
        public bool Include(object item)
        {
            return !Exclude(item);
        }

        public bool Exclude(object item)
        {
            if (item is NewsitemAggregationBin)
            {
                NewsItemWrapper wrapper = ((NewsitemAggregationBin)item).GetMostRecent();
                if (wrapper != null)
                {
                    return wrapper.Handle.isIsRead();
                }
            }

            return false;
        }
    }
}
