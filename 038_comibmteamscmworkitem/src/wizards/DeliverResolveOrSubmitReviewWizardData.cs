/*
 * Holds the state shared by the pages of the deliver-and-resolve or submit-for-review wizard. The
 * constructor fixes the context: the mode, repository, target workspace, change sets, and whether
 * a change set lacks a work item. The settable properties are filled in by the pages and read once
 * the wizard ends.
 */
namespace com.ibm.team.scm.workitem.wizards
{
    using System.Collections.Generic;

    using com.ibm.team.process.common;
    using com.ibm.team.workitem.ui.explorer.attributes;

    public class DeliverResolveOrSubmitReviewWizardData
    {
        public DeliverResolveOrSubmitReviewWizardData(bool forDeliver, string repositoryUrl, string targetWorkspaceItemId,
            string[] changeSetItemIds, bool changeSetWithNoWorkItem)
        {
            this.ForDeliver = forDeliver;
            this.RepositoryUrl = repositoryUrl;
            this.TargetWorkspaceItemId = targetWorkspaceItemId;
            this.ChangeSetItemIds = changeSetItemIds;
            this.ChangeSetWithNoWorkItem = changeSetWithNoWorkItem;
            // This one flag means "resolve work items" in deliver mode and "suspend change sets"
            // in review mode. It starts checked for deliver and unchecked for review.
            if (forDeliver)
            {
                this.ShouldResolveDeliveredOrSuspendReviewed = true;
            }
            else
            {
                this.ShouldResolveDeliveredOrSuspendReviewed = false;
            }
        }

        public bool ForDeliver { get; private set; }
        public string RepositoryUrl { get; private set; }
        public string TargetWorkspaceItemId { get; private set; }
        public string[] ChangeSetItemIds { get; private set; }
        public bool ChangeSetWithNoWorkItem { get; private set; }
        public List<WorkItemSummary> WorkItems { get; set; }
        public string WorkItemComment { get; set; }
        public bool ShouldResolveDeliveredOrSuspendReviewed { get; set; }
        public ProjectAreaWorkingCopy ProjectArea { get; set; }
        public bool CreateNewWorkItem { get; set; }
        /// <summary>
        /// Page 2 sets this to true only in Finish.
        /// </summary>
        public bool IsFinished { get; set; }
        /// <summary>
        /// Remains null unless Finish runs with at least one reviewer.
        /// </summary>
        public string[] ReviewerItemIds { get; set; }
        public string ApprovalSubject { get; set; }
        // The due date of the approval (024's wizard): milliseconds since 1970 UTC, used only when
        // IsDueDateSet.
        public bool IsDueDateSet { get; set; }
        public long DueDate { get; set; }
    }
}
