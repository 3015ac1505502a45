/*
 * Switches the history view from a file's history in its own workspace to the same file's history
 * in that workspace's current flow target. PerformExecute acts only when the view shows a file
 * history. A background run under a progress dialog reads the workspace details, picks the flow
 * entry marked current, and fetches that target's details. The completion callback then reports an
 * error, warns that there is no current flow, or rebuilds the file wrapper under the target and
 * shows its history. EvaluateCanExecute enables the command only for file histories in a
 * non-stream workspace.
 */
using System;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.scm.ui.historyview.handlers {
	public class InCurrentFlowTargetHandler : CommandHandler {
		private readonly HistoryView historyView;
		
		public InCurrentFlowTargetHandler(HistoryView historyView) : base(historyView, HistoryCommands.InCurrentFlowTarget) {
			this.historyView = historyView;
		}

		public override string ActionTitle {
			get { 
				return ScmUIHistoryViewResources.InCurrentFlowTargetBinding_error_title; 
			}
		}

		protected override string ErrorMessage {
			get { 
				return ScmUIHistoryViewResources.InCurrentFlowTargetBinding_error_message; 
			}
		}

		protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args) {
			ChangeSetsFromFile input = historyView.GetCurrentInput() as ChangeSetsFromFile;
			if (input != null) {
				Wrapper wrapper = input.Wrapper;
				if (wrapper is FileItemWrapper) {
					FileItemWrapper fwrapper = wrapper as FileItemWrapper;
					//first get the details of the input's workspace
					ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(historyView, ScmUIHistoryViewResources.HistoryViewListViewPage_progress_title);
					// The runner takes no input (the object argument is passed as null) and yields
					// the target's WorkspaceDetailsDTO, or null when there is none.
					OperationRunner<object, WorkspaceDetailsDTO> findFlowRunner = new com.ibm.team.foundation.core.operationrunner.OperationRunner<object, WorkspaceDetailsDTO>(progressDialog);
					findFlowRunner.Run(
						new OperationRunner<object, WorkspaceDetailsDTO>.RunWithProgress( (nullObj, monitor)  => {
							monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.InCurrentFlowTargetBinding_progress_message, 10);
							try{
								FilesystemClient fsClient = FilesystemClient.DefaultInstance;
								//Get the current workspace
								WorkspaceDetailsDTO currentWorkspace = fsClient.GetWorkspaceDetails(fwrapper.RepositoryURL,
										fwrapper.WorkspaceId, false,true, new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor,5));
								// Missing details or missing flow entries both give a null result.
								// The five units meant for the second fetch are still marked as
								// worked, so progress reaches ten.
								if(currentWorkspace != null && currentWorkspace.FlowEntries != null){
									//find the entry marked as being the current workspace
									WorkspaceFlowEntryDTO current = Array.Find(currentWorkspace.FlowEntries, dto => {
											return dto.CurrentFlow;
										}
									);
									if(current != null){
										//get the workspace dto of that entry
										return fsClient.GetWorkspaceDetails(fwrapper.RepositoryURL, current.WorkspaceItemId,false, false,new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor,5));
									}else{
										monitor.Worked(5);
									}
								}else{
									monitor.Worked(5);
								}
							}finally{
								monitor.Done();	
							}
							//the current workspace doesn't appear to contain current flow targets
							return null;	
						}), null,
						(nullObj, result, isCancelled, error) => {
							// A cancelled run ends without any message.
							if(isCancelled){
								return;
							}
							if(error != null){
								ExceptionHandler.Handle(this.ActionTitle, this.ErrorMessage, error);
								return;
							}
							//handle the result
							if(result == null){
								//the workspace has no current flow targets!
								MessageDialog.Warn(this.ActionTitle, ScmUIHistoryViewResources.InCurrentFlowTargetBinding_noflow_message);
								return;
							}
							// The target workspace wrapper is built from the fetched details. The
							// file's component id, name, item id and state id are then carried
							// into a component wrapper and a file wrapper under it, so only the
							// workspace changes in the new history input.
							WorkspaceWrapper intermediate = new WorkspaceWrapper(fwrapper.RepositoryURL, result.ItemId, result.Name, null, null, result.Stream);
							ComponentWrapper componentWrapper = new ComponentWrapper(intermediate, fwrapper.ComponentId, fwrapper.ComponentWrapper.ComponentName, null);
							ChangeSetsFromFile iinput = new ChangeSetsFromFile(new FileItemWrapper(componentWrapper, fwrapper.FileItemId, fwrapper.Name, fwrapper.FileItemStateId, null));
							historyView.ShowHistory(iinput);
						});	
				}
		    }
	    }
		
		protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args) {
			bool rconflict = false;	
			// The result stays false unless the result list is active and the input is a file
			// history, so the command is disabled in every other case.
			if (this.historyView.IsResultListActive()) {
				
				IHistoryInput input = historyView.GetCurrentInput();
				if(input is ChangeSetsFromFile){
					ChangeSetsFromFile fileHistory = input as ChangeSetsFromFile;
					Wrapper wrapper = fileHistory.Wrapper;
					if(wrapper is FileItemWrapper){
						FileItemWrapper fileItem = wrapper as FileItemWrapper;
						//disable if the current workspace is streambased
						rconflict = fileItem.ComponentWrapper != null  
						&& fileItem.ComponentWrapper.WorkspaceWrapper != null 
						&& !fileItem.ComponentWrapper.WorkspaceWrapper.IsStream;
					}
				}
			}
			return rconflict;
		}
	}
}
