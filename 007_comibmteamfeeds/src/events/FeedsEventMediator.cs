/*
 * Relays the feeds' change notices through one shared mediator. Code that changes channels, news
 * or views calls the matching On… method, and Raise invokes that event's handlers directly, with
 * the mediator as the sender. Project area connections and logins reported by the process client's
 * mediator are forwarded into ProjectAreaConnected. The two argument classes carry the channel
 * concerned (null for all) and the tool window that was closed.
 */
using System;
using com.ibm.team.process.common.events;
using com.ibm.team.repository.common;

namespace com.ibm.team.feeds.events
{
    /// <summary>
    /// The one place where the feeds tell of changes to their channels, news and views. Each On…
    /// method raises its event on the calling thread.
    /// </summary>
    public class FeedsEventMediator : IFeedsEventMediator
    {
        /// <summary>
        /// The static initializer creates this, so the private constructor runs once, on first use
        /// of the class, and the two process-event subscriptions are made exactly once.
        /// </summary>
        private static readonly FeedsEventMediator instance = new FeedsEventMediator();

        public static FeedsEventMediator DefaultInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// The project areas that the process client connects, or finds connected when the user
        /// logs in, reach the feeds as ProjectAreaConnected.
        /// </summary>
        private FeedsEventMediator()
        {
            // Both process events end in the same ProjectAreaConnected event. The process
            // mediator's sender is dropped, so handlers see this mediator as the sender.
            ProcessEventMediator.DefaultInstance.ProjectAreasConnected += (sender, e) => OnProjectAreaConnected(e);
            ProcessEventMediator.DefaultInstance.ProjectAreasLoggedIn += (sender, e) => OnProjectAreaConnected(e);
        }

        public event EventHandler<ChannelEventArgs> ChannelAdded;
        public event EventHandler<ChannelEventArgs> ChannelRemoved;
        public event EventHandler<FeedsEventArgs> RefreshFeeds;
        public event EventHandler<ChannelEventArgs> ChannelStatusChanged;
        public event EventHandler<NewsEventArgs> NewsStatusChanged;
        public event EventHandler<NewsEventArgs> NewsUnreadCountChanged;
        public event EventHandler<NewsEventArgs> AllNewsReadStateChanged;
        public event EventHandler<EventArgs> FeedsInitialized;
        public event EventHandler<FeedsEventArgs> RefreshFeedsView;
        public event EventHandler<InlineCommentEventArgs> CommentAdded;
        public event EventHandler<RepositoryOperationEventArgs> NewRepositoryAdded;
        public event EventHandler<ProjectAreaOperationEventArgs> ProjectAreaConnected;
        public event EventHandler<FeedsToolWindowEventArgs> FeedsToolWindowDisposed;

        /// <summary>
        /// Each On… method raises the event of the same name. The arguments are passed through
        /// unchecked, so a null args object reaches the handlers as null.
        /// </summary>
        public void OnChannelAdded(ChannelEventArgs args) { Raise(ChannelAdded, args); }
        public void OnChannelRemoved(ChannelEventArgs args) { Raise(ChannelRemoved, args); }
        public void OnRefreshFeeds(FeedsEventArgs args) { Raise(RefreshFeeds, args); }
        public void OnChannelStatusChanged(ChannelEventArgs args) { Raise(ChannelStatusChanged, args); }
        public void OnNewsStatusChanged(NewsEventArgs args) { Raise(NewsStatusChanged, args); }
        public void OnNewsUnreadCountChanged(NewsEventArgs args) { Raise(NewsUnreadCountChanged, args); }
        public void OnAllNewsReadStateChanged(NewsEventArgs args) { Raise(AllNewsReadStateChanged, args); }
        public void OnFeedsInitialized(EventArgs args) { Raise(FeedsInitialized, args); }
        public void OnRefreshFeedsView(FeedsEventArgs args) { Raise(RefreshFeedsView, args); }
        public void OnCommentAdded(InlineCommentEventArgs args) { Raise(CommentAdded, args); }
        public void OnNewRepositoryAdded(RepositoryOperationEventArgs args) { Raise(NewRepositoryAdded, args); }
        public void OnProjectAreaConnected(ProjectAreaOperationEventArgs args) { Raise(ProjectAreaConnected, args); }
        public void OnFeedsToolWindowDisposed(FeedsToolWindowEventArgs args) { Raise(FeedsToolWindowDisposed, args); }

        /// <summary>
        /// The event's delegate is read when the On… method is called and passed in here. It is
        /// null while nobody subscribes, and then nothing happens. Handlers run in subscription
        /// order, and an exception from one reaches the caller and skips the rest.
        /// </summary>
        private void Raise<T>(EventHandler<T> handlers, T args) where T : EventArgs
        {
            if (handlers != null)
            {
                handlers(this, args);
            }
        }
    }

    /// <summary>
    /// The channel whose feeds or view are to be refreshed, or null for all of them.
    /// </summary>
    public class FeedsEventArgs : EventArgs
    {
        public FeedsEventArgs(com.ibm.team.feeds.model.Channel channel)
        {
            Channel = channel;
        }

        /// <summary>
        /// Only the constructor sets this, so the channel stays the same for every handler of one
        /// event.
        /// </summary>
        public com.ibm.team.feeds.model.Channel Channel { get; private set; }
    }

    /// <summary>
    /// The feeds tool window that was closed.
    /// </summary>
    public class FeedsToolWindowEventArgs : EventArgs
    {
        public FeedsToolWindowEventArgs(FeedsToolWindow toolWindow)
        {
            ToolWindow = toolWindow;
        }

        public FeedsToolWindow ToolWindow { get; private set; }
    }
}
