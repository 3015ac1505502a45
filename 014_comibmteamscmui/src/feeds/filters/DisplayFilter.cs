using System;

using com.ibm.team.feeds.impl;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.feeds.aggregator;

namespace com.ibm.team.scm.ui.feeds.filters
{
    /// <summary>
    /// This filter class is used by the Feeds UI to filter displayed items.  It will only display
    /// items that belong to the specified categories.
    /// </summary>
    class DisplayFilter : IFilter
    {
        private readonly string[] categories;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="categories">A list of categories the filter is to display</param>
        public DisplayFilter(string[] categories)
        {
            // The array is not copied, so later changes by the caller affect filtering; it must
            // not be null once Include reaches a bin with a recent item.
            this.categories = categories;
        }

        /// <summary>
        /// Include is defined to only select items with matching categories.
        /// </summary>
        public bool Include(Object item)
        {
            // Only aggregation bins can pass; any other item, and a bin with no recent item, is
            // excluded.
            if (item is NewsitemAggregationBin)
            {
                NewsitemAggregationBin element = item as NewsitemAggregationBin;
                NewsItemWrapper wrappedNewsItem = element.GetMostRecent();
                if (wrappedNewsItem != null)
                {
                    foreach (string category in categories)
                    {
                        // Only the most recent item's category is checked, and the comparison is
                        // exact and case-sensitive.
                        if (wrappedNewsItem.Handle.getCategory().Equals(category))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Always return the opposite of Include
        /// </summary>
        public bool Exclude(Object item)
        {
            // Include and Exclude are complements, so no item is both shown and hidden.
            return !Include(item);
        }
    }
}
