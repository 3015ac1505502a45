using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.client
{
    /// <summary>
    /// The history calls: change sets with their reasons and links, the change sets that changed
    /// an item, and the states of an item inside a change set.
    /// </summary>
    public partial class ScmClient
    {
        public const string FILE_ITEM_NAMESPACE = "com.ibm.team.filesystem";
        public const string FILE_ITEM_TYPE = "FileItem";

        /// <summary>
        /// The change sets with the ids, with their reasons and OSLC links but not their changes.
        /// </summary>
        public ScmChangeSetList GetChangeSets(ITeamRepository repository, String[] changeSetItemIds, IProgressMonitor monitor)
        {
            ParmsGetChangeSets parms = new ParmsGetChangeSets
            {
                changeSetItemIds = changeSetItemIds,
                includeOslcLinks = true,
                includeReasons = true,
                excludeChanges = true
            };
            return GetScmRichClientRestService(repository).getChangeSets(parms, monitor);
        }

        /// <summary>
        /// The change sets that changed the item of the component in the workspace, newest first.
        /// </summary>
        public ScmItemHistory GetItemHistory(ITeamRepository repository, String workspaceItemId, String componentItemId, String versionableItemId, IProgressMonitor monitor)
        {
            return GetScmRichClientRestService(repository).getItemHistory(workspaceItemId, componentItemId, versionableItemId, monitor);
        }

        /// <summary>
        /// The states the file went through inside the change set.
        /// </summary>
        public ScmIntermediateHistory GetIntermediateHistory(ITeamRepository repository, String fileItemId, String changeSetItemId, IProgressMonitor monitor)
        {
            ParmsGetIntermediateHistory parms = new ParmsGetIntermediateHistory
            {
                versionableItemNamespace = FILE_ITEM_NAMESPACE,
                versionableItemType = FILE_ITEM_TYPE,
                versionableItemId = fileItemId,
                changeSetItemId = changeSetItemId
            };
            return GetScmRichClientRestService(repository).getIntermediateHistory(parms, monitor);
        }

        /// <summary>
        /// The change sets of the component in the workspace, newest first, with the component
        /// and the workspace.
        /// </summary>
        public HistoryDTO GetComponentHistory(ITeamRepository repository, String workspaceItemId, String componentItemId, IProgressMonitor monitor)
        {
            return GetScmRestService(repository).getComponentHistory(workspaceItemId, componentItemId, monitor);
        }
    }
}
