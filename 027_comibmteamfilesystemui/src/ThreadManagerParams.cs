/*
 * Property bag holding a tree root, copy file area path, patch and sync view DTOs, the owning
 * control and a refresh type.
 */
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.filesystem.ui
{
    class ThreadManagerParams
    {
        public TreeItem root { get; set; }
        public string cfa { get; set; }
        public PendingPatchesDTO patches { get; set; }
        public SyncViewDTO syncViewDto { get; set; }
        public PendingChangesControl control { get; set; }
        public ComputeChanges refreshType { get; set; }
    }
}
