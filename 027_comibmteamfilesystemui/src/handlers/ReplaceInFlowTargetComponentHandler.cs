/*
 * Command handler for a fixed list of components: it asks the user once to confirm, then creates a
 * workspace update that replaces those components in the flow target.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.handlers {
	public class ReplaceInFlowTargetComponentHandler : ReplaceInFlowTargetHandler {
		private readonly List<ComponentWrapper> wrappers;

		public ReplaceInFlowTargetComponentHandler(DependencyObject parentControl, List<ComponentWrapper> wrappers) : base(parentControl, PendingChangesCommands.ReplaceInFlowTargetComponent) {
			this.wrappers = wrappers;
		}

		protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
			// Declining returns null instead of an operation; No is the default button of the
			// dialog.
			if (!ConfirmReplaceInOnce()) {
				return null;
			}
			return new WorkspaceUpdateByReplaceInFlowTargetOperation(null, wrappers);
		}

		private bool ConfirmReplaceInOnce() {
			MessageBoxResult messageBoxResult = com.ibm.team.foundation.ui.MessageDialog.YesNo(FilesystemUIResources.ReplaceInFlowTargetWarningTitle, FilesystemUIResources.ReplaceInFlowTargetWarningMessage, MessageBoxResult.No);
            if (messageBoxResult == MessageBoxResult.Yes) {
				return true;
			}
			return false;
		}

		protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args) {
			// Enablement depends only on the components given at construction, not on the current
			// selection.
			if (wrappers == null || wrappers.Count == 0) {
				return false;
			}
			return true;
		}
	}
}
