using System;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client.operations
{
    public static partial class OpenCompareEditor
    {
        /// <summary>
        /// Opens the compare of a node of the pending changes view: a change of a change set or
        /// of a patch (its states before and after), or a local change (the file with the state
        /// it was changed from). Returns the path of the file.
        /// </summary>
        public static string ToCompare(PendingChangesArtifact artifact, IProgressMonitor monitor)
        {
            ChangeArtifact change = artifact as ChangeArtifact;
            if (change != null)
            {
                OpenOnChangeSet(change.changeSetArtifact.changeSet.RepositoryUrl, artifact.cfa, change.change, monitor);
                return change.change.PathHint;
            }
            PatchChangeArtifact patchChange = artifact as PatchChangeArtifact;
            if (patchChange != null)
            {
                OpenOnChangeSet(patchChange.patchArtifact.patch.RepositoryUrl, artifact.cfa, patchChange.change, monitor);
                return patchChange.change.PathHint;
            }
            LocalChangeArtifact localChange = artifact as LocalChangeArtifact;
            if (localChange != null)
            {
                OpenOnChangeAndLocal(localChange.componentArtifact.workspaceArtifact.contextWorkspace.RepositoryUrl, artifact.cfa,
                    localChange.localChange.TargetVersionableItemId, localChange.localChange.TargetVersionableStateId, localChange.localChange.Path, monitor);
                return localChange.localChange.Path;
            }
            throw new ArgumentException("Nothing to compare: " + artifact);
        }

        /// <summary>
        /// Opens the merge of a conflict of the pending changes view; returns the path of the file.
        /// </summary>
        public static string ToMerge(PendingChangesArtifact artifact, IProgressMonitor monitor)
        {
            ConflictArtifact conflict = artifact as ConflictArtifact;
            if (conflict == null)
            {
                throw new ArgumentException("Nothing to merge: " + artifact);
            }
            ToMerge(artifact.cfa, conflict.conflict.VersionableItemId, monitor);
            return conflict.conflict.PathHint;
        }
    }
}
