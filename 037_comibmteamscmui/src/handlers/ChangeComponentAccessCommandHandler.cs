/*
 * Changes a selected component's visibility and project-area scope. The constructor captures the
 * selected component and, when its parent node is a component folder, that folder's repository.
 * CreateOperation shows a permission dialog only for contributor-owned folders, and returns an
 * operation only when the user confirms and a non-null current value differs. PostRun then applies
 * the result to the local working copy, refreshes the owner's project area name and raises an
 * access-changed event, using the fields CreateOperation filled in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.operations;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.handlers
{
	
	internal class ChangeComponentAccessCommandHandler : OperationCommandHandler {

		private TreeView parent;
		private ComponentWorkingCopy component;
		private ITeamRepository repository;
		private String newVisibility;
		private String newProjectAreaScope;


		/// <summary>
		/// Constructor to instantiate the operation.
		/// </summary>
		/// <param name="parentUI">the tree view</param>
		public ChangeComponentAccessCommandHandler(TreeView parentUI) : base(parentUI, SCMUILibraryCommands.ChangeComponentAccessControl) {
			// The component captured here is used for the whole run; CreateOperation re-reads the
			// selection only to check the parent folder.
			parent = parentUI;
			TreeItem componentItem = (TreeItem) parent.SelectedItem;
			component = componentItem.Handle as ComponentWorkingCopy;
			OperationContext = new OperationContext();
			// repository stays null unless the parent node is a component folder.
			repository = null;
			TreeItem componentFolderItem = componentItem.Parent;
			if(componentFolderItem.Handle is ComponentFolderWorkingCopy){
				repository = ((ComponentFolderWorkingCopy)componentFolderItem.Handle).Repository;
			}
		}



		/// <summary>
		/// Defines the actual operation.
		/// </summary>
		/// <returns>the operation to be executed</returns>
		protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {

			TreeItem componentItem = (TreeItem) parent.SelectedItem;
			TreeItem componentFolderItem = componentItem.Parent;
			
			if(componentFolderItem.Handle is ComponentFolderWorkingCopy){
				// Folders that are not contributor-owned get an information message instead of the
				// dialog, and no operation is returned.
				if(((ComponentFolderWorkingCopy)componentFolderItem.Handle).ContributorOwned){
					
				
					VisibilityData args = new VisibilityData();
					args.Visibility = component.Visibility;
					args.ProjectAreaScope = component.ProjectAreaIdForVisibility;
					List<ProjectAreaWorkingCopy> projectList = ProcessClient.DefaultInstance.GetConnectedProjectAreas(repository, true);
					args.ProjectAreasInScope.AddRange(projectList);
				
					ComponentPermissionDialog dialog = new ComponentPermissionDialog(ParentControl, args);

					WPFUtil.ShowModalDialog(dialog);
					// DialogResult is a nullable bool, so a null result is treated the same as
					// cancel.
					if (dialog.DialogResult==true) {

						bool isChanged = false;
						// A null current value never counts as changed; for example, a component
						// with a null scope id whose visibility stays the same produces no
						// operation even if a scope was picked.
						if(component.Visibility != null && !(component.Visibility.Equals(args.Visibility))){
							isChanged = true;
						}
						if(component.ProjectAreaIdForVisibility != null && !(component.ProjectAreaIdForVisibility.Equals(args.ProjectAreaScope))){
							isChanged = true;
						}


						if(isChanged){
							// Kept for the event that PostRun raises; these are set only when an
							// operation is returned.
							newVisibility = args.Visibility;
							newProjectAreaScope = args.ProjectAreaScope;

							return new ChangeComponentAccessOperation(repository, component, args.Visibility, args.ProjectAreaScope);
						}
					}
				} else {
					MessageDialog.Info(ParentControl, ScmUILibrary_VSResources.CANNOT_CHANGE_ACCESS_CONTROL_TITLE,
					                   ScmUILibrary_VSResources.CANNOT_CHANGE_COMPONENT_ACCESS_MESSAGE);
				}
			}
	      	else {
             	return null;
	        }

			// A null operation means nothing runs, which covers a cancelled dialog, an unchanged
			// choice and a non-contributor-owned folder.
			return null;
		}



		public override String ActionTitle {
			get{ return "ChangeComponentAccessControl"; }
		}

		protected override String ErrorMessage {
			get{
				String componentName = String.Empty;
				if(component != null){
					componentName = component.Name;
				}
				// Falls back to an empty name when no component was captured.
				return String.Format(ScmUILibrary_VSResources.CHANGE_COMPONENT_ACCESS_FAILED_MESSAGE, componentName);
			}
		}
		
		public override bool PostRun(AbstractOperation operation, bool exceptionOrCancelled) {
			ChangeComponentAccessOperation op = operation as ChangeComponentAccessOperation;
			// When there was no exception or cancel, the update always applies; after an exception
			// or cancel it applies only if the operation reports IsCancellable as false.
			if(op != null && ((exceptionOrCancelled) ? !op.IsCancellable : true)){
				component.SetVisibility(new SourceArtifactVisibility(op.Visibility, op.ProjectAreaVisibility));
				// Project areas are matched by item id; if none of the connected areas matches,
				// the owner's project area name is left unchanged.
				if(newProjectAreaScope != null){
					List<ProjectAreaWorkingCopy> connectedProjectAreas = ProcessClient.DefaultInstance.GetConnectedProjectAreas();
					foreach(ProjectAreaWorkingCopy projectArea in connectedProjectAreas){
						if(projectArea.DTO.ItemId.Equals(newProjectAreaScope)){
							string vizScopeProjectAreaName = projectArea.DTO.Name;
							component.Owner.OptionalProjectAreaName = vizScopeProjectAreaName;
							break;
						}
					}
				}
				
				{
					// The event carries the values chosen in the dialog and stored by
					// CreateOperation.
					ScmEventMediator.DefaultInstance.OnComponentAccessChanged(ParentControl, repository, component, newVisibility, newProjectAreaScope);
				}
			}
			return true;
		}
		
		
	}
	
}
