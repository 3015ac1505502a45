// SCM REST DTOs of a change set as the work item views read it (com.ibm.team.scm.rest.dto).
using System.Runtime.Serialization;

namespace com.ibm.team.scm.rest.dto
{
    /// <summary>Why a change set exists: a linked work item, by label and location.</summary>
    [DataContract(Namespace = "com.ibm.team.scm.rest.dto")]
    public class ReasonDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "label")] public string Label { get; set; }
        /// <summary>The path of the linked item under "resource/".</summary>
        [DataMember(Name = "location")] public string Location { get; set; }
    }

    /// <summary>A change set: its item id, comment, last change (milliseconds) and reasons.</summary>
    [DataContract(Namespace = "com.ibm.team.scm.rest.dto")]
    public class ChangeSetDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "itemId")] public string ItemId { get; set; }
        [DataMember(Name = "comment")] public string Comment { get; set; }
        [DataMember(Name = "lastChangeDate")] public long LastChangeDate { get; set; }
        [DataMember(Name = "reasons")] public ReasonDTO[] Reasons { get; set; }
        [DataMember(Name = "author")] public com.ibm.team.scm.rich.rest.dto.ScmContributor Author { get; set; }

        /// <summary>The last change, in local time.</summary>
        public System.DateTime DateModified
        {
            get { return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(LastChangeDate).ToLocalTime(); }
        }
    }
}
