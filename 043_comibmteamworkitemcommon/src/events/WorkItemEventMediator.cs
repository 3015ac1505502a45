/*
 * Lazily created singleton that relays work-item opened and modified notifications: code calls a
 * Raise method with a history wrapper, and every handler subscribed to the matching event receives
 * it as the sender.
 */
using System;

using com.ibm.team.workitem.common.wrapper;

namespace com.ibm.team.workitem.common.events
{
    public class WorkItemEventMediator
    {
        private static WorkItemEventMediator instance = null;
        private static object lockInstance = new object();

        private WorkItemEventMediator() { }

        public static WorkItemEventMediator DefaultInstance
        {
            get
            {
                // Creation is locked so that concurrent first reads of DefaultInstance still
                // produce one shared instance; later reads also take the lock and return that same
                // object.
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new WorkItemEventMediator();
                    }
                }
                return instance;
            }
        }
        #region WorkItemOpened Event

        public event EventHandler OnWorkItemOpened;
        public void RaiseOnWorkItemOpenedEvent(WorkItemHistoryWrapper sender, EventArgs e)
        {
            // With no subscribers the event field is null, so raising it does nothing instead of
            // throwing.
            if (OnWorkItemOpened != null)
                OnWorkItemOpened(sender, e);

        }
        #endregion

        #region WorkItemModified Event

        public event EventHandler OnWorkItemModified;
        public void RaiseOnWorkItemModifiedEvent(WorkItemHistoryWrapper sender, EventArgs e)
        {
            if (OnWorkItemModified != null)
                OnWorkItemModified(sender, e);

        }
        #endregion
    }
}
