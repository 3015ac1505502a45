using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.common.rest
{
    public partial interface IScmRichClientRestService
    {
        /// <summary>
        /// The folders named by the parameters, each with the items directly below it.
        /// </summary>
        VersionableDTO[] getVersionableChildren(ParmsGetVersionableChildren parms, IProgressMonitor monitor);
    }
}
