using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.rich.rest.dto
{
    /// <summary>
    /// What a set of change sets changes, consolidated: per component, each item they change with
    /// its state before the first and after the last of them; the change sets themselves; and how
    /// many components the user may not read.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmConsolidatedChangesReport : Value
    {
        [DataMember(Name = "reports", Order = 1)]
        public ScmConsolidatedChangesComponentReport[] Reports { get; set; }

        [DataMember(Name = "changeSets", Order = 2)]
        public ScmChangeSet[] ChangeSets { get; set; }

        [DataMember(Name = "inaccessibleComponentCount", Order = 3)]
        public int InaccessibleComponentCount { get; set; }
    }

    /// <summary>
    /// The consolidated changes of one component; a next page descriptor above 0 says that more
    /// changes follow on another page.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmConsolidatedChangesComponentReport : Value
    {
        [DataMember(Name = "componentItemId", Order = 1)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "componentName", Order = 2)]
        public String ComponentName { get; set; }

        [DataMember(Name = "changes", Order = 3)]
        public ScmConsolidatedChange[] Changes { get; set; }

        [DataMember(Name = "inaccessibleCount", Order = 4)]
        public long InaccessibleCount { get; set; }

        [DataMember(Name = "nextPageDescriptor", Order = 5)]
        public int NextPageDescriptor { get; set; }
    }

    /// <summary>
    /// One item the change sets change: its parent folder, its states before and after them, and
    /// each change set's change to it, in order. Incomplete when the changes do not follow one
    /// another (a state between them is missing).
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmConsolidatedChange : Value
    {
        [DataMember(Name = "item", Order = 1)]
        public ScmVersionableHandle Item { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public String Name { get; set; }

        [DataMember(Name = "parentItemId", Order = 3)]
        public String ParentItemId { get; set; }

        [DataMember(Name = "initialStateId", Order = 4)]
        public String InitialStateId { get; set; }

        [DataMember(Name = "finalStateId", Order = 5)]
        public String FinalStateId { get; set; }

        [DataMember(Name = "incomplete", Order = 6)]
        public bool Incomplete { get; set; }

        [DataMember(Name = "changes", Order = 7)]
        public ScmConsolidatedChangeEntry[] Changes { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmVersionableHandle : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "itemType", Order = 2)]
        public String ItemType { get; set; }

        [DataMember(Name = "itemNamespace", Order = 3)]
        public String ItemNamespace { get; set; }
    }

    /// <summary>
    /// The change of one change set to an item: the states before and after it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmConsolidatedChangeEntry : Value
    {
        [DataMember(Name = "changeSetItemId", Order = 1)]
        public String ChangeSetItemId { get; set; }

        [DataMember(Name = "beforeStateId", Order = 2)]
        public String BeforeStateId { get; set; }

        [DataMember(Name = "afterStateId", Order = 3)]
        public String AfterStateId { get; set; }
    }

    /// <summary>
    /// The paths, in a workspace or stream, of the parent folders of a component's changed items;
    /// a parent the context does not hold has no path.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmConsolidatedChangeSetsPathReport : Value
    {
        [DataMember(Name = "componentItemId", Order = 1)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "parentPaths", Order = 2)]
        public ScmParentPath[] ParentPaths { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmParentPath : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "path", Order = 2)]
        public String Path { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmConsolidatedChangeSetsPathReportList : Value
    {
        [DataMember(Name = "reports", Order = 1)]
        public ScmConsolidatedChangeSetsPathReport[] Reports { get; set; }
    }
}
