using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.sync
{
    /// <summary>
    /// The snapshots (baseline sets) of a workspace or stream.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class GetBaselineSetsDTO : Value
    {
        [DataMember(Name = "baselineSets", Order = 1)]
        public BaselineSetDTO[] BaselineSets { get; set; }
    }

    /// <summary>
    /// The result of merging pending patches into the sandbox: whether some hunks failed to
    /// apply and whether any applied at all.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class MergePatchDTO : Value
    {
        [DataMember(Name = "someHunksFailed", Order = 1)]
        public bool SomeHunksFailed { get; set; }

        [DataMember(Name = "someHunksMatched", Order = 2)]
        public bool SomeHunksMatched { get; set; }
    }

    /// <summary>
    /// The patches waiting to be merged into a workspace, each as a change set.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class PendingPatchesDTO : Value
    {
        [DataMember(Name = "patches", Order = 1)]
        public ChangeSetSyncDTO[] Patches { get; set; }
    }

    /// <summary>
    /// One page of the result of an item query: the ids of the items found.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class ItemQueryPageDTO : Value
    {
        [DataMember(Name = "resultItemIds", Order = 1)]
        public String[] ResultItemIds { get; set; }
    }

    /// <summary>
    /// The other places of the sync view where the item of a node also shows (by node id), and
    /// where each one is.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class SameOccurrencesSyncDTO : Value
    {
        [DataMember(Name = "occurrences", Order = 1)]
        public OccurrenceSyncDTO[] Occurrences { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.sync")]
    public class OccurrenceSyncDTO : Value
    {
        [DataMember(Name = "id", Order = 1)]
        public int Id { get; set; }

        [DataMember(Name = "incoming", Order = 2)]
        public bool Incoming { get; set; }

        [DataMember(Name = "outgoing", Order = 3)]
        public bool Outgoing { get; set; }

        [DataMember(Name = "unresolved", Order = 4)]
        public bool Unresolved { get; set; }

        [DataMember(Name = "suspended", Order = 5)]
        public bool Suspended { get; set; }
    }
}

namespace com.ibm.team.filesystem.rest.client.sync
{
    public partial class LocalChangeSyncDTO
    {
        /// <summary>
        /// "file", "folder" or "symbolic_link".
        /// </summary>
        [DataMember(Name = "versionableItemType", Order = 12)]
        public string VersionableItemType { get; set; }
    }

    public partial class OslcLinkDTO
    {
        /// <summary>
        /// The kind of link (its link type id).
        /// </summary>
        [DataMember(Name = "linkTypeId", Order = 6)]
        public string LinkTypeId { get; set; }

        /// <summary>
        /// The content type of the linked resource, which tells a change request apart.
        /// </summary>
        [DataMember(Name = "targetContentType", Order = 7)]
        public string TargetContentType { get; set; }
    }
}
