/*
 * Submits a selection of change sets for review. CreateOperation takes the repository, workspace
 * and target workspace from the first change set, gathers the change set ids and their linked work
 * items, and shows a wizard. It then builds a SubmitChangeSetForReviewOperation from the wizard's
 * answers. When that operation fails, HandleOperationFailure checks its result for unchecked-in
 * changes, out-of-sync shares and unreachable work items, asks the user, and may run the operation
 * again. Flags on the operation make the pending-changes and unreachable-work-item prompts appear
 * only once. EvaluateCanExecute enables the command only when the selection shares one workspace
 * and one target workspace.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.workitem.commands;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.scm.workitem.wizards;

using System.Collections.Generic;

namespace com.ibm.team.scm.workitem.handlers {


    public class SubmitChangeSetForReviewHandler : OperationCommandHandler {
        // Data...
        private readonly DependencyObject control;

        /// <summary>
        /// The selected change sets. CreateOperation reads repository and workspace only from
        /// element 0, so it depends on EvaluateCanExecute having rejected empty or mixed
        /// selections.
        /// </summary>
        private readonly List<ChangeSetWrapper> changeSetWrappers;

        /// <summary>
        /// The base class receives the parent control together with the DeliverAndResolveWorkItem
        /// command; the same parent control is also kept here to own the wizard.
        /// </summary>
        public SubmitChangeSetForReviewHandler(DependencyObject parentControl, List<ChangeSetWrapper> changeSetWrappers)
            : base(parentControl, ScmWorkItemCommands.DeliverAndResolveWorkItem) {
            this.control = parentControl;
            this.changeSetWrappers = changeSetWrappers;
        }

        public override string ActionTitle {
            get { return FilesystemUIResourceUtil.SubmitForReviewTitleStr; }
        }

        protected override string ErrorMessage {
            get { return FilesystemUIResourceUtil.SubmitForReviewFailed; }
        }

        protected override com.ibm.team.foundation.core.operations.AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            string repoUri = changeSetWrappers[0].RepositoryURL;

            string workspaceUuid = changeSetWrappers[0].WorkspaceId;

            // DescribingDTO may not be a ComponentSyncDTO. In that case the as-cast gives null,
            // and the wizard gets a null target workspace.
            com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO compSyncDto = changeSetWrappers[0].ComponentWrapper.DescribingDTO as com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO;

            string targetWorkspaceUuid = (compSyncDto != null) ? compSyncDto.TargetWorkspaceItemId : null;

            // Collect the list of selected changeSet Ids...
            string[] changeSetIds = new string[changeSetWrappers.Count];
            // A set, so a work item linked to several change sets is passed only once.
            HashSet<string> workItemsForChangeSets = new HashSet<string>();
            // This ends up true exactly when the first change set adds no work item, because the
            // count is tested after each change set and can never drop back to zero. For example,
            // [A: none, B: x] gives true after A, while [A: x, B: none] stays false.
            bool shouldCheckWI = false;

            {
                int i = 0;
                foreach (ChangeSetWrapper cs in changeSetWrappers)
                {
                    changeSetIds[i++] = cs.ChangeSetId;

                    if (cs.WorkItems != null)
                    {
                        foreach (WorkItemDataInChangeset wi in cs.WorkItems)
                        {
                            workItemsForChangeSets.Add(wi.WorkItemItemId);
                        }
                    }
                    if (workItemsForChangeSets.Count == 0)
                    {
                        shouldCheckWI = true;
                    }
                }
            }            

            // The wizard gets the collected ids and the target workspace. WizardData is read only
            // after Show returns.
            DeliverResolveOrSubmitReviewWizardController wizard = new DeliverResolveOrSubmitReviewWizardController(false, control, ActionTitle, repoUri, targetWorkspaceUuid, changeSetIds, shouldCheckWI);
            wizard.Show();

            DeliverResolveOrSubmitReviewWizardData wizardData = wizard.WizardData as DeliverResolveOrSubmitReviewWizardData;

            // If the wizard did not finish, no operation is created.
            if (wizardData != null && wizardData.IsFinished)
            {
                // Work items picked in the wizard are merged with those already linked to the
                // change sets.
                if (wizardData.WorkItems != null && wizardData.WorkItems.Count > 0)
                {
                    foreach (com.ibm.team.workitem.ui.explorer.attributes.WorkItemSummary wi in wizardData.WorkItems)
                    {
                        workItemsForChangeSets.Add(wi.ItemId);
                    }
                }
                // Without at least one work item from either source, no operation is returned.
                if (workItemsForChangeSets.Count == 0)
                {
                    return null;
                }

                // param: repositoryUri
                return new SubmitChangeSetForReviewOperation(repoUri, workspaceUuid, changeSetIds, workItemsForChangeSets,
                                wizardData.WorkItemComment, wizardData.ShouldResolveDeliveredOrSuspendReviewed,
                                wizardData.ReviewerItemIds, wizardData.ApprovalSubject, wizardData.IsDueDateSet, wizardData.DueDate);

            }

            return null;
        }

        /// <summary>
        /// Returns true after it has rerun the operation itself, and false when it has stopped.
        /// Otherwise it defers to the base handler. The checks run in a fixed order: unchecked-in
        /// changes first, then out-of-sync shares, then unreachable work items. Only the first
        /// matching case is handled on each failure.
        /// </summary>
        protected override bool HandleOperationFailure(com.ibm.team.foundation.core.operations.AbstractOperation operation) {

            SubmitChangeSetForReviewOperation submitForReviewOperation = operation as SubmitChangeSetForReviewOperation;
            if (submitForReviewOperation == null) {
                return base.HandleOperationFailure(operation);
            }

            com.ibm.team.filesystem.workitems.rest.SubmitForReviewResultDTO submitForReviewResult = submitForReviewOperation.Result;
            if (submitForReviewResult == null) {
                return base.HandleOperationFailure(operation);
            }

            // The flags in the operation are used to ensure that the check for pending changes is only done once
            // and the check to make sure that the user  wants to proceed with unreachableWorkItems only done once as well.
            if (!submitForReviewOperation.flagConfigurationsWithUnCheckedInChanges
                && submitForReviewResult.ConfigurationsWithUncheckedInChanges != null) {
                // The operation's PendingChangesDilemma asks the user, using the two
                // suspend-check-in strings as its texts.
                Boolean handleResult = submitForReviewOperation.PendingChangesDilemma.Handle(base.ParentControl,
                                                            FilesystemUIResourceUtil.SubmitForReviewSuspendCheckInChanges,
                                                            FilesystemUIResourceUtil.SubmitForReviewSuspendWarningCheckIn);

                // Set the flag to indicate warning has already been handled
                submitForReviewOperation.flagConfigurationsWithUnCheckedInChanges = true;

                // The flag is set before this test, so a rerun skips this branch. A true result
                // ends handling with no rerun; a false result reruns the same operation.
                if (handleResult) {
                    return false;
                }

                RunOperationWithProgressViewer(submitForReviewOperation);
                return true;
            }

            // handle the locally out of sync workspaces
            if (submitForReviewResult.OutOfSyncShares != null) {
                // This branch has no flag. Each failure that reports out-of-sync shares shows the
                // dilemma again, and the operation is never rerun from here.
                submitForReviewOperation.OutOfSyncDilemma.Handle(base.ParentControl, ActionTitle,
                                submitForReviewResult.OutOfSyncShares);
                return false;
            }

            // Check for work items that could not be reached.
            if (!submitForReviewOperation.flagMissingWorkItems
                && (submitForReviewResult != null && submitForReviewResult.WorkItemResult != null)
                && submitForReviewResult.WorkItemResult.NumberOfUnreachableWorkItems != 0) {

                // Records the user's choice on the operation's WorkItemDilemmaHandler and sets
                // flagMissingWorkItems, so this prompt appears only once.
                VerifySubmitForReview(submitForReviewOperation, submitForReviewResult.WorkItemResult.NumberOfUnreachableWorkItems,
                    submitForReviewResult.WorkItemResult.TotalWorkItems);

                // On "cancel" handling stops. "continue" or "fail" reruns the operation, carrying
                // that instruction with it.
                if (submitForReviewOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction.Equals("cancel")) {
                    return false;
                }

                RunOperationWithProgressViewer(submitForReviewOperation);
                return true;
            }

            //defer to our caller to handle the error...
            return base.HandleOperationFailure(operation);
        }

        /// <summary>
        /// Formats the message with the unreachable and total counts (for example 2 and 5). It then
        /// maps Yes, No and Cancel to the instructions "continue", "fail" and "cancel".
        /// </summary>
        private void VerifySubmitForReview(SubmitChangeSetForReviewOperation submitForReviewOperation, int unreachable, int total) {
            string msg =
                String.Format(FilesystemUIResourceUtil.MissingWorkItemForReview, unreachable, total);

            // Yes is the default button, so accepting the default ignores the unreachable work
            // items.
            MessageBoxResult res = MessageDialog.YesNoCancel(this.ActionTitle, msg, MessageBoxResult.Yes);

            if (res == MessageBoxResult.Yes) {
                // Set the operation to ignore the unreachable work items and to proceed.
                submitForReviewOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "continue";
            } else if (res == MessageBoxResult.No) {
                // Set the operation to fail on unreachable work items.
                submitForReviewOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "fail";
            } else if (res == MessageBoxResult.Cancel) {
                // Get out.  
                submitForReviewOperation.WorkItemDilemmaHandler.unreachableWorkItemInstruction = "cancel";
            }

            // Indicate that the work item problem has been resolved.
            submitForReviewOperation.flagMissingWorkItems = true;
        }

        /// <summary>
        /// For example, two change sets both in workspace W1 but with targets T1 and T2 disable the
        /// command.
        /// </summary>
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if (changeSetWrappers == null || changeSetWrappers.Count == 0)
            {
                return false;
            }

            // A single change set passes without any comparison.
            if (changeSetWrappers.Count > 1)
            {
                // Check that all changesets are in the same workspace.
                string workspaceId = null;
                string targetworkspaceid = null;
                foreach (ChangeSetWrapper cs in changeSetWrappers)
                {
                    string wsuuid = cs.WorkspaceId;
                    // The first non-null WorkspaceId becomes the reference that the later change
                    // sets must equal.
                    if (workspaceId == null) {
                        workspaceId = wsuuid;
                    }
                    else {
                        if (!workspaceId.Equals(wsuuid)) 
                            return false;
                    }

                    var compSyncDto = cs.ComponentWrapper.DescribingDTO as com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO;
                    // Change sets whose DescribingDTO is not a ComponentSyncDTO take no part in
                    // the target comparison.
                    if (compSyncDto != null) {
                        string tgtwsuuid = (compSyncDto != null) ? compSyncDto.TargetWorkspaceItemId : null;
                        if (targetworkspaceid == null) {
                            targetworkspaceid = tgtwsuuid;
                        }
                        else {
                            // The first non-null target id becomes the reference for the later
                            // change sets with a ComponentSyncDTO.
                            if (!targetworkspaceid.Equals(tgtwsuuid))
                                return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
