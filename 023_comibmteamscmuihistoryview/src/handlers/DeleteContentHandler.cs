/*
 * Deletes the content of one file state after the user confirms, and offers a forced retry when
 * the failure lists claimers. PerformExecute asks for confirmation, remembers the sender and
 * arguments, and lets the base class run the DeleteContentOperation that CreateOperation builds.
 * RunCompleted reads the claimer paths from the error data, asks whether to delete anyway, and
 * re-executes with forceDelete set. TestHandler runs the same path synchronously without dialogs
 * and stores the claimers instead.
 */
using System.Collections.Generic;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.json;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.scm.ui.historyview.handlers {
	public class DeleteContentHandler : OperationCommandHandler {
		private readonly HistoryView historyView;
		private readonly FileItemWrapper fileItem;
		private readonly string fileStateId;
		
		/// <summary>
		/// Starts false and is set to true just before the forced retry. Nothing resets it, so
		/// later executions of this handler also pass force to the operation.
		/// </summary>
		private bool forceDelete;
		/// <summary>
		/// Saved by PerformExecute so that RunCompleted can re-execute with the same arguments for
		/// a forced retry.
		/// </summary>
		private object lastSender;
		private ExecutedRoutedEventArgs lastEventArgs;
		/// <summary>
		/// Set only by TestHandler; it replaces the claimer dialog with storing the claimers and
		/// skips the history refresh.
		/// </summary>
		private bool isTestContext;
		//for unit testing
		private List<string> Claimers;
		
		public DeleteContentHandler(HistoryView historyView, FileItemWrapper fileItem, string stateId) : base(historyView, HistoryCommands.DeleteContent){
			this.historyView = historyView;
			this.fileItem = fileItem;
			this.fileStateId = stateId;
		}
		
		private class MultipleClaimerData{
			
			public List<string> Claimers {get; private set;}
			public MultipleClaimerData(List<string> claimers){
				this.Claimers = claimers;
			}
		}
		
	    /// <summary>
	    /// Cancelled runs, and errors that carry no claimers, go to the base handling. For a
	    /// claimer error the dialog is shown: a Yes on the first attempt re-executes with force,
	    /// while a No, or a repeated error after forcing, skips the base error handling and falls
	    /// through to refresh the history.
	    /// </summary>
	    protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error)  {
	    	if(cancelled){
				base.RunCompleted(operation, result, cancelled, error);
				return;
	    	}
	    	if(error != null){
	    		bool shortCircuit = false;
				if (error is TeamRepositoryException) {
					TeamRepositoryException trex = error as TeamRepositoryException;
					JSONObject errorData = trex.ErrorData as JSONObject;
					MultipleClaimerData claimerData = ParseExceptionForClaimers(errorData);
					// A claimer list with no usable paths counts as no claimers, and the error is
					// then handled normally.
					if(claimerData != null && claimerData.Claimers.Count > 0){
						if(this.isTestContext){
							Claimers = claimerData.Claimers;
							return;
						}
						DetailedMultipleMessageDialog dialog = new DetailedMultipleMessageDialog(ParentControl, ScmUIHistoryViewResources.MultipleReferenceExceptionDialogTitle,
						ScmUIHistoryViewResources.MultipleReferenceExceptionErrorMessage, claimerData.Claimers.ToArray(), SystemIcons.Warning, BasicMessageDialog.Yes_No, MessageBoxResult.No);
						WPFUtil.ShowModalDialog(dialog);
						shortCircuit = true;
						if(dialog.Result == MessageBoxResult.Yes && !forceDelete){
							//try again
							forceDelete = true;
							// Re-execution shows the confirmation dialog again before the forced
							// operation runs.
							PerformExecute(this.lastSender, this.lastEventArgs);
							return;
						}
					}
				}
				if(!shortCircuit){
					base.RunCompleted(operation, result, cancelled, error);
					return;
				}
	    	}
			if(isTestContext){
				return;
			}
			historyView.RefreshChangeSetHistory();
		}
		
		protected override void PerformExecute(object sender, ExecutedRoutedEventArgs ea){
			DetailedMessageDialog dialog = new DetailedMessageDialog(historyView, ScmUIHistoryViewResources.DeleteStateConfirmationTitle, 
				ScmUIHistoryViewResources.DeleteStateConfirmationMessage_Line1, ScmUIHistoryViewResources.DeleteStateConfirmationMessage_Line2, SystemIcons.Warning, BasicMessageDialog.Yes_No, MessageBoxResult.No,
			                                                                new string[]{ScmUIHistoryViewResources.ButtonLabel_Delete, ScmUIHistoryViewResources.ButtonLabel_Cancel });
			WPFUtil.ShowModalDialog(dialog);
			// Only a Yes stores the sender and arguments and starts the operation; any other
			// answer does nothing.
			if(dialog.Result == MessageBoxResult.Yes){
				this.lastSender = sender;
				this.lastEventArgs = ea;
				base.PerformExecute(sender, ea);
			}
		}

		public override string ActionTitle {
			get {
				return ScmUIHistoryViewResources.DeleteContentErrorTitle;
			}
		}

		protected override string ErrorMessage {
			get {
				return ScmUIHistoryViewResources.DeleteContentErrorMessage;
			}
		}

		protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
			return new DeleteContentOperation(fileItem, fileStateId, forceDelete);
		}
		
		/// <summary>
		/// Reads the claimerData array from the error JSON and keeps each entry's non-empty
		/// approximatePath. It returns null when there is no error data or the array is missing or
		/// empty, and an empty list when no entry has a path.
		/// </summary>
		private MultipleClaimerData ParseExceptionForClaimers(JSONObject errorData){
			if(errorData == null){
				return null;
			}
			JSONArray claimerData = errorData.Get("claimerData") as JSONArray;
			if(claimerData != null && claimerData.Count > 0){
				List<string> claimers = new List<string>(claimerData.Count);
				foreach(JSONObject claimer in claimerData){
					if(claimer != null){
						string path = claimer.Get("approximatePath") as string;
						if(!string.IsNullOrEmpty(path)){
							claimers.Add(path);
						}
					}
				}  
				return new MultipleClaimerData(claimers);
			}
			return null;
		}
		
		/// <summary>
		/// Runs the operation directly with a null progress monitor, catches its exception, and
		/// feeds both into RunCompleted as not cancelled. The claimers output is the field's
		/// current value, which is set only when a claimer error is seen.
		/// </summary>
		public void TestHandler(System.Object sender, bool forceDelete, out List<string> claimers, out Exception exception){
			this.isTestContext = true;
			DeleteContentOperation op = new DeleteContentOperation(this.fileItem, this.fileStateId, forceDelete);
			bool result = false;
			Exception error = null;
			try{
				result = op.Run(new com.ibm.team.foundation.core.operationrunner.NullProgressMonitor() );
			}catch(Exception ex){
				error = ex;
			}
			RunCompleted(op, result, false, error);
			claimers = Claimers;
			exception = error;
		}
	}
}
