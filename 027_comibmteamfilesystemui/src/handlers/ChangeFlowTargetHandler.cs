/*
 * Command handler that opens the change flow target wizard for one selected workspace or component
 * in the pending changes view, and adds itself to the Share menu. CreateOperation fills a
 * FlowTargetInputObject from the selection, makes sure the workspace's repository is logged in,
 * resolves the source and current target repositories, and shows the wizard. It never returns an
 * operation, so the wizard does the work. EvaluateCanExecute enables the command for a single-item
 * selection, excluding components flagged as target-added or locally removed.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm.ui;
using com.ibm.team.filesystem.ui.resources;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class ChangeFlowTargetHandler : OperationCommandHandler, IMenuItemProvider
    {
        private readonly PendingChangesControl pendingChangesControl;

        public ChangeFlowTargetHandler(PendingChangesControl control) : base(control, PendingChangesCommands.ChangeFlowTarget)
        {
            this.pendingChangesControl = control;
            // This context object is reused on every run; CreateOperation calls SetContext with
            // the current selection before it builds the input.
            this.OperationContext = new OperationInVSContext(control);
        }

        public override String ActionTitle
        {
            get
            {
                return FilesystemUIResources.ChangeFlowTarget;
            }
        }

        protected override String ErrorMessage
        {
            get
            {
                return FilesystemUIResources.GeneralFailedMessage;
            }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem()
            {
                Command = PendingChangesCommands.ChangeFlowTarget,
                Header = PendingChangesCommands.ChangeFlowTarget.Text,
                Icon = Icons.GetImage(Icons.ACTION_CHANGE_FLOWTARGET),
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.SHARE,
                Relevance = 6,
            };
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selectedItems = pendingChangesControl.GetSelectedItems();
            // Only a single selected item is handled; zero or several items give null.
            if (selectedItems == null || selectedItems.Count != 1) return null;

            //set context
            this.OperationContext.SetContext(selectedItems);

            TreeItem selection = selectedItems[0];
            WorkspaceSyncDTO workspace = null;
            FlowTargetInputObject flowTargetConfigInput = new FlowTargetInputObject();

            // A workspace item changes the flow target of the workspace itself, while a component
            // item finds its workspace through the tree and changes only that component. Other
            // item types also pass EvaluateCanExecute, for example a single OUTGOING_CHANGESET,
            // but they end here with a trace warning and null.
            if (selection.Type == TreeItemType.WORKSPACE) {
                workspace = selection.Handle as WorkspaceSyncDTO;
                flowTargetConfigInput.WorkspaceToChange = workspace;
                flowTargetConfigInput.WorkspaceToBeChanged = true;
            } else if (selection.Type == TreeItemType.COMPONENT) {
                workspace = selection.FindHandleOfType<WorkspaceSyncDTO>();
                ComponentSyncDTO component = selection.Handle as ComponentSyncDTO;
                flowTargetConfigInput.ComponentToChange = new List<ComponentSyncDTO> { component };
                flowTargetConfigInput.WorkspaceToBeChanged = false;
            } else {
                RTCTrace.Msg(TraceLevel.Warning, "Flow target can be changed only for workspace or component. Control should never reach here!");
                return null;
            }

            //be logged in
            if (!workspace.RepositoryLoggedIn) {
                // When the workspace's repository is not logged in, connection validation is
                // tried. The run stops if no repository comes back, if it is not logged in, or if
                // its URI differs from the workspace's repository URL.
                ITeamRepository repo = RepositoryConnectionUtils.ValidateRepositoryConnection(ParentControl, workspace.RepositoryUrl);
                if (repo == null || repo.State != TeamRepositoryState.STATE_LOGGED_IN || repo.ConnectionInfo.RepositoryURI != workspace.RepositoryUrl) return null;
            }

            //Source repository (today)
            ITeamRepository sourceRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(workspace.RepositoryUrl);

            //Target repository (today)
            bool isTargetRepository = workspace.TargetRepositoryUrl != null && !String.Equals(workspace.TargetRepositoryUrl, String.Empty);
            // A non-empty target URL is looked up, and if that lookup returns null the source
            // repository stands in. With no target URL the target is the source,
            // OldTargetRepository stays null and WasTargetSet is false.
            ITeamRepository targetRepository = isTargetRepository ? (TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(workspace.TargetRepositoryUrl) ?? sourceRepository) : sourceRepository;

            // setup the input
            flowTargetConfigInput.ActiveWorkspaceItemId = workspace.WorkspaceItemId;
            flowTargetConfigInput.SourceRepository = sourceRepository;
            flowTargetConfigInput.OldTargetRepository = (isTargetRepository ? targetRepository : null);
            flowTargetConfigInput.WasTargetSet = isTargetRepository;

            // Launch the dialog
            try
            {
                new com.ibm.team.scm.ui.wizards.changeflowtarget.ChangeFlowWizardData(flowTargetConfigInput, ParentControl).Show();
            }
            catch (Exception ex) {
                // Wizard failures are reported to the user here and are not passed on; null is
                // returned either way.
                ExceptionHandler.Handle(this.ParentControl, this.ActionTitle, this.ErrorMessage, ex);
            }
            return null;
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selectedItems = pendingChangesControl.GetSelectedItems();
            if (selectedItems == null || selectedItems.Count != 1) return false;
            TreeItem selection = selectedItems[0];
            if (selection.Type == TreeItemType.COMPONENT) {
                ComponentSyncDTO component = selection.Handle as ComponentSyncDTO;
                // A component in target-added or locally removed state disables the command; any
                // other single selection is enabled.
                if (component.TargetAddedType || component.LocalRemovedType) return false;
            }
            return true;
        }

    }
}
