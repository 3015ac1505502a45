/*
 * Deletes the repository workspaces selected in a tree view, unloading them from the current
 * sandbox when they are loaded. A workspace counts as loaded when a sandbox exists and it is
 * either open in the current solution or tracked. Loaded workspaces are checked for outgoing and
 * unresolved changes, which decide the confirmations shown. Before each delete,
 * MoveOrphanedSnapshotUtil handles the workspace's orphaned snapshots, and the workspace is
 * deleted or unloaded only when that returns true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.operations;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.service.cli;

namespace com.ibm.team.scm.ui.handlers
{
	
	internal class DeleteRepositoryWorkspaceCommandHandler : DeleteWorkspaceFunctions
	{
								
		public DeleteRepositoryWorkspaceCommandHandler(TreeView parentUI) : base(parentUI){
			
		}
		/// <summary>
		/// Unlike the component handler, this is disabled by default and enabled only for a
		/// TreeView whose selection is a workspace.
		/// </summary>
		public void CmdCanExecute_DeleteWorkspace(object sender, CanExecuteRoutedEventArgs e) {

			object param = e.Parameter;
			if (param is TreeView) {
				TreeView treeView = (TreeView)param;
				TreeItem selectedTreeItem = (TreeItem)treeView.SelectedItem;
				if (selectedTreeItem != null && selectedTreeItem.Handle is WorkspaceWorkingCopy) {
					e.CanExecute = true;
					return;
				}
			}
			
			e.CanExecute = false;
		}
		
		public void CmdExecuted_DeleteWorkspace(object sender, ExecutedRoutedEventArgs e) {
			object param = e.Parameter;
			bool canUnloadDeleteWorkspaces = true;
			numberOfWorkspacesPendingChanges = 0;
			numberOfWorkspacesOutgoingChanges = 0;
			bool isWorkspaceOpen = false;
			// Read once for the whole run; when it is null, no workspace counts as loaded, so only
			// plain deletes happen.
			string selectedCopyArea = FilesystemClient.DefaultInstance.CurrentSandbox;
			if (param is CustomTreeView) {
				CustomTreeView customTreeView = (CustomTreeView)param;
				List<Object> selectedTreeItems = customTreeView.GetSelectedItems();
								
				List<WorkspaceWorkingCopy> selectedWorkspaces = new List<WorkspaceWorkingCopy>();
				List<bool> isWorkspaceLoaded = new List<bool>();
				List<bool> isWorkspacePendingChanges = new List<bool>();
				List<bool> isWorkspaceHasOutgoing = new List<bool>();
				foreach (Object selectedTreeItem in selectedTreeItems) {
					if(selectedTreeItem is ScmTreeItem){
						ScmTreeItem treeItem = selectedTreeItem as ScmTreeItem;
						WorkspaceWorkingCopy workspaceWorkingCopy = treeItem.Handle as WorkspaceWorkingCopy;

						if(workspaceWorkingCopy != null){
							selectedWorkspaces.Add(workspaceWorkingCopy);
							bool isLoaded = true;
							bool hasOutgoingChanges = false;
							bool hasUnresolvedChanges = false;
							bool isOpen = SelectionContainsOpenProjects(workspaceWorkingCopy);
							// For example, with a sandbox present and a workspace that is tracked
							// but not open, isLoaded is true; with no sandbox it is false even for
							// an open workspace.
							isLoaded = (selectedCopyArea != null) && (isOpen || IsWorkspaceTracked(workspaceWorkingCopy));
							if(isLoaded){
								hasOutgoingChanges = WorkspaceOperationHandlerUtils.HasOutgoingChanges(workspaceWorkingCopy);
								if(hasOutgoingChanges){
									numberOfWorkspacesOutgoingChanges++;
								}
								hasUnresolvedChanges = WorkspaceOperationHandlerUtils.HasUnresolvedChanges(workspaceWorkingCopy);
								if(hasUnresolvedChanges){
									numberOfWorkspacesPendingChanges++;
								}
							}
							isWorkspaceLoaded.Add(isLoaded);
							isWorkspaceHasOutgoing.Add(hasOutgoingChanges);
							isWorkspacePendingChanges.Add(hasUnresolvedChanges);
							// This is ORed across the selection, so if any workspace is open the
							// solution is closed before the first loaded workspace is unloaded,
							// even when that one is not the open one.
							isWorkspaceOpen |= isOpen;
							if(isLoaded){
								canUnloadDeleteWorkspaces = false;
							}
						}
					}
				}
				
				bool deletePressed = false;
				numberOfSelectedWorkspaces = selectedWorkspaces.Count;
				if(numberOfSelectedWorkspaces == 0){
					// Returns without marking the event handled when no workspaces were selected.
					return;
				}
				
				if(canUnloadDeleteWorkspaces){
					// do a normal delete, no conflicts
					String confirmDeleteMessage = ScmUILibrary_VSResources.CONFIRM_DELETE_WORKSPACE_MESSAGE;
					// The plural message is formatted with the selection count.
					if(numberOfSelectedWorkspaces > 1){
						confirmDeleteMessage = String.Format(ScmUILibrary_VSResources.CONFIRM_DELETE_WORKSPACES_MESSAGE, numberOfSelectedWorkspaces); 
					}
					
					MessageBoxResult confirmDeleteResponse = MessageDialog.OkCancel(
						ScmUILibrary_VSResources.CONFIRM_DELETE_TITLE, confirmDeleteMessage,
						MessageBoxResult.Cancel);
					if (confirmDeleteResponse == MessageBoxResult.OK) {
						deletePressed = true;
					}			
				} else {
					deletePressed = ConfirmUnloadAndDeleteWorkspace(customTreeView);
				}
				
				if(deletePressed){
					if(numberOfWorkspacesPendingChanges > 0){
						deletePressed = ConfirmLoseUnresolvedChanges();
					}
					if(deletePressed && numberOfWorkspacesOutgoingChanges > 0){
						deletePressed = ConfirmLoseOutgoingChanges();
					}
				}
				
				if(deletePressed){
					int i = 0;
					bool solutionsClosed = false;
					
					foreach(WorkspaceWorkingCopy workspace in selectedWorkspaces){
						// A workspace that is not loaded is deleted directly once its snapshots
						// are moved; if moving returns false, that workspace is skipped.
						if(!isWorkspaceLoaded[i]){
							MoveOrphanedSnapshotUtil moveOrphanedSnapshotsHandler = new MoveOrphanedSnapshotUtil(parent, workspace.Parent, workspace.DTO);
							bool isMovedSnapshot = moveOrphanedSnapshotsHandler.MoveOrphanedSnapshots();
							if(isMovedSnapshot){
								DeleteWorkspace(workspace);
							}
						} else{
							MoveOrphanedSnapshotUtil moveOrphanedSnapshotsHandler = new MoveOrphanedSnapshotUtil(parent, workspace.Parent, workspace.DTO);
							bool isMovedSnapshot = moveOrphanedSnapshotsHandler.MoveOrphanedSnapshots();
							if(isMovedSnapshot){
								// The solution is closed only once per run, and only when some
								// selected workspace was open.
								if(isWorkspaceOpen && !solutionsClosed){
									ScmUtil.CloseSolution();
									solutionsClosed = true;
								}
								UnloadAndDeleteWorkspace(selectedCopyArea, workspace);
							}
						}
						i++;
					}
				}
			}
			// The event is also marked handled when the parameter is not a CustomTreeView.
			e.Handled = true;
		}
		
		/// <summary>
		/// Returns false when there is no solution directory or it lies in no copy area; otherwise
		/// returns true when any cached loaded component belongs to this workspace by item id.
		/// </summary>
		private bool SelectionContainsOpenProjects(WorkspaceWorkingCopy workspace){
			string selectedSolDir = ScmUtil.GetSolutionDirectory();
			if(String.IsNullOrEmpty(selectedSolDir)){
				return false;
			}
			string selectedCopyArea = FilesystemClient.DefaultInstance.GetCopyFileArea(selectedSolDir);
			// no highlighted active copy area
			if(String.IsNullOrEmpty(selectedCopyArea)){
				return false;
			}
			// The copy area found above only gates the check; every cached loaded component is
			// compared, not just those in that area.
			List<LoadedComponent> loadedComponents = SyncCache.Instance.GetLoadedComponents();
			foreach(LoadedComponent loadedComponent in loadedComponents){
				if(workspace.DTO.ItemId.Equals(loadedComponent.workspaceItemId)){
					return true;
				}
			}
			return false;
		}
		
	}
}
