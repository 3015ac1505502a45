using System;
using com.ibm.team.filesystem.client.workitems.rest.parameters;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.filesystem.workitems.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The file system's work item calls of a repository: linking work items to change sets and
    /// unlinking them, delivering change sets and resolving their work items, and submitting
    /// change sets for review. Every call looks up the repository's work item service again.
    /// </summary>
    public class FilesystemWorkItemClient
    {
        private static readonly FilesystemWorkItemClient instance = new FilesystemWorkItemClient();

        public static FilesystemWorkItemClient DefaultInstance
        {
            get { return instance; }
        }

        private FilesystemWorkItemClient()
        {
        }

        private static IFileSystemWorkItemRestClient GetService(String repositoryUrl)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(
                TeamRepositoryClient.DefaultInstance.GetTeamRepository(repositoryUrl));
            return manager.GetModeledRestServiceInterface<IFileSystemWorkItemRestClient>();
        }

        /// <summary>
        /// Links the work item to the change set of the workspace.
        /// </summary>
        public void AddWorkItem(String repositoryUrl, String workspaceItemId, String changeSetItemId, String workItemItemId, IProgressMonitor monitor)
        {
            GetService(repositoryUrl).postAddWorkItem(ChangeSetWorkItem(repositoryUrl, workspaceItemId, changeSetItemId, workItemItemId), monitor);
        }

        /// <summary>
        /// Removes the link between the work item and the change set of the workspace.
        /// </summary>
        public void RemoveWorkItem(String repositoryUrl, String workspaceItemId, String changeSetItemId, String workItemItemId, IProgressMonitor monitor)
        {
            GetService(repositoryUrl).postRemoveWorkItem(ChangeSetWorkItem(repositoryUrl, workspaceItemId, changeSetItemId, workItemItemId), monitor);
        }

        /// <summary>
        /// Delivers the change sets from the source workspace to the target, links them to the work
        /// items and, when asked, resolves those; on the source workspace's repository.
        /// </summary>
        public DeliverAndResolveResultDTO DeliverAndResolve(ParmsPostDeliverAndResolve parms, IProgressMonitor monitor)
        {
            parms.repositoryUrl = parms.source.repositoryUrl;
            return GetService(parms.source.repositoryUrl).postDeliverAndResolve(parms, monitor);
        }

        /// <summary>
        /// Links the change sets to the work items, asks the reviewers for approval and, when asked,
        /// suspends the change sets; on the repository of the change sets' workspace.
        /// </summary>
        public SubmitForReviewResultDTO SubmitForReview(ParmsPostSubmitForReview parms, IProgressMonitor monitor)
        {
            return GetService(parms.changeSetsToReview[0].source.repositoryUrl).postSubmitForReview(parms, monitor);
        }

        private static ParmsPostChangeSetWorkItem ChangeSetWorkItem(String repositoryUrl, String workspaceItemId, String changeSetItemId, String workItemItemId)
        {
            return new ParmsPostChangeSetWorkItem { repositoryUrl = repositoryUrl, workspaceId = workspaceItemId, changeSetId = changeSetItemId, workItemItemId = workItemItemId };
        }
    }
}
