/*
 * Replaces one component of a workspace with that component's state in another workspace or stream
 * that the user picks. CreateOperation finds the target repository from the wrapped component and
 * shows a modal workspace/stream picker. It checks that the chosen source really contains the
 * component, then builds one replace request naming the target workspace, the source workspace and
 * the single component id. Enablement and texts not overridden here come from
 * ReplaceComponentHandler.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.repository.client;
using IProgressMonitor = com.ibm.team.foundation.core.operationrunner.IProgressMonitor;
using Component = com.ibm.team.scm.Component;
namespace com.ibm.team.filesystem.ui.handlers {

    public class ReplaceComponentAnotherHandler : ReplaceComponentHandler {

        /// <summary>
        /// Describes the target: its repository URL, workspace id and component id feed both the
        /// check and the request.
        /// </summary>
        private readonly ComponentWrapper wrapper;
        public ReplaceComponentAnotherHandler(DependencyObject parentControl, ComponentWrapper wrapper)
            : base(parentControl) {
            this.wrapper = wrapper;
        }
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
            // Without a workspace id there is nothing to replace into, so no operation is built.
            if (wrapper == null || string.IsNullOrEmpty(wrapper.WorkspaceId)) {
                return null;
            }
            ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wrapper.RepositoryURL);
            if (repo == null) {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Cound not get ITeamRepository instance for " + wrapper.RepositoryURL);
                return null;
            }
            WorkspaceStreamPickerDataContext ds = new WorkspaceStreamPickerDataContext(repo, true);
            WorkspaceStreamPickerDialog pickerDialog = new WorkspaceStreamPickerDialog(ParentControl, ds);
            // Blocks until the dialog closes; DialogResult and the selections are read afterwards.
            WPFUtil.ShowModalDialog(pickerDialog);

            // Cancelling, or confirming without a workspace, falls through to return null.
            if (pickerDialog.DialogResult == true && pickerDialog.SelectedWorkspace != null) {
                BasicWorkspaceDetails selectedWorkspace = pickerDialog.SelectedWorkspace;
                // The source can sit in a different repository than the target, so its repository
                // is looked up from the picker's choice rather than reusing repo.
                ITeamRepository selectedRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(pickerDialog.SelectedRepository);
                // If the source lacks the component, the user gets an information message and no
                // operation runs.
                if (!VerifyComponentExists(selectedRepo, selectedWorkspace.ItemId, wrapper.ComponentId)) {
                    MessageDialog.Info(ParentControl, ActionTitle, FilesystemUIResources.ReplaceComponentDoesNotContain);
                    return null;
                }

                // Holds exactly one entry: workspace is the target and sourceWorkspace the picked
                // one, with the component id as the only item. For example, this replaces
                // component C in workspace W with C as it is in stream S.
                List<ParmsWorkspaceReplaceWithWorkspace> replaceWithWorkspaces = new List<ParmsWorkspaceReplaceWithWorkspace>(1);
                ParmsWorkspaceReplaceWithWorkspace parms = new ParmsWorkspaceReplaceWithWorkspace();
                parms.workspace = new ParmsWorkspace();
                parms.workspace.repositoryUrl = wrapper.RepositoryURL;
                parms.workspace.workspaceItemId = wrapper.WorkspaceId;
                parms.sourceWorkspace = new ParmsWorkspace();
                parms.sourceWorkspace.repositoryUrl = pickerDialog.SelectedRepository;
                parms.sourceWorkspace.workspaceItemId = selectedWorkspace.ItemId;
                parms.componentItemIds = new string[] { wrapper.ComponentId };
                replaceWithWorkspaces.Add(parms);
                return new WorkspaceUpdateByReplaceComponentOperation(null, replaceWithWorkspaces);
            }
            return null;
        }
        private bool VerifyComponentExists(ITeamRepository repository, string workspaceId, string componentId) {
            // Lists the source's components and compares item ids as strings; a null list counts
            // as not found.
            Component[] components = ScmClient.DefaultInstance.GetComponentsByWorkspace(repository, workspaceId, null);
            if (components == null) {
                return false;
            }
            foreach (Component comp in components) {
                if (comp.ItemId.Equals(componentId)) {
                    return true;
                }
            }
            return false;
        }
    }
}
