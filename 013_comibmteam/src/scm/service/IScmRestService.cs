using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.service.rest
{
    /// <summary>
    /// The SCM service of the repository server for workspaces and locks.
    /// </summary>
    [RestServiceName("com.ibm.team.scm.common.internal.rest2.IScmRestService")]
    public partial interface IScmRestService : ITeamModelledRestService
    {
        /// <summary>
        /// The workspace or stream with its flow targets.
        /// </summary>
        WorkspaceDTO getWorkspace(String workspaceItemId, IProgressMonitor monitor);

        /// <summary>
        /// The locks that match the criteria, by stream.
        /// </summary>
        WorkspaceLocks[] getFindLocks(ParmsLockSearchCriteria parms, IProgressMonitor monitor);

        /// <summary>
        /// The workspaces ("workspace"), streams ("stream") or both ("both") whose name matches
        /// the filter ("*" and "?" wildcards; empty: all), owned by one of the owners if any are
        /// given; at most max of them.
        /// </summary>
        WorkspaceListDTO getSearchWorkspaces(String nameFilter, String kind, String[] ownerItemIds, int max, IProgressMonitor monitor);

        /// <summary>
        /// Creates a stream owned by the project or team area, holding the components as the
        /// seed workspace or stream holds them.
        /// </summary>
        /// <summary>
        /// Locks the versionables of the component in the stream for the caller.
        /// </summary>
        void postLockResources(String streamItemId, String componentItemId, String[] versionableItemIds, IProgressMonitor monitor);

        /// <summary>
        /// Releases the locks of the versionables of the component in the stream.
        /// </summary>
        void postUnlockResources(String streamItemId, String componentItemId, String[] versionableItemIds, IProgressMonitor monitor);

        WorkspaceDTO postCreateStream(String ownerItemId, String ownerType, String name, String description, String[] componentItemIds, String seedWorkspaceItemId, IProgressMonitor monitor);
    }

    /// <summary>
    /// The arrays of versionable ids, types and type namespaces are read together.
    /// </summary>
    public partial class ParmsLockSearchCriteria : IParameterWrapper
    {
        public string[] streamItemIds;
        public string[] componentItemIds;
        public string[] contributorItemIds;
        public string[] versionableItemId;
        public string[] versionableItemType;
        public string[] versionableItemTypeNamespace;
    }
}
