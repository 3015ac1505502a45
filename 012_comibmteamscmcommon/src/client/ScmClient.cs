using System;
using System.Linq;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.client
{
    /// <summary>
    /// Stateless singleton that reads workspaces, streams and their contents from the SCM service
    /// of a repository; every call looks the service up again for the given repository.
    /// </summary>
    public partial class ScmClient
    {
        /// <summary>
        /// How ParmsGetVersionables names a workspace or stream as the context of a path.
        /// </summary>
        public const string WORKSPACE_NAMESPACE = "com.ibm.team.scm";
        public const string WORKSPACE_TYPE = "Workspace";

        private static readonly ScmClient instance = new ScmClient();

        public static ScmClient DefaultInstance
        {
            get { return instance; }
        }

        private ScmClient()
        {
        }

        private static IScmRichClientRestService GetScmRichClientRestService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetModeledRestServiceInterface<IScmRichClientRestService>();
        }

        /// <summary>
        /// The components that the workspace or stream holds now, none when it holds none.
        /// </summary>
        public Component[] GetComponentsByWorkspace(ITeamRepository repository, String workspaceItemId, IProgressMonitor monitor)
        {
            Workspace workspace = GetScmRichClientRestService(repository).getWorkspace(workspaceItemId, monitor);
            if (workspace == null || workspace.CurrentComponentFlows == null)
            {
                return new Component[0];
            }
            return workspace.CurrentComponentFlows.Select(flow => flow.Component).ToArray();
        }

        /// <summary>
        /// The versionable at the path ("/" for the root folder) of the component in the workspace
        /// or stream, with the items directly below it.
        /// </summary>
        public VersionableDTO GetVersionableForPath(ITeamRepository repository, String workspaceItemId, String componentItemId, String path, IProgressMonitor monitor)
        {
            ParmsGetVersionables parms = new ParmsGetVersionables()
            {
                contextItemNamespace = WORKSPACE_NAMESPACE,
                contextItemType = WORKSPACE_TYPE,
                contextItemId = workspaceItemId,
                componentItemId = componentItemId,
                paths = new String[] { path }
            };
            VersionableDTO[] versionables = GetScmRichClientRestService(repository).getVersionables(parms, monitor);
            return versionables != null && versionables.Length > 0 ? versionables[0] : null;
        }
    }
}
