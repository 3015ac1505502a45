using com.ibm.team.repository;
using com.ibm.team.repository.common;


namespace com.ibm.team.scm.common
{
    /// <summary>
    /// Basic workspace details would be used while handling component editor in client and while CanvasAddSnapshot and AddWorkspaceComponents operations
    /// are fired from the ScmServiceOperations, use this rather than the Workspace.
    /// </summary>
    public class BasicWorkspaceDetails
    {
        /// <summary>
        /// Setters are private, so id and repository URL are fixed after construction; only name,
        /// stream flag and owner can change.
        /// </summary>
        public string ItemId { get; private set; }            // required
        public string repositoryUrl { get; private set; }
        public string Name { get; private set; }              // required
        public bool Stream { get; private set; }              // required
        public IAuditableHandle Owner {get;  set; }        // required

        /// <summary>
        /// All fields start null or false; callers must fill the required values before use.
        /// </summary>
        public BasicWorkspaceDetails() : this(null, null, null, false, null)
        { }

        public BasicWorkspaceDetails(string workspaceId, string repositoryUrl, string workspaceName, bool isStream, IAuditableHandle Owner)
        {
            ItemId = workspaceId;
            this.repositoryUrl = repositoryUrl;
            Name = workspaceName;
            Stream = isStream;
            this.Owner = Owner;
        }

        /// <summary>
        /// Kept alongside the private setter so the name can be updated after construction.
        /// </summary>
        public void setWorkspaceName(string workspaceName)
        {
            Name = workspaceName;
        }

        public void setStream(bool isStream)
        {
            Stream = isStream;
        }

        /// <summary>
        /// The workspace (or stream) that the details describe, for the calls that take one.
        /// </summary>
        public static implicit operator Workspace(BasicWorkspaceDetails details)
        {
            return details == null ? null : new Workspace { ItemId = details.ItemId, Name = details.Name, Stream = details.Stream, Owner = details.Owner };
        }

    }
}
