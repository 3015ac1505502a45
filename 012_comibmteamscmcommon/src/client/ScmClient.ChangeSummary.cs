using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.client
{
    /// <summary>
    /// The change summary's calls: what change sets change, consolidated, and where the parent
    /// folders of the changed items are in a workspace.
    /// </summary>
    public partial class ScmClient
    {
        /// <summary>
        /// The consolidated changes of the change sets, a page of at most pageSize items per
        /// component, from the page that nextPageDescriptor names (0: the first).
        /// </summary>
        public ScmConsolidatedChangesReport GetConsolidatedChanges(ITeamRepository repository, String[] changeSetIds, int pageSize, int nextPageDescriptor, IProgressMonitor monitor)
        {
            ParmsGetConsolidatedChanges parms = new ParmsGetConsolidatedChanges
            {
                changeSetIds = changeSetIds,
                pageSize = pageSize,
                nextPageDescriptor = nextPageDescriptor
            };
            return GetScmRichClientRestService(repository).getConsolidatedChanges(parms, monitor);
        }

        /// <summary>
        /// The paths of the parent folders in the workspace; changedParentIds are the parents
        /// that the change sets themselves change.
        /// </summary>
        public ScmConsolidatedChangeSetsPathReport[] GetConsolidatedParentPaths(ITeamRepository repository, String workspaceItemId, String[] changeSetIds,
            String[] parentIds, String[] changedParentIds, IProgressMonitor monitor)
        {
            ParmsConsolidatedParentPaths parms = new ParmsConsolidatedParentPaths
            {
                contextItemNamespace = WORKSPACE_NAMESPACE,
                contextItemType = WORKSPACE_TYPE,
                contextItemId = workspaceItemId,
                changeSetIds = changeSetIds,
                parentIds = parentIds,
                changedParentIds = changedParentIds
            };
            ScmConsolidatedChangeSetsPathReportList list = GetScmRichClientRestService(repository).getConsolidatedParentPaths(parms, monitor);
            return list != null && list.Reports != null ? list.Reports : new ScmConsolidatedChangeSetsPathReport[0];
        }
    }
}
