using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.changeset
{
    /// <summary>
    /// The result of a check-in: the change sets that took the changes, or what stopped it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class CheckInResultDTO : Value
    {
        [DataMember(Name = "cancelled", Order = 1)]
        public bool Cancelled { get; set; }

        [DataMember(Name = "changeSetsCommitted", Order = 2)]
        public String[] ChangeSetsCommitted { get; set; }

        [DataMember(Name = "outOfSyncShares", Order = 3)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "encodingFailures", Order = 4)]
        public ResourcePathDTO[] EncodingFailures { get; set; }

        [DataMember(Name = "lineDelimiterFailures", Order = 5)]
        public ResourcePathDTO[] LineDelimiterFailures { get; set; }

        [DataMember(Name = "brokenLinks", Order = 6)]
        public SymlinkWarningDTO[] BrokenLinks { get; set; }

        [DataMember(Name = "nonInteroperableLinks", Order = 7)]
        public SymlinkWarningDTO[] NonInteroperableLinks { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class UndoCheckedInChangesResultDTO : CheckInResultDTO
    {
    }

    /// <summary>
    /// What kept a commit from going through.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class CommitDilemmaDTO : Value
    {
        [DataMember(Name = "brokenLinks", Order = 1)]
        public SymlinkWarningDTO[] BrokenLinks { get; set; }

        [DataMember(Name = "encodingFailures", Order = 2)]
        public ResourcePathDTO[] EncodingFailures { get; set; }

        [DataMember(Name = "lineDelimiterFailures", Order = 3)]
        public ResourcePathDTO[] LineDelimiterFailures { get; set; }

        [DataMember(Name = "nonInteroperableLinks", Order = 4)]
        public SymlinkWarningDTO[] NonInteroperableLinks { get; set; }

        [DataMember(Name = "predecessorDeletedShareables", Order = 5)]
        public ShareableDTO[] PredecessorDeletedShareables { get; set; }
    }

    /// <summary>
    /// What updating the sandbox met: files backed up to the shed, deleted content.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class SandboxUpdateDilemmaDTO : Value
    {
        [DataMember(Name = "backedUpToShed", Order = 1)]
        public ShareableDTO[] BackedUpToShed { get; set; }

        [DataMember(Name = "deletedContentShareables", Order = 2)]
        public ShareableDTO[] DeletedContentShareables { get; set; }
    }

    /// <summary>
    /// What updating the workspace met: items that could not be updated, shares to add beside.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class UpdateDilemmaDTO : Value
    {
        [DataMember(Name = "inaccessibleForUpdate", Order = 1)]
        public ShareableDTO[] InaccessibleForUpdate { get; set; }

        [DataMember(Name = "siblingSharesToAdd", Order = 2)]
        public ShareableDTO[] SiblingSharesToAdd { get; set; }
    }

    /// <summary>
    /// The result of accepting changes into a workspace and its sandbox.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public partial class WorkspaceUpdateResultDTO : Value
    {
        [DataMember(Name = "cancelled", Order = 1)]
        public bool Cancelled { get; set; }

        [DataMember(Name = "outOfSyncShares", Order = 2)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "commitDilemma", Order = 3)]
        public CommitDilemmaDTO CommitDilemma { get; set; }

        [DataMember(Name = "sandboxUpdateDilemma", Order = 4)]
        public SandboxUpdateDilemmaDTO SandboxUpdateDilemma { get; set; }

        [DataMember(Name = "updateDilemma", Order = 5)]
        public UpdateDilemmaDTO UpdateDilemma { get; set; }

        /// <summary>
        /// The workspaces whose components hold changes not checked in.
        /// </summary>
        [DataMember(Name = "configurationsWithUncheckedInChanges", Order = 6)]
        public WorkspaceComponentDTO[] ConfigurationsWithUncheckedInChanges { get; set; }
    }
}
