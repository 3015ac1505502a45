using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.service.rest
{
    public partial interface IScmRestService
    {
        /// <summary>
        /// The change sets of the component in the workspace, newest first.
        /// </summary>
        HistoryDTO getComponentHistory(String workspaceItemId, String componentItemId, IProgressMonitor monitor);
    }
}
