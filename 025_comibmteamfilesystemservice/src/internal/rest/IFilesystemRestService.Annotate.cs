using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.service.@internal.rest
{
    public partial interface IFilesystemRestService
    {
        /// <summary>
        /// Each line of the file state, with the change set that last changed it.
        /// </summary>
        LineBlameDTO[] getBlame(ParmsGetBlame parms, IProgressMonitor monitor);
    }
}
