/*
 * Drives the delete-workspace command for workspace working copies selected in a tree view.
 * CmdCanExecute_DeleteWorkspace enables the command from the tree's selected item.
 * CmdExecuted_DeleteWorkspace gathers every selected workspace and records whether each is loaded
 * in the current sandbox. It counts loaded workspaces with outgoing or unresolved changes in
 * fields inherited from DeleteWorkspaceFunctions, and asks for confirmation, adding further
 * prompts when those counts are above zero. It then moves each workspace's orphaned snapshots
 * before deleting it, or before unloading and deleting it when it is loaded.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;
using System.Windows;

namespace com.ibm.team.scm.ui.handlers
{
	/// <summary>
	/// This class is for deleting one or more Workspaces.
	/// </summary>
	public class SimpleDeleteWorkspaceCommandHandler : DeleteWorkspaceFunctions
	{
		/// <summary>
		/// Passed as the first argument to every MoveOrphanedSnapshotUtil created during deletion.
		/// </summary>
		private DependencyObject parent;

		public SimpleDeleteWorkspaceCommandHandler(TreeView parentUI): base(parentUI)
		{
	    // Replaces the inherited DeleteLoadedWorkspaceMessage with the simple-delete wording from
	    // the resources.
	    DeleteLoadedWorkspaceMessage = SCMUILibraryResources.SimpleDeleteLoadedWorkspaceMessage;
		}
		
		/// <summary>
		/// Only the tree's single SelectedItem is checked, so the command is enabled if that item
		/// wraps a workspace even when other selected items do not; any other parameter type, an
		/// empty selection or a non-workspace handle disables it.
		/// </summary>
		public void CmdCanExecute_DeleteWorkspace(object sender, CanExecuteRoutedEventArgs e)
		{
		  object o = e.Parameter;
		  if (o is TreeView) {
		    TreeView tree = (TreeView)o;
		    TreeItem item = (TreeItem)tree.SelectedItem;
		    if (item != null && item.Handle is WorkspaceWorkingCopy) {
		      e.CanExecute = true; 
		      return;
		    }
		  }
		  e.CanExecute = false;
		}
		
		public void CmdExecuted_DeleteWorkspace(object sender, ExecutedRoutedEventArgs e)
		{
		  object o = e.Parameter;
		  bool noneLoaded = true;
		  // These counters are inherited fields, reset on each run so totals from an earlier
		  // invocation do not reach the prompts below.
		  numberOfWorkspacesPendingChanges = 0;
		  numberOfWorkspacesOutgoingChanges = 0;
		  // Read once for the whole run; with no current sandbox (null) no workspace counts as
		  // loaded, so all of them take the plain delete path.
		  string currentSandbox = FilesystemClient.DefaultInstance.CurrentSandbox;
		  // A parameter that is not a CustomTreeView does nothing beyond marking the event
		  // handled.
		  if (o is CustomTreeView) {
		    CustomTreeView tree = (CustomTreeView)o;
		    List<object> selectedObjects = tree.GetSelectedItems();
		    List<WorkspaceWorkingCopy> workspaceWorkingCopies = new List<WorkspaceWorkingCopy>();
		    List<bool> loaded = new List<bool>();
		    List<bool> hasOutgoingChanges = new List<bool>();
		    List<bool> hasUnresolvedChanges = new List<bool>();
		    // Items that are not ScmTreeItems, or whose Handle is not a WorkspaceWorkingCopy, are
		    // skipped, so a mixed selection deletes only the workspaces in it.
		    foreach (object by in selectedObjects) {
	        if (!(by is ScmTreeItem)) {
	          continue;
	        }
		      ScmTreeItem scmItem = by as ScmTreeItem;
		      WorkspaceWorkingCopy wwc = scmItem.Handle as WorkspaceWorkingCopy;
		      if (wwc == null) {
		        continue;
		      }
		      workspaceWorkingCopies.Add(wwc);
		      bool workspaceLoaded = true;
		      bool hasOutgoingWorkspaceChanges = false;
		      bool hasUnresolvedWorkspaceChanges = false;
		      // Loaded means a sandbox exists and the workspace is tracked in it; the change
		      // checks run only for loaded workspaces, so an unloaded one never raises the extra
		      // warnings.
		      workspaceLoaded = currentSandbox != null && IsWorkspaceTracked(wwc);
		      if (workspaceLoaded) {
		        hasOutgoingWorkspaceChanges = WorkspaceOperationHandlerUtils.HasOutgoingChanges(wwc);
		        if (hasOutgoingWorkspaceChanges) {
		          numberOfWorkspacesOutgoingChanges++;
		        }
		        hasUnresolvedWorkspaceChanges = WorkspaceOperationHandlerUtils.HasUnresolvedChanges(wwc);
		        if (hasUnresolvedWorkspaceChanges) {
		          numberOfWorkspacesPendingChanges++;
		        }
		      }
		      // Entries are added in step with workspaceWorkingCopies, so position k in each list
		      // describes the same workspace.
		      loaded.Add(workspaceLoaded);
		      hasOutgoingChanges.Add(hasOutgoingWorkspaceChanges);
		      hasUnresolvedChanges.Add(hasUnresolvedWorkspaceChanges);
		      if (workspaceLoaded) {
		        noneLoaded = false;
		      }
		    }
		    numberOfSelectedWorkspaces = workspaceWorkingCopies.Count;
		    // With no workspaces in the selection the method returns before e.Handled is set.
		    if (numberOfSelectedWorkspaces == 0) {
		      return;
		    }
		    bool doDelete = false;
		    // When nothing is loaded a plain OK/Cancel prompt is used; three selected workspaces
		    // format the plural message with 3, while one uses the singular text.
		    if (noneLoaded) {
		      string confirmDeleteMessage = SCMUILibraryResources.CONFIRM_DELETE_WORKSPACE_MESSAGE;
		      if (numberOfSelectedWorkspaces > 1) {
		        confirmDeleteMessage = string.Format(SCMUILibraryResources.CONFIRM_DELETE_WORKSPACES_MESSAGE, numberOfSelectedWorkspaces);
		      }
		      MessageBoxResult messageBoxResult =
		        MessageDialog.OkCancel(SCMUILibraryResources.CONFIRM_DELETE_TITLE, confirmDeleteMessage, MessageBoxResult.Cancel);
		      if (messageBoxResult == MessageBoxResult.OK) {
		        doDelete = true;
		      }
		    } else {
		      // At least one selected workspace is loaded, so the inherited unload-and-delete
		      // confirmation decides instead.
		      doDelete = ConfirmUnloadAndDeleteWorkspace(tree);
		    }
		    // Each warning appears only if every earlier prompt was accepted and its counter is
		    // above zero; declining any one stops the deletion of all selected workspaces.
		    if (doDelete) {
		      if (numberOfWorkspacesPendingChanges > 0) {
		        doDelete = ConfirmLoseUnresolvedChanges();
		      }
		      if (doDelete) {
		        if (numberOfWorkspacesOutgoingChanges > 0) {
		          doDelete = ConfirmLoseOutgoingChanges();
		        }
		      }
		    }
		    if (doDelete) {
		      int index = 0;
		      foreach (WorkspaceWorkingCopy workspaceWorkingCopy in workspaceWorkingCopies) {
		        // index advances on every pass, including ones that are later skipped, keeping it
		        // aligned with the loaded list.
		        if (!loaded[index++]) {
		          // First move the orphaned changesets from the workspace being deleted to a new workspace
		          MoveOrphanedSnapshotUtil moveOrphanedSnapshotUtil = new MoveOrphanedSnapshotUtil(parent, workspaceWorkingCopy.Parent, workspaceWorkingCopy.DTO);
		          bool orphanedShapshotsMove = moveOrphanedSnapshotUtil.MoveOrphanedSnapshots();
		          // Do not proceed if the orphaned changesets were not moved
		          if (!orphanedShapshotsMove) {
		            // Only this workspace is left alone; the loop goes on with the remaining ones.
		            continue;
		          }
		          DeleteWorkspace(workspaceWorkingCopy);
		        } else {
		          // First move the orphaned changesets from the workspace being deleted to a new workspace
		          MoveOrphanedSnapshotUtil moveOrphanedSnapshotUtil = new MoveOrphanedSnapshotUtil(parent, workspaceWorkingCopy.Parent, workspaceWorkingCopy.DTO);
		          bool orphanedShapshotsMove = moveOrphanedSnapshotUtil.MoveOrphanedSnapshots();
		          // Do not proceed if the orphaned changesets were not moved
		          if (!orphanedShapshotsMove) {
		            continue;
		          }
		          // Loaded workspaces go through UnloadAndDeleteWorkspace, which is also handed
		          // the sandbox read at the start.
		          UnloadAndDeleteWorkspace(currentSandbox, workspaceWorkingCopy);
		        }
		      }
		    }
		  }
		  e.Handled = true;
		}
	}
}
