/*
 * Carries one channel together with the news items added, changed and removed in it, as a plain
 * holder filled through setters. Each of the three item getters returns a new empty array when its
 * array was never set or was set to null, so readers can loop over the result without a null
 * check.
 */
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds
{
    public class NewsEvent
    {
        public NewsEvent(Channel channel)
        {
            this.fChannel = channel;
        }

        /// <summary>
        /// Set by the constructor and replaceable through setChannel; it is null if null is passed.
        /// </summary>
        private Channel fChannel;
        private NewsItem[] fAddedNews;
        private NewsItem[] fChangedNews;
        private NewsItem[] fRemovedNews;

        public Channel getChannel()
        {
            return this.fChannel;
        }

        public NewsItem[] getAddedNews()
        {
            if (this.fAddedNews != null)
            {
                return this.fAddedNews;
            }
            return new NewsItem[0];
        }

        public NewsItem[] getChangedNews()
        {
            if (this.fChangedNews != null)
            {
                return this.fChangedNews;
            }
            return new NewsItem[0];
        }

        public NewsItem[] getRemovedNews()
        {
            if (this.fRemovedNews != null)
            {
                return this.fRemovedNews;
            }
            return new NewsItem[0];
        }

        public void setChannel(Channel channel)
        {
            this.fChannel = channel;
        }

        /// <summary>
        /// Stores the caller's array reference as is, so later edits to that array show through
        /// getAddedNews.
        /// </summary>
        public void setAddedNews(NewsItem[] addedNews)
        {
            this.fAddedNews = addedNews;
        }

        public void setChangedNews(NewsItem[] changedNews)
        {
            this.fChangedNews = changedNews;
        }

        public void setRemovedNews(NewsItem[] removedNews)
        {
            this.fRemovedNews = removedNews;
        }
    }
}
