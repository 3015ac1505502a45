/*
 * Turns two change-set commands into filesystem operations. ContentAcceptHandler creates a
 * ContentAcceptOperation. That operation groups the change sets by the workspace in the cached
 * sync view that loads their component, and sends one accept request per workspace in a single
 * UpdateWorkspaces call. ReverseChangeSetHandler creates a ReverseChangeSetOperation, which asks
 * AcceptAsPatch for the reversed change sets. Both handlers take the sandbox from SyncCache when
 * the command executes, and both are enabled only when they have input. Each operation keeps the
 * daemon's answer in Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.handlers
{
    /// <summary>
    /// Accepts change sets shown outside the pending changes view (such as search results) into
    /// the workspaces of the sandbox that load their components.
    /// </summary>
    public class ContentAcceptHandler : OperationCommandHandler
    {
        /// <summary>
        /// Never null: a null argument becomes an empty list, which disables the command.
        /// </summary>
        private readonly List<ChangeSetWrapper> changeSets;

        public ContentAcceptHandler(DependencyObject parent, List<ChangeSetWrapper> changeSets)
            : base(parent, FilesystemCommands.ContentAccept)
        {
            this.changeSets = changeSets ?? new List<ChangeSetWrapper>();
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.AcceptChanges; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemAcceptingChanges; }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // The sandbox is read when the command runs, not when the handler is built.
            return new ContentAcceptOperation(SyncCache.Instance.GetCopyFileArea(), changeSets);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Enabled as soon as there is at least one change set.
            return changeSets.Count > 0;
        }
    }

    /// <summary>
    /// Accepts the change sets into the workspaces of the sandbox's sync view that load their
    /// components: one request per workspace, by the sandbox's daemon. Result is its answer.
    /// </summary>
    public class ContentAcceptOperation : AbstractOperation
    {
        private readonly string sandbox;
        private readonly List<ChangeSetWrapper> changeSets;

        public ContentAcceptOperation(string sandbox, List<ChangeSetWrapper> changeSets)
        {
            this.sandbox = sandbox;
            this.changeSets = changeSets;
        }

        public WorkspaceUpdateResultDTO Result { get; private set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // The sync view is read when the operation runs. A missing view, or one without
            // workspaces, gives an empty array, so every change set then falls into the null group
            // below and the operation throws.
            SyncViewDTO syncView = SyncCache.Instance.GetSyncView();
            WorkspaceSyncDTO[] workspaces = syncView == null || syncView.Workspaces == null ? new WorkspaceSyncDTO[0] : syncView.Workspaces;
            List<ParmsFlowRequest> requests = new List<ParmsFlowRequest>();
            // Each change set is keyed by the first workspace that has the same repository URL and
            // loads its component; a null Components counts as empty. For example, change sets A
            // and B in component C1 loaded by W1, and D in C2 loaded by W2, give two groups: W1
            // with A and B, and W2 with D.
            foreach (IGrouping<WorkspaceSyncDTO, ChangeSetWrapper> byWorkspace in changeSets.GroupBy(changeSet => workspaces.FirstOrDefault(workspace =>
                workspace.RepositoryUrl == changeSet.RepositoryURL && (workspace.Components ?? new ComponentSyncDTO[0]).Any(c => c.ComponentItemId == changeSet.ComponentId))))
            {
                // The null group holds the change sets that no workspace loads. Throwing here
                // stops the operation before any request is sent; the message names the first such
                // change set's component.
                if (byWorkspace.Key == null)
                {
                    throw new InvalidOperationException(String.Format(FilesystemUIResources.ContentAcceptNoWorkspace, byWorkspace.First().ComponentName));
                }
                // Distinct drops a change set id that appears twice within the same workspace's
                // group.
                requests.Add(new ParmsFlowRequest
                {
                    workspace = new ParmsWorkspace { repositoryUrl = byWorkspace.Key.RepositoryUrl, workspaceItemId = byWorkspace.Key.WorkspaceItemId },
                    changeSetItemIds = byWorkspace.Select(changeSet => changeSet.ChangeSetId).Distinct().ToArray()
                });
            }
            // All per-workspace accept requests go to the daemon in one call.
            Result = FilesystemClient.DefaultInstance.UpdateWorkspaces(sandbox, new ParmsWorkspaceUpdate { accept = requests.ToArray() }, monitor);
            // A missing answer or a cancelled update counts as failure.
            return Result != null && !Result.Cancelled;
        }
    }

    /// <summary>
    /// Reverses change sets of a repository: their inverse becomes a pending patch of the
    /// sandbox, to be merged like any patch.
    /// </summary>
    public class ReverseChangeSetHandler : OperationCommandHandler
    {
        private readonly string repositoryURL;
        private readonly string[] changeSetIds;

        public ReverseChangeSetHandler(DependencyObject parent, string repositoryURL, string[] changeSetIds)
            : base(parent, FilesystemCommands.ReverseChangeSet)
        {
            this.repositoryURL = repositoryURL;
            // A null argument becomes an empty array, which keeps the command disabled.
            this.changeSetIds = changeSetIds ?? new string[0];
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.ReverseChangeSet_Menu; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.GeneralFailedMessage; }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            return new ReverseChangeSetOperation(SyncCache.Instance.GetCopyFileArea(), repositoryURL, changeSetIds);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // The command needs both a repository URL and at least one change set id.
            return !String.IsNullOrEmpty(repositoryURL) && changeSetIds.Length > 0;
        }
    }

    /// <summary>
    /// Asks the sandbox's daemon to accept the given change sets of one repository in reverse, as a
    /// patch.
    /// </summary>
    public class ReverseChangeSetOperation : AbstractOperation
    {
        private readonly string sandbox;
        private readonly string repositoryURL;
        private readonly string[] changeSetIds;

        public ReverseChangeSetOperation(string sandbox, string repositoryURL, string[] changeSetIds)
        {
            this.sandbox = sandbox;
            this.repositoryURL = repositoryURL;
            this.changeSetIds = changeSetIds;
        }

        public AcceptAsPatchDTO Result { get; private set; }

        public override bool Run(IProgressMonitor monitor)
        {
            // reverse is set to true so that the inverse of the change sets is accepted; merge is
            // set to false.
            Result = FilesystemClient.DefaultInstance.AcceptAsPatch(sandbox, new ParmsAcceptAsPatch
            {
                repositoryUrl = repositoryURL,
                changeSetItemIds = changeSetIds,
                reverse = true,
                merge = false
            }, monitor);
            // Success only requires an answer; unlike ContentAcceptOperation, no cancel flag is
            // checked.
            return Result != null;
        }
    }
}
