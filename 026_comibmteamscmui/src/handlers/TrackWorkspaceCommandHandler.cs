/*
 * Starts tracking the workspace selected in a tree view. The constructor reads the selected
 * TreeItem's handle once and caches the workspace and its parent repository. PerformExecute passes
 * that repository and the workspace's item id to TrackStreamWorksapceUtil.StartTracking with false
 * as the last argument. ErrorMessage puts the workspace name into the failure text.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.client;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.usercontrols.filebrowser;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.ui.util;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.scm.ui.handlers
{
    public class TrackWorkspaceCommandHandler : CommandHandler
    {
        TreeView parent;
        WorkspaceWorkingCopy workspace;
        ITeamRepository repository;

        public TrackWorkspaceCommandHandler(TreeView parentUI)
            : base(parentUI, SCMUILibraryCommands.TrackWorkspace)
        {
            this.parent = parentUI;
            // The selection is read only here, so the handler acts on the item that was selected
            // when it was constructed, not on the item selected when it runs.
            TreeItem item = (TreeItem)parent.SelectedItem;
            object handle = item.Handle;

            // The workspace and repository fields are set only when the handle is a
            // WorkspaceWorkingCopy; for any other handle both stay null.
            if (handle is WorkspaceWorkingCopy)
            {
                this.workspace = handle as WorkspaceWorkingCopy;
                this.repository = workspace.Parent;
            }
        }

        public override string ActionTitle
        {
            get { return SCMUIConstants.TRACK_WORKSPACE_ACTION_NAME; }
        }

        protected override string ErrorMessage
        {
            get
            {
                return
                    string.Format(SCMUILibraryResources.TRACK_WORKSPACE_FAILED_MESSAGE, workspace.DTO.Name);
            }
        }

        protected override void PerformExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs args)
        {
            TrackStreamWorksapceUtil.StartTracking(sender, sender as DependencyObject, this.repository, workspace.DTO.ItemId, false);
        }
    }
}
