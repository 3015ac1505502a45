/*
 * Interface for one news entry: its content fields, read, deleted and visible flags, dates, id and
 * owning channel. LoadManager creates one NewsItemImpl for each syndication entry in a downloaded
 * feed.
 */
using System;

namespace com.ibm.team.feeds.model
{
    public interface NewsItem
    {
        /// <summary>
        /// Read-only property offered alongside the getTitle and setTitle pair.
        /// </summary>
        string Title { get; }
        string getTitle();

        void setTitle(string value);

        DateTimeOffset LastUpdatedDate { get; }

        string getLink();

        string getDescription();

        void setDescription(string value);

        DateTime getPublishDate();

        void setPublishDate(DateTime value);

        string getCategory();

        string getCustomAttribute(string attributeNamespace, string name);

        bool isIsRead();

        void setIsRead(bool value);

        bool isDeleted();

        void setDeleted(bool value);

        DateTime getReceiveDate();

        void setReceiveDate(DateTime value);

        string getId();

        void setId(string value);

        bool isIsVisible();

        void setIsVisible(bool value);

        bool equals(object obj);

        Channel getChannel();

        void setChannel(Channel channel);

        bool sameContent(Object obj);
    }
}
