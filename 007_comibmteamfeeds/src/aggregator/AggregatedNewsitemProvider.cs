using System.Collections.Generic;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.aggregator
{
    /// <summary>
    /// Gathers a channel's news into bins, one per artifact the news tells of: the item id the
    /// entry carries, else its link, else its own id. Bins keep the order their first news came in.
    /// </summary>
    public class AggregatedNewsitemProvider
    {
        private readonly List<NewsitemAggregationBin> bins = new List<NewsitemAggregationBin>();
        private readonly Dictionary<string, NewsitemAggregationBin> binsByKey = new Dictionary<string, NewsitemAggregationBin>();

        public static string GetAggregationKey(NewsItem item)
        {
            return item.getCustomAttribute(FeedsConstants.DEFAULT_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_ITEM_ID)
                ?? item.getLink() ?? item.getId() ?? string.Empty;
        }

        public void Add(NewsItem item)
        {
            string key = GetAggregationKey(item);
            lock (bins)
            {
                NewsitemAggregationBin bin;
                if (!binsByKey.TryGetValue(key, out bin))
                {
                    bin = new NewsitemAggregationBin();
                    binsByKey.Add(key, bin);
                    bins.Add(bin);
                }
                bin.Add(new NewsItemWrapper(null, item.getTitle(), NewsItemType.NEWSITEM, null, item, true));
            }
        }

        /// <summary>
        /// Takes the item out of its bin; a bin left empty goes.
        /// </summary>
        public void Remove(NewsItem item)
        {
            string key = GetAggregationKey(item);
            lock (bins)
            {
                NewsitemAggregationBin bin;
                if (binsByKey.TryGetValue(key, out bin))
                {
                    bin.Remove(new NewsItemWrapper(null, item.getTitle(), NewsItemType.NEWSITEM, null, item, false));
                    if (bin.GetSize() == 0)
                    {
                        binsByKey.Remove(key);
                        bins.Remove(bin);
                    }
                }
            }
        }

        public NewsitemAggregationBin GetBin(NewsItem item)
        {
            lock (bins)
            {
                NewsitemAggregationBin bin;
                return binsByKey.TryGetValue(GetAggregationKey(item), out bin) ? bin : null;
            }
        }

        public List<NewsitemAggregationBin> GetAllElements()
        {
            lock (bins)
            {
                return new List<NewsitemAggregationBin>(bins);
            }
        }

        public void Clear()
        {
            lock (bins)
            {
                bins.Clear();
                binsByKey.Clear();
            }
        }
    }
}
