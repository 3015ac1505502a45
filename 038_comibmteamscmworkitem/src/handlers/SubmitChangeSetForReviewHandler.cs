/*
 * Turns a selection of change sets into a submit-for-review operation, then handles its failures
 * by prompting the user and running the same operation again. EvaluateCanExecute allows the
 * command only for a non-empty selection whose change sets agree on workspace and target
 * workspace, so CreateOperation can read those details from the first wrapper alone.
 * CreateOperation collects the change set ids and linked work item ids, shows the
 * deliver/resolve/submit-review wizard, and merges the work items picked there. On failure,
 * HandleOperationFailure inspects the result and asks about uncommitted changes or unreachable
 * work items at most once each, using flags stored on the operation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.scm.workitem.commands;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.scm.workitem.util;
using com.ibm.team.scm.workitem.wizards;
using com.ibm.team.filesystem.workitems.rest;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.scm.workitem.handlers
{
    /// <summary>
    /// This is a command handler for submit for review.
    /// </summary>
    public class SubmitChangeSetForReviewHandler : OperationCommandHandler
    {
        /// <summary>
        /// The object the command was invoked from, also given to the base class; it becomes the
        /// owner passed to the wizard controller.
        /// </summary>
        private readonly DependencyObject control;
        /// <summary>
        /// Change sets the command acts on; CreateOperation reads the shared repository and
        /// workspace details from the first entry.
        /// </summary>
        private readonly List<ChangeSetWrapper> changeSetWrappers;

        /// <summary>
        /// Creates a new command handler for the submit for review command.
        /// </summary>
        /// <param name="parentControl">The dependency object that the handler command was selected from.</param>
        /// <param name="changeSetWrappers">The change set wrappers to be submitted</param>
        public SubmitChangeSetForReviewHandler(DependencyObject parentControl, List<ChangeSetWrapper> changeSetWrappers)
            :
            base(parentControl, ScmWorkItemCommands.DeliverAndResolveWorkItem)
        {
            this.control = parentControl;
            this.changeSetWrappers = changeSetWrappers;
        }

        /// <summary>
        /// Get the action title.
        /// </summary>
        /// <value>
        /// The action title is "Submit For Review"
        /// </value>
        public override string ActionTitle
        {
            get
            {
                return ResourceUtil.SubmitForReviewTitleStr;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return ResourceUtil.SubmitForReviewFailed;
            }
        }
       
        /// <summary>
        /// Create a submit for review operation.
        /// </summary>
        /// <param name="sender">The sender of the command if any.</param>
        /// <param name="ea">The associated command routed event args.</param>
        /// <returns>
        /// The operation to be executed or null if submit for review should not be submitted.
        /// </returns>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // Reading index 0 relies on EvaluateCanExecute, which returns false for a null or
            // empty list and, for several change sets, requires them to agree on workspace and
            // target workspace.
            string repositoryUrl = this.changeSetWrappers[0].RepositoryURL;
            string workspaceItemId = this.changeSetWrappers[0].WorkspaceId;
            ComponentSyncDTO componentDTO = this.changeSetWrappers[0].ComponentWrapper.DescribingDTO as ComponentSyncDTO;
            // The target workspace is null when the component is not described by a
            // ComponentSyncDTO; it is passed to the wizard as is.
            string targetWorkspaceItemId = componentDTO != null ? componentDTO.TargetWorkspaceItemId : null;

            string[] changeSetItemIds = new string[this.changeSetWrappers.Count];
            // A set, so a work item linked to several change sets is sent once: two change sets
            // both linked to the same work item yield a single id.
            HashSet<string> workItemIds = new HashSet<string>();
            // Becomes true once any change set has a ChangeSetSyncDTO with no work item list;
            // change sets without such a DTO leave it unchanged.
            bool notOnlyDescribedByWorkItems = false;
            int index = 0;
            foreach (ChangeSetWrapper changeSetWrapper in this.changeSetWrappers)
            {
                // The array has one slot per wrapper in list order, so it is fully filled even for
                // change sets that have no sync DTO.
                changeSetItemIds[index++] = changeSetWrapper.ChangeSetId;
                ChangeSetSyncDTO changeSetDTO = changeSetWrapper.DescribingDTO as ChangeSetSyncDTO;
                if (changeSetDTO != null)
                {
                    if (changeSetDTO.WorkItems != null)
                    {
                        foreach (WorkItemSyncDTO workItemDTO in changeSetDTO.WorkItems)
                        {
                            workItemIds.Add(workItemDTO.WorkItemItemId);
                        }
                    }
                    else
                    {
                        notOnlyDescribedByWorkItems = true;
                    }
                }
            }

            DeliverResolveOrSubmitReviewWizardController controller =
                new DeliverResolveOrSubmitReviewWizardController(false, control, ActionTitle, repositoryUrl, targetWorkspaceItemId, changeSetItemIds, notOnlyDescribedByWorkItems);
            controller.Show();
            // WizardData is read right after Show returns; unless it is of this type and finished,
            // no operation is created.
            DeliverResolveOrSubmitReviewWizardData data = controller.WizardData as DeliverResolveOrSubmitReviewWizardData;
            if (data != null && data.IsFinished)
            {
                if (data.WorkItems != null && data.WorkItems.Count > 0)
                {
                    // Work items chosen in the wizard are merged with those already linked to the
                    // change sets; any duplicates collapse in the set.
                    foreach (WorkItemSummary wis in data.WorkItems)
                    {
                        workItemIds.Add(wis.ItemId);
                    }
                }
                // With no linked and no chosen work items there is nothing to submit for review,
                // so null is returned and nothing runs.
                if (workItemIds.Count == 0)
                {
                    return null;
                }
                return new SubmitChangeSetForReviewOperation(repositoryUrl, workspaceItemId, changeSetItemIds, workItemIds, data.WorkItemComment, data.ShouldResolveDeliveredOrSuspendReviewed, data.ReviewerItemIds, data.ApprovalSubject, data.IsDueDateSet, data.DueDate);
            }
            return null;
        }

        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            // Only a submit-for-review operation that carries a result is handled here; anything
            // else falls back to the base handling.
            SubmitChangeSetForReviewOperation submitForReviewOperation = operation as SubmitChangeSetForReviewOperation;
            if (submitForReviewOperation == null)
            {
                return base.HandleOperationFailure(operation);
            }
            SubmitForReviewResultDTO submitForReviewResult = submitForReviewOperation.Result;
            if (submitForReviewResult == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // Reuse the Dilemma handlers in ScmUI and WorkItemUI
            // If there are checkin check failures, display them
            if (!submitForReviewOperation.flagConfigurationsWithUnCheckedInChanges && submitForReviewResult.ConfigurationsWithUnCheckedInChanges != null)
            {
                // The flag is set whether or not the user aborts, so if a rerun fails for the same
                // reason, this prompt is skipped and the later checks apply.
                bool abortOperation = submitForReviewOperation.PendingChangesDilemma.Handle(this.ParentControl, ResourceUtil.SubmitForReviewSuspendCheckInChanges, ResourceUtil.SubmitForReviewSuspendWarningCheckIn);
                submitForReviewOperation.flagConfigurationsWithUnCheckedInChanges = true;
                if (abortOperation)
                {
                    return false;
                }
                // The same operation object is run again and carries the flag into the retry;
                // returning true reports the failure as handled.
                RunOperationWithProgressViewer(submitForReviewOperation);
                return true;
            }

            // If there are unreachable shares, tell to the user
            if (submitForReviewResult.OutOfSyncShares != null)
            {
                // Out-of-sync shares are only reported to the user; there is no retry and false is
                // returned.
                submitForReviewOperation.OutOfSyncDilemma.Handle(this.ParentControl, this.ActionTitle, submitForReviewResult.OutOfSyncShares);
                return false;
            }

            // If there missing work items, ask user if continue
            if (!submitForReviewOperation.flagMissingWorkItems && submitForReviewResult != null && submitForReviewResult.WorkItemResult != null && submitForReviewResult.WorkItemResult.NumberOfUnreachableWorkItems != 0)
            {
                // Example: with 2 of 5 work items unreachable, the user sees a Yes/No/Cancel
                // prompt with those counts; the answer is stored on the operation's dilemma
                // handler.
                VerifySubmitForReview(submitForReviewOperation, submitForReviewResult.WorkItemResult.NumberOfUnreachableWorkItems, submitForReviewResult.WorkItemResult.TotalWorkItems);

                // Only "cancel" stops here; "continue" and "fail" both rerun the operation, which
                // passes that instruction along.
                if (submitForReviewOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction.Equals("cancel"))
                {
                    return false;
                }
                RunOperationWithProgressViewer(submitForReviewOperation);
                return true;
            }

            return base.HandleOperationFailure(operation);
        }

        /// <summary>
        /// Stores the user's answer about unreachable work items as an instruction string on the
        /// operation, with Yes as the default button. Any other dialog result keeps the previous
        /// instruction, but the flag is still set so the prompt is not shown again.
        /// </summary>
        private void VerifySubmitForReview(SubmitChangeSetForReviewOperation submitForReviewOperation, int unreachable, int total)
        {
            string message = string.Format(ResourceUtil.MissingWorkItemForReview, unreachable, total);
            MessageBoxResult result = MessageDialog.YesNoCancel(ActionTitle, message, MessageBoxResult.Yes);
            if (result == MessageBoxResult.Yes)
            {
                submitForReviewOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "continue";
            }
            else if (result == MessageBoxResult.No)
            {
                submitForReviewOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "fail";
            }
            else if (result == MessageBoxResult.Cancel)
            {
                submitForReviewOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "cancel";
            }
            submitForReviewOperation.flagMissingWorkItems = true;
        }

        /// <summary>
        /// Determine when a submit for review operation can be executed.
        /// </summary>
        /// <param name="sender">The sender of the command if any.</param>
        /// <param name="args">The framework event arguments.</param>
        /// <returns>
        /// True if the operation can be run.
        /// </returns>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Null or empty selections are rejected; CreateOperation relies on this before it
            // reads index 0.
            if (this.changeSetWrappers == null || this.changeSetWrappers.Count == 0)
            {
                return false;
            }

            // A single change set needs no consistency check.
            if (this.changeSetWrappers.Count > 1)
            {
                string workspaceItemId = null;
                string targetWorkspaceItemId = null;
                foreach (ChangeSetWrapper changeSetWrapper in this.changeSetWrappers)
                {
                    string wsId = changeSetWrapper.WorkspaceId;
                    // The first non-null workspace id becomes the reference, and null ids before
                    // it are skipped. A null id after it fails Equals and disables the command.
                    if (workspaceItemId == null)
                    {
                        workspaceItemId = wsId;
                    }
                    else if (!workspaceItemId.Equals(wsId))
                    {
                        return false;
                    }
                    ComponentSyncDTO compDTO = changeSetWrapper.ComponentWrapper.DescribingDTO as ComponentSyncDTO;
                    // Change sets whose component is not described by a ComponentSyncDTO are left
                    // out of the target workspace check; target ids follow the same first-non-null
                    // rule.
                    if (compDTO != null)
                    {
                        string targetWsId = compDTO.TargetWorkspaceItemId;
                        if (targetWorkspaceItemId == null)
                        {
                            targetWorkspaceItemId = targetWsId;
                        }
                        else if (!targetWorkspaceItemId.Equals(targetWsId))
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
