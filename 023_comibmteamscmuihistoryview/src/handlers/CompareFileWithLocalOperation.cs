/*
 * Opens a compare editor between the state a file had after a given change set and the file's copy
 * on local disk. Run resolves the repository from the file's URL and fetches the change set, with
 * its changes, in the context of the file's workspace. It then picks the change that touches the
 * file and looks for the file in the sandbox before handing both sides to the compare editor.
 * CreateGetChangeSetParms builds the single-id request that Run sends. A missing copy file area,
 * an unknown repository or no change for the file ends the run with an exception, and the finally
 * block closes the progress monitor in every case.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.json;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.dtos;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;

using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.scm.ui.historyview.handlers {
	internal class CompareFileWithLocalOperation : AbstractOperation {
		private readonly FileItemWrapper fileItem;
		/// <summary>
		/// Id of the change set whose after-state forms the remote side of the compare; it is the
		/// only id sent in the request.
		/// </summary>
		private readonly string changeSetItemId;
		
		public CompareFileWithLocalOperation(FileItemWrapper fileItem, string changeSetItemId) {
			this.fileItem = fileItem;
			this.changeSetItemId = changeSetItemId;
		}
		public override bool Run(IProgressMonitor monitor) {
			monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.ComparingWithLocalFile_operation_description, 8);
			try {
				FilesystemClient fsClient = FilesystemClient.DefaultInstance;
				string repoURL = fileItem.RepositoryURL;
				string copyFileArea = SyncCache.Instance.GetCopyFileArea();
				// The local side is looked up inside the copy file area, so without one the run
				// stops with an error before any server call.
				if (copyFileArea == null) {
					throw new CoreException(new Status(Severity.ERROR, ScmUIHistoryViewResources.ComparingWithLocalFile_error_nosolution_open), null);
				}
				
				ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoURL);
				if (repository == null) {
					throw new UnknownRepositoryException(repoURL, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
				}
				
				monitor.Worked(1);
				// The request names a single change set id, so only the first element of the
				// returned array is read below.
				ParmsGetChangeSets parms = this.CreateGetChangeSetParms(repository, changeSetItemId);
				ChangeSetSyncDTO[] changeSets = fsClient.GetChangeSetDTOs(parms, new SubProgressMonitor(monitor, 3));
				ProgressMonitorUtil.CheckCancel(monitor);
				
				//find the matching change
				ChangeSyncDTO change = fsClient.FindChangeForFile(changeSets[0], fileItem.FileItemId);
				if (change == null) {
					throw new CoreException(new Status(Severity.ERROR, ScmUIHistoryViewResources.ComparingWithLocalFile_error_nostate), null);
				}
				// Try to find the file in the sandbox.
				string localfilepath = fsClient.FindShareableInSandbox(copyFileArea, repoURL, fileItem.WorkspaceId, fileItem.ComponentId, fileItem.FileItemId, "file", new SubProgressMonitor(monitor, 2));
				// When the sandbox lookup gives a null or empty path, the change's path hint is
				// passed instead, so the compare still receives a path.
				if(string.IsNullOrEmpty(localfilepath)){
					localfilepath = change.PathHint;	
				}
				// The remote side is the file's state right after the change (AfterStateId); it is
				// compared with whatever is found at localfilepath.
				OpenCompareEditor.OpenOnChangeAndLocal(repoURL, copyFileArea, change.VersionableItemId, change.AfterStateId, localfilepath, new SubProgressMonitor(monitor, 3));
				
			} finally {
				monitor.Done();
			}
			return true;
		}
		
		/// <summary>
		/// Builds a request for one change set, resolved against the file's workspace.
		/// includeChanges is set because the change list in the result is what the search for the
		/// file's change reads.
		/// </summary>
		private ParmsGetChangeSets CreateGetChangeSetParms(ITeamRepository repository, string changeSetId) {
			ParmsContext context = new ParmsContext();
			context.repositoryUrl = repository.ConnectionInfo.RepositoryURI;
			context.itemId = fileItem.WorkspaceId;
			context.type = "workspace";
			
			ParmsResolveChangeSet settings = new ParmsResolveChangeSet();
			settings.context = context ;
			settings.includeChanges = true;
	
			ParmsGetChangeSets result = new ParmsGetChangeSets();
			result.changeSetItemIds = new string[] { changeSetId };
			result.repositoryUrl = repository.ConnectionInfo.RepositoryURI;
			result.settings = settings;
	
			return result;
		}
	}
}
