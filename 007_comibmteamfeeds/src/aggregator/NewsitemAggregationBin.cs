/*
 * Groups news item wrappers into one bin and tracks which of them is newest, judged by each
 * wrapper's LastUpdateDate. Add appends an item once, moves the newest-item cache forward when the
 * item is strictly later, and takes the bin's category from the first item that supplies a
 * non-empty one. GetMostRecent returns the cache or rescans the list. Remove clears the cache when
 * it removes the cached item, so the next lookup rescans. The filters read the bin through
 * GetMostRecent, and GetDate exposes the newest date through IDateProvider.
 */
using com.ibm.team.feeds.impl;
using System.Collections.Generic;
using System;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.aggregator
{
    public class NewsitemAggregationBin : IDateProvider
    {
        private bool isVisible = true;

        private List<NewsItemWrapper> fItems;
        private DateTime fLatestItemDate;
        private NewsItemWrapper fLatestItem;
        private bool hasNewItem;
        private String fCategory;

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }

            set
            {
                isVisible = value;
            }
        }

        public bool HasNewItem
        {
            get
            {
                return hasNewItem;
            }
            set
            {
                hasNewItem = value;
            }
        }

        public String Category
        {
            get
            {
                return fCategory;
            }
            private set
            {
                fCategory = value;
            }
        }

        public NewsitemAggregationBin()
        {
            // Tick zero is earlier than any real date, so the first added item dated after it
            // becomes the newest.
            fLatestItemDate = new DateTime(0);
            fItems = new List<NewsItemWrapper>(5);
        }

        public void Add(NewsItemWrapper item)
        {
            DateTime itemDate = GetDate(item);
            // Compare item's date with latest item's date
            if (itemDate.CompareTo(fLatestItemDate) > 0)
            {
                fLatestItem = item;
                fLatestItemDate = itemDate;
            }
            // Contains uses the wrapper's equality, so adding the same wrapper twice keeps one
            // entry, while its date can still move the cache forward.
            if (fItems.Count == 0 || !fItems.Contains(item))
            {
                fItems.Add(item);
            }

            // Update the newsitem category
            if (string.IsNullOrEmpty(fCategory))
            {
                // Only the first non-empty category is kept; later items from other categories do
                // not change it.
                fCategory = item.Handle.getCategory();
            }
        }

        public bool containsUnread()
        {
            foreach (NewsItemWrapper item in fItems)
            {
                // An item whose IsUnread has no value is not counted as read, so it makes the bin
                // report unread.
                if (!IsRead(item))
                {
                    return true;
                }
            }
            return false;
        }

        public List<NewsItemWrapper> getAllItems()
        {
            // A copy that callers can change freely; GetItems returns the live list.
            return new List<NewsItemWrapper>(fItems);
        }

        public List<NewsItemWrapper> GetItems()
        {
            return fItems == null ? new List<NewsItemWrapper>() : fItems;
        }

        public System.DateTime GetLatestItemDate()
        {
            return fLatestItemDate;
        }

        public NewsItemWrapper GetMostRecent()
        {
            // Cached by Add or by an earlier scan, and cleared by Remove.
            if (fLatestItem != null)
            {
                return fLatestItem;
            }

            DateTime tempDate = new DateTime(0);
            NewsItemWrapper temp = null;
            DateTime date;
            foreach (NewsItemWrapper item in fItems)
            {
                date = GetDate(item);
                if (date.CompareTo(tempDate) > 0)
                {
                    tempDate = date;
                    temp = item;
                }
            }
            fLatestItem = temp;
            fLatestItemDate = tempDate;

            // When every item is dated at tick zero, the scan finds nothing; the last item is
            // returned, but the cache stays null.
            if (temp == null && fItems.Count > 0)
            {
                temp = fItems[fItems.Count - 1];
            }
            return temp;
        }

        public int GetSize()
        {
            return fItems.Count;
        }

        public int IndexOf(NewsItemWrapper item)
        {
            return fItems.IndexOf(item);
        }

        public void Remove(NewsItemWrapper item)
        {
            NewsItemWrapper remove = null;
            foreach (NewsItemWrapper i in fItems)
            {
                // Matches by the underlying NewsItem handle, not by wrapper identity, so a
                // different wrapper of the same item removes the stored one.
                if (i.Handle.equals(item.Handle))
                {
                    remove = i;
                    break;
                }
            }
            if (remove != null)
            {
                fItems.Remove(remove);
            }
            // Also true when nothing matched and the cache was already null; if the list is now
            // empty, the latest date keeps its old value.
            if (fLatestItem == remove)
            {
                fLatestItem = null;
                if (fItems.Count > 0)
                {
                    fLatestItemDate = GetDate(GetMostRecent());
                }
            }
        }

        private DateTime GetDate(NewsItemWrapper obj)
        {
            return obj.LastUpdateDate;
        }

        public System.DateTime GetDate()
        {
            return GetLatestItemDate();
        }

        private bool IsRead(NewsItemWrapper obj)
        {
            // Read only when IsUnread has a value and that value is false.
            if (obj != null && obj.IsUnread.HasValue && !obj.IsUnread.GetValueOrDefault())
            {
                return true;
            }
            return false;
        }
    }
}
