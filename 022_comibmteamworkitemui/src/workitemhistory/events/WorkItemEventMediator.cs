/*
 * A single shared event hub for work item history and editor events, reached through
 * DefaultInstance. Each Raise method invokes its event only when it has subscribers. The history
 * events pass the wrapper, or an array of them, as the sender. The current-work events turn
 * history wrappers into common WorkItemWrapper objects carrying the repository URL, item id and
 * id. The link events pass the mediator itself as the sender with a dedicated args object. Every
 * event is a plain EventHandler, so handlers must cast the sender and the args back to these
 * types.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.workitemhistory.events
{
    public partial class WorkItemEventMediator
    {
        public event EventHandler OnAddtoWorkItemHistory;

        public void RaiseOnAddtoWorkItemHistoryEvent(WorkItemHistoryWrapper sender, EventArgs e)
        {
            // With no subscribers, raising the event does nothing.
            if (OnAddtoWorkItemHistory != null)
                OnAddtoWorkItemHistory(sender, e);
        }

        public event EventHandler OnUpdateWorkItemHistory;

        public void RaiseOnUpdateWorkItemHistoryEvent(WorkItemHistoryWrapper sender, EventArgs e)
        {
            if (OnUpdateWorkItemHistory != null)
                OnUpdateWorkItemHistory(sender, e);
        }

        public event EventHandler OnWorkItemModified;

        /// <summary>
        /// The sender is an array here, so handlers cast it to WorkItemHistoryWrapper[] rather than
        /// to a single wrapper.
        /// </summary>
        public void RaiseOnWorkItemModifiedEvent(WorkItemHistoryWrapper[] sender, EventArgs e)
        {
            if (OnWorkItemModified != null)
                OnWorkItemModified(sender, e);
        }

        #region Work Item Integration

        public event EventHandler OnCurrentWorkItemChanged;
       
        /// <summary>
        /// Either wrapper may be null, and then the matching slot in CurrentWorkItemEventArgs is
        /// null; with no previous work item, for example, only the current one is set.
        /// </summary>
        public void RaiseOnCurrentWorkItemChangedEvent(object sender, WorkItemHistoryWrapper currentWork, WorkItemHistoryWrapper previousWork)
        {
            com.ibm.team.workitem.common.wrapper.WorkItemWrapper currentWorkItemwithIdSet = null;
            com.ibm.team.workitem.common.wrapper.WorkItemWrapper previousWorkItemWithIdset = null;

            if (currentWork != null)
            {
                currentWorkItemwithIdSet = new com.ibm.team.workitem.common.wrapper.WorkItemWrapper(currentWork.RepositoryURL, currentWork.ItemId, currentWork.Id);
            }

            if (previousWork != null)
            {
                previousWorkItemWithIdset = new com.ibm.team.workitem.common.wrapper.WorkItemWrapper(previousWork.RepositoryURL, previousWork.ItemId, previousWork.Id);
            }

            com.ibm.team.workitem.common.events.CurrentWorkItemEventArgs currentWorkItemArgs = new com.ibm.team.workitem.common.events.CurrentWorkItemEventArgs(currentWorkItemwithIdSet, previousWorkItemWithIdset);
            if (OnCurrentWorkItemChanged != null)
                OnCurrentWorkItemChanged(sender, currentWorkItemArgs);
        }

        public event EventHandler OnCurrentWorkStatusChanged;
        public void RaiseOnCurrentWorkStatusChangedEvent(object sender, WorkItemHistoryWrapper currentWork, com.ibm.team.workitem.common.events.CurrentWorkItemState state)
        {
            // Unlike the changed event, currentWork is dereferenced without a check, so it must
            // not be null.
            com.ibm.team.workitem.common.wrapper.WorkItemWrapper currentWorkItemwithIdSet = new com.ibm.team.workitem.common.wrapper.WorkItemWrapper(currentWork.RepositoryURL, currentWork.ItemId, currentWork.Id);
            com.ibm.team.workitem.common.events.CurrentWorkItemStatusChangedEventArgs currentWorkItemStatusChangedArgs = new com.ibm.team.workitem.common.events.CurrentWorkItemStatusChangedEventArgs(currentWorkItemwithIdSet, state);
            if (OnCurrentWorkStatusChanged != null)
                OnCurrentWorkStatusChanged(sender, currentWorkItemStatusChangedArgs);
        }

        #endregion

        #region Editor

        #region Links Tab

        public event EventHandler OnEditorLinksTabLinkAdded;

        /// <summary>
        /// The id, fields and work item ids travel in EditorLinksTabLinkAddedEventArgs, and the
        /// sender is the mediator itself.
        /// </summary>
        public void RaiseOnEditorLinksTabLinkAddedEvent(string id, ui.editors.presentation.EditorLinksDataFields fields, object workItemIds)
        {
            var args = new EditorLinksTabLinkAddedEventArgs(fields, workItemIds, id);

            if (OnEditorLinksTabLinkAdded != null)
                OnEditorLinksTabLinkAdded(this, args);
        }

        public event EventHandler OnEditorLinksTabCALMLinkAdded;

        /// <summary>
        /// The parent id, link group id, link parameters and isEndSource flag travel in
        /// EditorLinksTabCALMLinkAddedEventArgs, and the sender is the mediator.
        /// </summary>
        public void RaiseOnEditorLinksTabCALMLinkAddedEvent(string parentId, string linkGroupId, System.Collections.Generic.List<ui.editors.utils.OSLCLinkReturnParams> workItemIds, bool isEndSource)
        {                       
            var args = new EditorLinksTabCALMLinkAddedEventArgs(linkGroupId, workItemIds, isEndSource, parentId);

            if (OnEditorLinksTabCALMLinkAdded != null)
                OnEditorLinksTabCALMLinkAdded(this, args);
        }

        #endregion
        #endregion
        
        #region Singleton Pattern

        /// <summary>
        /// Created on first access to DefaultInstance. The lock is taken on every access, so
        /// concurrent first calls still produce a single instance.
        /// </summary>
        private static WorkItemEventMediator instance = null;
        private static object lockInstance = new Object();

        /// <summary>
        /// The private constructor leaves DefaultInstance as the only way to obtain the mediator.
        /// </summary>
        private WorkItemEventMediator() { }
               
        public static WorkItemEventMediator DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new WorkItemEventMediator();
                    }
                    return instance;
                }
            }
        }

        #endregion
    }
}
