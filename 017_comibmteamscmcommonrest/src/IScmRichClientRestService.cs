using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;
using com.ibm.team.scm;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.common.rest
{
    /// <summary>
    /// The SCM service of the repository server that the client's views read workspaces, streams
    /// and their contents from.
    /// </summary>
    [RestServiceName("com.ibm.team.scm.common.internal.rest.IScmRichClientRestService")]
    public interface IScmRichClientRestService : ITeamModelledRestService
    {
        /// <summary>
        /// The workspace or stream with the components it holds now.
        /// </summary>
        Workspace getWorkspace(String workspaceItemId, IProgressMonitor monitor);

        /// <summary>
        /// For each path, in order, the versionable at that path of the component in the context
        /// (a workspace or stream), with the items directly below it; its Versionable is null when
        /// nothing is at the path.
        /// </summary>
        VersionableDTO[] getVersionables(ParmsGetVersionables parms, IProgressMonitor monitor);
    }
}
