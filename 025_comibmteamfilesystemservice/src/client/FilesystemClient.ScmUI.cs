using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.client
{
    public partial interface IFilesystemDaemonRestService
    {
        /// <summary>
        /// Changes the properties of the path (relative to the sandbox).
        /// </summary>
        ResourcePropertyChangeResultDTO postResourceProperties(String sandboxPath, String path, ParmsResourcePropertyChange change, IProgressMonitor monitor);

        /// <summary>
        /// Rebuilds the sandbox's metadata from its files and its workspaces; false when it could not.
        /// </summary>
        bool postRepair(String sandboxPath, IProgressMonitor monitor);

        /// <summary>
        /// Moves the folder (relative to the sandbox) into the component of the workspace.
        /// </summary>
        MoveFoldersInWorkspaceResultDTO postMoveInRepository(String sandboxPath, String path, String repositoryUrl, String workspaceItemId,
            String targetComponentItemId, ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler,
            ParmsOutOfSyncInstructions outOfSyncInstructions, IProgressMonitor monitor);
    }

    public partial class FilesystemClient
    {
        /// <summary>
        /// Changes the line delimiter, MIME type, link type or user properties of a resource of
        /// the sandbox, as the change names them.
        /// </summary>
        public ResourcePropertyChangeResultDTO SetResourceProperties(String sandbox, String path, ParmsResourcePropertyChange change, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postResourceProperties(sandbox, GetSandboxPath(sandbox, path, null), change, monitor);
        }

        /// <summary>
        /// Repairs the metadata of the sandbox (what is shared and loaded where).
        /// </summary>
        public bool Repair(String sandbox, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postRepair(sandbox, monitor);
        }

        /// <summary>
        /// Gives the workspace or stream a new name, leaving the rest of it as it is.
        /// </summary>
        public WorkspaceDetailsDTO RenameWorkspace(ITeamRepository repository, String workspaceItemId, String name, bool isStream, IProgressMonitor monitor)
        {
            return GetService(repository).postSaveWorkspace(new ParmsSaveWorkspace { workspaceItemId = workspaceItemId, name = name, stream = isStream }, monitor);
        }

        /// <summary>
        /// Creates components with the names (owned by the workspace's owner) in the workspace.
        /// </summary>
        public List<ComponentWorkingCopy> CreateComponents(ITeamRepository repository, Workspace workspace, String[] names, IProgressMonitor monitor)
        {
            WorkspaceDetailsDTO details = GetService(repository).postCreateComponents(workspace.ItemId, names, monitor);
            return CreateComponentWorkingCopyList(repository, workspace,
                ((details == null ? null : details.Components) ?? new WorkspaceComponentDTO[0]).Where(c => names.Contains(c.Name)).ToArray());
        }

        public void RenameComponent(ITeamRepository repository, String componentItemId, String name, IProgressMonitor monitor)
        {
            GetService(repository).postRenameComponent(componentItemId, name, monitor);
        }

        /// <summary>
        /// Moves a shared folder of the sandbox into another component of its workspace.
        /// </summary>
        public MoveFoldersInWorkspaceResultDTO MoveInRepository(String sandbox, String path, String repositoryUrl, String workspaceItemId,
            String targetComponentItemId, ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler,
            ParmsOutOfSyncInstructions outOfSyncInstructions, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postMoveInRepository(sandbox, GetSandboxPath(sandbox, path, null), repositoryUrl, workspaceItemId,
                targetComponentItemId, pendingChangesDilemmaHandler, outOfSyncInstructions, monitor);
        }
    }
}
