/*
 * Matches a bin when the title of its newest item contains SearchText, ignoring case because both
 * strings are lower-cased. Anything that is not a bin, or a bin with no newest item, is never
 * included, and Exclude is the exact opposite of Include.
 */
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.impl;

namespace com.ibm.team.feeds.filters
{
    public class TextToSearchFilter : IFilter
    {
        public string SearchText { get; set; }

        public bool Include(object item)
        {
            if (item is NewsitemAggregationBin)
            {
                NewsItemWrapper wrapper = ((NewsitemAggregationBin)item).GetMostRecent();
                if (wrapper != null)
                {
                    return wrapper.Handle.Title.ToLower().Contains(SearchText.ToLower());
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
