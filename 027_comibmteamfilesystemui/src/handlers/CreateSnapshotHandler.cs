/*
 * Runs the new-snapshot command for one workspace. CreateOperation shows a modal dialog titled
 * with the workspace name. Only if the user confirms does it build a CreateSnapshotOperation from
 * the dialog's snapshot name, description and excluded components. When that operation finishes
 * without cancellation or error and returns a baseline set, RunCompleted opens a snapshot search
 * for the same workspace through the search view provider given at construction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.filesystem.ui.uiutil;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.filesystem.rest.client.workspace;

namespace com.ibm.team.filesystem.ui.handlers
{
	internal class CreateSnapshotHandler : OperationCommandHandler
    {
        private readonly WorkspaceWrapper wrapper;
        private ISearchViewProvider searchViewProvider;

        public CreateSnapshotHandler(DependencyObject parent, WorkspaceWrapper wrapper, ISearchViewProvider searchViewProvider)
            : base(parent, PendingChangesCommands.NewSnapshot)
        {
            this.wrapper = wrapper;
            this.searchViewProvider = searchViewProvider;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.NewSnapshotTitle; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.ProblemCreatingSnapshot; }
        }
        
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // The resource string is a format pattern that receives the workspace name as its
            // argument.
            string title = string.Format(FilesystemUIResources.NewSnapshot, wrapper.Name);
            CreateSnapshotDialog snapShotDialog = new CreateSnapshotDialog (base.ParentControl, title, wrapper, FilesystemUIResources.NewSnapshotName);
            WPFUtil.ShowModalDialog(snapShotDialog);
            // DialogResult is true only when the user confirms. A false or null result falls
            // through to return null, so no operation runs.
            if (snapShotDialog.DialogResult.HasValue)
            {
                bool? dialogResult = snapShotDialog.DialogResult;
                if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                {
                    return new CreateSnapshotOperation(wrapper, snapShotDialog.ExcludedComponents, snapShotDialog.SnapshotName, snapShotDialog.Description);
                }
            }
            return null;
        }

        protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error)
        {
            // A cancelled or failed run skips the snapshot search and goes straight to the base
            // completion handling.
            if (cancelled || error != null) {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }
            try
            {
                if ((operation != null) && (operation is CreateSnapshotOperation))
                {
                    CreateSnapshotOperation createSnapshotOperation = (CreateSnapshotOperation)operation;
                    CreateBaselineSetResultDTO createSnapshotTaskResult = createSnapshotOperation.Result;

                    // The search is opened only when the result carries a baseline set, meaning a
                    // snapshot came back from the operation.
                    if ((createSnapshotTaskResult != null) && (createSnapshotTaskResult.BaselineSet != null))
                    {
                        ShowSnapshotsHandler ssHandler =new ShowSnapshotsHandler(this.wrapper, this.searchViewProvider);
                        ssHandler.SearchSnapShots();
                    }
                }
            }
            catch (Exception e) 
            {
                // A failure while opening the search is reported with this handler's title and
                // error text, and the base completion call below still runs.
                com.ibm.team.foundation.ui.ExceptionHandler.Handle(base.ParentControl, this.ActionTitle, this.ErrorMessage, e);
            }
            base.RunCompleted(operation, result, cancelled, error);
        }


        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Without a workspace there is nothing to snapshot, so the command stays disabled.
            if (wrapper == null)
            {
                return false;
            }
            
            return true;
        }
        
   }
   
}    
