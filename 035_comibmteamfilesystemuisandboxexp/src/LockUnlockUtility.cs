/*
 * Locks or unlocks files of the current sandbox through one shared runner. Run reads the current
 * sandbox's name once and starts an OperationRunner with a progress dialog. The operation reads
 * the chosen resources' properties and the sandbox's sync view, derives the target streams with
 * GetStreams, and passes both to the lock or unlock operation. It then raises the sync view event.
 * Errors are reported with the sandbox name filled into the failure message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    /// <summary>
    /// Locks and unlocks files of the current sandbox in the streams that their workspaces flow
    /// to, then reads the sandbox's state again so that the lock overlays follow.
    /// </summary>
    public static class LockUnlockUtility
    {
        public static void LockResources(List<string> paths)
        {
            Run(paths, SandboxExplorerResources.Lock, SandboxExplorerResources.LOCK_FAILED_MESSAGE,
                (resources, streams, monitor) => LockResourcesOperation.Run(resources, streams, monitor));
        }

        public static void UnlockResources(List<string> paths)
        {
            // Captured here, on the calling thread, before Run starts, so the unlock operation
            // gets the caller's dispatcher whichever thread later runs the delegate.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            Run(paths, SandboxExplorerResources.Unlock, SandboxExplorerResources.UNLOCK_FAILED_MESSAGE,
                (resources, streams, monitor) => UnlockResourcesOperation.Run(dispatcher, resources, streams, monitor));
        }

        /// <summary>
        /// The flow targets of the workspaces that the shared resources are loaded from, as the
        /// sync view names them.
        /// </summary>
        public static WorkspaceWrapper[] GetStreams(ResourcePropertiesDTO[] resources, SyncViewDTO view)
        {
            // Only shared resources that have a share count, keyed by the share's ContextItemId.
            // The set drops repeats, so three files in workspace A plus one unshared file give
            // just {A}.
            HashSet<string> workspaces = new HashSet<string>(resources.Where(r => r.Shared && r.Share != null).Select(r => r.Share.ContextItemId));
            // A null view or a null Workspaces list gives an empty array. Workspaces without a
            // flow target are dropped, and the target repository URL falls back to the workspace's
            // own URL when it is null.
            return (view == null || view.Workspaces == null ? new WorkspaceSyncDTO[0] : view.Workspaces)
                .Where(w => workspaces.Contains(w.WorkspaceItemId) && !String.IsNullOrEmpty(w.TargetWorkspaceItemId))
                .Select(w => new WorkspaceWrapper(w.TargetRepositoryUrl ?? w.RepositoryUrl, w.TargetWorkspaceItemId, w.TargetWorkspaceName, null, null, true))
                .ToArray();
        }

        private static void Run(List<string> paths, string title, string failure, Action<ResourcePropertiesDTO[], WorkspaceWrapper[], IProgressMonitor> operation)
        {
            // Read once, before the runner starts, so the operation and the failure message both
            // use the same sandbox even if the current sandbox changes meanwhile.
            string sandbox = FilesystemClient.DefaultInstance.CurrentSandbox;
            OperationRunner<List<string>, object> runner = new OperationRunner<List<string>, object>(new ProgressMonitorDialog(null, title));
            runner.Run(delegate(List<string> items, IProgressMonitor monitor)
            {
                // Four units are declared; reading properties, reading the sync view and the
                // operation each take one through a SubProgressMonitor.
                monitor = ProgressMonitorUtil.BeginWork(monitor, title, 4);
                try
                {
                    ResourcePropertiesDTO[] resources = FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, items.ToArray(), new SubProgressMonitor(monitor, 1));
                    SyncViewDTO view = FilesystemClient.DefaultInstance.GetSyncView(sandbox, new SubProgressMonitor(monitor, 1));
                    operation(resources, GetStreams(resources, view), new SubProgressMonitor(monitor, 1));
                    // Reached only when the operation returns normally; an exception skips it, so
                    // listeners re-read sync state only after a lock or unlock that succeeded.
                    SyncCache.Instance.RaiseSyncViewEvent();
                    return null;
                }
                finally
                {
                    monitor.Done();
                }
            }, paths, delegate(List<string> items, object result, bool isCancelled, Exception error)
            {
                // Only errors are reported; a cancelled run shows nothing. The failure text is a
                // format string that receives the sandbox name.
                if (error != null)
                {
                    ExceptionHandler.Handle(title, String.Format(failure, sandbox), error);
                }
            });
        }
    }
}
