using com.ibm.team.filesystem.client.rest.parameters;

namespace com.ibm.team.filesystem.client.workitems.rest.parameters
{
    /// <summary>
    /// Submits change sets for review: links them to work items, optionally asks reviewers for
    /// an approval, and optionally suspends the change sets.
    /// </summary>
    public class ParmsPostSubmitForReview : IValidatingParameterWrapper
    {
        public ParmsChangeSetsToSource[] changeSetsToReview;
        public ParmsWorkItem[] workItemIds;
        public string workItemComment;
        public ParmsContributorList reviewers;
        public string approvalSubject;
        // Milliseconds since 1970 UTC; null when the approval has no due date.
        public long? dueDate;
        public bool suspendChangeSets;
        public ParmsWorkItemDilemmaHandler workItemHandler;
        public ParmsPendingChangesDilemmaHandler pendingChangesHandler;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
    }

    /// <summary>
    /// Change sets of one workspace.
    /// </summary>
    public class ParmsChangeSetsToSource : IValidatingParameterWrapper
    {
        public ParmsWorkspace source;
        public string[] changeSetIds;
    }

    public class ParmsWorkItem : IValidatingParameterWrapper
    {
        public string repositoryUri;
        public string workItemId;
    }

    public class ParmsContributorList : IValidatingParameterWrapper
    {
        public string repositoryUrl;
        public string[] contributorItemIds;
    }

    /// <summary>
    /// What the service does when a work item cannot be reached: "continue", "fail" or "cancel".
    /// </summary>
    public class ParmsWorkItemDilemmaHandler : IValidatingParameterWrapper
    {
        public string unreachableWorkItemInstruction;
    }
}
