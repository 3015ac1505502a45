using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.sync
{
    /// <summary>
    /// The pending changes of a sandbox: every workspace that has components loaded in it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class SyncViewDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "workspaces", Order = 2)]
        public WorkspaceSyncDTO[] Workspaces { get; set; }
    }

    /// <summary>
    /// A workspace of the sync view and the flow target it is compared with.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class WorkspaceSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "workspaceItemId", Order = 2)]
        public string WorkspaceItemId { get; set; }

        [DataMember(Name = "workspaceName", Order = 3)]
        public string WorkspaceName { get; set; }

        [DataMember(Name = "repositoryUrl", Order = 4)]
        public string RepositoryUrl { get; set; }

        /// <summary>
        /// True while the client is logged in to the workspace's repository.
        /// </summary>
        [DataMember(Name = "repositoryLoggedIn", Order = 5)]
        public bool RepositoryLoggedIn { get; set; }

        [DataMember(Name = "targetWorkspaceItemId", Order = 6)]
        public string TargetWorkspaceItemId { get; set; }

        [DataMember(Name = "targetWorkspaceName", Order = 7)]
        public string TargetWorkspaceName { get; set; }

        [DataMember(Name = "targetRepositoryUrl", Order = 8)]
        public string TargetRepositoryUrl { get; set; }

        [DataMember(Name = "components", Order = 9)]
        public ComponentSyncDTO[] Components { get; set; }
    }

    /// <summary>
    /// A component of a sync view workspace: what it has outgoing to and incoming from its flow target, and what is not checked in yet.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class ComponentSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "componentItemId", Order = 2)]
        public string ComponentItemId { get; set; }

        [DataMember(Name = "componentName", Order = 3)]
        public string ComponentName { get; set; }

        /// <summary>
        /// True when the component is loaded in the sandbox.
        /// </summary>
        [DataMember(Name = "loaded", Order = 4)]
        public bool Loaded { get; set; }

        /// <summary>
        /// True when the flow target replaced the component with another configuration.
        /// </summary>
        [DataMember(Name = "replaced", Order = 5)]
        public bool Replaced { get; set; }

        [DataMember(Name = "privateType", Order = 6)]
        public bool PrivateType { get; set; }

        /// <summary>
        /// The component is in the workspace but not in its flow target.
        /// </summary>
        [DataMember(Name = "localAddedType", Order = 7)]
        public bool LocalAddedType { get; set; }

        /// <summary>
        /// The component was removed from the workspace but is still in its flow target.
        /// </summary>
        [DataMember(Name = "localRemovedType", Order = 8)]
        public bool LocalRemovedType { get; set; }

        /// <summary>
        /// The flow target has the component and the workspace does not.
        /// </summary>
        [DataMember(Name = "targetAddedType", Order = 9)]
        public bool TargetAddedType { get; set; }

        /// <summary>
        /// The flow target removed the component.
        /// </summary>
        [DataMember(Name = "targetRemovedType", Order = 10)]
        public bool TargetRemovedType { get; set; }

        [DataMember(Name = "targetWorkspaceItemId", Order = 11)]
        public string TargetWorkspaceItemId { get; set; }

        [DataMember(Name = "targetWorkspaceName", Order = 12)]
        public string TargetWorkspaceName { get; set; }

        [DataMember(Name = "targetRepositoryUrl", Order = 13)]
        public string TargetRepositoryUrl { get; set; }

        [DataMember(Name = "targetRepositoryLoggedIn", Order = 14)]
        public bool TargetRepositoryLoggedIn { get; set; }

        /// <summary>
        /// The change set that new check-ins go to.
        /// </summary>
        [DataMember(Name = "currentOutgoingChangeSetItemId", Order = 15)]
        public string CurrentOutgoingChangeSetItemId { get; set; }

        [DataMember(Name = "outgoingChangeSetsAfterBasis", Order = 16)]
        public ChangeSetSyncDTO[] OutgoingChangeSetsAfterBasis { get; set; }

        [DataMember(Name = "incomingChangeSetsAfterBasis", Order = 17)]
        public ChangeSetSyncDTO[] IncomingChangeSetsAfterBasis { get; set; }

        [DataMember(Name = "outgoingBaselines", Order = 18)]
        public BaselineSyncDTO[] OutgoingBaselines { get; set; }

        [DataMember(Name = "incomingBaselines", Order = 19)]
        public BaselineSyncDTO[] IncomingBaselines { get; set; }

        /// <summary>
        /// Folders with changes that are not checked in.
        /// </summary>
        [DataMember(Name = "unresolved", Order = 20)]
        public UnresolvedFolderSyncDTO[] Unresolved { get; set; }

        /// <summary>
        /// Change sets suspended from the workspace.
        /// </summary>
        [DataMember(Name = "suspended", Order = 21)]
        public ChangeSetSyncDTO[] Suspended { get; set; }
    }

    /// <summary>
    /// An incoming or outgoing baseline of a component.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class BaselineSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "baselineItemId", Order = 2)]
        public string BaselineItemId { get; set; }

        /// <summary>
        /// The baseline's number within its component.
        /// </summary>
        [DataMember(Name = "baselineId", Order = 3)]
        public int BaselineId { get; set; }

        [DataMember(Name = "baselineName", Order = 4)]
        public string BaselineName { get; set; }

        [DataMember(Name = "creationDate", Order = 5)]
        public string CreationDate { get; set; }

        /// <summary>
        /// False until the baseline's change sets have been fetched into ChangeSets.
        /// </summary>
        [DataMember(Name = "changeSetsResolved", Order = 6)]
        public bool ChangeSetsResolved { get; set; }

        [DataMember(Name = "changeSets", Order = 7)]
        public ChangeSetSyncDTO[] ChangeSets { get; set; }
    }

    /// <summary>
    /// A change set of the sync view with its changes grouped by folder.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class ChangeSetSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "changeSetItemId", Order = 2)]
        public string ChangeSetItemId { get; set; }

        [DataMember(Name = "changeSetComment", Order = 3)]
        public string ChangeSetComment { get; set; }

        [DataMember(Name = "repositoryUrl", Order = 4)]
        public string RepositoryUrl { get; set; }

        [DataMember(Name = "componentItemId", Order = 5)]
        public string ComponentItemId { get; set; }

        [DataMember(Name = "componentName", Order = 6)]
        public string ComponentName { get; set; }

        [DataMember(Name = "authorContributorItemId", Order = 7)]
        public string AuthorContributorItemId { get; set; }

        [DataMember(Name = "authorContributorName", Order = 8)]
        public string AuthorContributorName { get; set; }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        [DataMember(Name = "lastChangeDate", Order = 9)]
        public long LastChangeDate { get; set; }

        [DataMember(Name = "lastChangeFormattedDate", Order = 10)]
        public string LastChangeFormattedDate { get; set; }

        /// <summary>
        /// True while the change set is still open for changes.
        /// </summary>
        [DataMember(Name = "isActive", Order = 11)]
        public bool IsActive { get; set; }

        /// <summary>
        /// How many of its changes the view does not show.
        /// </summary>
        [DataMember(Name = "hiddenChanges", Order = 12)]
        public int HiddenChanges { get; set; }

        [DataMember(Name = "changes", Order = 13)]
        public ChangeFolderSyncDTO[] Changes { get; set; }

        [DataMember(Name = "workItems", Order = 14)]
        public WorkItemSyncDTO[] WorkItems { get; set; }

        [DataMember(Name = "oslcLinks", Order = 15)]
        public OslcLinkDTO[] OslcLinks { get; set; }
    }

    /// <summary>
    /// The changes of a change set under one folder path.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class ChangeFolderSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "path", Order = 2)]
        public string Path { get; set; }

        [DataMember(Name = "changes", Order = 3)]
        public ChangeSyncDTO[] Changes { get; set; }

        /// <summary>
        /// The change to the folder itself, when the change set changes it.
        /// </summary>
        [DataMember(Name = "folderChange", Order = 4)]
        public ChangeSyncDTO FolderChange { get; set; }
    }

    /// <summary>
    /// A checked-in change to one versionable (file, folder or symbolic link); the *Type flags tell what kind of change it is.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class ChangeSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "versionableItemId", Order = 2)]
        public string VersionableItemId { get; set; }

        [DataMember(Name = "versionableName", Order = 3)]
        public string VersionableName { get; set; }

        [DataMember(Name = "versionableItemType", Order = 4)]
        public string VersionableItemType { get; set; }

        /// <summary>
        /// The versionable's path, as far as it is known.
        /// </summary>
        [DataMember(Name = "pathHint", Order = 5)]
        public string PathHint { get; set; }

        [DataMember(Name = "addType", Order = 6)]
        public bool AddType { get; set; }

        [DataMember(Name = "deleteType", Order = 7)]
        public bool DeleteType { get; set; }

        [DataMember(Name = "modifyType", Order = 8)]
        public bool ModifyType { get; set; }

        [DataMember(Name = "moveType", Order = 9)]
        public bool MoveType { get; set; }

        [DataMember(Name = "noopType", Order = 10)]
        public bool NoopType { get; set; }

        /// <summary>
        /// True when an incoming change touches a versionable that has outgoing or local changes too.
        /// </summary>
        [DataMember(Name = "potentialConflict", Order = 11)]
        public bool PotentialConflict { get; set; }

        [DataMember(Name = "beforeStateId", Order = 12)]
        public string BeforeStateId { get; set; }

        [DataMember(Name = "afterStateId", Order = 13)]
        public string AfterStateId { get; set; }

        /// <summary>
        /// The state merged in last, or null when the change holds no merge.
        /// </summary>
        [DataMember(Name = "lastMergeState", Order = 14)]
        public string LastMergeState { get; set; }
    }

    /// <summary>
    /// A change in the sandbox that is not checked in yet.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public partial class LocalChangeSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public string Name { get; set; }

        [DataMember(Name = "path", Order = 3)]
        public string Path { get; set; }

        /// <summary>
        /// The path before a move; equal to Path when the item did not move.
        /// </summary>
        [DataMember(Name = "originalPath", Order = 4)]
        public string OriginalPath { get; set; }

        [DataMember(Name = "targetVersionableItemId", Order = 5)]
        public string TargetVersionableItemId { get; set; }

        [DataMember(Name = "targetVersionableStateId", Order = 6)]
        public string TargetVersionableStateId { get; set; }

        [DataMember(Name = "additionType", Order = 7)]
        public bool AdditionType { get; set; }

        [DataMember(Name = "deletionType", Order = 8)]
        public bool DeletionType { get; set; }

        [DataMember(Name = "moveType", Order = 9)]
        public bool MoveType { get; set; }

        [DataMember(Name = "attributesType", Order = 10)]
        public bool AttributesType { get; set; }

        [DataMember(Name = "contentType", Order = 11)]
        public bool ContentType { get; set; }
    }

    /// <summary>
    /// A folder with local changes or conflicts that are not resolved.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class UnresolvedFolderSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "path", Order = 2)]
        public string Path { get; set; }

        [DataMember(Name = "localChanges", Order = 3)]
        public LocalChangeSyncDTO[] LocalChanges { get; set; }

        [DataMember(Name = "conflicts", Order = 4)]
        public ConflictSyncDTO[] Conflicts { get; set; }
    }

    /// <summary>
    /// A conflict between an outgoing and a proposed (incoming) change to one versionable.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class ConflictSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public string Name { get; set; }

        [DataMember(Name = "versionableItemId", Order = 3)]
        public string VersionableItemId { get; set; }

        [DataMember(Name = "versionableItemType", Order = 4)]
        public string VersionableItemType { get; set; }

        [DataMember(Name = "pathHint", Order = 5)]
        public string PathHint { get; set; }

        [DataMember(Name = "conflictTypeOutgoing", Order = 6)]
        public string ConflictTypeOutgoing { get; set; }

        [DataMember(Name = "conflictTypeProposed", Order = 7)]
        public string ConflictTypeProposed { get; set; }

        [DataMember(Name = "proposedContributorVersionableStateId", Order = 8)]
        public string ProposedContributorVersionableStateId { get; set; }
    }

    /// <summary>
    /// A work item linked to a change set.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class WorkItemSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "workItemItemId", Order = 2)]
        public string WorkItemItemId { get; set; }

        /// <summary>
        /// The work item's id and summary as one label.
        /// </summary>
        [DataMember(Name = "label", Order = 3)]
        public string Label { get; set; }
    }

    /// <summary>
    /// A link from a change set to an item of another application.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public partial class OslcLinkDTO : Value
    {
        [DataMember(Name = "targetUri", Order = 1)]
        public string TargetUri { get; set; }

        /// <summary>
        /// The title stored with the link.
        /// </summary>
        [DataMember(Name = "localDescription", Order = 2)]
        public string LocalDescription { get; set; }

        /// <summary>
        /// The title the target reports, when it could be fetched.
        /// </summary>
        [DataMember(Name = "resolvedDescription", Order = 3)]
        public string ResolvedDescription { get; set; }

        /// <summary>
        /// Extra information about the target, as XML.
        /// </summary>
        [DataMember(Name = "targetExtraInfo", Order = 4)]
        public string TargetExtraInfo { get; set; }

        [DataMember(Name = "repositoryUrl", Order = 5)]
        public string RepositoryUrl { get; set; }
    }
}
