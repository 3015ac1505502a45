/*
 * Replaces a workspace's component with a baseline chosen by the user. Execution shows a baseline
 * list dialog for the wrapped component's repository, component and workspace. Only when the
 * dialog is confirmed with a baseline selected does it build one replace parameter, pairing the
 * workspace with that baseline, and pass it to a workspace update operation. Every other outcome
 * returns null, so nothing runs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchui;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class ReplaceComponentBaselineHandler : ReplaceComponentHandler
    {
        private readonly ComponentWrapper wrapper;

        public ReplaceComponentBaselineHandler(DependencyObject parentControl, ComponentWrapper wrapper) : base(parentControl)
		{			
            this.wrapper = wrapper;
		}

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // Without a wrapper or a workspace ID there is no workspace to update, so execution
            // stops before any dialog opens.
            if (wrapper == null || string.IsNullOrEmpty(wrapper.WorkspaceId))
            {
                return null;
            }

            BaselineListDialog baselinesDialog = new BaselineListDialog(ParentControl,
                FilesystemUIResources.SelectBaselineToReplace);

            // The workspace name is optional: a missing workspace wrapper passes null to the
            // dialog.
            string workspaceName = (wrapper.WorkspaceWrapper == null) ? null : wrapper.WorkspaceWrapper.Name;

            baselinesDialog.ShowBaselines(wrapper.RepositoryURL, wrapper.ComponentId, wrapper.WorkspaceId, workspaceName);

            // Execution continues only when the dialog result is true and a baseline was picked;
            // closing or cancelling the dialog falls through to the null return.
            if (baselinesDialog.DialogResult == true &&
                baselinesDialog.DialogResult.HasValue &&
                baselinesDialog.SelectedBaseline != null)
            {
                List<ParmsWorkspaceComponentReplaceWithBaseline> baselineReplaceParms =
                    new List<ParmsWorkspaceComponentReplaceWithBaseline>(1);

                ParmsWorkspaceComponentReplaceWithBaseline parms =
                    new ParmsWorkspaceComponentReplaceWithBaseline();

                // The workspace and the baseline both take the component's repository URL, so both
                // parameters refer to the same repository.
                parms.workspace = new ParmsWorkspace();
                parms.workspace.repositoryUrl = wrapper.RepositoryURL;
                parms.workspace.workspaceItemId = wrapper.WorkspaceId;

                parms.baseline = new ParmsBaseline();
                parms.baseline.repositoryUrl = wrapper.RepositoryURL;
                parms.baseline.baselineItemId = baselinesDialog.SelectedBaseline.Baseline.ItemId;

                baselineReplaceParms.Add(parms);

                return new WorkspaceUpdateByReplaceComponentOperation(baselineReplaceParms, null);
            }

            return null;
        }
    }
}
