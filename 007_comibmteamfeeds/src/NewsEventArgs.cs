/*
 * Describes one change to a channel's news, with separate arrays for added, changed, removed, read
 * and unread items, plus a flag for marking all items read. A Dispatcher can be attached so
 * handlers can run work on that dispatcher's thread.
 */
using System;

using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds
{
    public class NewsEventArgs : EventArgs
    {
        private Channel fChannel = null;
        /// <summary>
        /// Each array stays null unless it is set, so handlers must treat null as no items of that
        /// kind.
        /// </summary>
        private NewsItem[] fAddedNews = null;
        private NewsItem[] fChangedNews = null;
        private NewsItem[] fRemovedNews = null;
        private NewsItem[] fReadNews = null;
        private NewsItem[] fUnreadNews = null;
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool isMarkedAllRead;

        public System.Windows.Threading.Dispatcher Dispatcher { get; set; }

        public NewsEventArgs(Channel channel)
        : base()
        {
            fChannel = channel;
        }

        public Channel Channel
        {
            get { return fChannel; }
            set { fChannel = value; }
        }

        public NewsItem[] AddedNews
        {
            get { return fAddedNews; }
            set { fAddedNews = value; }
        }

        public NewsItem[] RemovedNews
        {
            get { return fRemovedNews; }
            set { fRemovedNews = value; }
        }

        public NewsItem[] ChangedNews
        {
            get { return fChangedNews; }
            set { fChangedNews = value; }
        }

        public NewsItem[] ReadNews
        {
            get { return fReadNews; }
            set { fReadNews = value; }
        }

        public NewsItem[] UnreadNews
        {
            get { return fUnreadNews; }
            set { fUnreadNews = value; }
        }

        public bool IsMarkedAllRead
        {
            get { return isMarkedAllRead; }
            set { isMarkedAllRead = value; }
        }

    }
}
