using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rich.rest.dto
{
    /// <summary>
    /// One line of a file state, annotated with the change set that last changed it: its author,
    /// its date (milliseconds since 1970), its comment and the reason it was made (its work
    /// items). A line that no change set is known for has no change set id.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rich.rest.dto")]
    public class LineBlameDTO : Value
    {
        [DataMember(Name = "lineNumber", Order = 1)]
        public int LineNumber { get; set; }

        [DataMember(Name = "changeSetItemId", Order = 2)]
        public String ChangeSetItemId { get; set; }

        [DataMember(Name = "authorName", Order = 3)]
        public String AuthorName { get; set; }

        [DataMember(Name = "date", Order = 4)]
        public long Date { get; set; }

        [DataMember(Name = "comment", Order = 5)]
        public String Comment { get; set; }

        [DataMember(Name = "reason", Order = 6)]
        public String Reason { get; set; }
    }
}
