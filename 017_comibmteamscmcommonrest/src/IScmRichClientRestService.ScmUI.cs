using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.common.rest
{
    public partial interface IScmRichClientRestService
    {
        /// <summary>
        /// For each versionable named by id, in order, the versionable in the component of the
        /// context (a workspace or stream), with the items directly below it when it is a folder.
        /// </summary>
        VersionableDTO[] getVersionableChildren(ParmsGetVersionableChildren parms, IProgressMonitor monitor);
    }
}
