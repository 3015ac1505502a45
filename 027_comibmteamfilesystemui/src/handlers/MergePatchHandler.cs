/*
 * Merges the selected patches from the pending changes view into the workspace as a background
 * operation. CreateOperation checks the selection, asks the user to confirm once, gathers the
 * patch items and builds a MergePatchOperation. RunCompleted then reads the merge result, warns
 * when hunks did not apply cleanly, and raises a sync view event before handing over to the base
 * class. The handler also offers itself as a menu item in the file actions group.
 */
namespace com.ibm.team.filesystem.ui.handlers
{
    using System;
    using com.ibm.team.filesystem.ui.resources;
    using com.ibm.team.foundation.ui;
    using TreeItem = com.ibm.team.filesystem.ui.TreeItem;
    using com.ibm.team.foundation.ui.handlers;
    using System.Windows.Input;
    using System.Windows.Threading;
    using com.ibm.team.foundation.core.operations;
    using System.Windows;
    using com.ibm.team.filesystem.client;
    using com.ibm.team.filesystem.client.operations;
	using System.Collections.Generic;
    using com.ibm.team.foundation.ui.registry;
    using com.ibm.team.filesystem.rest.client.sync;
    using com.ibm.team.filesystem.common;
    public class MergePatchHandler : OperationCommandHandler, IMenuItemProvider
    {
        readonly PendingChangesControl control;
        public MergePatchHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.MergeIntoWorkspace)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get { return FilesystemUIResources.MergeIntoWorkspace_Title; }
        }

        protected override string ErrorMessage
        {
            get { return FilesystemUIResources.MergeIntoWorkspace_Failed; }
        }
        /// <summary>
        /// The menu item carries this handler's command binding, so choosing it takes the same
        /// CreateOperation path as the command.
        /// </summary>
        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem {
                Command = PendingChangesCommands.MergeIntoWorkspace,
                Header = PendingChangesCommands.MergeIntoWorkspace.Text,
                Icon = Icons.GetImage("images\\accept_action.gif"),
                CommandBindings ={this.Binding },
                MenuGroup = MenuGroup.FILE_ACTIONS,
                Relevance = 9
            };
        }

		protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
		{
			List<TreeItem> infos = control.GetSelectedItems();
			if (infos == null || infos.Count == 0)
			{
				// Here, and after a declined confirmation, null is returned and no operation is
				// built.
				return null;
			}

            if (!ConfirmMergeOnce()) {
                return null;
            }

            // Only items of type PATCH are kept and other selected items are skipped, so a
            // selection with no patches still yields an operation over an empty list.
            List<PatchArtifact> patchArtifacts = new List<PatchArtifact>();
            foreach( TreeItem item in infos) {
                if ( item.Type == TreeItemType.PATCH) {
                    patchArtifacts.Add(item.ToArtifact() as PatchArtifact);
                }

            }
			
			return new MergePatchOperation(patchArtifacts);
		}
        protected override void RunCompleted(
            AbstractOperation operation,
            bool result,
            bool cancelled,
            Exception error)
        {
            if (operation != null && operation is MergePatchOperation)
            {
                MergePatchOperation mergePatch = (MergePatchOperation)operation;
                MergePatchDTO mergeResults = mergePatch.Result;
                // The result is inspected only for a run that was not cancelled, raised no error
                // and produced a result object.
                if (!cancelled && error == null && mergeResults != null) {
                    // The warning shows when any hunk failed or when no hunk matched. For example,
                    // 3 matched with 1 failed warns, and 0 failed with 0 matched also warns.
                    if (mergeResults.SomeHunksFailed ||
                         !mergeResults.SomeHunksMatched) {
                        MessageDialog.Info(FilesystemUIResources.MergeIntoWorkspaceAutoResolve,
                                            FilesystemUIResources.MergeIntoWorkspaceFailedAutoResolve);
                    }
                    // The sync view event is raised after every run that passes the check above,
                    // whether or not the warning was shown.
                    SyncCache.Instance.RaiseSyncViewEvent();
                }
            }

            base.RunCompleted(operation, result, cancelled, error);
        }

        private bool ConfirmMergeOnce() {
            // Cancel is passed as the default result, and any answer other than OK counts as a
            // refusal.
            MessageBoxResult ret = MessageDialog.OkCancel(this.ActionTitle, 
                                               FilesystemUIResources.MergeWarning,
                                               MessageBoxResult.Cancel);
            if (ret == MessageBoxResult.OK) {
                return true;
            }
            return false;
        }

		protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			List<TreeItem> infos = control.GetSelectedItems();
			if (infos == null || infos.Count == 0)
			{
				return false;
			}
			return true;
		}
	}
}
