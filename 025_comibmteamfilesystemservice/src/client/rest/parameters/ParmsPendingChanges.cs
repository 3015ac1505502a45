using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// What a check-in does with files whose line delimiters or encoding cannot be kept:
    /// "continue" or "cancel".
    /// </summary>
    public class ParmsCommitDilemmaHandler : IValidatingParameterWrapper
    {
        public string lineDelimiterInstruction;
        public string encodingInstruction;
    }

    /// <summary>
    /// What an automatic merge does with files of a content type that has no merger: "continue"
    /// merges them as the general content type, "cancel" stops.
    /// </summary>
    public class ParmsMissingStorageMergerDilemmaHandler : IValidatingParameterWrapper
    {
        public string generalStorageMergerInstruction;
        public string generalContentType;
    }

    public class ParmsBaseline : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string baselineItemId;
    }

    /// <summary>
    /// The change sets of a baseline of a component that the active workspace has not got from
    /// its flow target (targetWorkspace).
    /// </summary>
    public class ParmsChangeSetsBaseline : IValidatingParameterWrapper
    {
        public ParmsWorkspace activeWorkspace;
        public ParmsBaseline baseline;
        public string componentItemId;
        public ParmsWorkspace targetWorkspace;
    }

    /// <summary>
    /// A conflict to resolve with the proposed version; a new name or parent folder is given when
    /// the proposed version has no parent in the workspace.
    /// </summary>
    public class ParmsConflictsToResolveWithProposed : IValidatingParameterWrapper
    {
        public string componentItemId;
        public string versionableItemId;
        public string newName;
        public string newParentFolderItemId;
    }

    public class ParmsResolveWithProposed : IValidatingParameterWrapper
    {
        public string sandboxPath;
        public ParmsWorkspace workspace;
        public ParmsConflictsToResolveWithProposed[] conflictsToResolve;
        /// <summary>"continue" or "cancel" when other conflicts must be resolved with these.</summary>
        public string missingRequiredChangesInstruction;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
    }

    public class ParmsMergePatch : IValidatingParameterWrapper
    {
        public string[] pendingPatchIds;
    }

    /// <summary>
    /// A node of the sandbox's sync view, by its id.
    /// </summary>
    public class ParmsSyncDescription : IValidatingParameterWrapper
    {
        public int id;
    }

    public class ParmsSyncSameOccurrences : IValidatingParameterWrapper
    {
        public int id;
    }

    /// <summary>
    /// Replaces the component of the workspace with the baseline.
    /// </summary>
    public class ParmsWorkspaceComponentReplaceWithBaseline : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public ParmsBaseline baseline;
    }

    /// <summary>
    /// Replaces the components of the workspace with those of the source workspace.
    /// </summary>
    public class ParmsWorkspaceReplaceWithWorkspace : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public ParmsWorkspace sourceWorkspace;
        public string[] componentItemIds;
    }

    /// <summary>
    /// The change request providers that the project areas link to.
    /// </summary>
    public class ParmsAssociateChangeRequestInfo : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string[] projectAreaItemIds;
    }

    /// <summary>
    /// The change sets of a workspace that an operation takes (and the component of each).
    /// </summary>
    public class ParmsWorkspaceChangeSets : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public string componentItemId;
        public string[] changeSetItemIds;
    }

    /// <summary>
    /// What to check in of a component of a workspace: the versionables given (all of its
    /// unresolved changes when none are), into the change set given, a new one (with the
    /// comment), or the current one.
    /// </summary>
    public class ParmsCheckInRequest : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public string componentItemId;
        public string changeSetItemId;
        public bool newChangeSet;
        public string comment;
        public string[] versionableItemIds;
    }

    public class ParmsCheckInChanges : IValidatingParameterWrapper
    {
        public string sandboxPath;
        public ParmsCheckInRequest[] requests;
        public ParmsCommitDilemmaHandler commitDilemmaHandler;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
    }

    /// <summary>
    /// What to deliver of a workspace to its flow target, or to accept into it from there: whole
    /// components, baselines, change sets.
    /// </summary>
    public class ParmsFlowRequest : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public string[] componentItemIds;
        public string[] baselineItemIds;
        public string[] changeSetItemIds;
    }

    public class ParmsDeliverChanges : IValidatingParameterWrapper
    {
        public string sandboxPath;
        public ParmsFlowRequest[] requests;
        public ParmsDeliverDilemmaHandler deliverDilemmaHandler;
        public ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
        public ParmsDeliveryRequiresHistoryReorderingDilemmaHandler deliveryRequiresHistoryReorderingDilemmaHandler;
    }

    /// <summary>
    /// An update of workspaces and the sandbox: accepting from the flow targets, replacing
    /// components with baselines or other workspaces, replacing workspaces with snapshots or
    /// their flow targets, replacing flow targets with workspaces, resuming change sets.
    /// </summary>
    public class ParmsWorkspaceUpdate : IValidatingParameterWrapper
    {
        public string sandboxPath;
        public ParmsFlowRequest[] accept;
        public ParmsWorkspaceComponentReplaceWithBaseline[] replaceWithBaselines;
        public ParmsWorkspaceReplaceWithWorkspace[] replaceWithWorkspaces;
        public ParmsReplaceWorkspace[] replaceWorkspaces;
        public ParmsFlowRequest[] replaceInFlowTarget;
        public ParmsWorkspaceChangeSets[] resume;
        public ParmsWorkspaceUpdateDilemmaHandler workspaceUpdateDilemmaHandler;
        public ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
        public ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler;
    }

    /// <summary>
    /// Replaces a workspace with a snapshot, or (latest) with its flow target.
    /// </summary>
    public class ParmsReplaceWorkspace : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public string snapshotItemId;
        public bool latest;
    }

    /// <summary>
    /// Changes to the change sets of workspaces that also touch the sandbox: suspend, discard,
    /// complete, make current.
    /// </summary>
    public class ParmsChangeSetsOperation : IValidatingParameterWrapper
    {
        public string sandboxPath;
        public ParmsWorkspaceChangeSets[] changeSets;
        public ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
        public ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler;
    }

    /// <summary>
    /// A conflict of a component of a workspace.
    /// </summary>
    public class ParmsConflict : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public string componentItemId;
        public string versionableItemId;
    }

    /// <summary>
    /// Resolves conflicts: merging them automatically, or as merged (with the content the
    /// sandbox has).
    /// </summary>
    public class ParmsResolveConflicts : IValidatingParameterWrapper
    {
        public string sandboxPath;
        public ParmsConflict[] conflicts;
        public string missingRequiredChangesInstruction;
        public string unmergedChangesInstruction;
        public ParmsMissingStorageMergerDilemmaHandler missingStorageMergerDilemmaHandler;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
    }

    /// <summary>
    /// Moves changes of a change set to another change set (or a new one).
    /// </summary>
    public class ParmsRelocateChanges : IValidatingParameterWrapper
    {
        public string sandboxPath;
        public ParmsWorkspace workspace;
        public string componentItemId;
        public string sourceChangeSetItemId;
        public string targetChangeSetItemId;
        public string[] versionableItemIds;
    }

    /// <summary>
    /// A snapshot of a workspace: its name, description and the components left out of it.
    /// </summary>
    public class ParmsCreateSnapshot : IValidatingParameterWrapper
    {
        public ParmsWorkspace workspace;
        public string name;
        public string description;
        public string[] excludedComponentItemIds;
    }

    /// <summary>
    /// The description of a node of the sync view: its items, each a category and a value.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.client.rest.parameters")]
    public class DescriptionSyncDTO : Value
    {
        [DataMember(Name = "items", Order = 1)]
        public DescriptionItemSyncDTO[] Items { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.client.rest.parameters")]
    public class DescriptionItemSyncDTO : Value
    {
        [DataMember(Name = "category", Order = 1)]
        public String Category { get; set; }

        [DataMember(Name = "value", Order = 2)]
        public String Value { get; set; }
    }

    public partial class ParmsWorkspaceUpdateDilemmaHandler
    {
        /// <summary>"continue", "no" or "cancel" when components would be added to or removed from the flow.</summary>
        public string componentFlowDirection;

        /// <summary>"continue", "no" or "cancel" when components would be replaced.</summary>
        public string componentReplacementCandidatesDirection;

        /// <summary>"continue" or "cancel" when active change sets overlap the ones to resume.</summary>
        public string activeChangeSetsOverlapDirection;
    }
}
