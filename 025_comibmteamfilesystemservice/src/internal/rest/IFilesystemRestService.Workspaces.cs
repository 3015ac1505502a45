using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.service.@internal.rest
{
    /// <summary>
    /// The workspace, stream and component calls of the file system service.
    /// </summary>
    public partial interface IFilesystemRestService
    {
        /// <summary>
        /// The details of each workspace or stream, in order; with their components when asked.
        /// </summary>
        WorkspaceDetailsDTO[] getWorkspaceDetails(String[] workspaceItemIds, bool includeComponents, IProgressMonitor monitor);

        /// <summary>
        /// Creates the workspace or stream (no item id) or changes it, and answers its details.
        /// </summary>
        WorkspaceDetailsDTO postSaveWorkspace(ParmsSaveWorkspace parms, IProgressMonitor monitor);

        /// <summary>
        /// Deletes the workspace or stream.
        /// </summary>
        void postDeleteWorkspace(String workspaceItemId, IProgressMonitor monitor);

        /// <summary>
        /// Adds components to the workspace, each at the configuration of a seed (a baseline, or
        /// the component as another workspace holds it), and answers the workspace's details.
        /// </summary>
        WorkspaceDetailsDTO postAddComponents(String workspaceItemId, ParmsComponentSeed[] seeds, IProgressMonitor monitor);

        /// <summary>
        /// Takes the components out of the workspace.
        /// </summary>
        void postRemoveComponents(String workspaceItemId, String[] componentItemIds, IProgressMonitor monitor);

        /// <summary>
        /// Creates components with the names (owned by the workspace's owner) and adds them.
        /// </summary>
        WorkspaceDetailsDTO postCreateComponents(String workspaceItemId, String[] componentNames, IProgressMonitor monitor);

        void postRenameComponent(String componentItemId, String name, IProgressMonitor monitor);

        void postComponentAccess(String componentItemId, String visibility, String projectAreaItemId, IProgressMonitor monitor);

        void postComponentOwner(String componentItemId, String ownerItemId, String ownerType, String visibility, IProgressMonitor monitor);

        /// <summary>
        /// Adds the target to the workspace's flow targets or changes it; scopedComponentItemIds
        /// (none: all components) limits what flows to it.
        /// </summary>
        void postFlowTarget(String workspaceItemId, String targetRepositoryURL, String targetWorkspaceItemId, bool defaultFlow, bool currentFlow, String[] scopedComponentItemIds, IProgressMonitor monitor);

        void postRemoveFlowTarget(String workspaceItemId, String targetWorkspaceItemId, IProgressMonitor monitor);

        /// <summary>
        /// The snapshots (baseline sets) of the workspace or stream.
        /// </summary>
        BaselineSetDTO[] getSnapshots(String workspaceItemId, IProgressMonitor monitor);

        /// <summary>
        /// The baselines with the ids, or all baselines of the component.
        /// </summary>
        GetBaselinesDTO getBaselines(String[] baselineItemIds, String componentItemId, IProgressMonitor monitor);

        CreateBaselineResultDTO postCreateBaselines(ParmsCreateBaselines parms, IProgressMonitor monitor);

        void postVersionablePermissions(ParmsSetVersionablePermissionsRequest parms, IProgressMonitor monitor);
    }
}
