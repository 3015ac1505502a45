using System;
using System.IO;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.changeset.handler
{
    /// <summary>
    /// Reads from a tree item of the explorer what an operation on its change needs.
    /// </summary>
    internal static class TreeUtils
    {
        /// <summary>
        /// The arguments of the change the item stands for: its change, the change set and the
        /// component above it, and the workspace (the one given, else the one that owns the
        /// item's component). Null when the item holds no change.
        /// </summary>
        public static Arguments getArguments(ChangesetTreeItem item, String repositoryURL, String workspaceID)
        {
            ChangeSyncDTO change = item == null ? null : item.Handle as ChangeSyncDTO;
            if (change == null)
            {
                return null;
            }
            ChangesetTreeItem component = item.FindItemOfType(ChangesetTreeItemType.COMPONENT);
            ChangeSetSyncDTO changeSet = item.FindHandleOfType<ChangeSetSyncDTO>();
            return new Arguments(change)
            {
                repositoryURL = repositoryURL,
                workspaceID = workspaceID ?? item.OwningWorkspaceID,
                componentID = component != null ? component.ComponentID : item.ComponentID,
                changesetID = item.ChangeSetID ?? (changeSet != null ? changeSet.ChangeSetItemId : null)
            };
        }
    }

    internal static class Util
    {
        /// <summary>
        /// The copy file area whose daemon answers the operation: the current one; when there is
        /// none and useTemporary is set, the temporary folder.
        /// </summary>
        public static String GetCFA(IProgressMonitor monitor, bool useTemporary)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 1);
            try
            {
                String copyFileArea = SyncCache.Instance.GetCopyFileArea();
                return copyFileArea == null && useTemporary ? Path.GetTempPath() : copyFileArea;
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
