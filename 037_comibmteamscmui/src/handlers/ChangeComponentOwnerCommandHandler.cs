/*
 * Reassigns a selected component's owner to a contributor, team area or project area.
 * CreateOperation finds the repository from the type of the parent node, asks for confirmation and
 * then shows an owner picker, recording the choice in the handler's fields. PostRun reads those
 * same fields to set the local working copy's owner, project area name and visibility, and then
 * publishes an owner-changed event. PostRun therefore depends on CreateOperation having run first
 * on the same handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.operations;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.vs.@internal.service.dto;
using com.ibm.team.process.client.internalimpl;

namespace com.ibm.team.scm.ui.handlers
{
	
	internal class ChangeComponentOwnerCommandHandler : OperationCommandHandler {
		
		private TreeView parent;
		private ComponentWorkingCopy component;
		private ContributorDTO selectedContributor;
		private ProjectAreaWorkingCopy selectedProjectArea;
		private TeamAreaWorkingCopy selectedTeamArea;
		private string oldOwnerId;
		private string newOwnerId;
		private string newProjectAreaId;
		private string newOwnerName;
		private bool isContributor;
		private ITeamRepository repository;
		private string ownerType;
		private bool teamAreaPrivateVisibility = false;
		
		/// <summary>
		/// Constructor to instantiate the operation.
		/// </summary>
		/// <param name="parentUI">the tree view</param>
		///
		public ChangeComponentOwnerCommandHandler(TreeView parentUI) : base(parentUI, SCMUILibraryCommands.ChangeComponentOwner) {
			parent = parentUI;
			TreeItem componentItem = (TreeItem) parent.SelectedItem;
			// The component is captured once here; CreateOperation only re-reads the selection to
			// find the parent node.
			component = componentItem.Handle as ComponentWorkingCopy;
			OperationContext = new OperationContext();
		}

		
		/// <summary>
		/// Defines the actual operation.
		/// </summary>
		/// <returns>the operation to be executed</returns>
		protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
						
			TreeItem componentItem = (TreeItem) parent.SelectedItem;
			TreeItem componentFolderItem = componentItem.Parent;
			// The repository is resolved only for workspace, stream or component-folder parents;
			// any other parent returns null before any prompt is shown.
			if (componentFolderItem.Handle is WorkspaceWorkingCopy) {
				WorkspaceWorkingCopy workspace = componentFolderItem.Handle as WorkspaceWorkingCopy;
				repository = workspace.Parent;
			}
			else if (componentFolderItem.Handle is StreamWorkingCopy) {
				StreamWorkingCopy stream = componentFolderItem.Handle as StreamWorkingCopy;
				repository = stream.Repository;
			}
			else if (componentFolderItem.Handle is ComponentFolderWorkingCopy) {
				ComponentFolderWorkingCopy folder = componentFolderItem.Handle as ComponentFolderWorkingCopy;
				repository = folder.Repository;
			}
			
			else {
				return null;
			}
			 
			if(component != null){		
				string message = ScmUILibrary_VSResources.CONFIRM_CHANGE_COMPONENT_OWNER_MESSAGE;
				// OK is passed as the default button of the confirmation.
				MessageBoxResult confirmChangeResponse = MessageDialog.OkCancel(parent, 
				     ScmUILibrary_VSResources.CHANGE_COMPONENT_OWNERSHIP_TITLE, message, MessageBoxResult.OK);			      
				if (confirmChangeResponse == MessageBoxResult.OK) {			
					ComponentOwnerPickerDialog dialog = new ComponentOwnerPickerDialog(parent, repository);
					bool? userOK = WPFUtil.ShowModalDialog(dialog);
					// The picker's result is a nullable bool, so only an explicit true goes on.
					if (userOK == true) {
						oldOwnerId = component.OwnerId;
						// The picker's selections are checked in order: contributor first, then
						// team area, otherwise the project area.
						if(dialog.SelectedContributor != null){
							selectedContributor = dialog.SelectedContributor;
							newOwnerId = selectedContributor.ItemId;
							ownerType = FilesystemClient.CONTRIBUTOR;
							newOwnerName = selectedContributor.Name;
							isContributor = true;
						} else if(dialog.SelectedTeamArea != null){
							selectedTeamArea = dialog.SelectedTeamArea;
							newOwnerId = selectedTeamArea.ItemId;
							ownerType = FilesystemClient.TEAM_AREA;
							newOwnerName = selectedTeamArea.Name;
							// The team area's parent project area id becomes the scope for project
							// visibility in PostRun.
							newProjectAreaId = selectedTeamArea.Parent.DTO.ItemId;
							if(dialog.RestrictedToTeamArea){
								// Private team-area visibility is chosen only for a team-area
								// owner with RestrictedToTeamArea set.
								teamAreaPrivateVisibility = true;
							}
						} else {
							selectedProjectArea = dialog.SelectedProjectArea;
							newOwnerId = selectedProjectArea.DTO.ItemId;
							ownerType = FilesystemClient.PROJECT_AREA;
							// For a project-area owner the owner id and the scope id are the same
							// value.
							newProjectAreaId = newOwnerId;
							newOwnerName = ((ProcessAreaDTO)selectedProjectArea.DTO).Name;
						}
						return new ChangeComponentOwnerOperation(repository, component, newOwnerId, ownerType, teamAreaPrivateVisibility);
					}	
					
				}
			}
			return null;
		}
		
		
		public override String ActionTitle {
			get{ return "ChangeComponentOwner"; }
		}

		protected override String ErrorMessage {
			get{
				String componentName = String.Empty;
				if(component != null){
					componentName = component.Name;
				}
				// Falls back to an empty name when no component was captured.
				return String.Format(ScmUILibrary_VSResources.CHANGE_COMPONENT_OWNER_FAILED_MESSAGE, componentName);
			}
		}

		public override bool PostRun(AbstractOperation operation, bool exceptionOrCancelled) {
			ChangeComponentOwnerOperation op = operation as ChangeComponentOwnerOperation;
			// Stricter than the access handler: an exception or cancel always skips the local
			// update, as does a cancellable operation.
			if(op != null && !exceptionOrCancelled && !op.IsCancellable){
				component.Owner = new ComponentOwnerWorkingCopy(newOwnerId, newOwnerName, ownerType);
				if(ownerType.Equals(FilesystemClient.TEAM_AREA)){
					// if its a team area, we need to add the project area
					component.Owner.OptionalProjectAreaName = selectedTeamArea.Parent.DTO.Name;
				} else if(ownerType.Equals(FilesystemClient.PROJECT_AREA)){
					// for project area owned components, the project area name is the same as the  owner name
					component.Owner.OptionalProjectAreaName = selectedProjectArea.DTO.Name;
				}
				// The scope is chosen from the owner kind. A team area restricted to itself gets
				// team-private scope with no area id, any other team or project area gets project
				// scope with newProjectAreaId, and a contributor gets private scope.
				if(teamAreaPrivateVisibility) {
					component.SetVisibility(new SourceArtifactVisibility(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE, null));
				} else if(!isContributor){
					component.SetVisibility(new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE, newProjectAreaId));
				} else if(isContributor){
					component.SetVisibility(new SourceArtifactVisibility(VisibilityData.PRIVATE_SCOPE, null));
				}
				component.OwnerId = newOwnerId;
				// When a connected project area matches, this lookup replaces the name set above
				// with that area's name; a contributor owner leaves newProjectAreaId null and
				// skips it.
				if(newProjectAreaId != null){
					List<ProjectAreaWorkingCopy> connectedProjectAreas = ProcessClient.DefaultInstance.GetConnectedProjectAreas();
					foreach(ProjectAreaWorkingCopy projectArea in connectedProjectAreas){
						if(projectArea.DTO.ItemId.Equals(newProjectAreaId)){
							string vizScopeProjectAreaName = projectArea.DTO.Name;
							component.Owner.OptionalProjectAreaName = vizScopeProjectAreaName;
							break;
						}
					}
				}
			
				{
					// The event reports both the previous and the new owner id, so listeners can
					// move the component between owners.
					ScmEventMediator.DefaultInstance.OnComponentOwnerChanged(ParentControl, repository, component, oldOwnerId, newOwnerId, newOwnerName, isContributor, newProjectAreaId);
				}
			}
			return true;
		}
	}
	
}
