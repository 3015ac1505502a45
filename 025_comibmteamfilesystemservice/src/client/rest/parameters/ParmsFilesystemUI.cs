namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// A link from a change set to a change request: the change set (its web URI and comment
    /// label the link back), the change request's URI and label, and its repository when known.
    /// </summary>
    public class ParmsAddChangeRequest : IValidatingParameterWrapper
    {
        public string changeSetItemId;
        public string changeSetUri;
        public string changeSetComment;
        public string targetUri;
        public string label;
        public string targetRepositoryId;
        public string targetRepositoryUrl;
    }
}

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// The patches that wait to be merged in the workspaces of a repository, resolved in the
    /// settings' context.
    /// </summary>
    public class ParmsPendingPatches : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public ParmsResolveChangeSet settings;
    }

    /// <summary>
    /// Change sets of a repository to accept into the sandbox as a patch (reversed when asked,
    /// merged at once when asked), in the context of a workspace, baseline or snapshot.
    /// </summary>
    public class ParmsAcceptAsPatch : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string[] changeSetItemIds;
        public bool reverse;
        public bool merge;
        public ParmsContext context;
    }
}
