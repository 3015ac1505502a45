/*
 * Asks the filesystem REST service to delete the content of one file state, identified by item id,
 * repository URL and state id, and passes the force flag through. Progress opens with two units,
 * then hands one to getting the client and two to the post. The monitor is closed in the finally
 * block, exceptions from the service pass up to the caller, and a normal return is always true.
 */
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.ui;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.filesystem.service.rest;

namespace com.ibm.team.scm.ui.historyview.handlers {
	internal class DeleteContentOperation : AbstractOperation {
		
		private readonly FileItemWrapper fileItem;
		private readonly string stateId;
		private readonly bool forceDelete;
		
		internal DeleteContentOperation(FileItemWrapper fileItem, string stateId, bool forceDelete) {
			this.fileItem = fileItem;
			this.stateId = stateId;
			this.forceDelete = forceDelete;
		}
		
		public override bool Run(IProgressMonitor monitor) {
			try {
				ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.DeleteContentProgressMessage, 2);
				IFilesystemDaemonRestService service = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(new SubProgressMonitor(monitor,1));
				ParmsDeleteContent parms = new ParmsDeleteContent();
				parms.itemId = fileItem.FileItemId;
				parms.repositoryUrl = fileItem.RepositoryURL;
				parms.stateId = stateId;
				parms.force = forceDelete;
				service.postDeleteContent(parms, new SubProgressMonitor(monitor, 2));
			} finally {
				monitor.Done();
			}
			return true;
		}
	}
}
