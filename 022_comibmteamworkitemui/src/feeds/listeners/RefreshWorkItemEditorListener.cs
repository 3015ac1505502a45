/*
 * Flags open work item editors whose work item has changed on the server, driven by feed news. A
 * single instance subscribes to the feeds mediator's NewsStatusChanged event. For news from a work
 * item channel, it keeps the items updated since the last download and reduces them to the latest
 * one per work item. For each open editor that shows an older state, it posts a modified hint to
 * the event's dispatcher at background priority.
 */
using com.ibm.team.feeds;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.utils;
using com.ibm.team.workitem.ui.editors.openworkitem;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace com.ibm.team.workitem.ui.feeds.listeners
{
    /// <summary>
    /// A listener for the notifications based on feeds.
    /// </summary>
    internal class RefreshWorkItemEditorListener
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static RefreshWorkItemEditorListener instance;

        /// <summary>
        /// Registers for news status changes.
        /// </summary>
        private RefreshWorkItemEditorListener()
        {
            // Nothing in this class unsubscribes, so the handler stays attached once InitListener
            // has run.
            FeedsEventMediator.DefaultInstance.NewsStatusChanged += new EventHandler<NewsEventArgs>(OnNewsStatusChanged);
        }

        public static void InitListener()
        {
            // Repeated calls do nothing, which keeps the event from being subscribed twice.
            if (instance == null)
            {
                instance = new RefreshWorkItemEditorListener();
            }
        }

        /// <summary>
        /// Handler for news changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnNewsStatusChanged(object sender, NewsEventArgs args)
        {
            if (IsNewsItemFromWorkitemProvider(args.Channel))
            {
                ICollection<NewsItem> toBeDisplayed = WorkItemNews(args.AddedNews);

                if (toBeDisplayed != null)
                {
                    foreach (NewsItem item in toBeDisplayed)
                    {
                        OpenWorkItemEditViewController editor = GetWorkItemEditor(item);
                        if (editor != null)
                        {
                            RefreshData d = new RefreshData();
                            d.editor = editor;
                            d.toolTip = null;
                            // The hint is shown later on the dispatcher's thread rather than in
                            // this handler; the struct is boxed into the object argument the
                            // delegate takes.
                            args.Dispatcher.BeginInvoke(DispatcherPriority.Background, (ParameterizedThreadStart)UpdateWorkItemEditor, d);
                        }
                    }
                }
            }
        }

        private void UpdateWorkItemEditor(object eData)
        {
            // The type check guards the cast from the untyped delegate argument; toolTip is null
            // because the only place that creates RefreshData sets it to null.
            if (eData is RefreshData)
            {
                RefreshData d = (RefreshData)eData;
                if (d.editor != null)
                {
                    d.editor.ShowWorkItemModifiedHint(d.toolTip);
                }
            }
        }

        /// <summary>
        /// Resolved the editor for a work item notification.
        /// </summary>
        /// <param name="newsItem">the news item</param>
        private OpenWorkItemEditViewController GetWorkItemEditor(NewsItem newsItem)
        {
            string stateId = GetNewsItemStateId(newsItem);
            string itemId = GetWorkItemItemId(newsItem);
            com.ibm.team.foundation.ui.editors.RtcEditViewController editViewController = com.ibm.team.foundation.ui.editors.RtcEditorManager.DefaultInstance.GetController(itemId);
            // No editor is returned when no work item editor is open for the item id, when the
            // news carries no state id, or when the editor already shows that state.
            if (!(editViewController is OpenWorkItemEditViewController) || string.IsNullOrEmpty(stateId) ||  stateId.Equals(editViewController.GetStateID()))
            {
                return null;
            }

            return editViewController as OpenWorkItemEditViewController;
        }

        /// <summary>
        /// Yield the itemId from the notification.
        /// </summary>
        /// <param name="item">the news item</param>
        private string GetWorkItemItemId(NewsItem item)
        {
            return item.getCustomAttribute("http://www.ibm.com/jazz/0.1.0/syndication", "itemId");
        }

        /// <summary>
        /// Checks if the channel given is a work item feed
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        private bool IsNewsItemFromWorkitemProvider(Channel channel)
        {
            String url = channel.getUrl();
            String searchString = FeedsConstants.ITEM_TYPE_NAME + "=" + FeedsConstants.PROVIDER_WORKITEM;
            // A work item channel is recognized by its URL containing the item type name set to
            // the work item provider.
            if (url.Contains(searchString))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This returns the collection of all work item news items.
        /// </summary>
        /// <param name="newsItems"></param>
        /// <returns></returns>
        private ICollection<NewsItem> WorkItemNews(NewsItem[] newsItems)
        {
            DateTime lastDownloadTime = new DateTime(0);
            List<NewsItem> newsToDisplay = new List<NewsItem>(1);

            if (newsItems == null)
            {
                return newsToDisplay;
            }

            if (newsItems.Length > 0)
            {
                NewsItem item = newsItems[0];
                // The cut-off comes from the first item's channel and the current user of its
                // repository, and it applies to every item in the batch.
                string currentUsername = ClientFeedUtils.INSTANCE.GetCurrentUserForRepository(item.getChannel().Info.RepositoryId);
                lastDownloadTime = FeedTimeStampManager.Instance.GetLastDownloadTime(item.getChannel().getUrl(), currentUsername).ToUniversalTime();
            }

            foreach (NewsItem item in newsItems)
            {
                // Items updated at or after the last download are kept; with a cut-off of 12:00
                // UTC, an item updated at 12:00 passes and one updated at 11:59 does not.
                if (IsInterestingNewNewsItem(item, lastDownloadTime))
                {
                    newsToDisplay.Add(item); 
                }
            }
            // Sorting oldest first lets the map below keep the newest change per work item.
            newsToDisplay.Sort((n1, n2) => n1.LastUpdatedDate.CompareTo(n2.LastUpdatedDate));

            // Reduce the news items dowm to one per item (the latest change)
            {
                IDictionary<string, NewsItem> workItems = new Dictionary<string, NewsItem>(newsToDisplay.Count);
                foreach (NewsItem item in newsToDisplay)
                {
                    String itemId = GetWorkItemItemId(item);
                    workItems.Remove(itemId);
                    // Later items overwrite earlier ones: for item A at 10:00, item B at 10:05 and
                    // item A at 10:10, the map ends with A at 10:10 and B at 10:05.
                    workItems[itemId] = item;
                }
                return workItems.Values;
            }
        }

        private static bool IsInterestingNewNewsItem(NewsItem newsItem, DateTime lastDownloadTime)
        {
            return lastDownloadTime.CompareTo(newsItem.LastUpdatedDate.UtcDateTime) <= 0;
        }

        private static string GetNewsItemStateId(NewsItem newsItem)
        {
            // Read from the default feeds extension namespace, then compared with the editor's
            // state id to decide whether the editor is out of date.
            return newsItem.getCustomAttribute(FeedsConstants.DEFAULT_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_DEFAULT_TAG_STATEID);
        }

        private struct RefreshData
        {
            public OpenWorkItemEditViewController editor;
            public string toolTip;
        }
    }
}
