/*
 * Collects the items that fall in one date bucket and supplies the bucket's display name. The
 * integer type chosen at construction maps codes 0 to 8 to resource strings, and any other code
 * gives the unknown-date name. Sort orders the collected items newest first.
 */
using System.Collections.Generic;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.resources;
using System.Windows;
using System;

namespace com.ibm.team.feeds.aggregator
{
    public class HistoryItem
    {
        private int fType;
        private List<object> fMatchingItems = new List<object>();

        public HistoryItem(int type)
        {
            fType = type;
        }

        /// <summary>
        /// ToArray returns a new array, so callers cannot change the internal list through it.
        /// </summary>
        public object[] GetItems()
        {
            return fMatchingItems.ToArray();
        }

        public int GetItemCount()
        {
            return fMatchingItems.Count;
        }

        public void AddItem(object item)
        {
            fMatchingItems.Add(item);
        }

        public string GetName()
        {
            switch (fType)
            {
                case 0:
                    return FeedsResources.HistoryItem_0;
                case 1:
                    return FeedsResources.HistoryItem_YESTERDAY;
                case 2:
                    return FeedsResources.HistoryItem_EARLIER_THIS_WEEK;
                case 3:
                    return FeedsResources.HistoryItem_LAST_WEEK;
                case 4:
                    return FeedsResources.HistoryItem_EARLIER_THIS_MONTH;
                case 5:
                    return FeedsResources.HistoryItem_LAST_MONTH;
                case 6:
                    return FeedsResources.HistoryItem_EARLIER_THIS_YEAR;
                case 7:
                    return FeedsResources.HistoryItem_LAST_YEAR;
                case 8:
                    return FeedsResources.HistoryItem_BEFORE_LAST_YEAR;
                default:
                    return FeedsResources.HistoryItem_UNKNOWN_DATE;
            }
        }

        public void Sort()
        {
            fMatchingItems.Sort(delegate(object n1, object n2)
            {
                if (n1 is IDateProvider && n2 is IDateProvider)
                {
                    // Comparing n2 to n1 gives descending order: items dated the 5th and the 1st
                    // sort as the 5th, then the 1st.
                    return ((IDateProvider)n2).GetDate().CompareTo(((IDateProvider)n1).GetDate());
                }
                // Pairs where either side lacks IDateProvider compare as equal, so this comparer
                // does not fix their relative order.
                return 0;
            }
    );
        }
    }

}
