using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;
using com.ibm.team.scm;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.common.rest
{
    /// <summary>
    /// The SCM service of the repository server that the client's views read workspaces, streams
    /// and their contents from.
    /// </summary>
    [RestServiceName("com.ibm.team.scm.common.internal.rest.IScmRichClientRestService")]
    public partial interface IScmRichClientRestService : ITeamModelledRestService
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

        /// <summary>
        /// The contributors with the ids, each with its name.
        /// </summary>
        ScmContributorList getContributors(ParmsGetContributors parms, IProgressMonitor monitor);

        /// <summary>
        /// The project and team areas with the ids, each with its name.
        /// </summary>
        ScmProcessAreaResult getProcessAreas2(ParmsGetProcessAreas parms, IProgressMonitor monitor);

        /// <summary>
        /// The components with their owners, as ParmsGetComponents selects them.
        /// </summary>
        ScmComponent[] getComponents(ParmsGetComponents parms, IProgressMonitor monitor);

        /// <summary>
        /// Who may read each versionable.
        /// </summary>
        ScmVersionablePermissionsResult getVersionablePermissions(ParmsGetVersionablePermissions parms, IProgressMonitor monitor);
    }
}
