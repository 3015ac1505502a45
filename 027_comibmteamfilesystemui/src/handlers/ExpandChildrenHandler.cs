/*
 * Expands tree items in a pending-changes control. From a context menu it works on the current
 * selection; when the command parameter is CommandSource.BUTTON it works on every visible node and
 * leaves change sets collapsed. Expansion recurses depth-first through the children. Baselines
 * whose change sets are not yet resolved start a fetch through an operation runner, which calls
 * the filesystem REST client and passes the result to TreeItemsUtil.UpdateBaseline. The control's
 * visible-node list also decides whether the command is enabled. FetchBaseline and ExpandBaseline
 * are public static and can be called without a handler instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class ExpandChildrenHandler : CommandHandler
    {
        /// <summary>
        /// Passed as the command parameter to tell PerformExecute where the command came from;
        /// BUTTON switches to all visible nodes and stops at change sets.
        /// </summary>
        public enum CommandSource
        {
            CONTEXTMENU,
            BUTTON
        }

        /// <summary>
        /// Held so that execution and can-execute evaluation can read the control's selected and
        /// visible nodes.
        /// </summary>
        private readonly PendingChangesControl control;

        /*
         * Constructs the Bridge between where the Menu item is invoked and where the source is.
         */

        public ExpandChildrenHandler(PendingChangesControl parentControl)
            : base(parentControl, PendingChangesCommands.ExpandChildren)
        {
            this.control = parentControl;
        }

        /*
         *   Get the text that goes on the menu item.
         */

        public override String ActionTitle
        {
            get { return FilesystemUIResources.ExpandChildrenTitle; }
        }

        /*
         * Get the error message shown when the command fails.
         */

        protected override String ErrorMessage
        {
            get { return FilesystemUIResources.ExpandChildrenFailed; }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selectedItems;
            bool toChangeSets = false;
            // A null parameter or CONTEXTMENU falls through to the selection; the cast treats any
            // non-null parameter as a CommandSource.
            if (ea.Parameter != null && (CommandSource) ea.Parameter == CommandSource.BUTTON)
            {
                selectedItems = control.GetVisibleNodes();
                // The button path passes true so the recursion stops at change sets, which stay
                // collapsed while their ancestors open.
                toChangeSets = true;
            }
            else
            {
                selectedItems = control.GetSelectedItems();
            }

            // An empty or null list means there is nothing to expand, and the command ends
            // quietly.
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return;
            }

            foreach (TreeItem item in selectedItems)
            {
                ExpandChildren(control, item, toChangeSets);
            }
        }

        /// <summary>
        /// Marks the item expanded, then recurses into each child by index. With toChangeSets true,
        /// unresolved items and outgoing, incoming or suspended change sets return before
        /// expansion, so neither they nor their children open. Example: component, then baseline,
        /// then change set gives an expanded component and baseline and a closed change set.
        /// </summary>
        public static void ExpandChildren(DependencyObject control, TreeItem item, bool toChangeSets)
        {
            if (toChangeSets)
            {
                if (item.Type == TreeItemType.UNRESOLVED)
                {
                    return;
                }
                if (item.Type == TreeItemType.OUTGOING_CHANGESET || item.Type == TreeItemType.INCOMING_CHANGESET
                    || item.Type == TreeItemType.SUSPENDED_CHANGESET)
                {
                    return;
                }
            }
            if (item.Type == TreeItemType.OUTGOING_BASELINE || item.Type == TreeItemType.INCOMING_BASELINE)
            {
                // Non-blocking, so the loop below walks only the children the baseline has at this
                // moment; change sets that arrive later are not visited by this call.
                FetchBaseline(control, item, false);
            }

            item.Expanded = true;

            for (int i = 0; i < item.Count; i++)
            {
                TreeItem childItem = item[i];
                ExpandChildren(control, childItem, toChangeSets);
            }
        }

        /// <summary>
        /// Does nothing unless the handle is a BaselineSyncDTO with unresolved change sets. Request
        /// parameters come from the workspace and component handles found above the baseline, and
        /// their properties are read without null checks, so the baseline is expected to sit under
        /// both.
        /// </summary>
        public static void FetchBaseline(DependencyObject control, TreeItem baseline, bool blocking)
        {
            BaselineSyncDTO baselineSyncDTO = baseline.Handle as BaselineSyncDTO;

            if (baselineSyncDTO != null && !baselineSyncDTO.ChangeSetsResolved)
            {
                ComponentSyncDTO componentData = baseline.FindHandleOfType<ComponentSyncDTO>();
                WorkspaceSyncDTO workspaceData = baseline.FindHandleOfType<WorkspaceSyncDTO>();
                var parms = new ParmsChangeSetsBaseline();

                parms.activeWorkspace = new ParmsWorkspace();
                parms.activeWorkspace.workspaceItemId = workspaceData.WorkspaceItemId;
                parms.activeWorkspace.repositoryUrl = workspaceData.RepositoryUrl;

                parms.baseline = new ParmsBaseline();
                parms.baseline.baselineItemId = baselineSyncDTO.BaselineItemId;
                // The baseline uses the active workspace's repository, while the target workspace
                // below uses the component's target repository.
                parms.baseline.repositoryUrl = workspaceData.RepositoryUrl;

                parms.componentItemId = componentData.ComponentItemId;

                parms.targetWorkspace = new ParmsWorkspace();
                parms.targetWorkspace.workspaceItemId = componentData.TargetWorkspaceItemId;
                parms.targetWorkspace.repositoryUrl = componentData.TargetRepositoryUrl;

                // Stays offline unless a target URL is set, the repository is found and it is
                // logged in; this flag is passed on to UpdateBaseline.
                var isTargetOffline = true;
                if (componentData.TargetRepositoryUrl != null)
                {
                    ITeamRepository teamRepository =
                        TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(componentData.TargetRepositoryUrl);
                    if (teamRepository != null && teamRepository.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        isTargetOffline = false;
                    }
                }
                var progressService = new VsStatusbarProgressViewer(control, FilesystemUIResources.ExpandingBaseline);
                var operationRunner = new OperationRunner<Object, Object>(progressService);
                // Decides whether Run waits for the fetch; ExpandChildren passes false.
                operationRunner.IsBlocking = blocking;
                operationRunner.Run(
                    delegate(Object obj, IProgressMonitor monitor)
                    {
                        // Runs inside the operation runner and uses the baseline's own cfa to
                        // reach the matching REST client.
                        BaselineSyncDTO changeDTO = ExpandBaseline(parms, baseline.CFA, monitor);
                        /* We have asked for change sets in the baseline. */
                        TreeItemsUtil.UpdateBaseline(baseline, baseline.Parent, changeDTO, true, isTargetOffline);

                        return null;
                    },
                    null,
                    null);
            }
        }

        /// <summary>
        /// Splits the work into two units: one for obtaining the REST client for cfa and one for
        /// the change-set query. Done sits in finally so the monitor is closed even when either
        /// call throws, and the exception still reaches the caller.
        /// </summary>
        public static BaselineSyncDTO ExpandBaseline(ParmsChangeSetsBaseline parms, String cfa, IProgressMonitor monitor)
        {
            monitor.BeginWork(FilesystemUIResources.ExpandingBaseline, 2);

            try
            {
                var client = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(cfa,
                    new SubProgressMonitor(monitor, 1));
                return client.getChangeSetsBaseline(parms, new SubProgressMonitor(monitor, 1));
            }
            finally
            {
                monitor.Done();
            }
        }

        /*
         * Enables / Disables the command.
         */

        protected override Boolean EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Enabled whenever at least one node is visible, even with nothing selected; a
            // context-menu run with no selection then does nothing in PerformExecute.
            List<TreeItem> nodes = control.GetVisibleNodes();
            if (nodes == null || nodes.Count == 0)
            {
                return false;
            }

            return true;
        }
    }
}
