/*
 * Carries the wizard's shared state: repository, target workspace and change set ids fixed at
 * construction, plus the work items, comment, resolve flag, reviewers and approval subject that
 * the pages fill in and that are passed back in the wizard's return arguments.
 */
namespace com.ibm.team.scm.workitem.wizards.deliverandresolve
{
    using com.ibm.team.process.common;
    using com.ibm.team.workitem.ui.explorer.attributes;

    public class DeliverAndResolveWizardData
    {
        public string RepositoryUrl { get; private set; }

        public string TargetWorkspaceItemId { get; private set; }

        public string[] ChangeSetItemIds { get; private set; }

        public bool ChangeSetWithNoWorkItem { get; private set; }

        public System.Collections.Generic.List<WorkItemSummary> WorkItems { get; set; }

        public ProjectAreaWorkingCopy ProjectArea { get; set; }

        public string WorkItemComment { get; set; }

        public bool ShouldResolve { get; set; }

        public string[] ReviewerItemIds { get; set; }

        public string ApprovalSubject { get; set; }

        public bool CreateNewWorkItem { get; set; }

        public bool IsFinished { get; set; }

        public DeliverAndResolveWizardData(string repositoryUrl, string targetWorkspaceItemId, string[] changeSetItemIds, bool changeSetWithNoWorkItem)
        {
            this.RepositoryUrl = repositoryUrl;
            this.TargetWorkspaceItemId = targetWorkspaceItemId;
            this.ChangeSetItemIds = changeSetItemIds;
            this.ChangeSetWithNoWorkItem = changeSetWithNoWorkItem;
            // Resolving is on by default; page two overwrites it from its checkbox only when
            // Finish is pressed.
            this.ShouldResolve = true;
        }
    }
}
