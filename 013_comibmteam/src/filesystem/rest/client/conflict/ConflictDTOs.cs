using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.conflict
{
    /// <summary>
    /// A conflicted item of a component: the versionable and its path in the sandbox.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.conflict")]
    public class ConflictedChangeDTO : Value
    {
        [DataMember(Name = "componentItemId", Order = 1)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "versionableItemId", Order = 2)]
        public String VersionableItemId { get; set; }

        [DataMember(Name = "path", Order = 3)]
        public PathDTO Path { get; set; }

        [DataMember(Name = "versionableItemType", Order = 4)]
        public String VersionableItemType { get; set; }
    }

    /// <summary>
    /// The result of resolving conflicts as merged (or with the local version), or what stopped it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.conflict")]
    public class ResolveAsMergedResultDTO : Value
    {
        [DataMember(Name = "outOfSyncShares", Order = 1)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        /// <summary>
        /// Other conflicts that must be resolved together with the ones asked for.
        /// </summary>
        [DataMember(Name = "missingRequiredChanges", Order = 2)]
        public ConflictedChangeDTO[] MissingRequiredChanges { get; set; }

        /// <summary>
        /// Conflicts whose content has not been merged yet.
        /// </summary>
        [DataMember(Name = "unmergedChanges", Order = 3)]
        public ConflictedChangeDTO[] UnmergedChanges { get; set; }
    }

    /// <summary>
    /// The result of resolving conflicts by merging them automatically.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.conflict")]
    public class ResolveAutoMergeResultDTO : Value
    {
        [DataMember(Name = "outOfSyncShares", Order = 1)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "missingRequiredChanges", Order = 2)]
        public ConflictedChangeDTO[] MissingRequiredChanges { get; set; }

        /// <summary>
        /// The content types for which no merger is registered.
        /// </summary>
        [DataMember(Name = "missingStorageMergers", Order = 3)]
        public String[] MissingStorageMergers { get; set; }

        [DataMember(Name = "numberConflictsResolved", Order = 4)]
        public int NumberConflictsResolved { get; set; }
    }

    /// <summary>
    /// What resolving with the proposed versions would need: conflicts whose proposed version has
    /// no parent folder in the workspace.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.conflict")]
    public class ResolveWithProposedEvaluationDTO : Value
    {
        [DataMember(Name = "needParentForResolution", Order = 1)]
        public ConflictedChangeDTO[] NeedParentForResolution { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.conflict")]
    public class ResolveWithProposedResultDTO : Value
    {
        [DataMember(Name = "outOfSyncShares", Order = 1)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "missingRequiredChanges", Order = 2)]
        public ConflictedChangeDTO[] MissingRequiredChanges { get; set; }
    }
}
