using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;

namespace com.ibm.team.filesystem.service.@internal.rest
{
    /// <summary>
    /// The file system service of the repository server that the client reads file content from.
    /// </summary>
    [RestServiceName("com.ibm.team.filesystem.service.internal.rest.IFilesystemRestService")]
    public partial interface IFilesystemRestService : ITeamModelledRestService
    {
        /// <summary>
        /// The content of the file at the state, as it is stored.
        /// </summary>
        byte[] getContentForFileState(ParmsGetContentForFileState parms, IProgressMonitor monitor);
    }
}
