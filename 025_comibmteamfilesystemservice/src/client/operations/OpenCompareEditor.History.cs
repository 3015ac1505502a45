/*
 * Both methods fill a ParmsShowItemCompare and pass it, with the sandbox, to
 * FilesystemClient.DefaultInstance.ShowItemCompare, which opens a compare of two states of one
 * versionable. They differ only in where the item type, the states, the path hints and the labels
 * come from.
 */
using System;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client.operations
{
    public static partial class OpenCompareEditor
    {
        /// <summary>
        /// Compares the states before and after the change of a change set.
        /// </summary>
        public static void OpenOnChangeSet(String repositoryUrl, String sandbox, ChangeSyncDTO change, IProgressMonitor monitor)
        {
            // A ChangeSyncDTO has only one path hint, so both sides get the same path, even when
            // the change moved or renamed the item. No label suffixes are set.
            FilesystemClient.DefaultInstance.ShowItemCompare(sandbox, new ParmsShowItemCompare
            {
                repositoryUrl = repositoryUrl,
                versionableItemType = change.VersionableItemType,
                itemId = change.VersionableItemId,
                beforeStateId = change.BeforeStateId,
                afterStateId = change.AfterStateId,
                beforePathHint = change.PathHint,
                afterPathHint = change.PathHint
            }, monitor);
        }

        /// <summary>
        /// Compares two states of a file, each shown with its path and label.
        /// </summary>
        public static void OpenOnRawChange(String repositoryUrl, String sandbox, String fileItemId, String beforeStateId, String beforePathHint,
            String afterStateId, String afterPathHint, String beforeLabel, String afterLabel, IProgressMonitor monitor)
        {
            // The item type is fixed to "file", so the caller must pass a file's item id and file
            // states. The labels are the only values that name the two sides apart.
            FilesystemClient.DefaultInstance.ShowItemCompare(sandbox, new ParmsShowItemCompare
            {
                repositoryUrl = repositoryUrl,
                versionableItemType = "file",
                itemId = fileItemId,
                beforeStateId = beforeStateId,
                afterStateId = afterStateId,
                beforePathHint = beforePathHint,
                afterPathHint = afterPathHint,
                beforeLabelSuffix = beforeLabel,
                afterLabelSuffix = afterLabel
            }, monitor);
        }
    }
}
