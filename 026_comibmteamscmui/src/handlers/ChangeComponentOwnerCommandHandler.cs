/*
 * Changes the owner of the component that was selected in the tree when this handler was built.
 * CreateOperation finds the repository from the parent of the current selection, asks for
 * confirmation, shows an owner picker and stores the chosen owner's id, type, name, project area
 * and visibility in instance fields before returning the operation. PostRun reads those same
 * fields to update the local component copy's owner, visibility and project area name, then raises
 * an owner-changed event. Because PostRun depends on fields set during CreateOperation,
 * CreateOperation must run first.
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
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.operations;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.handlers
{
    class ChangeComponentOwnerCommandHandler : OperationCommandHandler
    {
        private TreeView parent;
        private ComponentWorkingCopy component;
        private ContributorDTO selectedContributor;
        private ProjectAreaWorkingCopy selectedProjectArea;
        private TeamAreaWorkingCopy selectedTeamArea;
        /// <summary>
        /// Captured before the operation runs, so the event raised in PostRun can report both the
        /// previous and the new owner.
        /// </summary>
        private string oldOwnerId;
        private string newOwnerId;
        private string newProjectAreaId;
        private string newOwnerName;
        /// <summary>
        /// True only when a contributor was picked; PostRun then gives the component private
        /// visibility instead of a project-scoped one.
        /// </summary>
        private bool isContributor;

        private ITeamRepository repository;
        private string ownerType;
        /// <summary>
        /// Set only when a team area is picked with the dialog's restriction option. It is passed
        /// to the operation and takes precedence over the other visibility branches in PostRun.
        /// </summary>
        private bool teamAreaPrivateVisibility;

        public ChangeComponentOwnerCommandHandler(System.Windows.Controls.TreeView parentUI)
            :base(parentUI, SCMUILibraryCommands.ChangeComponentOwner)
        {
            parent = parentUI;
            // The component is fixed here, not re-read later. If the selected handle is not a
            // ComponentWorkingCopy it stays null, and CreateOperation returns null after resolving
            // the repository.
            TreeItem item = (TreeItem)parent.SelectedItem;
            component = item.Handle as ComponentWorkingCopy;

            // If there are multiple components in the view, we get the commandBinding for all handlers.
            // We only want to run this once so we should call this instead.
            this.OperationContext = new OperationContext();
        }

        protected override AbstractOperation CreateOperation(object sender, System.Windows.Input.ExecutedRoutedEventArgs ea)
        {
            // The repository comes from the parent of the current selection, and each container
            // kind exposes it differently: a workspace through Parent, a stream or component
            // folder through Repository. Any other parent kind returns null, so no operation runs.
            TreeItem selectedTreeItem = (TreeItem)this.parent.SelectedItem;
            TreeItem parentTreeItem = selectedTreeItem.Parent;
            if (parentTreeItem.Handle is WorkspaceWorkingCopy)
            {
                WorkspaceWorkingCopy workspace = parentTreeItem.Handle as WorkspaceWorkingCopy;
                this.repository = workspace.Parent;
            }
            else if (parentTreeItem.Handle is StreamWorkingCopy)
            {
                StreamWorkingCopy streamWorkingCopy = parentTreeItem.Handle as StreamWorkingCopy;
                this.repository = streamWorkingCopy.Repository;
            }
            else if (parentTreeItem.Handle is ComponentFolderWorkingCopy)
            {
                ComponentFolderWorkingCopy componentFolderWorkingCopy = parentTreeItem.Handle as ComponentFolderWorkingCopy;
                this.repository = componentFolderWorkingCopy.Repository;
            }
            
            else
            {
                return null;
            }

            if (component != null)
            {
                string confirmMessage = SCMUILibraryResources.CONFIRM_CHANGE_COMPONENT_OWNER_MESSAGE;
                MessageBoxResult dialogResult = MessageDialog.OkCancel(parent, 
                    SCMUILibraryResources.CHANGE_COMPONENT_OWNERSHIP_TITLE, confirmMessage, MessageBoxResult.OK);
                if (dialogResult == MessageBoxResult.OK)
                {
                    ComponentOwnerPickerDialog dlg = new ComponentOwnerPickerDialog(parent, this.repository);
                    bool? ok = dlg.ShowModalDialog();
                    // Only an explicit OK (true) continues; false or a null result ends with no
                    // operation.
                    if (ok.GetValueOrDefault() && ok.HasValue)
                    {
                        // These fields are reset on each run so choices from an earlier invocation
                        // of this handler do not carry into this one.
                        this.oldOwnerId = this.component.OwnerId;
                        this.isContributor = false;
                        this.teamAreaPrivateVisibility = false;
                        this.newProjectAreaId = null;
                        // The picker's results are checked in a fixed order: contributor first,
                        // then team area, otherwise project area. For example, picking a team area
                        // sets ownerType to TEAM_AREA and newProjectAreaId to the id of that team
                        // area's parent project area.
                        if (dlg.SelectedContributor != null)
                        {
                            this.selectedContributor = dlg.SelectedContributor;
                            this.newOwnerId = this.selectedContributor.ItemId;
                            this.ownerType = FilesystemClient.CONTRIBUTOR;
                            this.newOwnerName = this.selectedContributor.Name;
                            this.isContributor = true;
                        }
                        else if (dlg.SelectedTeamArea != null)
                        {
                            this.selectedTeamArea = dlg.SelectedTeamArea;
                            this.newOwnerId = this.selectedTeamArea.ItemId;
                            this.ownerType = FilesystemClient.TEAM_AREA;
                            this.newOwnerName = this.selectedTeamArea.Name;
                            this.newProjectAreaId = this.selectedTeamArea.Parent.DTO.ItemId;
                            if (dlg.RestrictedToTeamArea)
                            {
                                this.teamAreaPrivateVisibility = true;
                            }
                        }
                        else
                        {
                            // The fallback expects SelectedProjectArea to be set. A project-area
                            // owner is its own project area, so newProjectAreaId equals the new
                            // owner id.
                            this.selectedProjectArea = dlg.SelectedProjectArea;
                            this.newOwnerId = this.selectedProjectArea.DTO.ItemId;
                            this.ownerType = FilesystemClient.PROJECT_AREA;
                            this.newProjectAreaId = this.newOwnerId;
                            this.newOwnerName = this.selectedProjectArea.DTO.Name;
                        }
                        
                        // Only the id, type and visibility flag go to the operation; the name and
                        // project area stay in fields for PostRun.
                        return new ChangeComponentOwnerOperation(this.repository, component, this.newOwnerId, ownerType, this.teamAreaPrivateVisibility);
                    }
                }
            }
            return null;
        }

        public override string ActionTitle
        {
            get 
            {
                return "ChangeComponentOwner";
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                // Falls back to an empty name when no component was captured, so the format call
                // always has an argument.
                string senderName = string.Empty;
                if (component != null)
                {
                    senderName = component.Name;
                }
                return string.Format(SCMUILibraryResources.CHANGE_COMPONENT_OWNER_FAILED_MESSAGE, senderName);
            }
        }

        /// <summary>
        /// Returns true on every path, whether or not the local copy was updated.
        /// </summary>
        public override bool PostRun(AbstractOperation operation, bool exceptionOrCancelled)
        {
            ChangeComponentOwnerOperation newOp = operation as ChangeComponentOwnerOperation;
            if (newOp != null)
            {
                // The local copy is updated only when the operation ended without exception or
                // cancellation and reports IsCancellable as false.
                if (!exceptionOrCancelled && !newOp.IsCancellable)
                {
                    this.component.Owner = new ComponentOwnerWorkingCopy(this.newOwnerId, this.newOwnerName, this.ownerType);
                    // Team and project area owners get their project area name from the picked
                    // area. Contributor owners keep whatever the ComponentOwnerWorkingCopy
                    // constructor set.
                    if (ownerType.Equals(FilesystemClient.TEAM_AREA))
                    {
                        component.Owner.OptionalProjectAreaName = this.selectedTeamArea.Parent.DTO.Name;
                    }
                    else if (ownerType.Equals(FilesystemClient.PROJECT_AREA))
                    {
                        component.Owner.OptionalProjectAreaName = this.selectedProjectArea.DTO.Name;
                    }
              
                    // Visibility is chosen as team-private first, then project scope for any other
                    // non-contributor owner, then private for contributors. For example, a team
                    // area picked without restriction gets PROCESS_AREA_OWNED_PROJECT_SCOPE with
                    // its parent project area's id.
                    if (teamAreaPrivateVisibility)
                    {
                        component.SetVisibility(new SourceArtifactVisibility(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE, null));
                    }
                    else if (!isContributor)
                    {
                        component.SetVisibility(new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE, this.newProjectAreaId));
                    }
                    else if (isContributor) {
                        component.SetVisibility(new SourceArtifactVisibility(VisibilityData.PRIVATE_SCOPE, null));
                    }
                    component.OwnerId = newOwnerId;
                    // Re-reads the project area name from the connected project areas that match
                    // newProjectAreaId, and the first match wins. If none match, the name set
                    // above is kept. Contributors skip this step because newProjectAreaId stays
                    // null for them.
                    if (this.newProjectAreaId != null)
                    {
                        List<ProjectAreaWorkingCopy> processAreaList = com.ibm.team.process.client.internalimpl.ProcessClient.DefaultInstance.GetConnectedProjectAreas();
                        foreach (ProjectAreaWorkingCopy processArea in processAreaList)
                        {
                            if (processArea.DTO.ItemId.Equals(this.newProjectAreaId))
                            {
                                string processAreaLabel = processArea.DTO.Name;
                                this.component.Owner.OptionalProjectAreaName = processAreaLabel;
                                break;
                            }
                        }

                    }
                    // Publishes the old and new owner ids, the new name, the contributor flag and
                    // the project area id through the shared mediator, using this handler's parent
                    // control.
                    ScmEventMediator medaitor = ScmEventMediator.DefaultInstance;
                    medaitor.OnComponentOwnerChanged(base.ParentControl, this.repository, component, this.oldOwnerId, this.newOwnerId, this.newOwnerName, this.isContributor, this.newProjectAreaId);
                }
            }
            return true;
        }
    }
}
