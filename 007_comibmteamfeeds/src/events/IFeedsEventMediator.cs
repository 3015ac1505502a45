/*
 * Declares the feeds events that components subscribe to: channel added, removed and status
 * changes, news status, unread-count and read-state changes, refresh requests, initialization,
 * added comments, new repositories, project-area connections and tool window disposal. Each event
 * carries its own EventArgs type.
 */
using System;
using com.ibm.team.process.common.events;
using com.ibm.team.repository.common;
using com.ibm.team.feeds;

namespace com.ibm.team.feeds.events
{
	public interface IFeedsEventMediator
	{

        event EventHandler<ChannelEventArgs> ChannelAdded;

        event EventHandler<ChannelEventArgs> ChannelRemoved;

        event EventHandler<FeedsEventArgs> RefreshFeeds;

        event EventHandler<ChannelEventArgs> ChannelStatusChanged;

        event EventHandler<NewsEventArgs> NewsStatusChanged;

        event EventHandler<NewsEventArgs> NewsUnreadCountChanged;

        event EventHandler<NewsEventArgs> AllNewsReadStateChanged;

        event EventHandler<EventArgs> FeedsInitialized;

        event EventHandler<FeedsEventArgs> RefreshFeedsView;

        event EventHandler<InlineCommentEventArgs> CommentAdded;

        event EventHandler<RepositoryOperationEventArgs> NewRepositoryAdded;

        event EventHandler<ProjectAreaOperationEventArgs> ProjectAreaConnected;

        event EventHandler<FeedsToolWindowEventArgs> FeedsToolWindowDisposed;
	}
}
