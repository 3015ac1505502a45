using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.rich.rest.dto
{
    /// <summary>
    /// A reference to an item by its id and the name of its item type ("ProjectArea",
    /// "TeamArea", "Contributor", or a versionable's, as the lock search reads its files).
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmHandle : Value, com.ibm.team.scm.IVersionableHandle
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "itemType", Order = 2)]
        public String ItemType { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmComponent : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public String Name { get; set; }

        [DataMember(Name = "owner", Order = 3)]
        public ScmHandle Owner { get; set; }

        /// <summary>
        /// Who may read the component, and the project area a project scope defers to.
        /// </summary>
        [DataMember(Name = "visibility", Order = 4)]
        public String Visibility { get; set; }

        [DataMember(Name = "projectAreaVisibility", Order = 5)]
        public String ProjectAreaVisibility { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmContributor : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public String Name { get; set; }

        [DataMember(Name = "userId", Order = 3)]
        public String UserId { get; set; }

        [DataMember(Name = "emailAddress", Order = 4)]
        public String EmailAddress { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmContributorList : Value
    {
        [DataMember(Name = "contributors", Order = 1)]
        public ScmContributor[] Contributors { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmProcessAreaResult : Value
    {
        [DataMember(Name = "processAreas", Order = 1)]
        public ScmProcessArea[] ProcessAreas { get; set; }
    }

    /// <summary>
    /// The locks held in one stream, by component and contributor.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class WorkspaceLocks : Value
    {
        [DataMember(Name = "workspace", Order = 1)]
        public ScmHandle Workspace { get; set; }

        [DataMember(Name = "componentLocks", Order = 2)]
        public ComponentLocks[] ComponentLocks { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ComponentLocks : Value
    {
        [DataMember(Name = "component", Order = 1)]
        public ScmHandle Component { get; set; }

        [DataMember(Name = "contributorLocks", Order = 2)]
        public ContributorLocks[] ContributorLocks { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ContributorLocks : Value
    {
        [DataMember(Name = "contributor", Order = 1)]
        public ScmHandle Contributor { get; set; }

        [DataMember(Name = "versionables", Order = 2)]
        public ScmHandle[] Versionables { get; set; }
    }

    /// <summary>
    /// Who may read each versionable asked about.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmVersionablePermissionsResult : Value
    {
        [DataMember(Name = "reports", Order = 1)]
        public ScmVersionablePermissionsReport[] Reports { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmVersionablePermissionsReport : Value
    {
        [DataMember(Name = "versionable", Order = 1)]
        public ScmHandle Versionable { get; set; }

        /// <summary>
        /// "true" when the caller may not read the versionable.
        /// </summary>
        [DataMember(Name = "isReportOfInaccessible", Order = 2)]
        public String IsReportOfInaccessible { get; set; }

        /// <summary>
        /// The scope its read access is limited to; its ItemType names the scope.
        /// </summary>
        [DataMember(Name = "readContext", Order = 3)]
        public ScmHandle ReadContext { get; set; }

        [DataMember(Name = "readContextLabel", Order = 4)]
        public String ReadContextLabel { get; set; }
    }
}

namespace com.ibm.team.scm
{
    /// <summary>
    /// What a workspace and stream search looks for.
    /// </summary>
    public enum SelectionType
    {
        COMMON,
        WORKSPACE,
        STREAM,
        WORKSPACES = WORKSPACE
    }
}
