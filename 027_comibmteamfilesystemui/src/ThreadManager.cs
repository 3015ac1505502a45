/*
 * Lazily creates one shared ThreadManager and hands out a worker Thread that runs
 * GetSyncAndFlowTargetInfo with a ThreadManagerParams argument. GetThread returns null while a
 * previous run is still alive, and swaps a stopped thread for a new one. For each logged-in
 * workspace in the sync view DTO, the worker fetches workspace details to decorate flow targets on
 * the workspace tree item. It then fetches out-of-sync items to decorate component and workspace
 * items, and records the workspace in control.WkspRepoSet. Errors go through the control's
 * Dispatcher unless the refresh is automatic, and they end the whole run; if any workspace was
 * recorded, ShowInformationMessage is invoked on the Dispatcher.
 */
using System;
using System.Threading;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.process.common;
using com.ibm.team.process.client;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.common;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.common;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using System.Windows;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using System.Windows.Threading;

namespace com.ibm.team.filesystem.ui {
    class ThreadManager {
        static object syncRoot = new Object();
        static ThreadManager sThread;
		static Thread t;

        /// <summary>
        /// The thread is built from a method taking an object, so it is a parameterized thread; it
        /// is created but not started here.
        /// </summary>
        private ThreadManager()
        {
			t = new Thread(GetSyncAndFlowTargetInfo);
        }

        public static Thread GetThread()
        {
            // Double-checked locking: the unlocked test skips the lock once the instance exists,
            // and the second test inside the lock stops two racing callers from both constructing
            // one.
            if (sThread == null)
            {
                lock (syncRoot)
                {
                    if (sThread == null)
                        sThread = new ThreadManager();
                }
            }
            // A Thread cannot be restarted once it has run, so a Stopped thread is replaced. An
            // unstarted thread is returned as is, and a running one yields null so the caller
            // skips this refresh.
            lock (t)
            {
                if (t.IsAlive) return null;
                if (t.ThreadState == System.Threading.ThreadState.Stopped)
                    t = new Thread(sThread.GetSyncAndFlowTargetInfo);
                return t;
            }
        }

        private void GetSyncAndFlowTargetInfo(object data)
        {
			// The caller must start the thread with a ThreadManagerParams; any other argument
			// makes dataStruct null and the next line throws.
			ThreadManagerParams dataStruct = data as ThreadManagerParams;
			TreeItem root = dataStruct.root;
			var cfa = dataStruct.cfa;
			var patches = dataStruct.patches;
			SyncViewDTO syncViewDto = dataStruct.syncViewDto;
			PendingChangesControl control = dataStruct.control;
			ComputeChanges refreshType = dataStruct.refreshType;
			// Reports an error through ExceptionHandler with the control as owner; it is always
			// called through control.Dispatcher so it runs on the control's thread.
			HandleErrors dlgt = delegate(Exception e)
				{ ExceptionHandler.HandleException(control, FilesystemUIResources.PendingChangesViewTitle, FilesystemUIResources.ProblemComputingPendingChanges, e); };
			if (syncViewDto != null && syncViewDto.Workspaces != null)
			{
                OperationRunner<object, object> getWorkspaceDetailsOperationRunner;
                OperationRunner<object, object> getExceptionOperationRunner;

                // Empties the set under the same monitor used when adding below, so after this run
                // it holds only workspaces found out of sync now.
                if( control.WkspRepoSet!= null && control.WkspRepoSet.Count>0)
                {
                    Monitor.Enter(control.WkspRepoSet);
                    try {
                        control.WkspRepoSet.Clear();
                    } finally {
                        Monitor.Exit(control.WkspRepoSet);
                    }
                }
				foreach (WorkspaceSyncDTO workspace in syncViewDto.Workspaces)
				{
					// Workspaces whose repository is not logged in are skipped without decoration
					// or error.
					if (workspace.RepositoryLoggedIn)
					{
						WorkspaceDetailsDTO workspaceDetails = null;
                        try 
                        {
                            VsStatusbarProgressViewer statusProgressViewer = new VsStatusbarProgressViewer(control, FilesystemUIResources.ComputingPendingChanges);
                            getWorkspaceDetailsOperationRunner = new OperationRunner<object,object>(statusProgressViewer);
                            getWorkspaceDetailsOperationRunner.IsBlocking = true;
                            // The delegate assigns workspaceDetails through the closure, and the
                            // null check below reads it after Run returns, which is why the runner
                            // is made blocking.
                            getWorkspaceDetailsOperationRunner.Run(delegate(object obj, IProgressMonitor monitor)
                            {
                                workspaceDetails = FilesystemClient.DefaultInstance.GetWorkspaceDetails(workspace.RepositoryUrl, workspace.WorkspaceItemId, false, true, statusProgressViewer as IProgressMonitor);
                                return null;
                            }, null, null);
                            statusProgressViewer.Finish(false);
                        }
                        catch (TeamRepositoryException e) 
                        {
                            // Automatic refreshes fail silently; other refresh types show the
                            // error. In both cases the return abandons the remaining workspaces
                            // and the final message.
                            if (refreshType != ComputeChanges.AUTOMATIC)
                                control.Dispatcher.Invoke(DispatcherPriority.Normal,dlgt, e);
						    return;
                        }

						// A successful call that yields no details is reported as a not-found
						// stream or workspace and also ends the run.
						if (workspaceDetails == null) {
						    if (refreshType != ComputeChanges.AUTOMATIC)
						        control.Dispatcher.Invoke(DispatcherPriority.Normal,dlgt,new TeamRepositoryException(FilesystemUIResources.NOT_FOUND_STREAM_WORKSPACE));
						    return;
						}
						// Looked up by workspace.Id; if no tree item matches, nothing is decorated
						// and the workspace is never recorded.
						TreeItem workspaceItem = TreeItemsUtil.GetWorkspaceTreeItemFromId(root, workspace.Id);
						if (workspaceItem != null)
						{
                            if (workspaceDetails != null && workspaceDetails.FlowEntries != null)
							{
                                string workspaceDefaultFlow = workspace.TargetWorkspaceItemId;
								// Array.Find scans in order, and the predicate also records the
								// WorkspaceItemId of every default-flow entry it passes. For
								// example, entries [A default not current, B neither] give active
								// null and workspaceDefaultFlow A; with no default entry, it keeps
								// TargetWorkspaceItemId.
								WorkspaceFlowEntryDTO active = Array.Find(workspaceDetails.FlowEntries, delegate(WorkspaceFlowEntryDTO dto) { 
									workspaceDefaultFlow = dto.DefaultFlow ? dto.WorkspaceItemId : workspaceDefaultFlow;
									return dto.DefaultFlow && dto.CurrentFlow; } );
								// Flow decorations are changed only when no entry is both the
								// default and the current flow.
								if (active == null) {
		                            TreeItemsUtil.ModifyFlowDecorations(workspaceItem, workspaceDefaultFlow);
                            	}
							}
							VsStatusbarProgressViewer stProgressViewer = new VsStatusbarProgressViewer(control, FilesystemUIResources.ComputingPendingChanges);
							getExceptionOperationRunner = new OperationRunner<object,object>(stProgressViewer);
							VerifyInSyncResultDTO inSyncResultDTO = null;
                            getExceptionOperationRunner.IsBlocking = true;
                            // A TeamRepositoryException here is routed to dlgt and ends the run.
                            try
                            {
                                getExceptionOperationRunner.Run(delegate(object obj, IProgressMonitor monitor)
                                {
                                    inSyncResultDTO = FilesystemClient.DefaultInstance.GetOutOfSyncItems(workspace.RepositoryUrl,
                                                                                                workspace.WorkspaceItemId, null,
                                                                                                false /*searchForCSDetails*/, stProgressViewer as IProgressMonitor);
                                    return null;
                                }, null, null);
                                stProgressViewer.Finish(false);
                            }
                            catch (TeamRepositoryException e)
                            {
                                if (refreshType != ComputeChanges.AUTOMATIC)
                                    control.Dispatcher.Invoke(DispatcherPriority.Normal,dlgt, e);
                                return;
                            }
							// A non-null but empty OutOfSyncShares array still decorates the
							// workspace item and records it in the set.
							if( inSyncResultDTO!=null && inSyncResultDTO.OutOfSyncShares!= null)
                            {
								foreach (ShareDTO share in inSyncResultDTO.OutOfSyncShares)
								{
									// Shares whose component has no tree item under this workspace
									// are skipped.
									TreeItem componentItem = TreeItemsUtil.GetComponentTreeItemFromId(workspaceItem, share.ComponentItemId);
									if (componentItem != null)
									{
										TreeItemsUtil.ModifyOutOfSyncDecorations(componentItem);
									}
								}
								TreeItemsUtil.ModifyOutOfSyncDecorations(workspaceItem);
                                Monitor.Enter(control.WkspRepoSet);
                                try {
                                    control.WkspRepoSet.Add(workspace.WorkspaceItemId, workspace.RepositoryUrl);
                                } finally {
                                    Monitor.Exit(control.WkspRepoSet);
                                }
							}
						}
					}
				}
                // The parameterless ShowInformationMessage is wrapped in a ThreadStart delegate so
                // Dispatcher.Invoke can run it on the control's thread.
                if (control.WkspRepoSet != null && control.WkspRepoSet.Count > 0)
		        {
                    control.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart( control.ShowInformationMessage));
                }
			}
		}

		/// <summary>
		/// Gives the anonymous error handler a concrete delegate type so Dispatcher.Invoke can call
		/// it with the exception as its one argument.
		/// </summary>
		delegate void HandleErrors(Exception e);
    };
}
