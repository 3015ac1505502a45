/*
 * Delivers the selected outgoing change sets and resolves their linked work items, as one command
 * of the pending changes view. CreateOperation gathers the change set IDs and linked work item IDs
 * from the wrappers, checks the repository login, then shows a wizard whose extra work items and
 * options feed a DeliverAndResolveWorkItemOperation. When that operation fails because some work
 * items can't be reached, HandleOperationFailure asks the user once whether to continue, fail or
 * cancel, stores the answer on the operation and runs it again. EvaluateCanExecute enables the
 * command only when all the change sets share one source workspace and one target workspace.
 */
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.workitems.rest;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.workitem.commands;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.scm.workitem.util;
using com.ibm.team.scm.workitem.wizards;
using com.ibm.team.workitem.ui.explorer.attributes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using TreeItem = com.ibm.team.filesystem.ui.TreeItem;
namespace com.ibm.team.scm.workitem.handlers
{
    /// <summary>
    /// handler for deliver and resolve work item
    /// </summary>
    public class DeliverAndResolveWorkItemHandler : DeliverHandler
    {
        /// <summary>
        /// Change sets this command acts on; the handler reads repository, workspace and target
        /// from the first entry, so every method assumes they agree.
        /// </summary>
        private readonly List<ChangeSetWrapper> changeSetWrappers;
        private readonly PendingChangesControl control;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="control">control</param>
        /// <param name="changeSetWrappers">wrapper list</param>
        public DeliverAndResolveWorkItemHandler(PendingChangesControl control, List<ChangeSetWrapper> changeSetWrappers)
            : base(control, ScmWorkItemCommands.DeliverAndResolveWorkItem)
        {
            this.control = control;
            this.changeSetWrappers = changeSetWrappers;
        }
        /// <summary>
        /// gets the action title
        /// </summary>
        /// <seealso cref="ActionHandler.ActionTitle"/>
        public override string ActionTitle
        {
            get
            {
                return ResourceUtil.DeliverAndResolveWorkItemTitleStr;
            }
        }
        /// <summary>
        /// gets the error message
        /// </summary>
        /// <seealso cref="ActionHandler.ErrorMessage"/>
        protected override string ErrorMessage
        {
            get
            {
                return ResourceUtil.DeliverAndResolveWorkItemFailed;
            }
        }
        /// <summary>
        /// creates the delivery operation
        /// </summary>
        /// <param name="sender">The sender command.</param>
        /// <param name="ea">The action args.</param>
        /// <returns>the operation</returns>
        /// <seealso cref="DeliverHandler.CreateOperation(object, ExecutedRoutedEventArgs)"/>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            if (!RunPreDeliverCheck(sender, ea, selectedItems))
            {
                return null;
            }

            // Relies on at least one wrapper; EvaluateCanExecute returns false for an empty list,
            // so the command can't reach this point then.
            string repoURL = changeSetWrappers[0].RepositoryURL;
            string workspaceId = changeSetWrappers[0].WorkspaceId;
            ComponentSyncDTO syncDTO = changeSetWrappers[0].ComponentWrapper.DescribingDTO as ComponentSyncDTO;
            // Target workspace and repository stay null when the component isn't described by a
            // ComponentSyncDTO; they are passed on as null.
            string targetWorkspaceId = syncDTO != null ? syncDTO.TargetWorkspaceItemId : null;
            string targetRepoURL = syncDTO != null ? syncDTO.TargetRepositoryUrl : null;
            string[] changeSetIds = new string[changeSetWrappers.Count];

            // A set, so a work item linked to several change sets, or picked again in the wizard,
            // is sent only once.
            HashSet<string> workItemIds = new HashSet<string>();
            bool hasMissingWorkItems = false;
            int indexid = 0;
            foreach (var changeset in changeSetWrappers)
            {
                changeSetIds[indexid++] = changeset.ChangeSetId;
                ChangeSetSyncDTO dto = changeset.DescribingDTO as ChangeSetSyncDTO;
                if (dto != null)
                {
                    // A change set whose DTO has no work item list marks the whole delivery as
                    // having missing work items, which the wizard is told about; change sets
                    // without a ChangeSetSyncDTO add only their ID.
                    if (dto.WorkItems != null)
                    {
                        foreach (var workItemDto in dto.WorkItems)
                        {
                            workItemIds.Add(workItemDto.WorkItemItemId);
                        }
                    }
                    else
                    {
                        hasMissingWorkItems = true;
                    }
                }
            }

            VsStatusbarProgressViewer statusbarProgressViewer = new VsStatusbarProgressViewer(control, string.Empty);

            // Stops with no operation when the repository can't be reached or the user isn't
            // logged in, before any wizard is shown.
            ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(control, repoURL, statusbarProgressViewer);
            if (repository == null || repository.State != TeamRepositoryState.STATE_LOGGED_IN)
            {
                return null;
            }

            DeliverResolveOrSubmitReviewWizardController wizController = new DeliverResolveOrSubmitReviewWizardController(true, control, ActionTitle, repoURL, targetWorkspaceId, changeSetIds, hasMissingWorkItems);
            wizController.Show();
            DeliverResolveOrSubmitReviewWizardData wizData = wizController.WizardData as DeliverResolveOrSubmitReviewWizardData;
            // A wizard closed without finishing yields no operation.
            if (wizData != null && wizData.IsFinished)
            {
                if (wizData.WorkItems != null && wizData.WorkItems.Count > 0)
                {
                    foreach (WorkItemSummary workItem in wizData.WorkItems)
                    {
                        workItemIds.Add(workItem.ItemId);
                    }
                }
                // With no work item from either the change sets or the wizard there is nothing to
                // resolve, so no operation is created.
                if (workItemIds.Count == 0)
                {
                    return null;
                }
                return new DeliverAndResolveWorkItemOperation(repoURL, targetRepoURL, workspaceId, targetWorkspaceId, changeSetIds, workItemIds, wizData.WorkItemComment, wizData.ShouldResolveDeliveredOrSuspendReviewed, wizData.ReviewerItemIds, wizData.ApprovalSubject, wizData.IsDueDateSet, wizData.DueDate);
            }
            return null;
        }

        /// <summary>
        /// handle operation fail case
        /// </summary>
        /// <param name="operation">operation</param>
        /// <returns>true</returns>
        /// <seealso cref="DeliverHandler.HandleOperationFailure(AbstractOperation)"/>
        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            // Handles only the unreachable work item case itself; any other failure goes to the
            // base handling.
            DeliverAndResolveWorkItemOperation deliverOperation = operation as DeliverAndResolveWorkItemOperation;
            DeliverAndResolveResultDTO result = deliverOperation.Result as DeliverAndResolveResultDTO;
            // The flag makes the prompt happen at most once: VerifyDeliverAndResolve sets it, so
            // if the rerun fails again this branch is skipped. Example: 2 of 5 work items
            // unreachable shows the question with 2 and 5.
            if (deliverOperation != null && !deliverOperation.flagDeliverMissingWorkItems  && result != null && result.WorkItemResult != null && result.WorkItemResult.NumberOfUnreachableWorkItems!=0)
            {
                VerifyDeliverAndResolve(deliverOperation, result.WorkItemResult.NumberOfUnreachableWorkItems, result.WorkItemResult.TotalWorkItems);
                // Cancel reports the failure as unhandled; any other answer reruns the same
                // operation, now carrying the user's instruction.
                if (deliverOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction.Equals("cancel"))
                {
                    return false;
                }
                RunOperationWithProgressViewer(deliverOperation);
                return true;
            }

            return base.HandleOperationFailure(operation);
        }
        /// <summary>
        /// verify deliver and resolve
        /// </summary>
        /// <param name="deliverOperation">deliver operation</param>
        /// <param name="unreachable">number of missing work items</param>
        /// <param name="total">number of work items</param>
        private void VerifyDeliverAndResolve(DeliverAndResolveWorkItemOperation deliverOperation, int unreachable, int total)
        {
            // Fills the message with the unreachable count and the total count, in that order.
            string message = string.Format(ResourceUtil.MissingWorkItemForDeliver, unreachable, total );
            // Yes maps to continue, No to fail and Cancel to cancel; Yes is the default button.
            MessageBoxResult result = MessageDialog.YesNoCancel(ActionTitle, message, MessageBoxResult.Yes);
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
            // Marks the operation so a second failure of the rerun isn't asked about again.
            deliverOperation.flagDeliverMissingWorkItems = true;
        }

        /// <summary>
        /// checks the canexecute condition
        /// </summary>
        /// <param name="sender">The sender command.</param>
        /// <param name="args">The action args.</param>
        /// <seealso cref="DeliverHandler.EvaluateCanExecute(object, CanExecuteRoutedEventArgs)"/>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if (changeSetWrappers == null || changeSetWrappers.Count == 0)
            {
                return false;
            }

            List<TreeItem> selectedItems = control.GetSelectedItems();
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return false;
            }

            if (!ShouldEnable(selectedItems))
            {
                return false;
            }

            //validate that all change selected sets in the view are from the same deliver stream
            if (changeSetWrappers.Count > 1)
            {
                string componentWorkspaceId = null;
                string targetWorkspaceId = null;
                foreach (var changeSetWrapper in changeSetWrappers)
                {
                    string wId = changeSetWrapper.WorkspaceId;
                    if (componentWorkspaceId == null)
                    {
                        componentWorkspaceId = wId;
                    }
                    else if ( !componentWorkspaceId.Equals(wId) )
                    {
                        return false;
                    }
                    // Change sets whose component has no ComponentSyncDTO are left out of the
                    // target check, so only the known targets must match.
                    ComponentSyncDTO syncDTO = changeSetWrapper.ComponentWrapper.DescribingDTO as ComponentSyncDTO;
                    if (syncDTO != null)
                    {
                        string tId = syncDTO.TargetWorkspaceItemId;
                        if (targetWorkspaceId == null)
                        {
                            targetWorkspaceId = tId;
                        }
                        else if (!targetWorkspaceId.Equals(tId))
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
