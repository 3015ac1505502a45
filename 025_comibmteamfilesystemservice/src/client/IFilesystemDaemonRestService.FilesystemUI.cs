/*
 * Extends the daemon's partial interface with two calls, each naming its sandbox by path and
 * taking a parameters object and a progress monitor; the first reads, the second posts.
 */
using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The daemon's patch calls of the pending changes view.
    /// </summary>
    public partial interface IFilesystemDaemonRestService
    {
        PendingPatchesDTO getPendingPatches(String sandboxPath, ParmsPendingPatches parms, IProgressMonitor monitor);

        /// <summary>
        /// Posts to the sandbox's daemon the changes that the parameters select, to be accepted as
        /// a patch, and returns the daemon's result as an AcceptAsPatchDTO.
        /// </summary>
        AcceptAsPatchDTO postAcceptAsPatch(String sandboxPath, ParmsAcceptAsPatch parms, IProgressMonitor monitor);
    }
}
