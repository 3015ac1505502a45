using System;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// The end of a refresh of the pending changes view, on the view's thread: the tree is
    /// rebuilt from the sync view that the refresh read, and the view shows the tree, or its
    /// initial page when there is nothing to show.
    /// </summary>
    public partial class PendingChangesRefreshManager
    {
        private void RunCompleted(PendingChangesRefreshInput input, Result result, bool cancelled, Exception error)
        {
            RefreshCompleted.Show(control, input.treeItemRoots, result == null ? null : result.cfa,
                result == null ? null : result.syncViewDTO, result == null ? null : result.pendingPatchesDTO, cancelled, error);
        }
    }

    public partial class SyncViewRefresh
    {
        private void RunCompleted(SyncViewRefreshInput input, Result result, bool cancelled, Exception error)
        {
            RefreshCompleted.Show(control, input.treeItemRoots, result == null ? null : result.cfa,
                result == null ? null : result.syncViewDTO, result == null ? null : result.pendingPatchesDTO, cancelled, error);
        }
    }

    internal static class RefreshCompleted
    {
        internal static void Show(PendingChangesControl control, TreeItem treeItemRoots, string cfa,
            com.ibm.team.filesystem.rest.client.sync.SyncViewDTO syncViewDTO,
            com.ibm.team.filesystem.rest.client.sync.PendingPatchesDTO pendingPatchesDTO, bool cancelled, Exception error)
        {
            if (cancelled)
            {
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(control, FilesystemUIResources.PendingChangesViewTitle, FilesystemUIResources.ProblemComputingPendingChanges, error);
                return;
            }
            TreeItemsUtil.PopulatePendingChanges(treeItemRoots, cfa, syncViewDTO, pendingPatchesDTO);
            if (treeItemRoots.Count == 0)
            {
                control.SetInformationPage();
            }
            else
            {
                control.ShowPendingChangesTreeView();
                control.RrefreshFilterDataContext();
            }
        }
    }
}
