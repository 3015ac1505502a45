using System;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.common.events;
using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;

namespace com.ibm.team.workitem.ui.workitemhistory.events
{
    /// <summary>
    /// A single shared object through which the extension announces current work changes, so
    /// listeners need no reference to the code that sets the current item.
    /// </summary>
    public class VisualStudioWorkItemEventMediator
    {

        // This class manages the global events for the workitem plugin, its using a singleton pattern

        private static VisualStudioWorkItemEventMediator instance = null;
        private static Object lockInstance = new Object();

        private VisualStudioWorkItemEventMediator()
        {
            ;
        }

        // used to allow access to other classes
        public static VisualStudioWorkItemEventMediator DefaultInstance
        {
            get
            {
                // Creation happens under the lock so two threads reading at once cannot make two
                // instances with separate subscriber lists.
                lock (lockInstance)
                {
                    if(instance == null)
                    {
                        instance = new VisualStudioWorkItemEventMediator();
                    }
                }
                return instance;
            }
        }

        // event for the current work item has been changed i.e. someone clicks set as current
        public event EventHandler OnCurrentWorkItemChanged;

        // note this method sends the new current work item and the previous current work item in the event arguments
        public void RaiseOnCurrentWorkItemChangedEvent(Object sender, WorkItemHistoryWrapper currentWork, WorkItemHistoryWrapper previousWork)
        {
            WorkItemWrapper item = null;
            WorkItemWrapper previousItem = null;

            // Either argument may be null, for example when there was no previous item or the
            // current item is cleared; the matching event field is then null.
            if (currentWork != null){
                item = new WorkItemWrapper(currentWork.RepositoryURL, currentWork.ItemId, currentWork.Id); 
            }
            if (previousWork != null)
            {
                previousItem = new WorkItemWrapper(previousWork.RepositoryURL, previousWork.ItemId, previousWork.Id); 
            }
            CurrentWorkItemEventArgs e = new CurrentWorkItemEventArgs(item, previousItem);

            // With no subscribers the arguments are still built but nothing is raised.
            if (OnCurrentWorkItemChanged != null)
            {
                OnCurrentWorkItemChanged(sender, e);
            }
        }

        // event for the status of the current work item has been changed
        public event EventHandler OnCurrentWorkStatusChanged;

        // note this method sends the current work item and its new state in the event arguments
        public void RaiseOnCurrentWorkStatusChangedEvent(Object sender, WorkItemHistoryWrapper currentWork, CurrentWorkItemState state)
        {
            // Unlike the change event, currentWork must not be null here, since its fields are
            // read without a check.
            WorkItemWrapper item = new WorkItemWrapper(currentWork.RepositoryURL, currentWork.ItemId, currentWork.Id);
            CurrentWorkItemStatusChangedEventArgs e = new CurrentWorkItemStatusChangedEventArgs(item, state);
            if (OnCurrentWorkStatusChanged != null)
            {
                OnCurrentWorkStatusChanged(sender, e);
            }
        }
    }
}
