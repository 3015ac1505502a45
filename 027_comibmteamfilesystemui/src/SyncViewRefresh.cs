/*
 * Recomputes the data behind the pending changes view: repository login state, sandbox contents,
 * the sync view, lock decorations and pending patches. A SyncViewRefreshInput chooses which of
 * these steps run, and fullRefresh switches all of them on. Update picks a status bar or dialog
 * progress viewer and hands the input to an OperationRunner, which calls Run with a monitor and
 * then RunCompleted. Run returns a Result holding the copy file area, the sync view and the
 * patches. Lock data goes straight into LockedResourcesCache instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using System.Windows;
using System.Windows.Threading;

namespace com.ibm.team.filesystem.ui
{
    #region Input object
    /// <summary>
    /// Describes one refresh request. Each flag property enables a single step of
    /// SyncViewRefresh.Run, and fullRefresh enables every step regardless of those flags.
    /// </summary>
    public class SyncViewRefreshInput {
        internal TreeItem treeItemRoots;
        /// <summary>
        /// When true, progress shows in the status bar; otherwise Update opens a progress dialog.
        /// </summary>
        internal readonly bool runInBackground;
        /// <summary>
        /// Set only through the three-argument constructor; the two-argument constructor leaves it
        /// false.
        /// </summary>
        internal readonly bool fullRefresh;
        internal bool RefreshSandbox { get; set; }
        internal bool DecorateLocks { get; set; }
        internal bool ComputeSyncView { get; set; }
        internal bool ShowPatches { get; set; }

        public SyncViewRefreshInput(TreeItem treeItemRoots, bool runInBackground)
        {
            this.treeItemRoots = treeItemRoots;
            this.runInBackground = runInBackground;
        }

        public SyncViewRefreshInput(TreeItem treeItemsRoots, bool runInBackground, bool fullRefresh)
            : this(treeItemsRoots, runInBackground)
        {
            this.fullRefresh = fullRefresh;
        }

        /// <summary>
        /// When the sync view is not recomputed, Run takes it from this event in preference to the
        /// cached one.
        /// </summary>
        public SyncCache.SyncViewEventArgs SyncViewEvent { get; set; }
        public SyncCache.ScheduledUpdatesEventArgs ScheduledUpdatesEvent { get; set; }
    }
    #endregion

    public partial class SyncViewRefresh
    {
        private readonly PendingChangesControl control;

        public SyncViewRefresh(PendingChangesControl parentControl)
        {
            control = parentControl;
        }

        public void Update(SyncViewRefreshInput input)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Executing SyncViewRefresh.Update()...");

            IProgressViewer viewer;

            if (input.runInBackground)
            {
                viewer = new VsStatusbarProgressViewer(control, FilesystemUIResources.PendingChangesViewTitle);
            }
            else
            {
                viewer = new ProgressMonitorDialog(control, FilesystemUIResources.PendingChangesViewTitle);
            }

            OperationRunner<SyncViewRefreshInput, Result> runner = new OperationRunner<SyncViewRefreshInput, Result>(viewer);
            runner.Run(Run,
                       input,
                       RunCompleted);
        }

        #region Operation methods
        /// <summary>
        /// Carries Run's output to RunCompleted. Any field can be null; for example, syncViewDTO
        /// and pendingPatchesDTO stay null when the copy file area directory is missing.
        /// </summary>
        class Result
        {
            internal String cfa = null;
            internal SyncViewDTO syncViewDTO = null;
            internal PendingPatchesDTO pendingPatchesDTO = null;

            public Result(string cfa, SyncViewDTO syncViewDTO, PendingPatchesDTO pendingPatchesDTO)
            {
                this.cfa = cfa;
                this.syncViewDTO = syncViewDTO;
                this.pendingPatchesDTO = pendingPatchesDTO;
            }
        }

        private Result Run(SyncViewRefreshInput input, IProgressMonitor monitor)
        {
            // Total of 110 units: 5 up front, 15 for login, 25 for the sandbox, 30 for the sync
            // view, 15 for locks, 15 for patches and 5 in the finally block. Each skipped step
            // still calls Worked with its share, so the bar advances evenly whichever flags are
            // set.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.ComputingPendingChanges, 110);

            // work early in case someone is cancelling to make it seem more responsive
            monitor.Worked(5);

            try
            {
                string cfa = null;
                SyncViewDTO syncViewDTO = null;
                PendingPatchesDTO pendingPatchesDTO = null;

                // get the CopyFileArea root
                cfa = SyncCache.Instance.GetCopyFileArea();
                // Steps that touch the sandbox run only when the copy file area path is set and
                // its directory exists on disk.
                bool cfaExists = (cfa != null && !String.IsNullOrEmpty(cfa) && Directory.Exists(cfa));

                bool loginNeeded = false;
                // Login is attempted only on a full refresh. It uses the cached sync view to find
                // repositories that are not logged in, and it is skipped when there is no cached
                // view with workspaces.
                if (input.fullRefresh)
                {
                    // this is a kludge, but it works: if we don't have to log in we can get a big performance savings
                    SyncViewDTO syncView = SyncCache.Instance.GetSyncView();
                    if (syncView != null && syncView.Workspaces != null)
                    {
                        // True means a validated repository is still logged out, and that also
                        // forces the sync view to be recomputed below.
                        loginNeeded = LoginIntoRepositories(syncView, new SubProgressMonitor(monitor, 15));
                    }
                    else
                    {
                        monitor.Worked(15);
                    }
                }
                else
                {
                    monitor.Worked(15);
                }
                ProgressMonitorUtil.CheckCancel(monitor);

                // first refresh the sandbox content
                if (cfaExists)
                {
                    if (input.fullRefresh || input.RefreshSandbox)
                    {
                        // Passes a null resource name, unlike RefreshWorkspace, which passes each
                        // child's name.
                        FilesystemClient.DefaultInstance.RefreshResource(cfa, null, new SubProgressMonitor(monitor, 25));
                    }
                    else
                    {
                        monitor.Worked(25);
                    }
                }
                else
                {
                    monitor.Worked(25);
                }
                ProgressMonitorUtil.CheckCancel(monitor);


                // see what needs to be done with the sync view
                if (input.fullRefresh || input.ComputeSyncView || loginNeeded)
                {
                    // get the sync view - which means computing it
                    if (cfaExists)
                    {
                        syncViewDTO = FilesystemClient.DefaultInstance.GetRefreshSyncView(cfa, new SubProgressMonitor(monitor, 30));
                    }
                    else
                    {
                        monitor.Worked(30);
                    }
                }
                else
                {
                    // grab the latest SyncView from the event, if possible
                    // otherwise grab the latest from the cache
                    if (input.SyncViewEvent != null)
                    {
                        syncViewDTO = input.SyncViewEvent.SyncViewDTO;
                    }
                    else
                    {
                        // Falls back to the cached view, which can itself be null.
                        syncViewDTO = SyncCache.Instance.GetSyncView();
                    }

                    monitor.Worked(30);
                }
                ProgressMonitorUtil.CheckCancel(monitor);

                // do the locked resources query in the background thread so that we don't need to wait for the worker to finish
                if (input.fullRefresh || input.DecorateLocks)
                {
                    if (cfaExists)
                    {
                        // Ten units for querying locks in the copy file area and five for loading
                        // them into LockedResourcesCache. The lock data is not part of the Result.
                        LockedResourcesDTO lockedResources = FilesystemClient.DefaultInstance.GetLockedResources(cfa, new SubProgressMonitor(monitor, 10));
                        LockedResourcesCache.Instance.Update(lockedResources, new SubProgressMonitor(monitor, 5));
                    }
                    else
                    {
                        monitor.Worked(15);
                    }
                }
                else
                {
                    monitor.Worked(15);
                }

                if (input.fullRefresh || input.ShowPatches)
                {
                    // Patches need both an existing copy file area and a sync view with
                    // workspaces, however the sync view was obtained.
                    if (cfaExists && syncViewDTO != null && syncViewDTO.Workspaces != null)
                    {
                        pendingPatchesDTO = TreeItemsUtil.GetPendingPatches(cfa, syncViewDTO.Workspaces, new SubProgressMonitor(monitor, 15));
                    }
                    else
                    {
                        monitor.Worked(15);
                    }
                }
                else
                {
                    monitor.Worked(15);
                }
                ProgressMonitorUtil.CheckCancel(monitor);

                // Returned even when steps were skipped, with null fields for whatever was not
                // produced.
                return new Result(cfa, syncViewDTO, pendingPatchesDTO);

            }
            finally
            {
                // The last five units and Done run on success, cancellation or error.
                monitor.Worked(5);
                monitor.Done();
            }
        }

        private bool LoginIntoRepositories(SyncViewDTO syncViewDTO, IProgressMonitor monitor)
        {
            // Budgets ten units per workspace but reports ten per distinct URL. With three
            // workspaces the total is 30. If two of them share one logged-out URL and the third is
            // logged in, only one URL is validated and ten units are reported.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.LoggingIntoRepositories, syncViewDTO.Workspaces.Length * 10);
            try
            {
                // yank out all the unique repository urls and attempt to login into them.
                HashSet<String> repositoryUrls = new HashSet<string>();
                foreach (WorkspaceSyncDTO workspace in syncViewDTO.Workspaces)
                {
                    if (!workspace.RepositoryLoggedIn)
                    {
                        repositoryUrls.Add(workspace.RepositoryUrl);
                    }
                }

                // If every workspace is already logged in, nothing is validated and the result is
                // false.
                if (repositoryUrls.Count == 0)
                {
                    return false;
                }
                else
                {
                    bool needLogin = false;

                    foreach (String repositoryUrl in repositoryUrls)
                    {
                        monitor.Subtask = String.Format(FilesystemUIResources.LoggingIntoRepository, repositoryUrl);

                        // Each validation gets its own status bar viewer, separate from this
                        // operation's monitor.
                        IProgressViewer viewer = new VsStatusbarProgressViewer(control, FilesystemUIResources.LoggingIntoRepositories);
                        ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(control, repositoryUrl, viewer);

                        // The flag only records that some repository stayed logged out; the loop
                        // still goes on to validate the remaining URLs.
                        if (!needLogin && repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_OUT)
                        {
                            needLogin = true;
                        }

                        monitor.Worked(10);
                        // Cancellation is checked after each repository, so a cancel stops the
                        // loop before the next validation.
                        ProgressMonitorUtil.CheckCancel(monitor);
                    }

                    return needLogin;
                }
            }
            finally
            {
                // Done closes the sub monitor even when validation or the cancel check throws.
                monitor.Done();
            }
        }

        #endregion

    }
}
