using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.model;
using System;
using System.Linq;

namespace com.ibm.team.feeds.impl
{
    class OldItemsFilter : Filter
    {

        public override bool Exclude(NewsitemAggregationBin item)
        {
            return Exclude(item, 1);
        }

        public bool Exclude(NewsitemAggregationBin item, int day)
        {
            NewsItemWrapper mostRecent = item.GetMostRecent();
            if (mostRecent != null)
            {
                // Days is the whole-day part of the elapsed time, so with the default of 1 a bin
                // is hidden only once its newest entry is at least two full days old.
                return (DateTime.Now.Subtract(mostRecent.LastUpdateDate).Days) > day;
            }
            // Bins with no most recent entry are never hidden as old.
            return false;
        }

        public override bool Select(NewsitemAggregationBin item)
        {
            return !Exclude(item);
        }
    }

    class TextToSearchFilter : Filter
    {

        private string searchText;

        public string SearchText
        {
            get { return this.searchText; }
            set { this.searchText = value; }
        }

        public override bool Exclude(NewsitemAggregationBin item)
        {
            return !Select(item);
        }

        /// <summary>
        /// Only the newest entry's title is matched, ignoring case; a bin without one never
        /// matches.
        /// </summary>
        public override bool Select(NewsitemAggregationBin item)
        {
            NewsItemWrapper mostRecent = item.GetMostRecent();
            if (mostRecent != null)
            {
                return mostRecent.Handle.Title.ToLower().Contains(searchText.ToLower());
            }
            return false;
        }
    }

    class UnreadItemsFilter : Filter
    {

        public override bool Exclude(NewsitemAggregationBin item)
        {
            NewsItemWrapper mostRecent = item.GetMostRecent();
            // A bin is hidden when its newest entry is read, even if older entries in it are not.
            return mostRecent != null && mostRecent.Handle.isIsRead();
        }

        public override bool Select(NewsitemAggregationBin item)
        {
            return !Exclude(item);
        }
    }
}
