/*
 * Runs the replace-in-flow-target operation over a list of workspaces. The command is enabled only
 * when that list is non-empty. Running it first asks the user a yes/no question that defaults to
 * No, and only then builds the operation over the same list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.handlers
{
    /// <summary>
    /// Replaces the flow target of a workspace with the workspace's content, after the user
    /// confirms.
    /// </summary>
    public class ReplaceInFlowTargetWorkspaceHandler : ReplaceInFlowTargetHandler
    {
        private readonly List<WorkspaceWrapper> wrappers;

        public ReplaceInFlowTargetWorkspaceHandler(DependencyObject parentControl, List<WorkspaceWrapper> wrappers)
            : base(parentControl, PendingChangesCommands.ReplaceInFlowTargetWorkspace)
        {
            // Stored by reference, not copied, so later changes to the caller's list show up in
            // both the enable check and the operation.
            this.wrappers = wrappers;
        }

        /// <summary>
        /// Replaces the base handler's component-level message, so failures here are reported as
        /// workspace problems.
        /// </summary>
        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemReplacingWorkspace; }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            if (com.ibm.team.foundation.ui.MessageDialog.YesNo(FilesystemUIResources.ReplaceInFlowTargetWarningTitle,
                    FilesystemUIResources.ReplaceInFlowTargetWarningMessage, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                // Any answer other than Yes, including a dismissed dialog, yields no operation.
                return null;
            }
            return new WorkspaceUpdateByReplaceInFlowTargetOperation(wrappers, null);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            return wrappers != null && wrappers.Count > 0;
        }
    }
}
