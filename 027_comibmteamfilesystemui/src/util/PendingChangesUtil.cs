using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.filesystem.ui.util
{
    /// <summary>
    /// Questions about the pending changes of the current sandbox, answered from its last sync
    /// view.
    /// </summary>
    public static class PendingChangesUtil
    {
        /// <summary>
        /// Whether the component has changes in the sandbox that are not checked in, in any of
        /// the workspaces that load it.
        /// </summary>
        public static bool ComponentHasUnresolvedChanges(string componentItemId)
        {
            SyncViewDTO syncView = SyncCache.Instance.GetSyncView();
            if (syncView == null || syncView.Workspaces == null)
            {
                return false;
            }
            foreach (WorkspaceSyncDTO workspace in syncView.Workspaces)
            {
                foreach (ComponentSyncDTO component in workspace.Components ?? new ComponentSyncDTO[0])
                {
                    if (component.ComponentItemId == componentItemId && component.Unresolved != null && component.Unresolved.Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The texts of renaming a file or folder of a sandbox.
    /// </summary>
    public static class FileSystemUILibraryConstants
    {
        public const string RenameFileTitle = "Rename File";
        public const string RenameFolderTitle = "Rename Folder";
        public const string NewNameMessage = "New name:";
        public const string RenameInRepository = "Rename in Repository";
        public const string CloseSolutionMessage = "Close the solution before renaming a top-level folder of the sandbox.";
        public const string RenameInRepositoryMessage = "Renaming {0} to {1}";
        public const string PromptForCheckin = "The folder has changes that are not checked in. Check them in before renaming the folder.";
        public const string RenameInRepositoryFailedTitle = "Rename Failed";
        public const string RenameInRepositoryFailedMessage = "Could not rename {0} to {1}.";
    }
}
