using com.ibm.team.filesystem.rest;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.service.@internal.rest
{
    public partial interface IFilesystemRestService
    {
        /// <summary>
        /// For each file state, in order, whether its content is still stored.
        /// </summary>
        ContentStatusDTO[] getContentStatus(ParmsContentStatus parms, IProgressMonitor monitor);
    }
}
