/*
 * Suspends the outgoing change sets selected in the pending-changes tree. The handler captures the
 * tree items when it is constructed and builds a SuspendOperation from the outgoing change set
 * items among them, which the base OperationCommandHandler then runs. On failure,
 * HandleOperationFailure inspects the SuspendResultDTO. It first asks about un-checked-in changes
 * and reruns the operation, and otherwise reports out-of-sync shares.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui.handlers {
	public class SuspendChangeSetHandler : OperationCommandHandler, IMenuItemProvider {
		private readonly PendingChangesControl pendingChangesControl;
		private readonly List<TreeItem> treeitems;

		public SuspendChangeSetHandler(PendingChangesControl control, List<TreeItem> changeSets) : base(control, PendingChangesCommands.SuspendChangeSets) {
			pendingChangesControl = control;
			treeitems = changeSets;
			OperationContext = new OperationInVSContext(control);
		}

		/// <summary>
		/// Takes the selection at construction time, so later selection changes do not alter which
		/// items are suspended.
		/// </summary>
		public SuspendChangeSetHandler(PendingChangesControl control) : this(control, control.GetSelectedItems()) {
		}

		public override string ActionTitle {
			get {
				return FilesystemUIResources.SuspendChangeSets;
			}
		}

		protected override string ErrorMessage {
			get {
				return FilesystemUIResources.ProblemSuspendingChangeSets;
			}
		}

		public ContributedMenuItem GetContributedMenuItem() {
			return new ContributedMenuItem {
				Command = PendingChangesCommands.SuspendChangeSets,
				Header = PendingChangesCommands.SuspendChangeSets.Text,
				Icon = Icons.GetImage("images\\suspend_action.gif"),
				CommandBindings = { Binding },
				MenuGroup = MenuGroup.VCS_CHANGE_SET_AND_BASELINE,
				Relevance = 8
			};
		}

		protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
			if (treeitems == null || treeitems.Count == 0) {
				return null;
			}
			OperationContext.SetContext(treeitems);
			List<ChangeSetArtifact> changeSetArtifacts = new List<ChangeSetArtifact>();

			// Only OUTGOING_CHANGESET items are kept and all others are dropped, so a selection
			// with none of them yields an operation with an empty list rather than null.
			foreach (TreeItem item in treeitems) {
				if (item.Type == TreeItemType.OUTGOING_CHANGESET) {
					changeSetArtifacts.Add(item.ToArtifact() as ChangeSetArtifact);
				}
			}
			return new SuspendOperation(changeSetArtifacts);
		}

		protected override bool HandleOperationFailure(AbstractOperation operation) {
			SuspendOperation suspend = operation as SuspendOperation;
			if (suspend == null) {
				return base.HandleOperationFailure(operation);
			}
			com.ibm.team.filesystem.rest.client.changeset.SuspendResultDTO result = suspend.Result;
			if (result == null) {
				return base.HandleOperationFailure(operation);
			}
			// The flag is set once the dilemma has been shown, so a rerun that fails the same way
			// does not prompt again and falls through to the checks below.
			if (suspend.flagConfigurationsWithUnCheckedInChanges == false && result.ConfigurationsWithUnCheckedInChanges != null) {
				bool shouldStopOperation = suspend.PendingChangesDilemma.Handle(ParentControl,
													 FilesystemUIResources.ConfirmCheckInChanges,
													 FilesystemUIResources.SuspendWarningCheckIn);
				suspend.flagConfigurationsWithUnCheckedInChanges = true;
				if (shouldStopOperation) {
					return false;
				}
				// Reruns the same operation after the user chose to continue and returns true,
				// while a stopped operation returns false.
				RunOperationWithProgressViewer(operation);
				return true;
			}

			if (result.OutOfSyncShares != null) {
				suspend.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, result.OutOfSyncShares);
				return false;
			}
			return base.HandleOperationFailure(operation);
		}

		protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args) {
			// Unlike CreateOperation, this reads the live selection, so the command can be enabled
			// for items other than those captured at construction; items spread over more than one
			// workspace disable it.
			List<TreeItem> changeSetTreeItems = pendingChangesControl.GetSelectedItems();
			if (changeSetTreeItems == null || changeSetTreeItems.Count == 0) {
				return false;
			}
			if (!TreeItemsUtil.AreUnderOneWorkspace(changeSetTreeItems)) {
				return false;
			}
			return true;
		}

	}
}
