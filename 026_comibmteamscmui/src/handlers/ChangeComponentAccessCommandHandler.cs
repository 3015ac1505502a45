/*
 * Handles the command that changes who can see a component selected in a tree. The constructor
 * takes the component from the selected tree item and the repository from its parent folder.
 * CreateOperation shows the permission dialog for contributor-owned folders and returns a
 * ChangeComponentAccessOperation only when the visibility or project area scope changed, keeping
 * the new values in fields. PostRun then writes the operation's visibility back into the
 * component, refreshes the owner's project area name and reports the change through the SCM event
 * mediator.
 */
using System;
namespace com.ibm.team.scm.ui.handlers
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Input;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.core.operations;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.handlers;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.foundation.ui.wpf;
    using com.ibm.team.process.client.internalimpl;
    using com.ibm.team.process.common;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.scm.common;
    using com.ibm.team.scm.common.events;
    using com.ibm.team.scm.ui.commands;
    using com.ibm.team.scm.ui.dialogs;
    using com.ibm.team.scm.ui.operations;
    using com.ibm.team.scm.ui.resources;



    /// <summary>
    /// Command to handle change the access controls of a component.
    /// </summary>
    class ChangeComponentAccessCommandHandler : OperationCommandHandler
    {
        // fields
        private TreeView parent;
        private ComponentWorkingCopy component;
        private ITeamRepository repository;

        //Keeps track of the values changed by the operation
        private string newVisibility;
        /// <summary>
        /// Both values are recorded in CreateOperation just before the operation is returned, and
        /// PostRun passes them to the mediator.
        /// </summary>
        private string newProjectAreaScope;
        // ctor

        public ChangeComponentAccessCommandHandler(TreeView parentUI)
            : base(parentUI, SCMUILibraryCommands.ChangeComponentAccessControl)
        {
            this.parent = parentUI;

            // The selected item is cast to TreeItem. The component is null if the item's handle is
            // not a ComponentWorkingCopy. The repository stays null unless the parent item holds a
            // ComponentFolderWorkingCopy.
            TreeItem treeItem = (TreeItem)this.parent.SelectedItem;

            this.component = treeItem.Handle as ComponentWorkingCopy;

            this.OperationContext = new OperationContext();
            this.repository = null;
            TreeItem folderItem = treeItem.Parent;
            if (folderItem.Handle is ComponentFolderWorkingCopy)
            {
                this.repository = (folderItem.Handle as ComponentFolderWorkingCopy).Repository;
            }
        }

        #region OperationCommandHandler

        protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea)
        {
            TreeItem selectedComponent = (TreeItem)this.parent.SelectedItem;
            TreeItem parentItem = selectedComponent.Parent;

            // Every path that does not build an operation returns null: a parent that is not a
            // component folder, a folder that is not contributor-owned, a dialog closed without
            // OK, or no detected change.
            if (parentItem.Handle is ComponentFolderWorkingCopy)
            {

                if ((parentItem.Handle as ComponentFolderWorkingCopy).ContributorOwned == true)
                {
                    //Constructor the visibilityData
                    VisibilityData data = new VisibilityData();
                    // The dialog edits this data in place. It is seeded with the component's
                    // current visibility and scope and with the project areas connected to the
                    // repository.
                    data.Visibility = this.component.Visibility;
                    data.ProjectAreaScope = this.component.ProjectAreaIdForVisibility;
                    //Get the project areas in scope
                    List<ProjectAreaWorkingCopy> areas = ProcessClient.DefaultInstance.GetConnectedProjectAreas(this.repository);
                    data.ProjectAreasInScope.AddRange(areas);

                    //Launch the dialog
                    ComponentPermissionDialog dialog = new ComponentPermissionDialog(base.ParentControl, data);
                    WPFUtil.ShowModalDialog(dialog);
                    if (dialog.DialogResult == true)
                    {
                        //See if the ownership or the visibility as changed
                        Boolean modified = false;
                        // A value only counts as changed when the component's current value is
                        // non-null and differs from the dialog's value. For example, an unchanged
                        // visibility with a new project area id still yields an operation.
                        if (this.component.Visibility != null && !this.component.Visibility.Equals(data.Visibility))
                        {
                            modified = true;
                        }
                        if (this.component.ProjectAreaIdForVisibility != null && !this.component.ProjectAreaIdForVisibility.Equals(data.ProjectAreaScope))
                        {
                            modified = true;
                        }

                        if (modified == true)
                        {
                            //Keep track of these to help in the complete event
                            this.newVisibility = data.Visibility;
                            this.newProjectAreaScope = data.ProjectAreaScope;

                            return new ChangeComponentAccessOperation(this.repository, this.component, data.Visibility, data.ProjectAreaScope);
                        }
                    }
                }
                else
                {
                    //Connected is read-only.
                    MessageDialog.Info(base.ParentControl, SCMUILibraryResources.CANNOT_CHANGE_ACCESS_CONTROL_TITLE, SCMUILibraryResources.CANNOT_CHANGE_COMPONENT_ACCESS_MESSAGE);
                }
            }
            else
            {
                //Should not be possible to occur, but just in case we will return null so we don't do anything
                return null;
            }
        
            return null;

        }

        public override String ActionTitle
        {
            get
            {
                // A fixed literal rather than a resource string.
                return "ChangeComponentAccessControl";
            }
        }

        protected override String ErrorMessage
        {
            get
            {
                // Falls back to an empty name when no component was found at construction.
                String componentName = string.Empty;
                if (this.component != null)
                {
                    componentName = this.component.Name;
                }
                return string.Format(SCMUILibraryResources.CHANGE_COMPONENT_ACCESS_FAILED_MESSAGE, componentName);
            }
        }

        public override bool PostRun(AbstractOperation operation, bool exceptionOrCancelled)
        {
            ChangeComponentAccessOperation op = operation as ChangeComponentAccessOperation;
            if (op != null)
            {
                // The model is updated after a run that neither failed nor was cancelled. It is
                // also updated after one whose operation reports that it cannot be cancelled.
                if (!exceptionOrCancelled || !op.IsCancellable)
                {
                    //Update the model
                    this.component.SetVisibility(new SourceArtifactVisibility(op.Visibility, op.ProjectAreaVisibility));
                    // The owner's project area name is taken from the first connected project area
                    // whose item id equals the new scope. With no match, the name is left as it
                    // was.
                    if (newProjectAreaScope != null)
                    {
                        List<ProjectAreaWorkingCopy> connectedPas = ProcessClient.DefaultInstance.GetConnectedProjectAreas();
                        foreach (ProjectAreaWorkingCopy pa in connectedPas)
                        {
                            if (pa.DTO.ItemId.Equals(newProjectAreaScope))
                            {
                                String name = pa.DTO.Name;
                                this.component.Owner.OptionalProjectAreaName = name;
                                break;
                            }
                        }
                    }

                    //Tell the mediator. It will notify everyone that the component changed
                    ScmEventMediator mediator = ScmEventMediator.DefaultInstance;
                    // Listeners get the values recorded in CreateOperation, not the ones read back
                    // from the operation.
                    mediator.OnComponentAccessChanged(this.ParentControl, this.repository, this.component, this.newVisibility, this.newProjectAreaScope);

                }
            }
            // Returns true whether or not the model was updated.
            return true;
        }
        #endregion
    }
}
