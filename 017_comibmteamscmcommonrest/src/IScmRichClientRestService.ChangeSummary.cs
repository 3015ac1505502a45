using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.common.rest
{
    /// <summary>
    /// The change summary's calls: the consolidated changes of change sets, and the paths of the
    /// parent folders of the changed items in a workspace or stream.
    /// </summary>
    public partial interface IScmRichClientRestService
    {
        ScmConsolidatedChangesReport getConsolidatedChanges(ParmsGetConsolidatedChanges parms, IProgressMonitor monitor);

        ScmConsolidatedChangeSetsPathReportList getConsolidatedParentPaths(ParmsConsolidatedParentPaths parms, IProgressMonitor monitor);
    }
}
