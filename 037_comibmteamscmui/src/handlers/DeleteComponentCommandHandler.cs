/*
 * Deletes the components selected in a tree view, unloading first any that are loaded in a
 * sandbox. Each selected component under a workspace node is tested for being loaded, and loaded
 * ones are checked for outgoing and unresolved changes, which are counted in inherited counters.
 * If any selected component is loaded, the unload-and-delete confirmation is shown instead of a
 * plain confirm, followed by warnings about losing changes. Components that are not loaded are
 * deleted together; loaded ones are unloaded and deleted one at a time, with the open solution
 * closed once beforehand.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.operations;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.wpf;

namespace com.ibm.team.scm.ui.handlers
{
	
	internal class DeleteComponentCommandHandler : RemoveComponentFunctions {
		
		public DeleteComponentCommandHandler(TreeView parentUI) : base(parentUI){
			
		}
		
		/// <summary>
		/// The command is disabled only when the parameter is a TreeView whose selection is not a
		/// component; any other parameter enables it.
		/// </summary>
		public void CmdCanExecute_DeleteComponent(object sender, CanExecuteRoutedEventArgs e) {
			
			object param = e.Parameter;
			if (param is TreeView) {
				TreeView treeView = (TreeView)param;
				TreeItem selectedTreeItem = (TreeItem)treeView.SelectedItem;
				if (selectedTreeItem != null && selectedTreeItem.Handle is ComponentWorkingCopy) {			
				} else {
					e.CanExecute = false;
					return;
				}
			}
			
			e.CanExecute = true;
			
		}
		
		
		public void CmdExecuted_DeleteComponent(Object sender, ExecutedRoutedEventArgs e) {
			object param = e.Parameter;
			bool canUnloadDeleteComponents = true;
			// The counters are inherited fields, so they are reset on every run before counting.
			numberOfComponentsPendingChanges = 0;
			numberOfComponentsOutgoingChanges = 0;
			if (param is CustomTreeView) {
				CustomTreeView customTreeView = (CustomTreeView)param;
				List<Object> selectedTreeItems = customTreeView.GetSelectedItems();
								
				List<ComponentWorkingCopy> selectedComponents = new List<ComponentWorkingCopy>();
				List<bool> isComponentLoaded = new List<bool>();
				List<bool> isComponentPendingChanges = new List<bool>();
				List<bool> isComponentHasOutgoing = new List<bool>();
				foreach (Object selectedTreeItem in selectedTreeItems) {
					if(selectedTreeItem is ScmTreeItem){
						ScmTreeItem treeItem = selectedTreeItem as ScmTreeItem;
						ComponentWorkingCopy componentWorkingCopy = treeItem.Handle as ComponentWorkingCopy;
						if(componentWorkingCopy != null){
							selectedComponents.Add(componentWorkingCopy);
							TreeItem parentTreeItem = treeItem.Parent;
							bool isLoaded = false;
							bool hasOutgoingChanges = false;
							bool hasUnresolvedChanges = false;
							// Only components under a workspace node can count as loaded; those
							// under any other parent are deleted without unloading.
							if(parentTreeItem.Handle is WorkspaceWorkingCopy){
								isLoaded = NeedToUnloadComponent((WorkspaceWorkingCopy)parentTreeItem.Handle, componentWorkingCopy);
								if(isLoaded){
									// for a loaded  component, check for outgoing changes
									hasOutgoingChanges = CheckLoadedComponentChangesUtility.HasOutgoingChanges(componentWorkingCopy);
									if(hasOutgoingChanges){
										numberOfComponentsOutgoingChanges++;
									}
									hasUnresolvedChanges = CheckLoadedComponentChangesUtility.HasUnresolvedChanges(componentWorkingCopy);
									if(hasUnresolvedChanges){
										numberOfComponentsPendingChanges++;
									}
								}
							}
							// These lists stay index-aligned with selectedComponents; only
							// isComponentLoaded is read later.
							isComponentLoaded.Add(isLoaded);
							isComponentHasOutgoing.Add(hasOutgoingChanges);
							isComponentPendingChanges.Add(hasUnresolvedChanges);
							if(isLoaded){
								// A single loaded component switches the whole selection to the
								// unload-and-delete confirmation.
								canUnloadDeleteComponents = false;
							}
						}
					}
				}
				
				bool deletePressed = false;
				numberOfSelectedComponents = selectedComponents.Count;
				if(numberOfSelectedComponents == 0){
					// Returns without marking the event handled when the selection holds no
					// components.
					return;
				}
				
				if(canUnloadDeleteComponents){
					// do a normal delete, no conflicts
					String confirmDeleteMessage = CreateComponentRemoveMessage(customTreeView);
					MessageBoxResult confirmDeleteResponse = MessageDialog.OkCancel(
						ScmUILibrary_VSResources.CONFIRM_DELETE_TITLE, confirmDeleteMessage,
						MessageBoxResult.Cancel);
					if (confirmDeleteResponse == MessageBoxResult.OK) {
						deletePressed = true;
					}			
				} else {
					deletePressed = ConfirmUnloadAndDeleteComponent(customTreeView);
				}
				
				if(deletePressed){
					// Unresolved changes are confirmed before outgoing ones, and declining either
					// stops the delete.
					if(numberOfComponentsPendingChanges > 0){
						deletePressed = ConfirmLoseUnresolvedChanges();
					}
					if(deletePressed && numberOfComponentsOutgoingChanges > 0){
						deletePressed = ConfirmLoseOutgoingChanges();
					}
				}
				
				if(deletePressed){	
					// i walks selectedComponents in step with isComponentLoaded to split loaded
					// from not-loaded components.
					int i = 0;
					string selectedSolDir = ScmUtil.GetSolutionDirectory();
					string selectedCopyArea = FilesystemClient.DefaultInstance.CurrentSandbox;
					List<ComponentWorkingCopy> components = new List<ComponentWorkingCopy>();
					List<ComponentWorkingCopy> loadedComponents = new List<ComponentWorkingCopy>();
					foreach(ComponentWorkingCopy componentWorkingCopy in selectedComponents){
						if(isComponentLoaded[i]){
							loadedComponents.Add(componentWorkingCopy);
						} else {
							components.Add(componentWorkingCopy);
						}
						i++;
					}
					
					base.DeleteAllComponents(components);
					
					// now delete the loaded components
					bool solutionsClosed = false;
					foreach(ComponentWorkingCopy component in loadedComponents){
						// The solution is closed at most once, before the first loaded component,
						// and only when a solution directory exists.
						if(!String.IsNullOrEmpty(selectedSolDir) && !solutionsClosed){
							ScmUtil.CloseSolution();
							solutionsClosed = true;
						}
						UnloadAndDeleteComponent(selectedCopyArea, component);
					}
				}

			
			}
			// The event is also marked handled when the parameter is not a CustomTreeView.
			e.Handled = true;
		}
	}
}
