/*
 * Unloads a whole workspace, or chosen components of it, from the local copy file area after
 * warning the user; a null component list means the whole workspace throughout. The command is
 * enabled for non-stream workspaces whose state in the cached sync view lets IsTrackedOrLoaded
 * return a value. CreateOperation uses that state to decide whether content is loaded and asks the
 * nested mapper whether the open solution or its loaded projects lie in the affected shares. It
 * also checks for unresolved changes and builds one confirmation message from these facts. It
 * closes the solution if needed, then returns an UnloadComponentsOperation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using IProgressMonitor = com.ibm.team.foundation.core.operationrunner.IProgressMonitor;

namespace com.ibm.team.filesystem.ui.handlers {
	public class UnloadWorkspaceAndComponentHandler : OperationCommandHandler {

		/// <summary>
		/// Maps the files of the open solution and its loaded projects to the shares they belong
		/// to, so the caller can tell whether the unload touches the solution.
		/// </summary>
		public class SolutionToComponentMapper {

			private readonly IScmFunctions scmFunctions;
			/// <summary>
			/// Written only by the result callback and reset to null before each run, so null
			/// afterwards means the lookup was cancelled.
			/// </summary>
			private List<ShareDTO> sharesInSolution;

			public SolutionToComponentMapper(IScmFunctions scmFunctions) {
				this.scmFunctions = scmFunctions;
			}

			public bool? ArePartOfOpenSolution(String cfa, String workspaceItemId, List<String> componentItemIds, IProgressViewer viewer) {
				sharesInSolution = null;
				// Blocking makes Run wait, so the callback has stored its result before the field
				// is read.
				OperationRunner<String, List<ShareDTO>> runner = new OperationRunner<String, List<ShareDTO>>(viewer);
				runner.IsBlocking = true;
				runner.Run(SelectionContainsOpenProjects, cfa, IsPartOfSolutionResult);
				// A cancelled lookup gives null, and the caller then abandons the unload.
				if (sharesInSolution == null) {
					return null;
				}
				foreach (ShareDTO share in sharesInSolution) {
					if (share.ContextItemId.Equals(workspaceItemId)) {
						// A share matches when it is in the workspace and either the whole
						// workspace is unloaded or its component is in the list.
						if (componentItemIds == null || componentItemIds.Contains(share.ComponentItemId)) {
							return true;
						}
					}
				}
				return false;
			}

			private List<ShareDTO> SelectionContainsOpenProjects(String cfa, IProgressMonitor monitor) {
				List<String> filepathStrings = new List<String>();
				String solutionFilename = scmFunctions.GetSolutionFileName();
				// Without an open solution no paths are collected.
				if (solutionFilename != null) {
					filepathStrings.Add(solutionFilename);
					IList<Microsoft.VisualStudio.Shell.Interop.IVsSccProject2> loadedProjectsInSolution = scmFunctions.GetLoadedControllableProjects();
					foreach (Microsoft.VisualStudio.Shell.Interop.IVsSccProject2 project in loadedProjectsInSolution) {
						String projectFilename = scmFunctions.GetProjectFileName(project);
						if (projectFilename != null) {
							filepathStrings.Add(projectFilename);
						}
					}
				}
				List<ShareDTO> resultArray = new List<ShareDTO>();
				// Each path's properties carry the share it lies under; paths outside any share
				// are dropped.
				ResourcePropertiesDTO[] resources = FilesystemClient.DefaultInstance.GetResourcePropertiesFromOSPaths(cfa, filepathStrings.ToArray(), false, monitor);
				foreach (ResourcePropertiesDTO property in resources) {
					ShareDTO share = property.Share;
					if (share != null) {
						resultArray.Add(share);
					}
				}
				return resultArray;
			}

			private void IsPartOfSolutionResult(String argument, List<ShareDTO> result, bool isCanceled, Exception exception) {
				if (isCanceled) {
					return;
				}
				if (exception != null) {
					RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Problem while evaluating files open in solution: " + exception);
					// A failure is logged and treated as an empty share list, so the unload goes
					// on as if the solution were untouched.
					result = new List<ShareDTO>();
				}
				sharesInSolution = result;
			}
		}

		private readonly WorkspaceWrapper wrapper;
		private readonly List<String> componentItemIds;
		private readonly IScmFunctions scmFunctions;

		public UnloadWorkspaceAndComponentHandler(DependencyObject parent, WorkspaceWrapper wrapper, List<String> componentItemIds, IScmFunctions scmFunctions)
			: base(parent, PendingChangesCommands.UnloadWorkspace) {
			this.wrapper = wrapper;
			this.componentItemIds = componentItemIds;
			this.scmFunctions = scmFunctions;
		}

		public override String ActionTitle {
			get { return FilesystemUIResources.UnloadWorkspace; }
		}

		protected override String ErrorMessage {
			get { return FilesystemUIResources.ProblemUnloadingWorkspace; }
		}

		protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea) {
			String cfa = SyncCache.Instance.GetCopyFileArea();
			if (cfa == null) {
				return null;
			}
			SolutionToComponentMapper mapper = new SolutionToComponentMapper(scmFunctions);
			IProgressViewer viewer = new VsStatusbarProgressViewer(ParentControl, ActionTitle);
			bool isLoaded;
			bool? isTracked = IsTrackedOrLoaded();
			// An unknown (null) state counts as not loaded.
			isLoaded = isTracked.GetValueOrDefault() && isTracked.HasValue;
			bool closeSolution = false;
			if (isLoaded) {
				bool? inSolution = mapper.ArePartOfOpenSolution(cfa, wrapper.ItemId, componentItemIds, viewer);
				if (inSolution == null) {
					return null;
				}
				closeSolution = inSolution.GetValueOrDefault() && inSolution.HasValue;
			}
			bool hasUnresolvedChanges = HasUnresolvedChanges();
			// The warning comes before any change, and the solution is closed only after Yes.
			if (!ConfirmDeleteContent(isLoaded, closeSolution, hasUnresolvedChanges)) {
				return null;
			}
			if (closeSolution) {
				com.ibm.team.scm.service.cli.ScmUtil.CloseSolution();
			}
			// The component list is passed as an array, or null to unload the whole workspace.
			return new UnloadComponentsOperation(cfa, wrapper, componentItemIds != null ? componentItemIds.ToArray() : null, true);
		}

		/// <summary>
		/// Scans the cached sync view for this workspace and returns true as soon as one relevant
		/// component has a non-empty Unresolved list; a missing view or component list gives false.
		/// </summary>
		private bool HasUnresolvedChanges() {
			SyncViewDTO view = SyncCache.Instance.GetSyncView();
			if (view == null || view.Workspaces == null) {
				return false;
			}
			foreach (WorkspaceSyncDTO workspaceSync in view.Workspaces) {
				if (workspaceSync.WorkspaceItemId.Equals(wrapper.ItemId)) {
					if (workspaceSync.Components == null) {
						return false;
					}
					foreach (ComponentSyncDTO compSync in workspaceSync.Components) {
						if ((componentItemIds != null && !componentItemIds.Contains(compSync.ComponentItemId))) {
							continue;
						}
						if (ContainsElements(compSync.Unresolved)) {
							return true;
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns true if a relevant component is loaded, and false if the workspace is absent
		/// from the view or, for a whole-workspace unload, nothing is loaded. Returns null when the
		/// state is unclear: no view, no component list while components were requested, a
		/// requested component just added or locally removed, or no requested component loaded. For
		/// example, with componentItemIds {A}, A loaded gives true and A unloaded gives null, which
		/// disables the command.
		/// </summary>
		private bool? IsTrackedOrLoaded() {
			SyncViewDTO view = SyncCache.Instance.GetSyncView();
			if (view == null || view.Workspaces == null) {
				return null;
			}
			foreach (WorkspaceSyncDTO workspaceSync in view.Workspaces) {
				if (workspaceSync.WorkspaceItemId.Equals(wrapper.ItemId)) {
					if (workspaceSync.Components == null) {
						if (componentItemIds == null) {
							return false;
						}
						return null;
					}
					bool found = false;
					foreach (ComponentSyncDTO compSync in workspaceSync.Components) {
						if ((compSync.TargetAddedType || compSync.LocalRemovedType) && (componentItemIds != null && componentItemIds.Contains(compSync.ComponentItemId))) {
							return null;
						}
						if (compSync.Loaded) {
							if ((componentItemIds == null || componentItemIds.Contains(compSync.ComponentItemId))) {
								found = true;
							}
						}
					}
					// For a whole-workspace unload, nothing loaded gives false, which still
					// enables the command.
					if (!found && componentItemIds != null) {
						return null;
					}
					return found;
				}
			}
			return false;
		}

		private static bool ContainsElements(Object[] elements) {
			return elements != null && elements.Length > 0;
		}
		
		protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args) {
			// Streams are never unloaded with this command.
			if (wrapper.IsStream) {
				return false;
			}
			return (IsTrackedOrLoaded() != null);
		}
		
		/// <summary>
		/// Picks one base warning by scope (whole workspace, one component, several), appends a
		/// folder deletion note on the same line when content is loaded, and adds separate lines
		/// for unresolved changes and solution closing.
		/// </summary>
		private bool ConfirmDeleteContent(bool isLoaded, bool closeSolution, bool hasUnresolvedChanges) {
			StringBuilder sb = new StringBuilder();
			if (componentItemIds == null) {
				sb.Append(FilesystemUIResources.UnloadWorkspaceWarning);
			} else if (componentItemIds.Count == 1) {
				sb.Append(FilesystemUIResources.UnloadWorkspaceAndComponentHandler_UnloadComponentWarning);
			} else {
				sb.Append(FilesystemUIResources.UnloadWorkspaceAndComponentHandler_UnloadComponentsWarning);
			}
			if (isLoaded) {
				sb.Append(' ').Append(FilesystemUIResources.UnloadWorkspaceAndComponentHandler_DeleteFolderWarning);
			}
			if (hasUnresolvedChanges) {
				sb.Append(Environment.NewLine).Append(FilesystemUIResources.UnloadWorkspaceAndComponentHandler_UnresolvedChangesWarning);
			}
			if (closeSolution) {
				sb.Append(Environment.NewLine).Append(FilesystemUIResources.UnloadWorkspaceAndComponentHandler_SolutionClosedWarning);
			}
			// Only Yes confirms the unload.
			MessageBoxResult result = MessageDialog.YesNo(ParentControl, ActionTitle, sb.ToString(), MessageBoxResult.Yes,  MessageBoxResult.No);
			return result == MessageBoxResult.Yes;
		}
	}
}
