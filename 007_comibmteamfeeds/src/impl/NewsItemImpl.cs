using System;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Xml;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.impl
{
    /// <summary>
    /// A feed entry as the server sent it (Atom or RSS), with the state the client keeps for it:
    /// read, deleted, visible and when it was received. Two items are the same when they have the
    /// same id.
    /// </summary>
    public class NewsItemImpl : NewsItem
    {
        private readonly SyndicationItem item;
        private Channel channel;
        private bool read, deleted, visible = true;
        private DateTime receiveDate = DateTime.Now;

        public NewsItemImpl(SyndicationItem item)
        {
            this.item = item;
        }

        public string Title
        {
            get { return getTitle(); }
        }

        public string getTitle()
        {
            return item.Title != null ? item.Title.Text : null;
        }

        public void setTitle(string value)
        {
            item.Title = new TextSyndicationContent(value);
        }

        /// <summary>
        /// When the entry was last updated; an RSS item, which has no such date, gives its publish
        /// date.
        /// </summary>
        public DateTimeOffset LastUpdatedDate
        {
            get { return item.LastUpdatedTime != DateTimeOffset.MinValue ? item.LastUpdatedTime : item.PublishDate; }
        }

        public string getLink()
        {
            SyndicationLink link = item.Links.FirstOrDefault(l => string.IsNullOrEmpty(l.RelationshipType) || l.RelationshipType == "alternate")
                ?? item.Links.FirstOrDefault();
            return link != null && link.Uri != null ? link.Uri.ToString() : null;
        }

        /// <summary>
        /// The summary, else the text of the content.
        /// </summary>
        public string getDescription()
        {
            if (item.Summary != null)
            {
                return item.Summary.Text;
            }
            TextSyndicationContent content = item.Content as TextSyndicationContent;
            return content != null ? content.Text : null;
        }

        public void setDescription(string value)
        {
            item.Summary = new TextSyndicationContent(value);
        }

        public DateTime getPublishDate()
        {
            return item.PublishDate == DateTimeOffset.MinValue ? DateTime.MinValue : item.PublishDate.LocalDateTime;
        }

        public void setPublishDate(DateTime value)
        {
            item.PublishDate = new DateTimeOffset(value);
        }

        /// <summary>
        /// The first category of the entry, which names the kind of event (e.g. a work item change).
        /// </summary>
        public string getCategory()
        {
            SyndicationCategory category = item.Categories.FirstOrDefault();
            return category != null ? category.Name : null;
        }

        /// <summary>
        /// The text of the entry's first extension element of that namespace and name, or null.
        /// </summary>
        public string getCustomAttribute(string attributeNamespace, string name)
        {
            foreach (SyndicationElementExtension extension in item.ElementExtensions)
            {
                if (extension.OuterName == name && extension.OuterNamespace == attributeNamespace)
                {
                    using (XmlReader reader = extension.GetReader())
                    {
                        return reader.ReadElementContentAsString();
                    }
                }
            }
            return null;
        }

        public bool isIsRead() { return read; }
        public void setIsRead(bool value) { read = value; }
        public bool isDeleted() { return deleted; }
        public void setDeleted(bool value) { deleted = value; }
        public DateTime getReceiveDate() { return receiveDate; }
        public void setReceiveDate(DateTime value) { receiveDate = value; }
        public bool isIsVisible() { return visible; }
        public void setIsVisible(bool value) { visible = value; }
        public Channel getChannel() { return channel; }
        public void setChannel(Channel value) { channel = value; }

        /// <summary>
        /// The entry's id, else its link.
        /// </summary>
        public string getId()
        {
            return item.Id ?? getLink();
        }

        public void setId(string value)
        {
            item.Id = value;
        }

        public bool equals(object obj)
        {
            NewsItem other = obj as NewsItem;
            return other != null && Equals(getId(), other.getId());
        }

        /// <summary>
        /// The same entry, unchanged: the same id, title and last update.
        /// </summary>
        public bool sameContent(object obj)
        {
            NewsItem other = obj as NewsItem;
            return equals(other) && Equals(getTitle(), other.getTitle()) && LastUpdatedDate == other.LastUpdatedDate;
        }
    }
}
