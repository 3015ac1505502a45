using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.client.workitems.rest.parameters;
using com.ibm.team.foundation.common;
using com.ibm.team.foundation.common.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.workitem.ui;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.workitem.operations
{
    /// <summary>
    /// An operation that changes the outgoing change to resolved by deliver.
    /// Implements IDeliverOperation because the command that calls this
    /// operation has common code with the delivery and accept commands.
    /// </summary>
    public class DeliverAndResolveWorkItemOperation : DeliverOperation
    {
        private readonly String repositoryUrl;
        private readonly String targetRepositoryUrl;

        private readonly String sourceId;
        private readonly String targetId;
        private readonly String[] changeSetIds;
        private readonly HashSet<String> workItemItemIds;
        private readonly String workItemComment;
        private readonly Boolean shouldResolve;
        private readonly String[] reviewerItemIds;
        private readonly String approvalSubject;
        /// <summary>
        /// Public and mutable, and not read by Run.
        /// </summary>
        public Boolean flagDeliverMissingWorkItems = false;

        private readonly long? dueDate;


        /// <summary>
        /// The work item dilemma handler, for handling unresolvable work items and to handle the conditions that trigger a Conflict
        /// </summary>
        public ParmsWorkItemDilemmaHandler WorkItemDilemmaHandler { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="repositoryUrl">source repository URL</param>
        /// <param name="targetRepositoryUrl">target repository URL</param>
        /// <param name="sourceId">source workspace uuid</param>
        /// <param name="targetId">target workspace uuid</param>
        /// <param name="changeSetIds">change sets uuids to deliver</param>
        /// <param name="workItemComment">work item comment</param>
        /// <param name="shouldResolve">indicates the work item is resolved after delivery</param>
        /// <param name="reviewerItemIds">the item ids of the users to be requested to approve the 
        /// deliver and resolve operation</param>
        /// <param name="approvalSubject">the subject of the approval request</param>
        public DeliverAndResolveWorkItemOperation(String repositoryUrl,
                                                  String targetRepositoryUrl,
                                                  String sourceId,
                                                  String targetId,
                                                  String[] changeSetIds,
                                                  HashSet<String> workItemItemIds,
                                                  String workItemComment,
                                                  Boolean shouldResolve,
                                                  String[] reviewerItemIds,
                                                  String approvalSubject,
                                                  bool isDueDateSet = false,
                                                  long dueDate = 0)
        {
            this.dueDate = isDueDateSet ? dueDate : null;
            this.repositoryUrl = repositoryUrl;
            this.targetRepositoryUrl = targetRepositoryUrl;

            this.sourceId = sourceId;
            this.targetId = targetId;
            this.changeSetIds = changeSetIds;
            this.workItemItemIds = workItemItemIds;
            this.workItemComment = workItemComment;
            this.shouldResolve = shouldResolve;
            this.reviewerItemIds = reviewerItemIds;
            this.approvalSubject = approvalSubject;
            // By default, work items that cannot be reached cancel the whole deliver. Callers can
            // replace the handler before Run to choose differently.
            WorkItemDilemmaHandler = new ParmsWorkItemDilemmaHandler();
            WorkItemDilemmaHandler.unreachableWorkItemInstruction = "cancel";
        }

        /// <summary>
        /// Execute deliver and resolve command on the server
        /// </summary>
        /// <param name="monitor">progress monitor</param>
        /// <returns>true if the operation succeeded</returns>
        public override Boolean Run(IProgressMonitor monitor)
        {
            // 10 units in total: 2 for building the parameters and 8 handed to the server call.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.OperationIsInProgress, 10);
            try
            {
                var parms = new ParmsPostDeliverAndResolve();

                parms.source = new ParmsWorkspace();
                parms.source.repositoryUrl = this.repositoryUrl;
                parms.source.workspaceItemId = sourceId;

                parms.target = new ParmsWorkspace();
                parms.target.repositoryUrl = targetRepositoryUrl;
                parms.target.workspaceItemId = targetId;

                parms.changeSets = this.changeSetIds;

                // The array is sized from the set, so it has one slot per distinct item id. All
                // work items are assumed to live in the source repository.
                parms.workItemIds = new ParmsWorkItem[this.workItemItemIds.Count];
                var i = 0;
                foreach (var wid in this.workItemItemIds)
                {
                    var workItemData = new ParmsWorkItem();
                    workItemData.repositoryUri = this.repositoryUrl;
                    workItemData.workItemId = wid;
                    parms.workItemIds[i++] = workItemData;
                }

                parms.workItemComment = this.workItemComment;

                // Reviewers and the approval subject are sent only together, and only when at
                // least one reviewer is given. Otherwise no approval request is made.
                if (this.reviewerItemIds != null && this.reviewerItemIds.Length > 0)
                {
                    parms.reviewers = new ParmsContributorList();
                    parms.reviewers.repositoryUrl = this.repositoryUrl;
                    parms.reviewers.contributorItemIds = this.reviewerItemIds;
                    parms.approvalSubject = this.approvalSubject;
                    parms.dueDate = this.dueDate;
                }

                parms.shouldResolve = this.shouldResolve;

                parms.deliverHandler = base.DeliverDilemmaHandler;
                parms.pendingChangesHandler = this.PendingChangesDilemma.Instruction;
                parms.outOfSyncHandler = base.OutOfSyncDilemma.Instruction;
                parms.workItemHandler = WorkItemDilemmaHandler;

                monitor.Worked(2);
                // Checked before the server call, so a cancel during setup sends nothing to the
                // server.
                ProgressMonitorUtil.CheckCancel(monitor);
                Result = FilesystemWorkItemClient.DefaultInstance.DeliverAndResolve(parms, new SubProgressMonitor(monitor, 8));

                // Locks held by others turn a completed server call into a cancelled result, and
                // the operation then reports failure.
                if (Result.LocksWereHeld != null && Result.LocksWereHeld.Length > 0)
                {
                    Result.Cancelled = true;
                }
                return !Result.Cancelled;
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
