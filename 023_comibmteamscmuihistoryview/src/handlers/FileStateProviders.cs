/*
 * Two implementations of a provider that yields the id of a file state to load. One returns an id
 * fixed at construction and makes no remote call. The other looks up a change set in the file's
 * workspace and returns the after state of this file's change in it. Both answer through the same
 * interface method, which takes the repository and a progress monitor; a null result means no
 * state was found.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using FileItemWrapper = com.ibm.team.filesystem.common.wrappers.FileItemWrapper;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class SimpleFileStateProvider : IFileStateProvider
    {
        private readonly string fileStateId;

        public SimpleFileStateProvider(string fileStateId)
        {
            this.fileStateId = fileStateId;
        }

        /// <summary>
        /// Marks the monitor done at once, since there is no work to report, and ignores the
        /// repository.
        /// </summary>
        public string GetFileState(ITeamRepository rep, IProgressMonitor monitor)
        {
            ProgressMonitorUtil.Done(monitor);
            return fileStateId;
        }
    }

    public class AfterChangeSetFileStateProvider : IFileStateProvider
    {
        private readonly FileItemWrapper fileItem;
        private readonly string changeSetItemId;

        public AfterChangeSetFileStateProvider(FileItemWrapper fileItem, string changeSetItemId)
        {
            this.fileItem = fileItem;
            this.changeSetItemId = changeSetItemId;
        }

        public string GetFileState(ITeamRepository rep, IProgressMonitor monitor)
        {
            var fsClient = FilesystemClient.DefaultInstance;
            // The fetched change set is searched with the local helper; a null change set, or no
            // change for this file, gives null.
            var changeSet = fsClient.GetChangeSetInWorkspace(rep, fileItem.WorkspaceId, changeSetItemId, monitor);
            if (changeSet != null)
            {
                var change = FindChangeForFile(changeSet, fileItem.FileItemId);
                if (change != null)
                {
                    // The after state is the file's content as the change set left it.
                    return change.AfterStateId;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first change, across all folder groups, whose versionable item id equals the
        /// file id; null groups are skipped, and null is returned when nothing matches.
        /// </summary>
        protected static ChangeSyncDTO FindChangeForFile(ChangeSetSyncDTO changeSet, string fileItemId)
        {
            if (changeSet.Changes == null)
            {
                return null;
            }
            foreach (var folderChanges in changeSet.Changes)
            {
                if (folderChanges.Changes != null)
                {
                    foreach (var changeDTO in folderChanges.Changes)
                    {
                        if (changeDTO.VersionableItemId == fileItemId)
                        {
                            return changeDTO;
                        }
                    }
                }
            }
            return null;
        }
    }
}
