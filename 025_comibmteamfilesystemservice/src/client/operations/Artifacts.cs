using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.filesystem.client.operations
{
    /// <summary>
    /// Where a change set or baseline of the sync view stands against the flow target.
    /// </summary>
    public enum ArtifactStatus
    {
        Outgoing,
        Incoming,
        Suspended,
        /// <summary>
        /// A suspended change set that is also incoming from the flow target.
        /// </summary>
        INCOMING_SUSPENDED
    }

    /// <summary>
    /// A node of the pending changes of a sandbox (cfa) as the operations take it: each artifact
    /// holds the sync DTO it stands for and the artifact of the node it hangs below, so the
    /// workspace, component and change set of any node can be read off its chain.
    /// </summary>
    public abstract class PendingChangesArtifact
    {
        /// <summary>
        /// The sandbox (copy file area) whose sync view the node comes from.
        /// </summary>
        public readonly String cfa;

        protected PendingChangesArtifact(String cfa)
        {
            this.cfa = cfa;
        }
    }

    public class WorkspaceArtifact : PendingChangesArtifact
    {
        public readonly WorkspaceSyncDTO contextWorkspace;

        public WorkspaceArtifact(String cfa, WorkspaceSyncDTO contextWorkspace)
            : base(cfa)
        {
            this.contextWorkspace = contextWorkspace;
        }
    }

    public class ComponentArtifact : PendingChangesArtifact
    {
        public readonly WorkspaceArtifact workspaceArtifact;
        public readonly ComponentSyncDTO component;

        public ComponentArtifact(WorkspaceArtifact workspaceArtifact, ComponentSyncDTO component)
            : base(workspaceArtifact == null ? null : workspaceArtifact.cfa)
        {
            this.workspaceArtifact = workspaceArtifact;
            this.component = component;
        }
    }

    public class BaselineArtifact : PendingChangesArtifact
    {
        public readonly ComponentArtifact componentArtifact;
        public readonly BaselineSyncDTO baseline;
        public readonly ArtifactStatus status;

        public BaselineArtifact(ComponentArtifact componentArtifact, BaselineSyncDTO baseline, ArtifactStatus status)
            : base(componentArtifact == null ? null : componentArtifact.cfa)
        {
            this.componentArtifact = componentArtifact;
            this.baseline = baseline;
            this.status = status;
        }
    }

    public class ChangeSetArtifact : PendingChangesArtifact
    {
        public readonly ComponentArtifact componentArtifact;
        public readonly ChangeSetSyncDTO changeSet;
        public readonly ArtifactStatus status;

        public ChangeSetArtifact(ComponentArtifact componentArtifact, ChangeSetSyncDTO changeSet, ArtifactStatus status)
            : base(componentArtifact == null ? null : componentArtifact.cfa)
        {
            this.componentArtifact = componentArtifact;
            this.changeSet = changeSet;
            this.status = status;
        }
    }

    public class ChangeArtifact : PendingChangesArtifact
    {
        public readonly ChangeSetArtifact changeSetArtifact;
        public readonly ChangeSyncDTO change;

        public ChangeArtifact(ChangeSetArtifact changeSetArtifact, ChangeSyncDTO change)
            : base(changeSetArtifact == null ? null : changeSetArtifact.cfa)
        {
            this.changeSetArtifact = changeSetArtifact;
            this.change = change;
        }
    }

    public class ChangeFolderArtifact : PendingChangesArtifact
    {
        public readonly ChangeSetArtifact changeSetArtifact;
        public readonly List<ChangeSyncDTO> changes;

        public ChangeFolderArtifact(ChangeSetArtifact changeSetArtifact, List<ChangeSyncDTO> changes)
            : base(changeSetArtifact == null ? null : changeSetArtifact.cfa)
        {
            this.changeSetArtifact = changeSetArtifact;
            this.changes = changes;
        }
    }

    public class LocalChangeArtifact : PendingChangesArtifact
    {
        public readonly ComponentArtifact componentArtifact;
        public readonly LocalChangeSyncDTO localChange;

        public LocalChangeArtifact(ComponentArtifact componentArtifact, LocalChangeSyncDTO localChange)
            : base(componentArtifact == null ? null : componentArtifact.cfa)
        {
            this.componentArtifact = componentArtifact;
            this.localChange = localChange;
        }
    }

    public class ConflictArtifact : PendingChangesArtifact
    {
        public readonly ComponentArtifact componentArtifact;
        public readonly ConflictSyncDTO conflict;

        public ConflictArtifact(ComponentArtifact componentArtifact, ConflictSyncDTO conflict)
            : base(componentArtifact == null ? null : componentArtifact.cfa)
        {
            this.componentArtifact = componentArtifact;
            this.conflict = conflict;
        }
    }

    /// <summary>
    /// A folder of unresolved items: its local changes and its conflicts (either may be null).
    /// </summary>
    public class UnresolvedFolderArtifact : PendingChangesArtifact
    {
        public readonly ComponentArtifact componentArtifact;
        public readonly List<LocalChangeSyncDTO> localChanges;
        public readonly List<ConflictSyncDTO> conflicts;

        public UnresolvedFolderArtifact(ComponentArtifact componentArtifact, List<LocalChangeSyncDTO> localChanges, List<ConflictSyncDTO> conflicts)
            : base(componentArtifact == null ? null : componentArtifact.cfa)
        {
            this.componentArtifact = componentArtifact;
            this.localChanges = localChanges;
            this.conflicts = conflicts;
        }
    }

    public class WorkItemArtifact : PendingChangesArtifact
    {
        public readonly ChangeSetArtifact changeSetArtifact;
        public readonly WorkItemSyncDTO workItem;

        public WorkItemArtifact(ChangeSetArtifact changeSetArtifact, WorkItemSyncDTO workItem)
            : base(changeSetArtifact == null ? null : changeSetArtifact.cfa)
        {
            this.changeSetArtifact = changeSetArtifact;
            this.workItem = workItem;
        }
    }

    /// <summary>
    /// A pending patch of the sandbox: a change set to be merged as a patch.
    /// </summary>
    public class PatchArtifact : PendingChangesArtifact
    {
        public readonly ChangeSetSyncDTO patch;

        public PatchArtifact(String cfa, ChangeSetSyncDTO patch)
            : base(cfa)
        {
            this.patch = patch;
        }
    }

    public class PatchFolderArtifact : PendingChangesArtifact
    {
        public readonly PatchArtifact patchArtifact;
        public readonly List<ChangeSyncDTO> changes;

        public PatchFolderArtifact(PatchArtifact patchArtifact, List<ChangeSyncDTO> changes)
            : base(patchArtifact == null ? null : patchArtifact.cfa)
        {
            this.patchArtifact = patchArtifact;
            this.changes = changes;
        }
    }

    public class PatchChangeArtifact : PendingChangesArtifact
    {
        public readonly PatchArtifact patchArtifact;
        public readonly ChangeSyncDTO change;

        public PatchChangeArtifact(PatchArtifact patchArtifact, ChangeSyncDTO change)
            : base(patchArtifact == null ? null : patchArtifact.cfa)
        {
            this.patchArtifact = patchArtifact;
            this.change = change;
        }
    }

    /// <summary>
    /// The pending patches node of a sandbox, with all of its patches.
    /// </summary>
    public class PendingPatchesArtifact : PendingChangesArtifact
    {
        public readonly List<ChangeSetSyncDTO> patches;

        public PendingPatchesArtifact(String cfa, List<ChangeSetSyncDTO> patches)
            : base(cfa)
        {
            this.patches = patches;
        }
    }

    /// <summary>
    /// What to check in of one component: all of its unresolved changes, or the local changes
    /// listed; into the change set given, a new one, or the current one.
    /// </summary>
    public class CheckInArtifact
    {
        public readonly ComponentArtifact componentArtifact;
        public readonly List<LocalChangeSyncDTO> localChanges;
        public readonly ChangeSetSyncDTO changeSet;
        public readonly bool checkInAll;
        public readonly bool newChangeSet;

        public CheckInArtifact(ComponentArtifact componentArtifact, ChangeSetSyncDTO changeSet, bool checkInAll, bool newChangeSet)
        {
            this.componentArtifact = componentArtifact;
            this.changeSet = changeSet;
            this.checkInAll = checkInAll;
            this.newChangeSet = newChangeSet;
        }

        public CheckInArtifact(ComponentArtifact componentArtifact, List<LocalChangeSyncDTO> localChanges, ChangeSetSyncDTO changeSet, bool newChangeSet)
            : this(componentArtifact, changeSet, false, newChangeSet)
        {
            this.localChanges = localChanges;
        }
    }

    /// <summary>
    /// A workspace to replace: with the snapshot given, or (latest) with its flow target.
    /// </summary>
    public class WorkpaceToReplaceArtifact
    {
        public readonly WorkspaceArtifact workspaceArtifact;
        public readonly BaselineSetDTO snapshot;
        public readonly bool latest;

        public WorkpaceToReplaceArtifact(WorkspaceArtifact workspaceArtifact, BaselineSetDTO snapshot, bool latest)
        {
            this.workspaceArtifact = workspaceArtifact;
            this.snapshot = snapshot;
            this.latest = latest;
        }
    }
}
