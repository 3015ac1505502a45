using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.changeset
{
    /// <summary>
    /// The change sets of a repository that an accept could not take in order (a gap), to be
    /// accepted as a patch instead.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class GapChangeSetsDTO : Value
    {
        [DataMember(Name = "repositoryURL", Order = 1)]
        public String RepositoryURL { get; set; }

        [DataMember(Name = "changeSetItemIds", Order = 2)]
        public String[] ChangeSetItemIds { get; set; }
    }

    /// <summary>
    /// The pending patches that accepting change sets as a patch made in the sandbox.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class AcceptAsPatchDTO : Value
    {
        [DataMember(Name = "pendingPatchIds", Order = 1)]
        public String[] PendingPatchIds { get; set; }
    }

    /// <summary>
    /// A link from the project area to a change request provider: its label and the service
    /// that creates or selects change requests there.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class AssociateChangeRequestInfoDTO : Value
    {
        [DataMember(Name = "projectLinkLabel", Order = 1)]
        public String ProjectLinkLabel { get; set; }

        [DataMember(Name = "projectLinkTargetServiceUrl", Order = 2)]
        public String ProjectLinkTargetServiceUrl { get; set; }
    }

    /// <summary>
    /// A component whose delivery would reorder the history of the flow target.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class DeliveryRequiresHistoryReorderingDTO : Value
    {
        [DataMember(Name = "componentItemId", Order = 1)]
        public String ComponentItemId { get; set; }
    }

    /// <summary>
    /// The result of discarding change sets from a workspace, or what stopped it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.changeset")]
    public class DiscardResultDTO : Value
    {
        [DataMember(Name = "outOfSyncShares", Order = 1)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "configurationsWithUnCheckedInChanges", Order = 2)]
        public WorkspaceComponentDTO[] ConfigurationsWithUnCheckedInChanges { get; set; }
    }

    public partial class DeliverResultDTO
    {
        [DataMember(Name = "cancelled", Order = 1)]
        public bool Cancelled { get; set; }

        [DataMember(Name = "outOfSyncShares", Order = 2)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "configurationsWithUnCheckedInChanges", Order = 3)]
        public WorkspaceComponentDTO[] ConfigurationsWithUnCheckedInChanges { get; set; }

        /// <summary>
        /// True when the delivery would add components to or remove them from the flow target.
        /// </summary>
        [DataMember(Name = "componentsToFlow", Order = 4)]
        public bool ComponentsToFlow { get; set; }

        /// <summary>
        /// True when the flow target is not the workspace's default one.
        /// </summary>
        [DataMember(Name = "flowToNonDefaultTarget", Order = 5)]
        public bool FlowToNonDefaultTarget { get; set; }

        [DataMember(Name = "deliveryRequiresHistoryReordering", Order = 6)]
        public DeliveryRequiresHistoryReorderingDTO[] DeliveryRequiresHistoryReordering { get; set; }

        /// <summary>
        /// Locks of others that kept the delivery from going through.
        /// </summary>
        [DataMember(Name = "locksWereHeld", Order = 7)]
        public StreamLockReportDTO[] LocksWereHeld { get; set; }

        /// <summary>
        /// Locks of the user on the delivered files that may be released now.
        /// </summary>
        [DataMember(Name = "locksToRelease", Order = 8)]
        public StreamLockReportDTO[] LocksToRelease { get; set; }
    }

    public partial class SuspendResultDTO
    {
        [DataMember(Name = "outOfSyncShares", Order = 1)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "configurationsWithUnCheckedInChanges", Order = 2)]
        public WorkspaceComponentDTO[] ConfigurationsWithUnCheckedInChanges { get; set; }
    }

    public partial class WorkspaceUpdateResultDTO
    {
        /// <summary>
        /// The same list as ConfigurationsWithUncheckedInChanges, under the name the pending
        /// changes view reads it by.
        /// </summary>
        public WorkspaceComponentDTO[] ConfigurationsWithUnCheckedInChanges
        {
            get { return ConfigurationsWithUncheckedInChanges; }
            set { ConfigurationsWithUncheckedInChanges = value; }
        }

        /// <summary>
        /// Components the update would add to the workspace's flow (their item ids).
        /// </summary>
        [DataMember(Name = "componentFlowAdditions", Order = 7)]
        public String[] ComponentFlowAdditions { get; set; }

        [DataMember(Name = "componentFlowDeletions", Order = 8)]
        public String[] ComponentFlowDeletions { get; set; }

        /// <summary>
        /// Components the update would replace rather than update.
        /// </summary>
        [DataMember(Name = "componentReplacementCandidates", Order = 9)]
        public String[] ComponentReplacementCandidates { get; set; }

        /// <summary>
        /// Active change sets (item ids) that kept the update from going through.
        /// </summary>
        [DataMember(Name = "activeChangeSets", Order = 10)]
        public String[] ActiveChangeSets { get; set; }

        /// <summary>
        /// Active change sets that overlap with the change sets to accept or resume.
        /// </summary>
        [DataMember(Name = "activeChangeSetsOverlap", Order = 11)]
        public String[] ActiveChangeSetsOverlap { get; set; }

        [DataMember(Name = "changeSetsAlreadyInHistory", Order = 12)]
        public bool ChangeSetsAlreadyInHistory { get; set; }

        /// <summary>
        /// The change sets missing before those to accept, by repository.
        /// </summary>
        [DataMember(Name = "gap", Order = 13)]
        public GapChangeSetsDTO[] Gap { get; set; }
    }
}
