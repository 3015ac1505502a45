using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm
{
    /// <summary>
    /// A snapshot: a set of baselines, one per component of a workspace or stream.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm")]
    public class BaselineSet : Value
    {
        [DataMember(Name = "itemId")]
        public String ItemId { get; set; }

        /// <summary>The item ids of the snapshot's baselines.</summary>
        [DataMember(Name = "baselineItemIds")]
        public String[] BaselineItemIds { get; set; }
    }
}
