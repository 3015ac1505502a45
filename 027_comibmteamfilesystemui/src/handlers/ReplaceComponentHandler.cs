/*
 * Handles a failed replace-component update by asking the user about it and, where the user
 * agrees, running the operation again. If the result reports configurations with unchecked-in
 * changes and the operation has not asked about them yet, an OK/Cancel dialog appears. On OK, the
 * operation's pending-changes instruction is set to "no" and the operation is rerun. Out-of-sync
 * shares go to the operation's own out-of-sync dilemma. Any other operation type or failure goes
 * to the base handler.
 */
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using System;
using System.Windows;

namespace com.ibm.team.filesystem.ui.handlers
{
	public abstract class ReplaceComponentHandler : OperationCommandHandler
	{	
		public ReplaceComponentHandler(DependencyObject parentControl) 
			: base(parentControl, PendingChangesCommands.ReplaceComponentWith)
		{
		}
		
		/// <see cref="OperationCommandHandler.ActionTitle" />
		public override String ActionTitle {
            get {
                return FilesystemUIResources.ReplaceComponent;
            }
		}

		/// <see cref="OperationCommandHandler.ErrorMessage" />
		protected override String ErrorMessage {
			get {
                return FilesystemUIResources.ProblemReplacingComponent;
            }
		}

		/// <see cref="OperationCommandHandler.HandleOperationFailure()" />
		protected override bool HandleOperationFailure(AbstractOperation operation)
		{
			WorkspaceUpdateByReplaceComponentOperation op = operation as WorkspaceUpdateByReplaceComponentOperation;
			if (op == null) {
				return base.HandleOperationFailure(operation);
			}
			WorkspaceUpdateResultDTO result = op.Result;
			if (result == null) {
				return base.HandleOperationFailure(operation);
			}
            
			// The flag makes the pending-changes question come up at most once per operation. If a
			// rerun reports the same configurations again, control moves on to the out-of-sync
			// check instead of asking a second time.
			if ((!op.flagConfigurationsWithUnCheckedInChanges) && (result.ConfigurationsWithUnCheckedInChanges != null))
			{
				//pending changes
               MessageBoxResult ok = MessageDialog.OkCancel(ParentControl, 
                                                            FilesystemUIResources.ConfirmOverwrite, 
                                                            FilesystemUIResources.ReplaceWarningCheckIn, 
                                                            MessageBoxResult.Cancel);
				//do not want to go through this again if early continues.
				op.flagConfigurationsWithUnCheckedInChanges = true;
				// Cancel is also the dialog's default answer, and choosing it stops here without a
				// rerun. The flag has already been set by this point.
				if (ok == MessageBoxResult.Cancel) {
					return false;
				}
				op.PendingChangesDilemma.Instruction.pendingChangesInstruction = "no";
				// The same operation object is rerun, so the flag and the instruction it now
				// carries go with it.
				RunOperationWithProgressViewer(op);
				return true;
			}
            else if (result.OutOfSyncShares != null) {
                op.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, result.OutOfSyncShares);
				return false;
			}
			else {
				return base.HandleOperationFailure(operation);
			}
		}
	}
}
