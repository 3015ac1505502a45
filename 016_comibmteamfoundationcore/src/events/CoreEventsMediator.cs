using System;

using com.ibm.team.foundation.core.data;

namespace com.ibm.team.foundation.core.events
{
    /// <summary>
    /// Carries the operations whose advice is to be shown to the user.
    /// </summary>
    public class OperationAdviseEventArgs : EventArgs
    {
        public OperationAdviseEventArgs(OperationData[] operations)
        {
            Operations = operations;
        }

        public OperationData[] Operations { get; private set; }
    }

    /// <summary>
    /// The one place where the parts of the client announce changes that other parts react to:
    /// the options pages' changed preferences, a cleared history, and new operation advice. The
    /// event arguments are handed to the handlers as the sender gave them.
    /// </summary>
    public class CoreEventsMediator
    {
        private static readonly CoreEventsMediator instance = new CoreEventsMediator();

        public static CoreEventsMediator DefaultInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Raised when the user asks to clear the history.
        /// </summary>
        public event EventHandler<EventArgs> ClearHistory;

        /// <summary>
        /// Raised when the option that shows alerts is changed.
        /// </summary>
        public event EventHandler<EventArgs> NotificationPreferenceChanged;

        /// <summary>
        /// Raised when the option that enables current work is changed.
        /// </summary>
        public event EventHandler<EventArgs> CurrentWorkPreferenceChanged;

        /// <summary>
        /// Raised when the option that subscribes the user to a work item on comment is changed.
        /// </summary>
        public event EventHandler<EventArgs> SubscribeWorkItemPreferenceChanged;

        /// <summary>
        /// Raised when operations bring advice for the user.
        /// </summary>
        public event EventHandler<OperationAdviseEventArgs> NewOperationAdvise;

        public void OnClearHistory()
        {
            Raise(ClearHistory, EventArgs.Empty);
        }

        public void OnNotificationPreferenceChanged(EventArgs e)
        {
            Raise(NotificationPreferenceChanged, e);
        }

        public void OnCurrentWorkPreferenceChanged(EventArgs e)
        {
            Raise(CurrentWorkPreferenceChanged, e);
        }

        public void OnNewOperationAdvise(params OperationData[] operations)
        {
            Raise(NewOperationAdvise, new OperationAdviseEventArgs(operations));
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            // Copied to a local by the caller, so a handler removed meanwhile cannot leave null.
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
