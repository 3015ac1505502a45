using System.Windows;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.feeds;

namespace com.ibm.team.feeds
{
    /// <summary>
    /// A feed in the team artifacts tree: its handle is the channel; it shows bold while the feed
    /// has unread news, italic while it loads, and the error icon while its last load failed.
    /// </summary>
    public class FeedTreeItem : TreeItem, IFeedTreeItem
    {
        private FontWeight fontWeight = FontWeights.Normal;
        private FontStyle fontStyle = FontStyles.Normal;
        private bool hasError;

        public FeedTreeItem(string title, TreeItem parent, Channel channel, bool hasError)
            : base(title, null, parent, channel)
        {
            HasError = hasError;
        }

        public FontWeight FontWeight
        {
            get { return fontWeight; }
            set
            {
                fontWeight = value;
                OnPropertyChanged("FontWeight");
            }
        }

        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set
            {
                fontStyle = value;
                OnPropertyChanged("FontStyle");
            }
        }

        public bool HasError
        {
            get { return hasError; }
            set
            {
                hasError = value;
                Icon = FeedImagePool.GetImageUri(value ? FeedsConstants.ERROR_ICON : FeedsConstants.FEED_TITLE_ICON);
                OnPropertyChanged("HasError");
            }
        }
    }
}
