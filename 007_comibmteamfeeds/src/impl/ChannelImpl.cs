/*
 * Keeps every news item in one list and also groups each item into an aggregation bin keyed by the
 * artifact it describes. Adding, removing, replacing and clearing items change the list and the
 * bins together under one lock, so the two stay in step. The unread count counts bins, not items,
 * and the mediator is told of it only when its value changes. The settings are plain get/set pairs
 * with no checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.utils;

namespace com.ibm.team.feeds.impl
{
    /// <summary>
    /// A subscribed feed: its settings, its loading state, the news items it holds (the deleted
    /// ones included) with their aggregation bins, and the bins its filters let through. A change
    /// of the unread count is told to the feeds mediator.
    /// </summary>
    public class ChannelImpl : Channel
    {
        /// <summary>
        /// Guards internalContents and the aggregation provider together, so a reader never sees an
        /// item in one but not in the other.
        /// </summary>
        private readonly object itemsLock = new object();
        /// <summary>
        /// Not readonly because setInternalContents swaps in a whole new list.
        /// </summary>
        private List<NewsItem> internalContents = new List<NewsItem>();
        private readonly AggregatedNewsitemProvider aggregatedNewsItems = new AggregatedNewsitemProvider();
        private readonly FeedFilterManager filterManager;
        private string title, homepage, url, description, category, lastError, lastModified, previousURL;
        private int updateInterval, itemLimit, unreadCount;
        private long ageLimit;
        private Color color = Color.Empty;
        private bool forceDownload, loading, explicitRefresh;

        public ChannelImpl()
        {
            // Built here rather than at its field because the filter manager is given this
            // channel.
            filterManager = new FeedFilterManager(this);
            FilteredItems = new List<NewsitemAggregationBin>();
            Info = new ChannelInfo();
            FeedType = FeedTypes.UNKNOWN;
        }

        public string getTitle() { return title; }
        public void setTitle(string value) { title = value; }
        public string getHomepage() { return homepage; }
        public void setHomepage(string value) { homepage = value; }
        public string getUrl() { return url; }
        public void setUrl(string value) { url = value; }
        public string getDescription() { return description; }
        public void setDescription(string value) { description = value; }
        public string getCategory() { return category; }
        public void setCategory(string value) { category = value; }
        public int getUpdateInterval() { return updateInterval; }
        public void setUpdateInterval(int value) { updateInterval = value; }
        public string getLastError() { return lastError; }
        public void setLastError(string value) { lastError = value; }
        public string getLastModified() { return lastModified; }
        public void setLastModified(string value) { lastModified = value; }
        public Color getColor() { return color; }
        public void setColor(Color value) { color = value; }
        public bool isForceDownload() { return forceDownload; }
        public void setForceDownload(bool value) { forceDownload = value; }
        public long getAgeLimit() { return ageLimit; }
        public void setAgeLimit(long value) { ageLimit = value; }
        public int getItemLimit() { return itemLimit; }
        public void setItemLimit(int value) { itemLimit = value; }
        public bool isLoading() { return loading; }
        public void setIsLoading(bool value) { loading = value; }
        public string getPreviousURL() { return previousURL; }
        public void setPreviousURL(string value) { previousURL = value; }
        public void setExplicitRefresh(bool value) { explicitRefresh = value; }
        public bool isExplicitRefresh() { return explicitRefresh; }

        public bool ExternalAuthenticationNeeded { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsExternalFeed { get; set; }
        public List<NewsitemAggregationBin> FilteredItems { get; set; }
        public bool ReloadAll { get; set; }
        public bool IsAutoUpdate { get; set; }
        public bool IsLoadOnStartup { get; set; }
        public bool IsLimitItem { get; set; }
        public bool IsLimitAge { get; set; }
        public ChannelInfo Info { get; set; }
        public FeedTypes FeedType { get; set; }

        /// <summary>
        /// The icon shown for the channel's items in the team artifacts tree.
        /// </summary>
        public Uri ChildIcon { get; set; }

        public AggregatedNewsitemProvider AggregatedNewsItems
        {
            get { return aggregatedNewsItems; }
        }

        public FeedFilterManager FilterManager
        {
            get { return filterManager; }
        }

        /// <summary>
        /// The items that are neither deleted nor hidden.
        /// </summary>
        public NewsItem[] getItems()
        {
            lock (itemsLock)
            {
                // FindAll builds a new list under the lock, so the caller gets an array it can
                // walk while the channel changes.
                return internalContents.FindAll(item => !item.isDeleted() && item.isIsVisible()).ToArray();
            }
        }

        public NewsItem[] getAllItems()
        {
            lock (itemsLock)
            {
                return internalContents.ToArray();
            }
        }

        public List<NewsItem> getInternalContents()
        {
            // Gives the list itself, not a copy, and takes no lock; an item added to it directly
            // gets no aggregation bin and no channel back reference, which addNewsItem sets.
            return internalContents;
        }

        public void setInternalContents(List<NewsItem> contents)
        {
            lock (itemsLock)
            {
                // Null is turned into an empty list, and every bin is rebuilt from the new items
                // in list order.
                internalContents = contents ?? new List<NewsItem>();
                aggregatedNewsItems.Clear();
                foreach (NewsItem item in internalContents)
                {
                    // Each item is pointed back at this channel, since the list may come from
                    // elsewhere.
                    item.setChannel(this);
                    aggregatedNewsItems.Add(item);
                }
            }
        }

        public bool contains(NewsItem item)
        {
            lock (itemsLock)
            {
                // Compared with equals, not by reference, so an equal copy of a held item counts
                // as contained.
                return internalContents.Exists(i => i.equals(item));
            }
        }

        /// <summary>
        /// The other items that tell of the same artifact, which share its aggregation bin.
        /// </summary>
        public NewsItem[] getRelated(NewsItem item)
        {
            // The bin is found by the item's aggregation key, so the item itself need not be held.
            // For example, a bin holding A, B and C gives A and C for getRelated(B).
            NewsitemAggregationBin bin = aggregatedNewsItems.GetBin(item);
            List<NewsItem> related = new List<NewsItem>();
            if (bin != null)
            {
                foreach (NewsItemWrapper wrapper in bin.GetItems())
                {
                    // Every entry equal to the item is left out, not only the item itself.
                    if (!wrapper.Handle.equals(item))
                    {
                        related.Add(wrapper.Handle);
                    }
                }
            }
            return related.ToArray();
        }

        public void addNewsItem(NewsItem item)
        {
            lock (itemsLock)
            {
                // The back reference is set before the item is added, so it is in place as soon as
                // the item is in the list.
                item.setChannel(this);
                internalContents.Add(item);
                aggregatedNewsItems.Add(item);
            }
        }

        public bool removeNewsItem(NewsItem item)
        {
            lock (itemsLock)
            {
                // Finds the first equal item; if none is found, nothing changes.
                int index = internalContents.FindIndex(i => i.equals(item));
                if (index < 0)
                {
                    return false;
                }
                // The stored item, not the argument, is taken out of its bin, and this happens
                // before RemoveAt while the index still points at it.
                aggregatedNewsItems.Remove(internalContents[index]);
                internalContents.RemoveAt(index);
                return true;
            }
        }

        public void clearNewsItems()
        {
            lock (itemsLock)
            {
                internalContents.Clear();
                aggregatedNewsItems.Clear();
                // A new list is assigned instead of clearing the old one, so anyone still holding
                // the old filtered list keeps its contents.
                FilteredItems = new List<NewsitemAggregationBin>();
            }
            // Called after the lock is released; it raises the event only if the count was not
            // already zero.
            setUnreadCount(0);
        }

        public int getUnreadCount()
        {
            return unreadCount;
        }

        public void setUnreadCount(int count)
        {
            // Setting the same value, for example 3 to 3, raises no event.
            if (count != unreadCount)
            {
                unreadCount = count;
                FeedsEventMediator.DefaultInstance.OnNewsUnreadCountChanged(new NewsEventArgs(this));
            }
        }

        public void increaseUnreadCount(int delta)
        {
            // The count is clamped at zero: an unread count of 2 with a delta of -5 gives 0.
            setUnreadCount(Math.Max(0, unreadCount + delta));
        }

        /// <summary>
        /// Counts the bins whose most recent item is unread, as the unread count counts them.
        /// </summary>
        public void UpdateUnreadCount()
        {
            // Only each bin's most recent entry decides: a bin whose older item is unread but
            // whose latest is read counts 0. A bin with an unread latest counts 1 however many of
            // its items are unread.
            int count = 0;
            foreach (NewsitemAggregationBin bin in aggregatedNewsItems.GetAllElements())
            {
                NewsItemWrapper latest = bin.GetMostRecent();
                if (latest != null && !latest.Handle.isIsRead())
                {
                    count++;
                }
            }
            setUnreadCount(count);
        }

        /// <summary>
        /// Drops the news the channel holds once it is no longer loaded.
        /// </summary>
        public void Dispose()
        {
            // Loading is cleared first; clearing the items then sets the unread count to zero,
            // which may raise the unread event.
            setIsLoading(false);
            clearNewsItems();
        }
    }
}
