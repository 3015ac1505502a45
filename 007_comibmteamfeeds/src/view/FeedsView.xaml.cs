/*
 * LoadChannel binds the view to a channel and applies its filters. ShowItems builds the list: it
 * runs on load and again whenever the shared mediator's RefreshFeedsView event names this channel.
 * Each filtered bin gets a label from the feed type's label provider and is wrapped in a Row,
 * whose properties the list binds to for weight, colour and date. The search box and the filters
 * menu only change the channel's FilterManager and reapply it; none of these handlers calls
 * ShowItems. The view subscribes to the mediator on load and unsubscribes on unload.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.view.javascript;
using com.ibm.team.feeds.view.labelprovider;
using com.ibm.team.foundation.ui.filters;
using com.ibm.team.foundation.ui.labels;
using Microsoft.VisualStudio.Shell;
using IItemViewerLabelProvider = com.ibm.team.feeds.view.labelprovider.IItemViewerLabelProvider;

namespace com.ibm.team.feeds.view
{
    /// <summary>
    /// The news of one feed, as its tool window shows them: one row per aggregation bin that the
    /// channel's filters let through, newest first, bold while unread; the selected bin's news
    /// below. Opening a row opens its artifact and marks its news read.
    /// </summary>
    public partial class FeedsView : UserControl
    {
        /// <summary>
        /// Null until LoadChannel runs. ShowItems, OnSearchChanged and OnFiltersOpened return early
        /// while it is null.
        /// </summary>
        private Channel channel;

        public FeedsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tool window that hosts the view.
        /// </summary>
        public ToolWindowPane ParentToolWindowPane { get; set; }

        /// <summary>
        /// Shows the feed, and loads it when it holds no news yet.
        /// </summary>
        public void LoadChannel(Channel channel)
        {
            this.channel = channel;
            // The channel is set first, so if this changes the box's text, OnSearchChanged runs,
            // writes the text back and applies the filter. A null SearchText shows as an empty
            // box.
            SearchBox.Text = channel.FilterManager.SearchText ?? string.Empty;
            channel.FilterManager.ApplyFilter();
            // An empty item array is read as never loaded. A feed that loaded with no news is
            // therefore refreshed again on every LoadChannel.
            if (channel.getAllItems().Length == 0)
            {
                FeedHelper.RefreshFeed(channel);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            FeedsEventMediator.DefaultInstance.RefreshFeedsView += OnRefreshFeedsView;
            // Called here because refresh events raised before the view was loaded found no
            // handler.
            ShowItems();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            FeedsEventMediator.DefaultInstance.RefreshFeedsView -= OnRefreshFeedsView;
        }

        private void OnRefreshFeedsView(object sender, FeedsEventArgs e)
        {
            // Events for other channels, and events with null arguments, are ignored. BeginInvoke
            // queues the rebuild on the view's UI thread, whatever thread raised the event.
            if (channel != null && e != null && e.Channel == channel)
            {
                Dispatcher.BeginInvoke(new Action(ShowItems));
            }
        }

        private void ShowItems()
        {
            if (channel == null)
            {
                return;
            }
            if (ParentToolWindowPane != null)
            {
                ParentToolWindowPane.Caption = channel.getTitle();
            }
            // When the feed type has no registered provider (a null result), the default provider
            // labels the rows.
            IItemViewerLabelProvider provider = FeedManager.getDefault().GetLabelProvider(channel.FeedType) ?? new DefaultItemViewerLabelProvider();
            List<Row> rows = new List<Row>();
            foreach (NewsitemAggregationBin bin in channel.FilteredItems)
            {
                ItemViewerLabel label = new ItemViewerLabel();
                provider.UpdateLabel(label, bin);
                rows.Add(new Row(bin, label));
            }
            // Each call gives the list a new collection of new Row objects rather than editing the
            // old one.
            ItemsList.ItemsSource = rows;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Row row = ItemsList.SelectedItem as Row;
            // With no selection, the browser shows the styled empty string.
            DescriptionBrowser.NavigateToString(FeedsUtils.ApplyStyleSheet(row != null ? row.Label.Description : string.Empty));
            NewsItemWrapper latest = row != null ? row.Bin.GetMostRecent() : null;
            // The comment panel appears only when the bin's most recent news is in an inline
            // comment category. A null latest hides it.
            CommentPanel.Visibility = latest != null && FeedManager.getDefault().IsInlineCommentCategory(latest.Handle.getCategory()) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnOpenItem(object sender, EventArgs e)
        {
            Row row = ItemsList.SelectedItem as Row;
            if (row == null)
            {
                return;
            }
            NewsItemWrapper latest = row.Bin.GetMostRecent();
            List<NewsItem> news = row.Bin.GetItems().ConvertAll(wrapper => wrapper.Handle);
            // Every news item in the bin is marked read, not only the most recent one that is
            // opened.
            FeedManager.getDefault().MarkNewsRead(channel, news.ToArray(), true);
            FeedsUtils.OpenItem(latest.Handle, channel.Info.RepositoryId);
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            FeedHelper.RefreshFeed(channel);
        }

        private void OnMarkAllRead(object sender, RoutedEventArgs e)
        {
            FeedHelper.MarkAllNewsRead(channel);
        }

        private void OnSearchChanged(object sender, TextChangedEventArgs e)
        {
            if (channel != null)
            {
                channel.FilterManager.SearchText = SearchBox.Text;
                channel.FilterManager.ApplyFilter();
            }
        }

        /// <summary>
        /// Lists the registered filters, each checked while it is on for this feed.
        /// </summary>
        private void OnFiltersOpened(object sender, RoutedEventArgs e)
        {
            FiltersMenu.Items.Clear();
            if (channel == null)
            {
                return;
            }
            FeedsFilterRegistry registry = FeedsFilterRegistry.INSTANCE;
            // The menu is rebuilt each time it opens, so its checks show the current state. It
            // lists inclusion filters, then scope filters, then exclusion filters.
            List<ItemViewerFilter> filters = new List<ItemViewerFilter>(registry.InclusionFilters);
            filters.AddRange(registry.ScopeFilters);
            filters.AddRange(registry.ExclusionFilters);
            foreach (ItemViewerFilter filter in filters)
            {
                ItemViewerFilter current = filter;
                // The click handler captures current. Because the item is checkable, IsChecked has
                // already toggled when Click runs, so it holds the new state.
                MenuItem item = new MenuItem { Header = filter.Name, IsCheckable = true, IsChecked = channel.FilterManager.IsFilterEnabled(filter) };
                item.Click += delegate
                {
                    channel.FilterManager.SetFilterEnabled(current, item.IsChecked);
                    channel.FilterManager.ApplyFilter();
                };
                FiltersMenu.Items.Add(item);
            }
        }

        private void OnAddComment(object sender, RoutedEventArgs e)
        {
            Row row = ItemsList.SelectedItem as Row;
            // An empty comment sends nothing; a comment of only spaces is still sent.
            if (row == null || string.IsNullOrEmpty(CommentBox.Text))
            {
                return;
            }
            NewsItem news = row.Bin.GetMostRecent().Handle;
            // The comment goes to the bin's most recent news. Its ItemId is read from the default
            // extension namespace, not the feed extension namespace that the relation tags use.
            FeedsEventMediator.DefaultInstance.OnCommentAdded(new InlineCommentEventArgs
            {
                NewsItem = news,
                Comment = CommentBox.Text,
                ItemId = news.getCustomAttribute(FeedsConstants.DEFAULT_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_ITEM_ID),
                Channel = channel,
                Repository = ConnectionManager.DefaultInstance.GetRepository(channel.Info.RepositoryId),
                Parent = this
            });
            // The box is cleared once the event has been raised, whatever the listeners did.
            CommentBox.Text = string.Empty;
        }

        /// <summary>
        /// One row of the list: a bin and its label.
        /// </summary>
        public class Row
        {
            public Row(NewsitemAggregationBin bin, ItemViewerLabel label)
            {
                Bin = bin;
                Label = label;
            }

            public NewsitemAggregationBin Bin { get; private set; }

            public ItemViewerLabel Label { get; private set; }

            public FontWeight FontWeight
            {
                get { return Bin.containsUnread() ? FontWeights.Bold : FontWeights.Normal; }
            }

            public Brush Foreground
            {
                get
                {
                    System.Drawing.Color color = Label.Color;
                    // ItemViewerLabel starts with Color.Empty, so an empty colour means the
                    // provider set none, and the system text brush is used. Alpha is dropped, so a
                    // translucent colour shows opaque.
                    return color.IsEmpty ? SystemColors.ControlTextBrush : new SolidColorBrush(Color.FromRgb(color.R, color.G, color.B));
                }
            }

            public string DateText
            {
                get { return DateLabelProvider.GetDateLabel(Label.Date); }
            }
        }
    }
}
