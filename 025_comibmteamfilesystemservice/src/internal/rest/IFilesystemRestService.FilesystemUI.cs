/*
 * Adds two calls to the file system service: posting a change request and reading baselines, each
 * taking one parameter object.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.service.@internal.rest
{
    public partial interface IFilesystemRestService
    {
        void postAddChangeRequest(ParmsAddChangeRequest parms, IProgressMonitor monitor);

        /// <summary>
        /// Overloads the other getBaselines, which takes baseline ids and a component id, with one
        /// parameter object instead.
        /// </summary>
        GetBaselinesDTO getBaselines(ParmsGetBaselines parms, IProgressMonitor monitor);
    }
}
