namespace com.ibm.team.repository {
    using System.Runtime.Serialization;

    /// <summary>
    /// A user of the repository, as the server describes the logged-in user.
    /// </summary>
    [DataContract]
    public class Contributor {
        [DataMember(Name = "itemId")]
        public string ItemId { get; set; }

        /// <summary>
        /// The id the user logs in with.
        /// </summary>
        [DataMember(Name = "userId")]
        public string UserId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
