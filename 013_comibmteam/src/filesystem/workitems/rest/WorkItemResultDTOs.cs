using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.workitems.rest
{
    /// <summary>
    /// How many of the work items of a request the service could reach.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.workitems.rest")]
    public class WorkItemResultDTO : Value
    {
        [DataMember(Name = "numberOfUnreachableWorkItems", Order = 1)]
        public int NumberOfUnreachableWorkItems { get; set; }

        [DataMember(Name = "totalWorkItems", Order = 2)]
        public int TotalWorkItems { get; set; }
    }

    /// <summary>
    /// The answer of a deliver that also links (and resolves) work items.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.workitems.rest")]
    public class DeliverAndResolveResultDTO : DeliverResultDTO
    {
        [DataMember(Name = "workItemResult", Order = 20)]
        public WorkItemResultDTO WorkItemResult { get; set; }
    }

    /// <summary>
    /// The answer of a submit for review of change sets.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.workitems.rest")]
    public class SubmitForReviewResultDTO : SuspendResultDTO
    {
        [DataMember(Name = "cancelled", Order = 20)]
        public bool Cancelled { get; set; }

        [DataMember(Name = "workItemResult", Order = 21)]
        public WorkItemResultDTO WorkItemResult { get; set; }
    }
}
