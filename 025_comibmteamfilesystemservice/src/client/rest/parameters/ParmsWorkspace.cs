using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// Names a repository workspace: the repository it lives in and its item id.
    /// </summary>
    public class ParmsWorkspace : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string workspaceItemId;
    }
}
