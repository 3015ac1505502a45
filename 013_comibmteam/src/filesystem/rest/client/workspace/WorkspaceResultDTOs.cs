/*
 * Data contracts for the answers of workspace operations that can be blocked by out-of-sync shares
 * or by components with changes that are not checked in.
 */
using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.workspace
{
    /// <summary>
    /// The baselines that were made, or what stopped them.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.workspace")]
    public partial class CreateBaselineResultDTO : Value
    {
        /// <summary>
        /// Order 1 puts the made baselines first in the serialized member order.
        /// </summary>
        [DataMember(Name = "baselines", Order = 1)]
        public BaselineDTO[] Baselines { get; set; }

        /// <summary>
        /// The partial part in the snapshot file adds a member at Order 4, so orders 1 to 4 stay
        /// unique across both parts.
        /// </summary>
        [DataMember(Name = "outOfSyncShares", Order = 2)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "configurationsWithUnCheckedInChanges", Order = 3)]
        public WorkspaceComponentDTO[] ConfigurationsWithUnCheckedInChanges { get; set; }
    }

    /// <summary>
    /// The result of moving folders of a workspace to another component.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.workspace")]
    public class MoveFoldersInWorkspaceResultDTO : Value
    {
        /// <summary>
        /// The blocking lists use the same wire names as above but start at Order 1, because there
        /// are no baselines here.
        /// </summary>
        [DataMember(Name = "outOfSyncShares", Order = 1)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "configurationsWithUnCheckedInChanges", Order = 2)]
        public WorkspaceComponentDTO[] ConfigurationsWithUnCheckedInChanges { get; set; }
    }
}
