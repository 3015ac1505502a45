/*
 * Listens for work item changes and, when a changed work item is linked to a change set shown in
 * the Pending Changes view, asks the pending changes synchronizer to refresh its cache. The
 * constructor subscribes the handler to the default mediator instance. The handler looks up the
 * view on each call through the global source control provider service, and it raises at most one
 * refresh per event.
 */
using System;
using System.Windows;
using Microsoft.VisualStudio.Shell;

using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.common.wrapper;
using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;

using com.ibm.team.scm.ui;

using com.ibm.team.foundation.common;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.client.operations;

namespace com.ibm.team.scm.workitem.handlers
{
    /// <summary>
    /// Invoked when work item has been changed
    /// </summary>
    class UpdateWorkItemChangeSet
    {

        public UpdateWorkItemChangeSet()
        {
            // The subscription is made here and never removed, so the mediator keeps this instance
            // reachable and keeps calling it.
            WorkItemEventMediator.DefaultInstance.OnWorkItemModified += DefaultInstance_OnWorkItemModified;
        }


        public void DefaultInstance_OnWorkItemModified(Object sender, EventArgs e)
        {
            // Without a view there are no change sets to match against, and a null sender carries
            // no work items.
            if (sender == null || PendingChangesView == null)
                return;

            // The sender carries the modified work items as an array of history wrappers.
            var updates = sender as WorkItemHistoryWrapper[];
            foreach (var workItem in updates)
            {

                // Outgoing change sets are checked first for each work item.
                var associatedChangeSets = PendingChangesView.GetChangeSetsAssociatedWithWorkitem(workItem.WorkItemItemID, TreeItemType.OUTGOING_CHANGESET);

                if ( associatedChangeSets != null && associatedChangeSets.Count > 0)
                {
                    PendingChangesSynchronizer.RaiseSyncCacheEvent();
                    // One refresh covers every work item, so the loop ends at the first match and
                    // skips the work items after it.
                    break; // Once we have the event  we stop raising event  and exit the loop 
                }

                // Try the incoming change sets this time
                associatedChangeSets = PendingChangesView.GetChangeSetsAssociatedWithWorkitem(workItem.WorkItemItemID, TreeItemType.INCOMING_CHANGESET);
                // If no outgoing change set matched, the incoming ones are checked for the same
                // work item before moving to the next.
                if (associatedChangeSets != null && associatedChangeSets.Count > 0)
                {
                    PendingChangesSynchronizer.RaiseSyncCacheEvent();
                    break; // Once we have the event  we stop raising event  and exit the loop 
                }

            }
        }

        private PendingChangesControl PendingChangesView
        {
            get
            {
                // The service is fetched on every access rather than cached, so the property gives
                // null whenever the provider service isn't registered.
                SccProviderService svc = Package.GetGlobalService(typeof(SccProviderService)) as SccProviderService;
                return svc != null ? svc.GetPendingChangesView() : null;
            }
        }
    }

}
