/*
 * Handles the change-flow-target command in the pending changes view for exactly one selected
 * workspace or component. CreateOperation builds a FlowTargetInputObject from the selection, looks
 * up the repository from the workspace's URL, and launches the SCM library's change-flow-target UI
 * directly. It returns null on every path, because the work happens in the launched UI rather than
 * in an AbstractOperation. EvaluateCanExecute enables the command only for a single workspace, or
 * a single component that is not marked as target-added or local-removed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui;
using com.ibm.team.RTC.NET.diagnostic;


namespace com.ibm.team.filesystem.ui.handlers
{
    /**
     * Changes the the flow target of a component or workspace to a particular Project Area
     * or Team Area.
     */
    public class ChageFlowTargetHandler : OperationCommandHandler
    {
        private readonly PendingChangesControl pendingChangesControl;

        public ChageFlowTargetHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.ChangeFlowTarget)
        {
            pendingChangesControl = control;
            OperationContext = new OperationInVSContext(control);
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.ChangeFlowTarget; }
        }

        protected override string ErrorMessage { get { return FilesystemUIResources.GeneralFailedMessage; } }

        /// <see cref="OperationCommandHandler.CreateOperation" />
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selection = pendingChangesControl.GetSelectedItems();
            // Anything other than exactly one selected item ends the command with no action, which
            // matches the check in EvaluateCanExecute.
            if (selection == null || selection.Count != 1)
            {
                return null;
            }

            // The selection is recorded in the operation context before the input is built and the
            // UI is launched.
            OperationContext.SetContext(selection);

            TreeItem ti = selection[0];
            WorkspaceSyncDTO workspaceToChange = null;
            ComponentSyncDTO componentToChange = null;

            FlowTargetInputObject input = new FlowTargetInputObject();

            // For a workspace, the workspace itself is the changed target and also supplies the
            // repository and the active workspace id.
            if (ti.Type == TreeItemType.WORKSPACE)
            {
                workspaceToChange = ti.Handle as WorkspaceSyncDTO;

                input.WorkspaceToChange = workspaceToChange;
                input.WorkspaceToBeChanged = true;

            }
            else if (ti.Type == TreeItemType.COMPONENT)
            {
                
                //For flowTarget to be effective, we have to change it for workspace
                // so in case of change flow target for component, change flow target 
                //for component's active workspace
                workspaceToChange = ti.FindHandleOfType<WorkspaceSyncDTO>();
                
                //flow target change action Id - workspace item for Workspace 
                //and component item for component
                componentToChange = ti.Handle as ComponentSyncDTO;

                // Only the component goes into the input as the target; the enclosing workspace
                // found above still supplies the repository and the active workspace id further
                // down.
                input.ComponentToChange = componentToChange;
                input.WorkspaceToBeChanged = false;

            }
            else
            {
                // EvaluateCanExecute rejects other item types, so this branch only guards against
                // them and returns null.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Flow target can be changed only for workspace or component. Control should never reach here!");
                return null;
            }

            // The repository is looked up by the workspace's URL in both branches, so for a
            // component it is the repository of its enclosing workspace.
            ITeamRepository theRepository = TeamPlatform.GetTeamRepositoryClient().
                GetTeamRepository(workspaceToChange.RepositoryUrl);

            input.ActiveWorkspaceItemId = workspaceToChange.WorkspaceItemId;
            input.Repository = theRepository;

            try
            {
                // Launch errors are reported through the shared handler with this command's title
                // and its generic failure message, and the method still returns null.
                SCMUILibraryLauncher.LaunchChangeFlowTarget(input);
            }
            catch (Exception ex)
            {
                com.ibm.team.foundation.ui.ExceptionHandler.Handle(ParentControl, ActionTitle, ErrorMessage, ex);
            }

            return null;
        }

        /// <see cref="OperationCommandHandler.EvaluateCanExecute" />
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selection = pendingChangesControl.GetSelectedItems();
            if (selection == null || selection.Count != 1)
            {
                return false;
            }

            TreeItem ti = selection[0];

            if (ti.Type != TreeItemType.WORKSPACE && ti.Type != TreeItemType.COMPONENT)
            {
                return false;
            }

            if (ti.Type == TreeItemType.COMPONENT)
            {
                ComponentSyncDTO componentSync = ti.Handle as ComponentSyncDTO;

                // Components flagged as added only in the target, or as removed locally, disable
                // the command.
                if (componentSync.TargetAddedType || componentSync.LocalRemovedType)
                {
                    return false;
                }

            }

            return true;
        }
    }
}
