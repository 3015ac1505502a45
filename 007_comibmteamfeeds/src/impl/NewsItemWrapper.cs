/*
 * Presents one NewsItem as a node in a tree view and exposes its fields as bindable properties.
 * The item's read flag drives three display properties: ToggleIcon, IsUnread and FontWeight.
 * MarkedRead is the writable entry point that changes the flag and raises change notifications for
 * all three. A news-item node loads one child on expansion: a frame node that points at a
 * temporary HTML file made from the item's description. Date shows only the update time, while
 * LastUpdateDate, which the aggregation bins use, takes the later of the update and publish times.
 */
using com.ibm.team.feeds.model;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.feeds.view;
using System;
using com.ibm.team.feeds.resources;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.feeds.impl
{
    public class NewsItemWrapper : GenericTreeItem
    {
        private NewsItemType itemType;
        private String fileName;
        private Uri icon = null;
        private NewsItem handle;

        public NewsItemType ItemType
        {
            get { return itemType; }
        }

        public String FileName
        {
            get
            {
                return fileName;
            }
        }

        public NewsItem Handle
        {
            get { return handle; }
        }

        public NewsItemWrapper Wrapper
        {
            get
            {
                return this;
            }
        }

        public string Summary
        {
            get
            {
                // The description goes through FeedsUtils.ApplyStyleSheet on every read; nothing
                // is cached.
                return FeedsUtils.ApplyStyleSheet(handle.getDescription());
            }
        }

        public Uri BlankIcon
        {
            get { return FeedsUtils.GetBlankIcon(); }
        }

        public Uri ToggleIcon
        {
            get
            {
                if (handle.isIsRead())
                {
                    return FeedImagePool.GetImageUri(FeedsConstants.READ_NEWSITEM_ICON);
                }
                else
                {
                    return FeedImagePool.GetImageUri(FeedsConstants.UNREAD_NEWSITEM_ICON);
                }
            }
        }
        public bool? IsUnread
        {
            get
            {
                if (handle.isIsRead())
                {
                    return false;
                }
                else if (!handle.isIsRead())
                {
                    return true;
                }
                return null;
            }
            // Assignments are ignored; read state changes only through MarkedRead.
            set
            {
                
            }
        }

        public bool MarkedRead
        {
            get
            {
                return handle.isIsRead();
            }
            set
            {
                handle.setIsRead(value);
                // Those three properties derive from the read flag, so each must be announced
                // again for bound views to refresh.
                OnPropertyChanged("IsUnread");
                OnPropertyChanged("ToggleIcon");
                OnPropertyChanged("FontWeight");
            }
        }

        public string Url
        {
            get
            {
                return handle.getLink();
            }
        }

        public string Date
        {
            get
            {
                // Only the update time is shown, in local time; the publish date is read but not
                // used.
                DateTimeOffset date = handle.LastUpdatedDate;
                DateTime publishDate = handle.getPublishDate();
                DateTime d = date.LocalDateTime;
                return com.ibm.team.foundation.ui.labels.DateLabelProvider.GetDateLabel(d);
            }
        }

        public DateTime LastUpdateDate
        {
            get
            {
                DateTimeOffset date = handle.LastUpdatedDate;
                DateTime upd = handle.getPublishDate();
                DateTime d0 = date.LocalDateTime;
                // Takes the later of the two: an update at 12:00 local and a publish at 11:00
                // gives 12:00, and a later publish date wins instead.
                return d0.CompareTo(upd) > 0 ? d0 : upd;
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                if (handle.isIsRead())
                {
                    return FontWeights.Normal;
                }
                else
                {
                    return FontWeights.Bold;
                }
            }
        }

        public NewsItemWrapper(GenericTreeItem parent, String displayName, NewsItemType itemType, String fileName, NewsItem handle, bool addDummyChild)
            : base(displayName, parent, addDummyChild)
        {
            this.itemType = itemType;
            this.fileName = fileName;
            this.handle = handle;
            this.icon = icon;
        }

        protected override void LoadChildItems()
        {
            // Only news item nodes get children; frame nodes stay leaves.
            if (itemType != NewsItemType.NEWSITEM) return;

            Frame frame = new Frame();

            // Get the news item description and write to a temp file for the 
            // browser
            String fFileName = null;
            if (handle != null)
            {
                fFileName = FeedsUtils.CreateTempHtmlFile(handle.getDescription());
            }
            // The frame child has no handle and no dummy child; its FileName is the temp file
            // path, or null when this node has no handle.
            NewsItemWrapper frameWrapper = new NewsItemWrapper(this, FeedsResources.SUMMARY, NewsItemType.FRAME, fFileName, null, false);

            // Clearing first removes the dummy child and any child from an earlier load, so
            // repeated loads leave exactly one frame.
            Children.Clear();
            Children.Add(frameWrapper);
        }

        protected override void UnloadChildItems()
        {
        }

        /// <summary>
        /// Gives other code a way to raise OnPropertyChanged for any property name.
        /// </summary>
        public void FireOnPropertyChangedEvent(String propertyName)
        {
            OnPropertyChanged(propertyName);
        }

    }
}
