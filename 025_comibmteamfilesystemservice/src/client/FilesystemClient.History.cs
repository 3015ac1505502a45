using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.status;
using com.ibm.team.filesystem.service.fsdaemon;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The calls that the history view makes: change sets with their changes, the file a change
    /// set changed, loading and comparing states of a file, and the daemons that answer them.
    /// </summary>
    public partial class FilesystemClient
    {
        /// <summary>
        /// The daemon's service for the sandbox, starting the daemon when none serves it.
        /// </summary>
        public IFilesystemDaemonRestService GetDaemonRestService(String sandbox)
        {
            return GetDaemonService(sandbox);
        }

        public bool IsDaemonRunning(String sandbox)
        {
            FilesystemDaemon daemon;
            lock (daemons)
            {
                return sandbox != null && daemons.TryGetValue(sandbox, out daemon) && daemon.IsAttachedToARunningDaemon();
            }
        }

        /// <summary>
        /// Stops the daemon of the sandbox, if one was started for it.
        /// </summary>
        public void StopDaemon(String sandbox, IProgressMonitor monitor)
        {
            FilesystemDaemon daemon;
            lock (daemons)
            {
                if (sandbox == null || !daemons.TryGetValue(sandbox, out daemon))
                {
                    ProgressMonitorUtil.Done(monitor);
                    return;
                }
                daemons.Remove(sandbox);
            }
            daemon.Stop(monitor);
        }

        /// <summary>
        /// The change sets, asked of the daemon of the current copy file area (of a temporary
        /// folder when there is none).
        /// </summary>
        public ChangeSetSyncDTO[] GetChangeSetDTOs(ParmsGetChangeSets parms, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 2);
            try
            {
                IFilesystemDaemonRestService service = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(new SubProgressMonitor(monitor, 1));
                return service.getChangeSets(parms, new SubProgressMonitor(monitor, 1));
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The change set, with its changes, as it is in the workspace; null when the workspace
        /// does not know it.
        /// </summary>
        public ChangeSetSyncDTO GetChangeSetInWorkspace(ITeamRepository repository, String workspaceItemId, String changeSetItemId, IProgressMonitor monitor)
        {
            String repositoryUrl = repository.ConnectionInfo.RepositoryURI;
            ParmsGetChangeSets parms = new ParmsGetChangeSets
            {
                repositoryUrl = repositoryUrl,
                changeSetItemIds = new[] { changeSetItemId },
                settings = new ParmsResolveChangeSet
                {
                    context = new ParmsContext { repositoryUrl = repositoryUrl, itemId = workspaceItemId, type = "workspace" },
                    includeChanges = true
                }
            };
            ChangeSetSyncDTO[] changeSets = GetChangeSetDTOs(parms, monitor);
            return changeSets != null && changeSets.Length > 0 ? changeSets[0] : null;
        }

        /// <summary>
        /// The first change of the change set to the file, null when it does not change it.
        /// </summary>
        public ChangeSyncDTO FindChangeForFile(ChangeSetSyncDTO changeSet, String fileItemId)
        {
            if (changeSet.Changes == null)
            {
                return null;
            }
            foreach (ChangeFolderSyncDTO folderChanges in changeSet.Changes)
            {
                if (folderChanges.Changes != null)
                {
                    foreach (ChangeSyncDTO change in folderChanges.Changes)
                    {
                        if (change.VersionableItemId == fileItemId)
                        {
                            return change;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The full path in the sandbox where the versionable is loaded; null when it is not
        /// loaded there.
        /// </summary>
        public String FindShareableInSandbox(String sandbox, String repositoryUrl, String workspaceItemId, String componentItemId, String versionableItemId,
            String versionableItemType, IProgressMonitor monitor)
        {
            String path = GetDaemonService(sandbox).getShareablePath(sandbox, repositoryUrl, workspaceItemId, componentItemId, versionableItemId, versionableItemType, monitor);
            return String.IsNullOrEmpty(path) ? null : GetOSPath(sandbox, path, null);
        }

        public WorkspaceDetailsDTO GetWorkspaceDetails(String repositoryUrl, String workspaceItemId, bool includeComponents, bool refresh, IProgressMonitor monitor)
        {
            return GetWorkspaceDetails(GetRepository(repositoryUrl), workspaceItemId, includeComponents, refresh, monitor);
        }

        /// <summary>
        /// Puts the state of the file into the sandbox, where its component is loaded; a failure
        /// of the daemon is thrown.
        /// </summary>
        public Status LoadFile(String sandbox, ITeamRepository repository, String componentItemId, String fileItemId, String fileItemStateId, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postLoadFileState(sandbox, repository.ConnectionInfo.RepositoryURI, componentItemId, fileItemId, fileItemStateId, monitor);
            return Status.OK;
        }

        public void ShowItemCompare(String sandbox, com.ibm.team.filesystem.service.rest.ParmsShowItemCompare parms, IProgressMonitor monitor)
        {
            GetDaemonService(sandbox).postShowItemCompare(parms, monitor);
        }

        /// <summary>
        /// For each state of the files (the arrays pair up), whether its content is still stored
        /// in the repository.
        /// </summary>
        public ContentStatusDTO[] GetContentStatus(ITeamRepository repository, String[] fileItemIds, String[] fileItemStateIds, IProgressMonitor monitor)
        {
            ParmsContentStatus parms = new ParmsContentStatus { fileItemId = fileItemIds, fileItemStateId = fileItemStateIds };
            return GetFilesystemRestService(repository).getContentStatus(parms, monitor);
        }
    }
}
