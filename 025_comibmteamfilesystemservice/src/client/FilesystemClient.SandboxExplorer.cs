using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.events;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The calls of the sandbox explorer: setting the sandbox, moving and deleting its items,
    /// and where versionables of a workspace are loaded.
    /// </summary>
    public partial class FilesystemClient
    {
        /// <summary>
        /// A versionable to look for in a sandbox: its repository, workspace, component, id and type.
        /// </summary>
        public class VersionableSearchTuple
        {
            public VersionableSearchTuple(String repositoryUrl, String workspaceItemId, String componentItemId, String versionableItemId, String versionableItemType)
            {
                RepositoryUrl = repositoryUrl;
                WorkspaceItemId = workspaceItemId;
                ComponentItemId = componentItemId;
                VersionableItemId = versionableItemId;
                VersionableItemType = versionableItemType;
            }

            public String RepositoryUrl { get; private set; }
            public String WorkspaceItemId { get; private set; }
            public String ComponentItemId { get; private set; }
            public String VersionableItemId { get; private set; }
            public String VersionableItemType { get; private set; }
        }

        /// <summary>
        /// Where a versionable is loaded: its id and its full path.
        /// </summary>
        public class VersionableFullPath
        {
            public VersionableFullPath(String versionableId, String fullPath)
            {
                VersionableId = versionableId;
                FullPath = fullPath;
            }

            public String VersionableId { get; private set; }
            public String FullPath { get; private set; }
        }

        /// <summary>
        /// One entry for each tuple, in the same order: where it is loaded in the sandbox, null
        /// when it is not loaded there.
        /// </summary>
        public VersionableFullPath[] FindShareablesInSandbox(String sandbox, VersionableSearchTuple[] tuples, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(tuples.Length, 1));
            try
            {
                VersionableFullPath[] result = new VersionableFullPath[tuples.Length];
                for (int i = 0; i < tuples.Length; i++)
                {
                    VersionableSearchTuple t = tuples[i];
                    String path = FindShareableInSandbox(sandbox, t.RepositoryUrl, t.WorkspaceItemId, t.ComponentItemId, t.VersionableItemId, t.VersionableItemType, new SubProgressMonitor(monitor, 1));
                    result[i] = path == null ? null : new VersionableFullPath(t.VersionableItemId, path);
                }
                return result;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Makes the folder the sandbox that the views show: starts its daemon and tells the
        /// listeners that the sandbox is connected.
        /// </summary>
        public void SetSandboxPath(String sandbox, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, sandbox, 1);
            try
            {
                GetDaemonService(sandbox);
                CurrentSandbox = sandbox;
                monitor.Worked(1);
            }
            finally
            {
                monitor.Done();
            }
            FilesystemEventMediator.DefaultInstance.OnSandboxConnected(this, sandbox);
        }

        /// <summary>
        /// Moves a file or folder of the sandbox; both paths are sandbox paths.
        /// </summary>
        public void Move(String sandbox, String sourcePath, String destinationPath, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postMove(sandbox, sourcePath, destinationPath, monitor);
        }

        /// <summary>
        /// Moves the resource under the folder of the component, in the repository workspace.
        /// </summary>
        public void MoveInRepository(String sandbox, ResourcePropertiesDTO source, String componentItemId, String componentName, String folderItemId,
            ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler, ParmsOutOfSyncInstructions outOfSyncInstructions, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postMoveInRepository(sandbox, source.Share == null ? null : source.Share.RepositoryURL,
                source.Share == null ? null : source.Share.ContextItemId, source.Share == null ? null : source.Share.ComponentItemId,
                source.ItemId, source.VersionableItemType, componentItemId, componentName, folderItemId,
                pendingChangesDilemmaHandler, outOfSyncInstructions, monitor);
        }

        /// <summary>
        /// Deletes the top-level folders (full paths) from the repository workspace and the sandbox.
        /// </summary>
        public void DeleteInRepository(String sandbox, List<String> folders, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postDeleteShares(sandbox, folders.Select(folder => GetSandboxPath(sandbox, folder, null)).ToArray(), monitor);
        }

        /// <summary>
        /// Shares the folders (full paths) of the sandbox; see IFilesystemDaemonRestService.postShare.
        /// </summary>
        public ShareResultDTO Share(String sandbox, String repositoryUrl, String workspaceItemId, String newWorkspaceName, String seedWorkspaceItemId,
            String componentItemId, String newComponentName, IEnumerable<String> folders, ParmsJazzIgnoreRule[] ignoreRules, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postShare(sandbox, repositoryUrl, workspaceItemId, newWorkspaceName, seedWorkspaceItemId, componentItemId,
                newComponentName, folders.Select(folder => GetSandboxPath(sandbox, folder, null)).ToArray(), ignoreRules, monitor);
        }

        /// <summary>
        /// Stops sharing the folders (full paths) of the sandbox.
        /// </summary>
        public void Disconnect(String sandbox, IEnumerable<String> folders, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postDisconnect(sandbox, folders.Select(folder => GetSandboxPath(sandbox, folder, null)).ToArray(), monitor);
        }
    }
}
