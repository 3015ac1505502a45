/*
 * Builds one submit-for-review request from the constructor's values, sends it through
 * FilesystemWorkItemClient.SubmitForReview, and stores the reply in Result. The three dilemma
 * objects are created with defaults and can be replaced or adjusted before Run. Their instructions
 * are read only when Run assembles the parameters. Run reports 10 units of progress: 2 for
 * building the request and 8 for the server call. It returns false when the reply says the
 * submission was cancelled.
 */
namespace com.ibm.team.scm.workitem.operations
{
    using System.Collections.Generic;

    using com.ibm.team.filesystem.client;
    using com.ibm.team.filesystem.ui.util;
    using com.ibm.team.filesystem.client.dilemma;
    using com.ibm.team.filesystem.client.rest.parameters;
    using com.ibm.team.filesystem.client.workitems.rest.parameters;
    using com.ibm.team.foundation.core.operations;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.filesystem.workitems.rest;

    public class SubmitChangeSetForReviewOperation : AbstractOperation
    {
        public bool flagMissingWorkItems = false;
        public bool flagConfigurationsWithUnCheckedInChanges = false;
        private readonly string repositoryUrl;

        private readonly string sourceId;

        private readonly string[] changeSetIds;

        /// <summary>
        /// This set must not be null, because Run reads its Count. Being a set, it holds no
        /// duplicate ids.
        /// </summary>
        private readonly HashSet<string> workItemItemIds;

        private readonly string workItemComment;
        private readonly bool suspendChangeSets;

        private readonly string[] reviewerItemIds;
        private readonly string approvalSubject;

        /// <summary>
        /// Null means the approval has no due date. Otherwise the value is passed to the server
        /// unchanged.
        /// </summary>
        private readonly long? dueDate;

        public ParmsWorkItemDilemmaHandler WorkItemDilemmaHandler { get; set; }

        public PendingChangesDilemma PendingChangesDilemma { get; set; }

        public OutOfSyncDilemma OutOfSyncDilemma { get; set; }

        public SubmitForReviewResultDTO Result { get; set; }

        public SubmitChangeSetForReviewOperation(string repositoryUrl, string sourceId, string[] changeSetIds, HashSet<string> workItemItemIds, 
            string workItemComment, bool suspendChangeSets, string[] reviewerItemIds , string approvalSubject, bool isDueDateSet = false, long dueDate = 0)
        {
            // The dueDate argument is ignored unless isDueDateSet is true. For example, (false,
            // 5000) stores null, and (true, 0) stores 0.
            this.dueDate = isDueDateSet ? dueDate : null;
            this.repositoryUrl = repositoryUrl;
            this.sourceId = sourceId;
            this.changeSetIds = changeSetIds;
            this.workItemItemIds = workItemItemIds;
            this.workItemComment = workItemComment;
            this.suspendChangeSets = suspendChangeSets;
            this.reviewerItemIds = reviewerItemIds;
            this.approvalSubject = approvalSubject;
            PendingChangesDilemma = new PendingChangesDilemma();
            OutOfSyncDilemma = new OutOfSyncDilemma();
            WorkItemDilemmaHandler = new ParmsWorkItemDilemmaHandler();
            // By default, a work item that cannot be reached makes the server cancel the
            // submission.
            WorkItemDilemmaHandler.unreachableWorkItemInstruction = "cancel";
        }

        public override bool Run(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.OperationIsInProgress, 10);
            try
            {
                ParmsPostSubmitForReview parms = new ParmsPostSubmitForReview();
                // All change sets go in a single source entry, under one workspace in one
                // repository.
                parms.changeSetsToReview = new ParmsChangeSetsToSource[1];
                parms.changeSetsToReview[0] = new ParmsChangeSetsToSource();
                parms.changeSetsToReview[0].source = new ParmsWorkspace();
                parms.changeSetsToReview[0].source.repositoryUrl = repositoryUrl;
                parms.changeSetsToReview[0].source.workspaceItemId = sourceId;
                parms.changeSetsToReview[0].changeSetIds = changeSetIds;
                // The array is sized to the set and filled in the set's enumeration order. Each
                // work item is paired with the workspace's repository URL.
                parms.workItemIds = new ParmsWorkItem[workItemItemIds.Count];
                int index = 0;
                foreach (string workItemID in workItemItemIds)
                {
                    ParmsWorkItem parmsWorkItem = new ParmsWorkItem();
                    parmsWorkItem.repositoryUri = repositoryUrl;
                    parmsWorkItem.workItemId = workItemID;
                    parms.workItemIds[index++] = parmsWorkItem;
                }
                parms.workItemComment = workItemComment;
                // Reviewers, approval subject and due date are sent only when there is at least
                // one reviewer; otherwise the subject and due date are dropped.
                if (reviewerItemIds != null && reviewerItemIds.Length > 0)
                {
                    parms.reviewers = new ParmsContributorList();
                    parms.reviewers.repositoryUrl = repositoryUrl;
                    parms.reviewers.contributorItemIds = reviewerItemIds; 
                    parms.approvalSubject = approvalSubject;
                    parms.dueDate = dueDate;
                }
                parms.suspendChangeSets = suspendChangeSets;
                // The dilemma instructions are read at this point, so any changes made to them
                // before Run take effect.
                parms.pendingChangesHandler = PendingChangesDilemma.Instruction;
                parms.outOfSyncInstructions = OutOfSyncDilemma.Instruction;
                parms.workItemHandler = this.WorkItemDilemmaHandler;
                monitor.Worked(2);
                // Cancellation is checked after the request is built and before the server call.
                ProgressMonitorUtil.CheckCancel(monitor);

                Result = FilesystemWorkItemClient.DefaultInstance.SubmitForReview(parms, new SubProgressMonitor(monitor, 8));

                // Result stays assigned whether or not the submission was cancelled, so a caller
                // can inspect it after a false return.
                return !Result.Cancelled;
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
