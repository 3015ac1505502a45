/*
 * Tree node for a work item that keeps its IsCurrent flag in step with
 * CurrentWorkItemManager.DefaultInstance. The flag is set when the node's handle is a
 * WorkItemDisplayWrapper whose item ID and repository URL both equal those of the current work
 * item. It is computed once in the constructor and again on each CurrentWorkItem change notice.
 * Priority icon, priority text and type text are plain properties filled by the code that creates
 * the node.
 */
using System;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.client;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.foundation.core.wrappers;
using System.ComponentModel;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;

namespace com.ibm.team.workitem.ui.utils
{    
    public class WorkitemDisplayTreeItem : AbstractWorkitemTreeItem
    {
        public Uri PriorityIcon { get; set; }
        public String PriorityString { get; set; }
        public String TypeString { get; set; }

        /// <summary>
        /// Passes a null handle, so such a node is never marked current.
        /// </summary>
        public WorkitemDisplayTreeItem(String displayName, Uri icon, TreeItem parent) : this(displayName, icon, parent, null) { }

        public WorkitemDisplayTreeItem(String displayName, Uri icon, TreeItem parent, object ohandle)
            : base(displayName, icon, parent, ohandle)
        {
            base.IsCurrent = GetCurrentStatus(ohandle);
            // The handler is attached weakly to the long-lived default instance, so a discarded
            // node can still be collected.
            PropertyChangedEventManager.AddHandler(CurrentWorkItemManager.DefaultInstance, DefaultInstance_PropertyChanged, string.Empty);
        }
        /// <summary>
        /// Equality of both the item ID and the repository URL is required, so a work item with the
        /// same ID on another repository does not match.
        /// </summary>
        private bool GetCurrentStatus(object ohandle)
        {
            bool isCurrent = false;
            if(ohandle is WorkItemDisplayWrapper)
            {
                WorkItemDisplayWrapper wrapper = ohandle as WorkItemDisplayWrapper;
                WorkItemHistoryWrapper currentWorkItem = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
                try
                {
                    if (currentWorkItem != null
                    && wrapper.WorkItemItemID.Equals(currentWorkItem.ItemId)
                    && wrapper.RepositoryURL.Equals(currentWorkItem.RepositoryURL))
                    {
                        isCurrent = true;
                    }
                }
                catch (Exception e)
                {
                    // Errors, for example from null IDs on the wrapper, are logged and the node is
                    // treated as not current.
                    RTCTrace.Msg(TraceLevel.Error, "WorkitemDisplayTreeItem:GetCurretStatus - " + e.Message);
                }
            }
            return isCurrent;
        }

        private void DefaultInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyChangeString = e.PropertyName;
            // Only a change of CurrentWorkItem is followed; it clears the node first.
            if (propertyChangeString != null && propertyChangeString.Equals("CurrentWorkItem"))
            {
                // Cleared first, so switching the current work item to another item, or to none,
                // unmarks this node.
                IsCurrent = false;
                WorkItemHistoryWrapper currentWorkItem = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
                if (Handle != null && Handle is WorkItemDisplayWrapper && currentWorkItem != null)
                {
                    WorkItemDisplayWrapper wrapper = Handle as WorkItemDisplayWrapper;
                    if (wrapper.WorkItemItemID.Equals(currentWorkItem.ItemId)
                        && wrapper.RepositoryURL.Equals(currentWorkItem.RepositoryURL))
                    {
                        IsCurrent = true;
                    }
                }
            }
        }
    }
}
