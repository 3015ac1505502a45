using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// What the current sandbox's sync view tells of a workspace's changes: a workspace that
    /// the sandbox does not track has none.
    /// </summary>
    public static class WorkspaceOperationHandlerUtils
    {
        public static bool HasOutgoingChanges(WorkspaceWorkingCopy workspace)
        {
            return Components(workspace).Any(c => Count(c.OutgoingChangeSetsAfterBasis) + Count(c.OutgoingBaselines) > 0);
        }

        public static bool HasIncomingChanges(WorkspaceWorkingCopy workspace)
        {
            return Components(workspace).Any(c => Count(c.IncomingChangeSetsAfterBasis) + Count(c.IncomingBaselines) > 0);
        }

        public static bool HasUnresolvedChanges(WorkspaceWorkingCopy workspace)
        {
            return Components(workspace).Any(c => Count(c.Unresolved) > 0);
        }

        /// <summary>
        /// True when an outgoing change set of the workspace is still open (active).
        /// </summary>
        public static bool HasActiveChangeSets(WorkspaceWorkingCopy workspace)
        {
            return Components(workspace).Any(c => (c.OutgoingChangeSetsAfterBasis ?? new ChangeSetSyncDTO[0]).Any(cs => cs.IsActive));
        }

        private static IEnumerable<ComponentSyncDTO> Components(WorkspaceWorkingCopy workspace)
        {
            SyncViewDTO view = SyncCache.Instance.GetSyncView();
            if (view == null || view.Workspaces == null || workspace == null || workspace.DTO == null)
            {
                return new ComponentSyncDTO[0];
            }
            return view.Workspaces.Where(w => workspace.DTO.ItemId.Equals(w.WorkspaceItemId))
                .SelectMany(w => w.Components ?? new ComponentSyncDTO[0]);
        }

        private static int Count(Array items)
        {
            return items == null ? 0 : items.Length;
        }
    }
}
