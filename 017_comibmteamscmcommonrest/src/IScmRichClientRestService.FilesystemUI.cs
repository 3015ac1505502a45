using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.scm.common.rest
{
    /// <summary>
    /// The calls of the lock search (027): the paths of versionables in a workspace or stream,
    /// and the names of components.
    /// </summary>
    public partial interface IScmRichClientRestService
    {
        ScmPathList getPaths(ParmsGetPaths parms, IProgressMonitor monitor);

        ScmComponent2List getComponents2(ParmsGetComponents parms, IProgressMonitor monitor);
    }
}
