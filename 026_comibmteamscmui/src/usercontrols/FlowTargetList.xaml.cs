/*
 * Shows the flow targets of one workspace and lets the user add more. The constructor fills the
 * list from the WorkspaceDTO and records each target's item id. The add button opens a modal
 * workspace/stream picker, ignores a choice that is already listed, adds it to the list, then
 * saves it to the repository in a blocking operation. flowTargetItemIds is shared by both paths
 * and is what detects duplicates.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.dialogs;
using System;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.client;
using System.Linq;
using com.ibm.team.filesystem.common;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.repository.common.events;


namespace com.ibm.team.scm.ui.usercontrols
{
    /// <summary>
    /// Interaction logic for FlowTargetList.xaml
    /// </summary>
    public partial class FlowTargetList : UserControl
    {
        private string repositoryURI;
        /// <summary>
        /// Resolved from repositoryURI when the control is built; it is used for both the picker
        /// search and the save.
        /// </summary>
        ITeamRepository repository = null;
        /// <summary>
        /// Stays null unless the DTO carries a workspace with an item id; the save call passes it
        /// as the source workspace.
        /// </summary>
        string sourceWorkspaceId=null;
        /// <summary>
        /// Item ids of the listed targets, kept alongside the list box items to reject duplicate
        /// additions.
        /// </summary>
        private List<string> flowTargetItemIds = new List<string>();

        public FlowTargetList(string repositoryURI, WorkspaceDTO workspaceDto)
        {
            this.repositoryURI = repositoryURI;
            this.repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURI);

            InitializeComponent();
            if (workspaceDto != null && workspaceDto.Workspace != null && workspaceDto.Workspace.ItemId != null)
            {
                sourceWorkspaceId = workspaceDto.Workspace.ItemId;
            }
            // A null DTO or a null target list leaves the list empty, but the repository and any
            // workspace id are already set.
            if (workspaceDto == null || workspaceDto.FlowTargets == null) return;
            foreach (com.ibm.team.scm.Workspace ws in workspaceDto.FlowTargets)
            {
                FlowTargetWorkingCopy newFlowTargetWc = new FlowTargetWorkingCopy(repositoryURI, ws.ItemId);
                newFlowTargetWc.Name = ws.Name;
                newFlowTargetWc.IsStream = ws.Stream;

                ListBox_FlowTargetDetailItem newFlowTarget = new ListBox_FlowTargetDetailItem(newFlowTargetWc);
                _ListBox_FlowTargets.Items.Add(newFlowTarget);
                flowTargetItemIds.Add(ws.ItemId);
            }
        }

        private void ListBox_Flow_Targets_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnClickAddFlowTargetButton(object sender, RoutedEventArgs e)
        {
            WorkspaceStreamPickerDataContext context = new WorkspaceStreamPickerDataContext(repository, /* isSearchPopup */false);

            WorkspaceStreamPickerDialog picker = new WorkspaceStreamPickerDialog(this.Parent, context);
            WPFUtil.ShowModalDialogOverridableByChildren(picker);
            // Only an accepted dialog with a selected workspace goes on to add a target.
            if (picker.DialogResult == true)
            {
                BasicWorkspaceDetails selectedWorkspace = picker.SelectedWorkspace;
                if (selectedWorkspace != null)
                {
                    // A target that is already listed is ignored without a message and nothing is
                    // saved.
                    if (flowTargetItemIds.Contains(selectedWorkspace.ItemId))
                    {
                        return;
                    }

                    // This working copy takes its repository URI from the picker's search
                    // criteria, not from the repositoryURI field.
                    FlowTargetWorkingCopy newFlowTargetWc = new FlowTargetWorkingCopy(context.SearchCriteria.Repository.ConnectionInfo.RepositoryURI, selectedWorkspace.ItemId);
                    newFlowTargetWc.Name = selectedWorkspace.Name;
                    newFlowTargetWc.IsStream = selectedWorkspace.Stream;

                    ListBox_FlowTargetDetailItem newFlowTarget = new ListBox_FlowTargetDetailItem(newFlowTargetWc);
                    _ListBox_FlowTargets.Items.Add(newFlowTarget);
                    // The id is recorded before the save, so a second add of the same target is
                    // rejected even while the first is being saved.
                    flowTargetItemIds.Add(selectedWorkspace.ItemId);

                    //save to repository now..
                    ProgressMonitorDialog monitor = new ProgressMonitorDialog(sender as DependencyObject, SCMUILibraryResources.FETCHING);
                    (new OperationRunner<object, object>(monitor)
                    {
                        IsBlocking = true
                    }).Run(delegate(object nullObj, IProgressMonitor monitor2)
                    {
                        // Begins 10 units of work; one is reported before the call and one in
                        // finally, and Done runs in finally whether or not the call throws.
                        monitor2 = ProgressMonitorUtil.BeginWork(monitor2, SCMUILibraryResources.FETCHING, 10);
                        monitor2.Worked(1);
                        try {

                            // The same repository is passed as both source and target repository;
                            // the server call gets its own NullProgressMonitor, so the dialog
                            // shows only the outer steps.
                            FilesystemClient.DefaultInstance.AddOrChangeWorkspaceFlowTarget(repository, sourceWorkspaceId,
                                repository, selectedWorkspace.ItemId, false, false, false, new NullProgressMonitor());
                                return null;
                        }
                        finally
                        {
                            monitor2.Worked(1);
                            monitor2.Done();
                        }
                    }, null, null);
                }
            }
        }

        private void OnSelectFlowTarget(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
