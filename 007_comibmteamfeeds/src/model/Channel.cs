/*
 * Interface for a subscribed feed, covering its descriptive fields, reload settings, credentials,
 * news items and filtering. LoadManager reads the URL and update interval, sets the loading flag,
 * title and last error, and passes the channel with its parsed items to the feed manager.
 */
using System.Collections.Generic;
using System.Drawing;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.utils;

namespace com.ibm.team.feeds.model
{
    /// <summary>
    /// This interface models the additions that Feeds adds to the standard
    /// syndication.
    /// </summary>
    public interface Channel
    {
        string getTitle();

        /// <summary>
        /// LoadManager overwrites the title when it is empty or a placeholder text, after both
        /// successful and failed loads.
        /// </summary>
        void setTitle(string value);

        string getHomepage();

        void setHomepage(string value);

        string getUrl();

        void setUrl(string value);

        string getDescription();

        void setDescription(string value);

        string getCategory();

        void setCategory(string value);

        /// <summary>
        /// In LoadManager the sign selects the unit: positive is minutes, negative is seconds, and
        /// zero turns off timed reloads.
        /// </summary>
        int getUpdateInterval();

        void setUpdateInterval(int value);

        string getLastError();

        /// <summary>
        /// LoadManager stores the full exception text here when a download fails.
        /// </summary>
        void setLastError(string value);

        string getLastModified();

        void setLastModified(string value);

        Color getColor();

        void setColor(Color value);

        bool isForceDownload();

        void setForceDownload(bool value);

        long getAgeLimit();

        void setAgeLimit(long value);

        int getItemLimit();

        void setItemLimit(int value);

        bool ExternalAuthenticationNeeded { get; set; }

        string Username { get; set; }

        string Password { get; set; }

        bool IsExternalFeed { get; set; }

        List<NewsitemAggregationBin> FilteredItems { get; set; }

        NewsItem[] getItems();
        AggregatedNewsitemProvider AggregatedNewsItems { get; }

        FeedFilterManager FilterManager { get; }

        bool contains(NewsItem item);

        NewsItem[] getRelated(NewsItem item);

        bool isLoading();

        /// <summary>
        /// LoadManager sets this to true before each download; the completion callback of a
        /// scheduled reload sets it back to false.
        /// </summary>
        void setIsLoading(bool loading);

        int getUnreadCount();

        void setUnreadCount(int count);
        string getPreviousURL();
        void setPreviousURL(string previousURL);

        void addNewsItem(NewsItem item);
        bool removeNewsItem(NewsItem item);
        void setInternalContents(List<NewsItem> contents);
        List<NewsItem> getInternalContents();
        NewsItem[] getAllItems();
        
        void clearNewsItems();
        void setExplicitRefresh(bool isExplicit);
        bool isExplicitRefresh();

        bool ReloadAll{ get; set; }

        bool IsAutoUpdate { get; set; }

        bool IsLoadOnStartup { get; set; }

        bool IsLimitItem { get; set; }

        bool IsLimitAge { get; set; }

        ChannelInfo Info { get; set; }

        FeedTypes FeedType { get; set; }
    }
}
