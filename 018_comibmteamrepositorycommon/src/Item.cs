namespace com.ibm.team.repository {
    using System.Runtime.Serialization;

    /// <summary>
    /// A reference to an item of the repository: its item id and the name of its model type
    /// (for example "com.ibm.team.repository.Contributor").
    /// </summary>
    public interface IItemHandle {
        string ItemId { get; }

        string TypeName { get; }
    }

    /// <summary>
    /// A reference to an auditable item, one whose states the repository keeps (workspaces,
    /// contributors, process areas).
    /// </summary>
    public interface IAuditableHandle : IItemHandle {
    }

    /// <summary>
    /// Base of the items of the repository model. The type name is the item class's full name,
    /// so a com.ibm.team.scm.Folder reports "com.ibm.team.scm.Folder".
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.repository")]
    public class Item : IItemHandle {
        [DataMember(Name = "itemId")]
        public string ItemId { get; set; }

        /// <summary>
        /// The id of the item's state that this copy holds.
        /// </summary>
        [DataMember(Name = "stateId")]
        public string StateId { get; set; }

        public string TypeName {
            get { return GetType().FullName; }
        }
    }
}
