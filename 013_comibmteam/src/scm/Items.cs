using System;
using System.Runtime.Serialization;
using com.ibm.team.repository;

namespace com.ibm.team.scm
{
    /// <summary>
    /// A repository workspace or, when Stream is set, a stream.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm")]
    public class Workspace : Item, IWorkspaceHandle
    {
        [DataMember(Name = "name")]
        public String Name { get; set; }

        /// <summary>
        /// True for a stream, false for a repository workspace.
        /// </summary>
        [DataMember(Name = "stream")]
        public bool Stream { get; set; }

        [DataMember(Name = "description")]
        public String Description { get; set; }

        /// <summary>
        /// The contributor who owns a workspace, or the project or team area that owns a stream.
        /// </summary>
        [DataMember(Name = "owner")]
        [Newtonsoft.Json.JsonConverter(typeof(com.ibm.team.filesystem.rest.client.core.ItemHandleConverter))]
        public IAuditableHandle Owner { get; set; }

        /// <summary>
        /// The components the workspace holds now, one flow entry each.
        /// </summary>
        [DataMember(Name = "currentComponentFlows")]
        public ComponentFlow[] CurrentComponentFlows { get; set; }
    }

    /// <summary>
    /// One component in a workspace's current configuration.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm")]
    public class ComponentFlow
    {
        [DataMember(Name = "component")]
        public Component Component { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm")]
    public class Component : Item, IComponentHandle
    {
        [DataMember(Name = "name")]
        public String Name { get; set; }

        /// <summary>
        /// The folder at the top of the component's tree.
        /// </summary>
        [DataMember(Name = "rootFolder")]
        public Folder RootFolder { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm")]
    public class Folder : Versionable
    {
    }

    [DataContract(Namespace = "com.ibm.team.scm")]
    public class ChangeSet : Item
    {
    }

    /// <summary>
    /// A baseline of a component; Id is its number within the component.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm")]
    public class Baseline : Item, IBaselineHandle
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }
    }
}
