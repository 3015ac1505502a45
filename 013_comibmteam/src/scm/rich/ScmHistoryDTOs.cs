using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.rich.rest.dto
{
    /// <summary>
    /// A change set as the SCM rich client service describes it: its author, comment, last change
    /// and the work items (reasons) and OSLC links it is associated with.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmChangeSet : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "authorId", Order = 2)]
        public String AuthorId { get; set; }

        [DataMember(Name = "comment", Order = 3)]
        public String Comment { get; set; }

        [DataMember(Name = "dateModified", Order = 4)]
        public DateTime DateModified { get; set; }

        [DataMember(Name = "reasons", Order = 5)]
        public ScmReason[] Reasons { get; set; }

        [DataMember(Name = "oslcLinks", Order = 6)]
        public ScmOslcLink[] OslcLinks { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmChangeSetList : Value
    {
        [DataMember(Name = "changeSets", Order = 1)]
        public ScmChangeSet[] ChangeSets { get; set; }
    }

    /// <summary>
    /// A work item a change set is associated with: its label and its location.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmReason : Value
    {
        [DataMember(Name = "label", Order = 1)]
        public String Label { get; set; }

        [DataMember(Name = "location", Order = 2)]
        public String Location { get; set; }
    }

    /// <summary>
    /// A link of a change set to an item of another tool (a change request): where it points and
    /// the text of the target.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmOslcLink : Value
    {
        [DataMember(Name = "targetUri", Order = 1)]
        public String TargetUri { get; set; }

        [DataMember(Name = "targetComment", Order = 2)]
        public String TargetComment { get; set; }

        [DataMember(Name = "linkTypeId", Order = 3)]
        public String LinkTypeId { get; set; }

        [DataMember(Name = "targetContentType", Order = 4)]
        public String TargetContentType { get; set; }

        /// <summary>
        /// XML about the target, such as &lt;link uri="..."/&gt; naming the link item.
        /// </summary>
        [DataMember(Name = "targetExtraInfo", Order = 5)]
        public String TargetExtraInfo { get; set; }
    }

    /// <summary>
    /// The change sets that changed an item in a workspace (its context), newest first.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmItemHistory : Value
    {
        [DataMember(Name = "context", Order = 1)]
        public ScmHandle Context { get; set; }

        [DataMember(Name = "historyEntries", Order = 2)]
        public ScmHistoryEntry[] HistoryEntries { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmHistoryEntry : Value
    {
        [DataMember(Name = "changeSetItemId", Order = 1)]
        public String ChangeSetItemId { get; set; }

        /// <summary>
        /// The state of the item that the change set left.
        /// </summary>
        [DataMember(Name = "stateId", Order = 2)]
        public String StateId { get; set; }
    }

    /// <summary>
    /// The states an item went through inside one change set, oldest first.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmIntermediateHistory : Value
    {
        [DataMember(Name = "nodes", Order = 1)]
        public ScmIntermediateChangeNode[] Nodes { get; set; }
    }

    /// <summary>
    /// One state of an item inside a change set; Type is the kind of change that made it (see
    /// the history view's NodeType).
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmIntermediateChangeNode : Value
    {
        [DataMember(Name = "changeSetId", Order = 1)]
        public String ChangeSetId { get; set; }

        [DataMember(Name = "stateId", Order = 2)]
        public String StateId { get; set; }

        [DataMember(Name = "type", Order = 3)]
        public int Type { get; set; }

        [DataMember(Name = "date", Order = 4)]
        public String Date { get; set; }
    }
}
