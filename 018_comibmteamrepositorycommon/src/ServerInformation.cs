namespace com.ibm.team.repository.common {
    using System.Runtime.Serialization;

    /// <summary>
    /// What the server tells about itself at login: the id of its repository and the URI under
    /// which it publishes its links.
    /// </summary>
    [DataContract]
    public class ServerInformation {
        [DataMember(Name = "repositoryId")]
        public string RepositoryId { get; set; }

        /// <summary>
        /// The server's public URI, which may differ from the URI the connection uses.
        /// </summary>
        [DataMember(Name = "publicUri")]
        public string PublicUri { get; set; }
    }
}
