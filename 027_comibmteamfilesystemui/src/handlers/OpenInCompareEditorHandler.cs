/*
 * Opens a compare or merge editor for each selected change in the pending changes view.
 * PerformExecute creates one progress dialog and one OperationRunner, then walks the selection. By
 * tree item type it converts each item to an artifact and runs OpenCompareEditor.ToMerge for
 * conflicts, or OpenCompareEditor.ToCompare for patch changes, local changes and all other
 * changes. Each run reports to RunCompleted. The command is enabled only for a non-empty selection
 * in which TreeItemsUtil reports every item as a file or folder change.
 */
namespace com.ibm.team.filesystem.ui.handlers
{
    using com.ibm.team.filesystem.ui.resources;
    using System.Windows.Input;
    using System.Windows;
    using com.ibm.team.foundation.ui;
    using TreeItem = com.ibm.team.filesystem.ui.TreeItem;
    using com.ibm.team.foundation.ui.handlers;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.foundation.core.operationrunner;
    using System;
    using com.ibm.team.foundation.ui.registry;
    using System.Collections.Generic;
    using com.ibm.team.filesystem.client.operations;
    using com.ibm.team.filesystem.client;
    using com.ibm.team.filesystem.common;
	public class OpenInCompareEditorHandler : CommandHandler, IMenuItemProvider
    {
        readonly PendingChangesControl control;
        public OpenInCompareEditorHandler(PendingChangesControl parentControl)
            : base(parentControl, PendingChangesCommands.OpenInCompareEditor)
        {
            control = parentControl;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.OpenInCompareEditor_Title; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.OpenInCompareEditor_Failed; }
        }
      
        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem
            {
                Command = PendingChangesCommands.OpenInCompareEditor,
                Header = PendingChangesCommands.OpenInCompareEditor.Text,
                CommandBindings = { this.Binding },
                MenuGroup = MenuGroup.EDIT,
                Relevance = 8
            };
        }
        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            List<TreeItem> infos = control.GetSelectedItems();
            // The dialog and the runner are shared by every item in the loop, so all compare
            // requests report through one progress viewer.
            IProgressViewer progressViewer = new ProgressMonitorDialog(control, FilesystemUIResources.OpenInCompareEditor_Title);
            OperationRunner<PendingChangesArtifact, object> runner = new OperationRunner<PendingChangesArtifact, object>(progressViewer);
            // The loop expects a non-empty selection, which EvaluateCanExecute requires before the
            // command is enabled.
            foreach( TreeItem item in infos) {
                if (item.Type == TreeItemType.CONFLICT) {
                    ConflictArtifact artifact = item.ToArtifact() as ConflictArtifact;
                    // If the conversion gives a different artifact type, the as cast yields null
                    // and the item is skipped without any message.
                    if (artifact != null) {
                        runner.Run(OpenCompareEditor.ToMerge, artifact, RunCompleted);
                    }
                } else if ( item.Type == TreeItemType.CHANGE_PATCH) {
                    PatchChangeArtifact artifact = item.ToArtifact() as PatchChangeArtifact;
                    if (artifact != null) {
                        runner.Run(OpenCompareEditor.ToCompare, artifact, RunCompleted);
                    }
                } else if ( item.Type == TreeItemType.LOCALCHANGE) {
                    LocalChangeArtifact artifact = item.ToArtifact() as LocalChangeArtifact;
                    if (artifact != null) {
                        runner.Run(OpenCompareEditor.ToCompare, artifact, RunCompleted);
                    }
                } else {
                    // Any item type not matched above is treated as a plain change.
                    ChangeArtifact artifact = item.ToArtifact() as ChangeArtifact;
                    if (artifact != null) {
                        runner.Run(OpenCompareEditor.ToCompare, artifact, RunCompleted);
                    }
                }
            }
        }

        private void RunCompleted(object toOpen, object result, bool isCancelled, Exception error)
        {
            // A cancelled run stays silent and an error shows the failure message. A successful
            // run needs nothing further here.
            if (isCancelled)
            {
                return;
            }
            if (error != null)
            {
                ExceptionHandler.HandleException(control, FilesystemUIResources.OpenInCompareEditor_Title, 
                                                FilesystemUIResources.OpenInCompareEditor_Failed, error);
            }
        }
        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> infos = control.GetSelectedItems();
			if (infos == null || infos.Count == 0)
			{
				return false;
			}
            // Both checks must pass, so a mixed selection holding anything other than file or
            // folder changes disables the command.
            if ( !TreeItemsUtil.AreAllFileOrFolderChanges(infos)) {
			    return false;
            }
            return true;
		}
    }
}
