/*
 * Listens to the default work-item mediator's modification event from construction onward. When a
 * modified work item is linked to an incoming or outgoing change set in the current Pending
 * Changes view, it raises one sync cache event.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.core.persistence;
using com.ibm.team.scm.common;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.ui.events;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.scm.workitem.handlers {

    public class UpdateWorkItemChangeSet {

        public UpdateWorkItemChangeSet() {
            WorkItemEventMediator.DefaultInstance.OnWorkItemModified += new EventHandler(DefaultInstance_OnWorkItemModified);
        }

        /// <summary>
        /// Expects the sender to be a WorkItemHistoryWrapper array. A null sender, or no open
        /// Pending Changes view, means nothing to refresh.
        /// </summary>
        public void DefaultInstance_OnWorkItemModified(object sender, EventArgs e) {
            if (sender == null || PendingChangesView == null) {
                return;
            }

            WorkItemHistoryWrapper[] wrappers = (sender as WorkItemHistoryWrapper[]);

            // Incoming links are checked before outgoing ones. The loop breaks at the first linked
            // work item, so one notification raises the sync event at most once.
            foreach (WorkItemHistoryWrapper wihw in wrappers) {
                List<PCTreeItem> incomingChangeSets = PendingChangesView.GetChangeSetsAssociatedWithWorkitem(wihw.WorkItemItemID, PCTreeItemType.INCOMING_CS);
                if (incomingChangeSets != null && incomingChangeSets.Count > 0) {
                    PendingChangesSynchronizer.RaiseSyncCacheEvent();
                    break;
                }

                List<PCTreeItem> outgoingChangeSets = PendingChangesView.GetChangeSetsAssociatedWithWorkitem(wihw.WorkItemItemID, PCTreeItemType.OUTGOING_CS);
                if (outgoingChangeSets != null && outgoingChangeSets.Count > 0) {
                    PendingChangesSynchronizer.RaiseSyncCacheEvent();
                    break;
                }               
            }
        }

        /// <summary>
        /// Read again on every access, so it reflects whichever view is current when the event
        /// arrives.
        /// </summary>
        private AbstractPendingChangesControl PendingChangesView {
            get {
                return com.ibm.team.filesystem.ui.FilesystemClientUIEnvironment.CurrentPendingChangesView;
            }
        }
    }   
}
