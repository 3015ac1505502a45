/*
 * Refreshes the data behind the pending changes view as a background operation. Update picks a
 * progress viewer and hands Run to an OperationRunner, with RunCompleted as the completion
 * delegate. Run reads the copy file area path from SyncCache and may log in to the repositories
 * named in the cached sync view. It may then rescan the local file area, gets either a freshly
 * computed or an already available sync view, and may fetch pending patches. The values come back
 * packed in a Result, and cancel checks between the stages let the user stop the refresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui
{
	/// <summary>
	/// Options for one refresh request; Run branches on refershType, and Update reads
	/// runInStatusBar to choose a status bar indicator over a modal progress dialog.
	/// </summary>
	public class PendingChangesRefreshInput
	{
		internal TreeItem treeItemRoots;
		internal readonly bool runInStatusBar;
		internal readonly ComputeChanges refershType;
	    
        public PendingChangesRefreshInput(TreeItem treeItemRoots, ComputeChanges refershType, bool runInStatusBar)
		{
			this.treeItemRoots = treeItemRoots;
			this.refershType = refershType;
			this.runInStatusBar = runInStatusBar;
		}

	    /// <summary>
	    /// Read by Run only on the non-incremental path; when it is null, Run falls back to the
	    /// view held in SyncCache.
	    /// </summary>
	    public SyncCache.SyncViewEventArgs SyncViewEvent { get; set; }
	    public SyncCache.ScheduledUpdatesEventArgs ScheduledUpdatesEvent { get; set; }
	}

    public partial class PendingChangesRefreshManager
	{
		private readonly PendingChangesControl control;

		/// <summary>
		/// Output of Run; either DTO may be null, and both are null when the copy file area is
		/// missing.
		/// </summary>
		private class Result
		{
			internal string cfa;
			internal SyncViewDTO syncViewDTO;
			internal PendingPatchesDTO pendingPatchesDTO;

			public Result(string cfa, SyncViewDTO syncViewDTO, PendingPatchesDTO pendingPatchesDTO)
			{
				this.cfa = cfa;
				this.syncViewDTO = syncViewDTO;
				this.pendingPatchesDTO = pendingPatchesDTO;
			}
		}

        public PendingChangesRefreshManager(PendingChangesControl parentControl)
		{
			this.control = parentControl;
		}

		public void Update(PendingChangesRefreshInput input)
		{
			RTCTrace.Msg(TraceLevel.Info, "Executing SyncViewRefresh.Update()...");
			IProgressViewer viewer;
			if (input.runInStatusBar)
			{
			    viewer = new VsStatusbarProgressViewer(control, FilesystemUIResources.PendingChangesViewTitle);
			}
			else
			{
			    viewer = new ProgressMonitorDialog(control, FilesystemUIResources.PendingChangesViewTitle);
			}

			OperationRunner<PendingChangesRefreshInput, Result> runner = new OperationRunner<PendingChangesRefreshInput, Result>(viewer);
			runner.Run(new OperationRunner<PendingChangesRefreshInput, Result>.RunWithProgress(Run), input, 
				new OperationRunner<PendingChangesRefreshInput, Result>.RunCompleted(RunCompleted));
		}

		private Result Run(PendingChangesRefreshInput input, IProgressMonitor monitor)
		{
		    // The 100 units split as 5 at start, 20 for login, 30 for the disk refresh, 30 for the
		    // sync view, 10 for patches and 5 in the finally block. A skipped stage still reports
		    // its share, so the total reaches 100.
		    monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.ComputingPendingChanges, 100);
		    monitor.Worked(5);

			try 
			{
			    SyncViewDTO syncViewDTO = null;
                PendingPatchesDTO pendingPatchesDTO = null;
				string cfa = SyncCache.Instance.GetCopyFileArea();
                // A null, empty or nonexistent path ends the refresh early with an all-null
                // Result; the finally block still completes the monitor.
                bool noCfa = (string.IsNullOrEmpty(cfa) || !Directory.Exists(cfa));

				if (noCfa) 
				{
                    return new Result(cfa, syncViewDTO, pendingPatchesDTO);
				}

				// DEFAULT, LOCAL_REMOTE and LOCAL ask the file system client for a fresh sync
				// view; any other value reuses a view that was already computed.
				bool computeIncremental = (input.refershType == ComputeChanges.DEFAULT || input.refershType == ComputeChanges.LOCAL_REMOTE
					|| input.refershType == ComputeChanges.LOCAL);

                SyncViewDTO oldSyncViewDto = SyncCache.Instance.GetSyncView();
	            // Login needs repository URLs, so it is only tried when a cached sync view with a
	            // workspace array exists.
	            if (computeIncremental && oldSyncViewDto != null && oldSyncViewDto.Workspaces != null)
	            {
	                LoginIntoRepositories(oldSyncViewDto, new SubProgressMonitor(monitor, 20));
	            }
	            else
	            {
                    monitor.Worked(20);
	            }
                ProgressMonitorUtil.CheckCancel(monitor);
				// DEFAULT is incremental but skips this rescan; only LOCAL_REMOTE and LOCAL
				// refresh the copy file area from disk first.
				if (input.refershType == ComputeChanges.LOCAL_REMOTE || input.refershType == ComputeChanges.LOCAL)
				{
				    FilesystemClient.DefaultInstance.RefreshResource(cfa, null, new SubProgressMonitor(monitor, 30));
				}
				else
				{
				    monitor.Worked(30);
				}
				ProgressMonitorUtil.CheckCancel(monitor);
				if (computeIncremental) 
				{
				    syncViewDTO = FilesystemClient.DefaultInstance.GetRefreshSyncView(cfa, new SubProgressMonitor(monitor, 30));
				} 
				else 
				{
                    if (input.SyncViewEvent != null)
                    {
                        syncViewDTO = input.SyncViewEvent.SyncViewDTO;
                    }
                    else
                    {
                        syncViewDTO = SyncCache.Instance.GetSyncView();
                    }
					monitor.Worked(30);
				}
				// A null view is only traced; Run goes on, skips the patch lookup and returns it.
				if (syncViewDTO == null) {
					RTCTrace.Msg(TraceLevel.Error, "\n\nSyncViewDTO is null \n\n");
				}
				ProgressMonitorUtil.CheckCancel(monitor);
				if (ScmPreferences.Instance.ShowPendingPatchedInPC && syncViewDTO != null && syncViewDTO.Workspaces != null)
				{
				    pendingPatchesDTO = TreeItemsUtil.GetPendingPatches(cfa, syncViewDTO.Workspaces, new SubProgressMonitor(monitor, 10));
				}
				else
				{
                    monitor.Worked(10);
				}
				ProgressMonitorUtil.CheckCancel(monitor);
				
				return new Result(cfa, syncViewDTO, pendingPatchesDTO);
			}
			finally
			{
                monitor.Worked(5);
                monitor.Done();
			}
		}

		private bool LoginIntoRepositories(SyncViewDTO syncViewDTO, IProgressMonitor monitor)
		{
            // The budget is 10 units per workspace, while the loop spends 10 per distinct
            // repository. For example, 3 workspaces on 2 repositories that are not logged in reach
            // 20 of 30 before Done.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.LoggingIntoRepositories, syncViewDTO.Workspaces.Length * 10);

			try
			{
                // A set, so workspaces sharing one repository URL cause a single login attempt.
                HashSet<string> loginRepos = new HashSet<string>();
                foreach (WorkspaceSyncDTO workspaceDTO in syncViewDTO.Workspaces)
                {
                    if (!workspaceDTO.RepositoryLoggedIn)
                    {
                        loginRepos.Add(workspaceDTO.RepositoryUrl);
                    }
                }
				
			    if (loginRepos.Count == 0)
			    {
                    return false;
			    }

                bool newLogin = false;

				foreach (string repoUrl in loginRepos)
				{
                    monitor.Subtask = String.Format(FilesystemUIResources.LoggingIntoRepository, repoUrl);

				    VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(control, FilesystemUIResources.LoggingIntoRepositories);

                    // Each URL is validated with its own status bar viewer; newLogin turns true
                    // once any returned repository is in the logged-in state.
                    ITeamRepository loginRepo = RepositoryConnectionUtils.ValidateRepositoryConnection(control, repoUrl, viewer);

				    if (!newLogin && loginRepo != null && loginRepo.State == TeamRepositoryState.STATE_LOGGED_IN)
				    {
				        newLogin = true;
				    }

				    monitor.Worked(10);

					ProgressMonitorUtil.CheckCancel(monitor);
				}
                return newLogin;
			}
			finally
			{
                monitor.Done();
			}
		}
    }
}
