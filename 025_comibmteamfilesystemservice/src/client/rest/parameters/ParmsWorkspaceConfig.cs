using System;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// An ignore rule: the pattern, kept in the folder at directoryPath (relative to the sandbox
    /// root), applying to that folder only ("directory") or below it too ("recursive").
    /// </summary>
    public class ParmsJazzIgnoreRule : IValidatingParameterWrapper
    {
        public string sandboxRoot;
        public string directoryPath;
        public string scope;
        public string pattern;
    }

    public class ParmsChangeSet : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string changeSetItemId;
    }

    public class ParmsSetChangeSetComment : IValidatingParameterWrapper
    {
        public ParmsChangeSet changeSet;
        public string comment;
    }

    public class ParmsItemHandle : IValidatingParameterWrapper
    {
        public string itemId;
        public string itemTypeName;
        public string itemTypeNamespace;
    }

    public class ParmsVersionable : IValidatingParameterWrapper
    {
        public string itemId;
        /// <summary>"file", "folder" or "symbolic_link".</summary>
        public string versionableItemType;
    }

    /// <summary>
    /// Where a component's configuration comes from: a workspace, a stream or a baseline (the
    /// item and its type), of a repository.
    /// </summary>
    public class ParmsComponentSeed : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string itemId;
        public string itemTypeId;
        public string componentItemId;
    }

    /// <summary>
    /// Who may read the versionables of the component: the read context (none: public).
    /// </summary>
    public class ParmsSetVersionablePermissionsRequest : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string componentItemId;
        public ParmsItemHandle readContext;
        public ParmsVersionable[] versionables;
        /// <summary>The folder whose children get the read context too; none: the versionables only.</summary>
        public ParmsComponentSeed seed;
    }

    public class ParmsCreateBaselineRequest : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public string componentItemId;
        public string name;
        public string comment;
    }

    public class ParmsCreateBaselines : IValidatingParameterWrapper
    {
        public ParmsCreateBaselineRequest[] requests;
        public ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
        public ParmsCreateBaselineDilemmaHandler createBaselineDilemmaHandler;
        public ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler;
    }

    public class ParmsUndoLocalChangesRequest : IValidatingParameterWrapper
    {
        public string sandboxPath;
        public ParmsWorkspace workspace;
        public string componentItemId;
        public string[] versionableItemIds;
    }

    public class ParmsUndoLocalChanges : IValidatingParameterWrapper
    {
        public ParmsUndoLocalChangesRequest[] undoRequests;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
        public ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler;
    }

    public class ParmsUndoChanges : IValidatingParameterWrapper
    {
        public string changeSetItemId;
        public string[] versionableItemIds;
    }

    public class ParmsUndoCheckedInChanges : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public ParmsUndoChanges[] changesToUndo;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
        public ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler;
    }

    /// <summary>
    /// The answers the client gives ahead of time to what an operation may meet; each holds
    /// "continue", "cancel", "no" and the like.
    /// </summary>
    public class ParmsPendingChangesDilemmaHandler : IValidatingParameterWrapper
    {
        /// <summary>"check-in", "no" or "cancel": what to do with changes not checked in.</summary>
        public string pendingChangesInstruction;
    }

    public class ParmsOutOfSyncInstructions : IValidatingParameterWrapper
    {
        /// <summary>"cancel" or "continue" when a share is out of sync with its workspace.</summary>
        public string outOfSyncNoPendingChanges;
        public string outOfSyncWithPendingChanges;
    }

    public class ParmsSandboxUpdateDilemmaHandler : IValidatingParameterWrapper
    {
        /// <summary>Whether files that are overwritten go to the shed first, and deleted content is kept.</summary>
        public bool backupDilemmaHandler;
        public string deletedContentDirection;
    }

    public class ParmsCreateBaselineDilemmaHandler : IValidatingParameterWrapper
    {
        /// <summary>"continue" or "cancel" when a component has no changes since its last baseline.</summary>
        public string noChangesInstruction;
    }

    public class ParmsDeliverDilemmaHandler : IValidatingParameterWrapper
    {
        public string flowComponents;
        public string flowToNonDefault;
    }

    public class ParmsDeliveryRequiresHistoryReorderingDilemmaHandler : IValidatingParameterWrapper
    {
        public string deliveryRequiresHistoryReordering;
    }

    public partial class ParmsWorkspaceUpdateDilemmaHandler : IValidatingParameterWrapper
    {
        public string disappearingChangeSetsInstruction;
        public string noBackupBaselineInstruction;
    }

    /// <summary>
    /// A workspace or stream to create (no item id) or change, with its owner, read access,
    /// components and flow targets.
    /// </summary>
    public class ParmsSaveWorkspace : IValidatingParameterWrapper
    {
        public string workspaceItemId;
        public string name;
        public string description;
        public bool stream;
        public string ownerItemId;
        public string ownerType;
        public string visibility;
        public string projectAreaItemId;
        public string[] componentsToRemove;
        public string[] componentsToCreate;
        public ParmsComponentSeed[] componentsToAdd;
        public ParmsRenameComponent[] componentsToRename;
        public ParmsComponentOwner[] componentOwners;
        public ParmsFlowTarget[] flowTargets;
        public string[] flowTargetsToRemove;
    }

    public class ParmsRenameComponent : IValidatingParameterWrapper
    {
        public string componentItemId;
        public string name;
    }

    public class ParmsComponentOwner : IValidatingParameterWrapper
    {
        public string componentItemId;
        public string ownerItemId;
        public string ownerType;
    }

    public class ParmsFlowTarget : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string workspaceItemId;
        public bool defaultFlow;
        public bool currentFlow;
        public string[] scopedComponentItemIds;
    }
}
