using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// A workspace, stream or snapshot of a repository that change sets are resolved in; type is
    /// "workspace" or "baselineset".
    /// </summary>
    public class ParmsContext : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string itemId;
        public string type;
    }

    /// <summary>
    /// How change sets are described: in which context, with their changes, and with the folders
    /// of the changes listed among them.
    /// </summary>
    public class ParmsResolveChangeSet : IValidatingParameterWrapper
    {
        public ParmsContext context;
        public bool includeChanges;
        public bool includeFoldersInChangeLists;
    }

    /// <summary>
    /// The change sets with the ids, of the repository, described as settings says.
    /// </summary>
    public class ParmsGetChangeSets : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string[] changeSetItemIds;
        public ParmsResolveChangeSet settings;
    }

    /// <summary>
    /// The baselines of a component: all of the repository's, or, with a workspace, that
    /// workspace's baseline history of it (at most max entries).
    /// </summary>
    public class ParmsGetBaselines : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string componentItemId;
        public string workspaceItemId;
        public int max;
    }

    /// <summary>
    /// Deletes the content of a state of a file item; force deletes it even when other states
    /// still share that content.
    /// </summary>
    public class ParmsDeleteContent : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string itemId;
        public string stateId;
        public bool force;
    }
}
