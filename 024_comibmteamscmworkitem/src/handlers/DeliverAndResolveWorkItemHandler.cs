/*
 * Delivers the selected outgoing change sets and resolves the work items linked to them in one
 * operation. CreateOperation gathers change set IDs and linked work item IDs from the wrappers,
 * checks the repository connection, then shows a wizard whose answers complete the
 * DeliverAndResolveWorkItemOperation. When that operation fails because some work items can't be
 * reached, HandleOperationFailure asks the user once, records the choice on the operation and runs
 * it again. EvaluateCanExecute enables the command only for a selection whose change sets share
 * one workspace and one flow target.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.ui;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.filesystem.rest;
using com.ibm.team.filesystem.workitems.rest;
using com.ibm.team.scm.workitem.commands;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.scm.workitem.wizards;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.client;
using com.ibm.team.workitem.ui.explorer.attributes;

namespace com.ibm.team.scm.workitem.handlers
{
    public class DeliverAndResolveWorkItemHandler : GenericPCDeliverHandler
    {
        private readonly AbstractPendingChangesControl control;
        /// <summary>
        /// CreateOperation takes the repository, workspace and flow target from the first entry
        /// only; EvaluateCanExecute supports this by rejecting lists whose entries differ in
        /// workspace or flow target.
        /// </summary>
        private readonly List<ChangeSetWrapper> changeSetWrappers;

        public DeliverAndResolveWorkItemHandler(AbstractPendingChangesControl control, List<ChangeSetWrapper> changeSetWrappers)
            : base(control, ScmWorkItemCommands.DeliverAndResolveWorkItem)
        {
            this.control = control;
            this.changeSetWrappers = changeSetWrappers;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResourceUtil.DeliverAndResolveWorkItemTitleStr; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResourceUtil.DeliverAndResolveWorkItemFailed; }
        }

        /// <summary>
        /// Returns null whenever nothing should run: a failed pre-deliver check, no bound
        /// repository, a wizard that was not finished, or no work item to resolve.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<PCTreeItem> selectedItemWrappers = control.GetSelectedItems();
            if (!RunPreDeliverCheck(sender, ea, selectedItemWrappers))
                return null;

            // Indexing the first entry needs a non-empty list, which EvaluateCanExecute requires
            // before the command is enabled.
            String repositoryUrl = changeSetWrappers[0].RepositoryURL;
            String targetWorkspaceItemId = changeSetWrappers[0].WorkspaceId;
            // Only a ComponentSyncDTO carries the flow target, so for any other describing DTO
            // both flow target values stay null.
            var projectArea_SyncDTO = changeSetWrappers[0].ComponentWrapper.DescribingDTO as ComponentSyncDTO;
            String flowTargetWorkspaceItemId = null;
            String flowTargetRepositoryUrl = null;
            if (projectArea_SyncDTO != null)
            {
                flowTargetWorkspaceItemId = projectArea_SyncDTO.TargetWorkspaceItemId;
                flowTargetRepositoryUrl = projectArea_SyncDTO.TargetRepositoryUrl;
            }

            String[] changeSetIds = new String[changeSetWrappers.Count];
            // A set, so a work item linked to several change sets is passed to the operation once.
            HashSet<String> validWorkItemItemIds = new HashSet<String>();
            bool checkForOldChangesets = false;
            int count = 0;
            foreach (ChangeSetWrapper changeSetWrapper in changeSetWrappers)
            {
                changeSetIds[count++] = changeSetWrapper.ChangeSetId;
                if (changeSetWrapper.WorkItems != null && changeSetWrapper.WorkItems.Count != 0)
                {
                    foreach (WorkItemDataInChangeset workItem in changeSetWrapper.WorkItems)
                    {
                        if (!string.IsNullOrEmpty(workItem.WorkItemItemId))
                        {
                            validWorkItemItemIds.Add(workItem.WorkItemItemId);
                        }
                    }
                }
                // The set is cumulative, so this flag turns true only while every wrapper seen so
                // far has no valid work item ID. For example, with wrappers [none, item 7] the
                // check runs after the first wrapper with an empty set, so the flag is true; with
                // [item 7, none] it stays false.
                if (validWorkItemItemIds.Count == 0)
                    checkForOldChangesets = true;
            }

            IProgressViewer pv = ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(control, string.Empty);
            // The wizard and the operation need a live connection, so a missing or unbound
            // repository ends the command here.
            ITeamRepository teamRepository = RepositoryConnectionUtils.ValidateRepositoryConnection(control, repositoryUrl, pv);
            if (teamRepository == null || teamRepository.State != TeamRepositoryState.Bound)
                return null;

            DeliverResolveOrSubmitReviewWizardController wizardController =
                new DeliverResolveOrSubmitReviewWizardController(true, control, ActionTitle, repositoryUrl, flowTargetWorkspaceItemId, changeSetIds, checkForOldChangesets);
            wizardController.Show();
            // The wizard's results are read from its data object once Show returns; a different
            // data type or an unfinished wizard returns null below.
            DeliverResolveOrSubmitReviewWizardData wizardContext = wizardController.WizardData as DeliverResolveOrSubmitReviewWizardData;
            if (wizardContext != null && wizardContext.IsFinished)
            {
                // Work items chosen in the wizard are added to those already linked to the change
                // sets.
                if (wizardContext.WorkItems != null && wizardContext.WorkItems.Count > 0)
                    foreach (WorkItemSummary workItem in wizardContext.WorkItems)
                    {
                        validWorkItemItemIds.Add(workItem.ItemId);
                    }
                // With no work item either linked or chosen there is nothing to resolve, so no
                // operation is created.
                if (validWorkItemItemIds.Count == 0)
                    return null;
                return new DeliverAndResolveWorkItemOperation(repositoryUrl, flowTargetRepositoryUrl,
                    targetWorkspaceItemId, flowTargetWorkspaceItemId, changeSetIds, validWorkItemItemIds,
                    wizardContext.WorkItemComment, wizardContext.ShouldResolveDeliveredOrSuspendReviewed,
                    wizardContext.ReviewerItemIds, wizardContext.ApprovalSubject,
                    wizardContext.IsDueDateSet, wizardContext.DueDate);
            }
            return null;
        }

        /// <summary>
        /// Returns true when the failure was handled by running the operation again, and false when
        /// the user cancelled.
        /// </summary>
        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            DeliverAndResolveWorkItemOperation deliverOperation = operation as DeliverAndResolveWorkItemOperation;
            DeliverAndResolveResultDTO result = deliverOperation.Result as DeliverAndResolveResultDTO;
            // The flag limits the unreachable-work-item prompt to once per operation; a later
            // failure of the same operation falls through to the base handler.
            if (deliverOperation != null && !deliverOperation.flagDeliverMissingWorkItems &&
                result != null && result.WorkItemResult != null &&
                result.WorkItemResult.NumberOfUnreachableWorkItems != 0)
            {
                // Asks the user how to treat the unreachable work items, stores that as the
                // operation's instruction, and sets the flag.
                VerifyDeliverAndResolve(deliverOperation, result.WorkItemResult.NumberOfUnreachableWorkItems, result.WorkItemResult.TotalWorkItems);

                if (deliverOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction.Equals("cancel"))
                    return false;

                // Runs the same operation again, now carrying the instruction picked in the
                // dialog.
                RunOperationWithProgressViewer(deliverOperation);
                return true;
            }
            return base.HandleOperationFailure(operation);
        }

        private void VerifyDeliverAndResolve(DeliverAndResolveWorkItemOperation deliverOperation,
            int unreachable, int total)
        {
            string messageStr = string.Format(FilesystemUIResourceUtil.MissingWorkItemForDeliver, unreachable, total);
            // Yes is the default button and maps to "continue", No to "fail" and Cancel to
            // "cancel"; any other result leaves the instruction as it was.
            MessageBoxResult result = MessageDialog.YesNoCancel(ActionTitle, messageStr, MessageBoxResult.Yes);
            if (result == MessageBoxResult.Yes)
            {
                deliverOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "continue";
            }
            else if (result == MessageBoxResult.No)
            {
                deliverOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "fail";
            }
            else if (result == MessageBoxResult.Cancel)
            {
                deliverOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "cancel";
            }
            // Set for every dialog result, so the prompt never comes back for this operation.
            deliverOperation.flagDeliverMissingWorkItems = true;
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Refusing an empty list keeps CreateOperation's first-element access from running
            // without data.
            if (changeSetWrappers == null || changeSetWrappers.Count == 0)
                return false;

            List<PCTreeItem> selectedItemWrappers = control.GetSelectedItems();
            if (selectedItemWrappers == null || selectedItemWrappers.Count == 0)
                return false;

            if (!ShouldEnable(selectedItemWrappers))
                return false;

            // A single change set needs no agreement check. With several, e.g. A (workspace w1,
            // flow f1) and B (w1, f2), the differing flow target disables the command.
            if (changeSetWrappers.Count > 1)
            {
                string targetWorkspaceItemId = null;
                String flowTargetWorkspaceItemId = null;
                foreach (ChangeSetWrapper wrapper in changeSetWrappers)
                {
                    string wId = wrapper.WorkspaceId;
                    if (targetWorkspaceItemId == null)
                    {
                        targetWorkspaceItemId = wId;
                    }
                    else if (!targetWorkspaceItemId.Equals(wId))
                    {
                        return false;
                    }

                    // Wrappers not described by a ComponentSyncDTO are left out of the flow target
                    // comparison.
                    var projectArea_SyncDTO = wrapper.ComponentWrapper.DescribingDTO as ComponentSyncDTO;
                    if (projectArea_SyncDTO != null)
                    {
                        string ftwId = projectArea_SyncDTO.TargetWorkspaceItemId;
                        if (flowTargetWorkspaceItemId == null)
                        {
                            flowTargetWorkspaceItemId = ftwId;
                        }
                        else if (!flowTargetWorkspaceItemId.Equals(ftwId))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
