using System;

using com.ibm.team.workitem.common.wrapper;

namespace com.ibm.team.workitem.common.events
{
    /// <summary>
    /// What happened to the current work item: it became current, or it stays current while its
    /// state was left unchanged.
    /// </summary>
    public enum CurrentWorkItemState
    {
        CURRENT,
        STATE_UNCHANGED
    }

    /// <summary>
    /// The new current work item and the one before it; either may be null.
    /// </summary>
    public class CurrentWorkItemEventArgs : EventArgs
    {
        public CurrentWorkItemEventArgs(WorkItemWrapper currentWorkItem, WorkItemWrapper previousWorkItem)
        {
            CurrentWorkItem = currentWorkItem;
            PreviousWorkItem = previousWorkItem;
        }

        public WorkItemWrapper CurrentWorkItem { get; private set; }

        public WorkItemWrapper PreviousWorkItem { get; private set; }
    }

    /// <summary>
    /// The current work item and its new state.
    /// </summary>
    public class CurrentWorkItemStatusChangedEventArgs : EventArgs
    {
        public CurrentWorkItemStatusChangedEventArgs(WorkItemWrapper currentWorkItem, CurrentWorkItemState state)
        {
            CurrentWorkItem = currentWorkItem;
            State = state;
        }

        public WorkItemWrapper CurrentWorkItem { get; private set; }

        public CurrentWorkItemState State { get; private set; }
    }
}
