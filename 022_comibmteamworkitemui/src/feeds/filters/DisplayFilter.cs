/*
 * Keeps a feed aggregation bin only when the category of its most recent news item equals one of
 * the categories given to the constructor; Exclude is the exact opposite.
 */
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.impl;
using com.ibm.team.foundation.ui.filters;
using System;

namespace com.ibm.team.workitem.ui.feeds.filters
{
    /// <summary>
    /// This class filters out newsitems whose category does not match any of the given categories
    /// </summary>
    public class DisplayFilter : IFilter
    {
        private readonly String[] categories;
        public DisplayFilter(String[] categories)
        {
            this.categories = categories;
        }

        public bool Include(object item)
        {
            // Anything that is not an aggregation bin, or a bin with no most recent item, is
            // excluded.
            if (item is NewsitemAggregationBin) {
                NewsitemAggregationBin actionBin = (NewsitemAggregationBin)item;
                NewsItemWrapper mostRecent = actionBin.GetMostRecent();
                if (mostRecent != null)
                {
                    // Matching is exact, case-sensitive string equality, and an empty categories
                    // array keeps nothing.
                    foreach (String category in this.categories)
                    {
                        if (mostRecent.Handle.getCategory().Equals(category))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool Exclude(object item)
        {
            return !Include(item);
        }
    }
}
