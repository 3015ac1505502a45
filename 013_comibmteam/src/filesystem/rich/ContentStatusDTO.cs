using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rich.rest.dto
{
    /// <summary>
    /// Whether the content of a file state is still stored, and when its content was deleted, who
    /// deleted it and when (milliseconds since 1970).
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rich.rest.dto")]
    public class ContentStatusDTO : Value
    {
        [DataMember(Name = "fileItemId", Order = 1)]
        public String FileItemId { get; set; }

        [DataMember(Name = "fileItemStateId", Order = 2)]
        public String FileItemStateId { get; set; }

        [DataMember(Name = "deleted", Order = 3)]
        public bool Deleted { get; set; }

        [DataMember(Name = "deletedByContributorName", Order = 4)]
        public String DeletedByContributorName { get; set; }

        [DataMember(Name = "deletedOn", Order = 5)]
        public long DeletedOn { get; set; }
    }
}
