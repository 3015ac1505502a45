using System.Collections.Generic;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.filters;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.ui.filters;

namespace com.ibm.team.feeds.impl
{
    /// <summary>
    /// Decides which of a channel's bins its view shows, by the filters of the feeds filter
    /// registry that are turned on for the channel (each starts as its IsEnabledByDefault says) and
    /// by the text searched for. A bin is shown when it is included by a scope filter that is on
    /// (if any scope filter is on), when no display filter that is off claims it unless one that
    /// is on does too, and when no hide or search filter that is on excludes it.
    /// </summary>
    public class FeedFilterManager
    {
        private readonly Channel channel;
        private readonly Dictionary<string, bool> enabled = new Dictionary<string, bool>();
        private readonly TextToSearchFilter searchFilter = new TextToSearchFilter();

        public FeedFilterManager(Channel channel)
        {
            this.channel = channel;
        }

        /// <summary>
        /// Only the bins whose newest item's title holds this text (any case) are shown; null or
        /// empty shows all.
        /// </summary>
        public string SearchText
        {
            get { return searchFilter.SearchText; }
            set { searchFilter.SearchText = value; }
        }

        public bool IsFilterEnabled(ItemViewerFilter filter)
        {
            bool on;
            lock (enabled)
            {
                return enabled.TryGetValue(filter.Id, out on) ? on : filter.IsEnabledByDefault;
            }
        }

        public void SetFilterEnabled(ItemViewerFilter filter, bool on)
        {
            lock (enabled)
            {
                enabled[filter.Id] = on;
            }
        }

        /// <summary>
        /// Sets the channel's FilteredItems (newest first) and each bin's IsVisible, then asks the
        /// views of the channel to refresh.
        /// </summary>
        public void ApplyFilter()
        {
            List<NewsitemAggregationBin> shown = new List<NewsitemAggregationBin>();
            foreach (NewsitemAggregationBin bin in channel.AggregatedNewsItems.GetAllElements())
            {
                bin.IsVisible = IsShown(bin);
                if (bin.IsVisible)
                {
                    shown.Add(bin);
                }
            }
            shown.Sort((a, b) => b.GetLatestItemDate().CompareTo(a.GetLatestItemDate()));
            channel.FilteredItems = shown;
            FeedsEventMediator.DefaultInstance.OnRefreshFeedsView(new FeedsEventArgs(channel));
        }

        private bool IsShown(NewsitemAggregationBin bin)
        {
            FeedsFilterRegistry registry = FeedsFilterRegistry.INSTANCE;
            bool anyScope = false, inScope = false;
            foreach (ItemViewerFilter filter in registry.ScopeFilters.ToArray())
            {
                if (IsFilterEnabled(filter))
                {
                    anyScope = true;
                    inScope |= filter.Include(bin);
                }
            }
            if (anyScope && !inScope)
            {
                return false;
            }
            bool shownByDisplay = false, hiddenByDisplay = false;
            foreach (ItemViewerFilter filter in registry.InclusionFilters.ToArray())
            {
                if (filter.Include(bin))
                {
                    if (IsFilterEnabled(filter))
                    {
                        shownByDisplay = true;
                    }
                    else
                    {
                        hiddenByDisplay = true;
                    }
                }
            }
            if (hiddenByDisplay && !shownByDisplay)
            {
                return false;
            }
            foreach (ItemViewerFilter filter in registry.ExclusionFilters.ToArray())
            {
                if (IsFilterEnabled(filter) && filter.Exclude(bin))
                {
                    return false;
                }
            }
            return string.IsNullOrEmpty(SearchText) || searchFilter.Include(bin);
        }
    }
}
