using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.core
{
    /// <summary>
    /// A baseline of a component as the file system service describes it. Id is the baseline's
    /// number within its component; dates are milliseconds since 1970-01-01 UTC.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class BaselineDTO : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "id", Order = 2)]
        public int Id { get; set; }

        [DataMember(Name = "name", Order = 3)]
        public String Name { get; set; }

        [DataMember(Name = "componentItemId", Order = 4)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "creationDate", Order = 5)]
        public long CreationDate { get; set; }

        [DataMember(Name = "creatorContributorName", Order = 6)]
        public String CreatorContributorName { get; set; }

        /// <summary>
        /// The repository the baseline is in.
        /// </summary>
        [DataMember(Name = "repositoryURL", Order = 7)]
        public String RepositoryURL { get; set; }
    }

    /// <summary>
    /// A snapshot (baseline set): one baseline per component of the workspace or stream it was
    /// taken from.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class BaselineSetDTO : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public String Name { get; set; }

        [DataMember(Name = "comment", Order = 3)]
        public String Comment { get; set; }

        [DataMember(Name = "creationDate", Order = 4)]
        public long CreationDate { get; set; }

        [DataMember(Name = "creatorContributorItemId", Order = 5)]
        public String CreatorContributorItemId { get; set; }

        [DataMember(Name = "baselineItemIds", Order = 6)]
        public String[] BaselineItemIds { get; set; }
    }
}
