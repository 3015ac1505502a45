/*
 * Declares plain parameter holders for filesystem REST requests: delivering change sets from a
 * source to a target workspace with work item, approval and dilemma-handler settings, linking a
 * change set to a work item, and three kinds of file compare. Each class holds only public fields
 * with no logic, so callers fill them directly and nothing here validates them.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    public class ParmsPostDeliverAndResolve : IValidatingParameterWrapper, IParameterWrapper
    {
        public string repositoryUrl;

        public string changeSetId;

        public ParmsWorkspace source;
        public ParmsWorkspace target;
        public string[] changeSets;
        public com.ibm.team.filesystem.client.workitems.rest.parameters.ParmsWorkItem[] workItemIds;
        public string workItemComment;
        public com.ibm.team.filesystem.client.workitems.rest.parameters.ParmsContributorList reviewers;
        public string approvalSubject;
        // Milliseconds since 1970 UTC; null when the approval has no due date.
        public long? dueDate;
        /// <summary>
        /// A plain bool defaults to false, so resolving happens only when a caller sets it
        /// explicitly.
        /// </summary>
        public bool shouldResolve;
        public ParmsDeliverDilemmaHandler deliverHandler;
        public ParmsPendingChangesDilemmaHandler pendingChangesHandler;
        public ParmsOutOfSyncInstructions outOfSyncHandler;
        public com.ibm.team.filesystem.client.workitems.rest.parameters.ParmsWorkItemDilemmaHandler workItemHandler;
    }
}

namespace com.ibm.team.filesystem.service.rest
{
    public class ParmsPostChangeSetWorkItem : IValidatingParameterWrapper, IParameterWrapper
    {
        public string repositoryUrl;

        public string changeSetId;

        public string workItemItemId;

        public string workspaceId;
    }
}

namespace com.ibm.team.filesystem.service.rest
{
    public class ParmsShowFileCompare : IValidatingParameterWrapper, IParameterWrapper
    {
        public string left;

        public string right;

        /// <summary>
        /// The @ prefix lets the C# keyword base serve as the field name; the member is still
        /// called base.
        /// </summary>
        public string @base;
    }
}

namespace com.ibm.team.filesystem.service.rest
{
    public class ParmsShowFileItemCompare : IValidatingParameterWrapper, IParameterWrapper
    {
        public string repositoryUrl;

        public string fileItemId;

        public string beforeStateId;

        public string afterStateId;

        public string beforePathHint;

        public string afterPathHint;
    }
}

namespace com.ibm.team.filesystem.service.rest
{
    public class ParmsShowLocalFileChangeCompare : IValidatingParameterWrapper, IParameterWrapper
    {
        public string repositoryUrl;

        /// <summary>
        /// Unlike the item compare above, this compare names a sandbox and a file path instead of
        /// path hints, and carries one state id rather than a before and after pair.
        /// </summary>
        public string sandboxPath;

        public string filePath;

        public string fileItemId;

        public string fileStateId;
    }
}
