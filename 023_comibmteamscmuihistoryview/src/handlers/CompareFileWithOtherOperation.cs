/*
 * Compares two historical states of one file, each taken from a different change set, in a compare
 * editor. Run acquires a copy file area and fetches each change set, with its changes, from the
 * file's workspace. It finds the file's change in each one, builds a display label for each side
 * from its first work item or link plus the change set comment, and opens the editor on the two
 * after-states. When no copy file area is acquired, nothing is compared and Run still returns
 * true. The finally block closes the progress monitor whether the run succeeds or throws.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.common.wrappers;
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

using System;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.scm.ui.historyview.handlers {
	internal class CompareFileWithOtherOperation : AbstractOperation {
		private readonly FileItemWrapper fileItem;
		private readonly string[] changeSetItemIds;
		
		public CompareFileWithOtherOperation(FileItemWrapper fileItem, string[] changeSetItemIds) {
			this.fileItem = fileItem;
			this.changeSetItemIds = changeSetItemIds;
		}
		public override bool Run(IProgressMonitor monitor) {
			monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.CompareFileWithOtherBinding_operation_description, 8);
			try {
				FilesystemClient fsClient = FilesystemClient.DefaultInstance;
				string repoURL = fileItem.RepositoryURL;
				// Here the area is acquired rather than read from a cache, and a null result skips
				// the whole compare without an error.
				string copyFileArea = CopyFileAreaUtils.DefaultInstance.AcquireACopyFileArea(new SubProgressMonitor(monitor, 10));
				if (copyFileArea != null) {
					ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoURL);
					if (repository == null) {
						throw new UnknownRepositoryException(repoURL, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
					}
					
					monitor.Worked(1);
					// The first id is the target of the compare. Only the first returned change
					// set is read, because the request names one id.
					ParmsGetChangeSets parms = CreateGetChangeSetParms(repository, changeSetItemIds[0]);
					ChangeSetSyncDTO[] changeSets = fsClient.GetChangeSetDTOs(parms, new SubProgressMonitor(monitor, 3));
					ChangeSyncDTO change = FindChangeForFile(changeSets[0], fileItem.FileItemId);
					ProgressMonitorUtil.CheckCancel(monitor);
					
					// Each side is checked right after its own lookup, so a missing first state
					// fails before the second change set is fetched.
					if (change == null) {
						throw new Exception(ScmUIHistoryViewResources.CompareFileWithOtherOperation_error_no_state_for_first);
					}
					
					parms = CreateGetChangeSetParms(repository, changeSetItemIds[1]);
					ChangeSetSyncDTO[] changeSets2 = fsClient.GetChangeSetDTOs(parms, new SubProgressMonitor(monitor, 3));
					ChangeSyncDTO change2 = FindChangeForFile(changeSets2[0], fileItem.FileItemId);
					ProgressMonitorUtil.CheckCancel(monitor);
					
					if (change2 == null) {
						throw new Exception(ScmUIHistoryViewResources.CompareFileWithOtherOperation_error_no_state_for_second);
					}
					
					// Only the first work item or link is used for the label; an empty array is
					// treated as absent.
					string label1 = GetLabel(changeSets[0].WorkItems != null && changeSets[0].WorkItems.Length > 0 ? changeSets[0].WorkItems[0] : null,
							                 changeSets[0].OslcLinks != null && changeSets[0].OslcLinks.Length > 0 ? changeSets[0].OslcLinks[0] : null,
							                 changeSets[0].ChangeSetComment);
					string label2 = GetLabel(changeSets2[0].WorkItems != null && changeSets2[0].WorkItems.Length > 0 ? changeSets2[0].WorkItems[0] : null,
							                 changeSets2[0].OslcLinks != null && changeSets2[0].OslcLinks.Length > 0 ? changeSets2[0].OslcLinks[0] : null,
							                 changeSets2[0].ChangeSetComment);
					
					// Both sides use the same file item id but their own after-state id and path
					// hint; label1 names the first side and label2 the second.
					OpenCompareEditor.OpenOnRawChange(repoURL, copyFileArea, fileItem.FileItemId, change.AfterStateId, change.PathHint, change2.AfterStateId, change2.PathHint, label1, label2, new SubProgressMonitor(monitor, 6));
				}
			} finally {
				monitor.Done();
			}
			return true;
		}

		/// <summary>
		/// Builds a one-line label: a work item's label wins over a link, and a link's resolved
		/// description wins over its local description. For example, work item label "Task 12" with
		/// comment "fix typo" gives "Task 12 - fix typo", and with no work item or link the result
		/// is just the comment. Control characters are stripped from the result in every branch.
		/// </summary>
		private static string GetLabel(WorkItemSyncDTO workitem, OslcLinkDTO oslcLink, string changeSetComment) {
			string label = string.Empty;
			if (workitem != null) {
				label = workitem.Label;
			} else if (oslcLink != null) {
				if (oslcLink.ResolvedDescription != null || oslcLink.LocalDescription != null) {
					label = oslcLink.ResolvedDescription ?? oslcLink.LocalDescription;
				}
			}
			if (!string.IsNullOrEmpty(label) && !string.IsNullOrEmpty(changeSetComment)) {
				return LabelUtil.RemoveControlCharacters(string.Format("{0} - {1}", label, changeSetComment));
			} else if (!string.IsNullOrEmpty(label)) {
				return LabelUtil.RemoveControlCharacters(label);
			} else {
				return LabelUtil.RemoveControlCharacters(changeSetComment);
			}
		}

		/// <summary>
		/// Walks every folder's change list and returns the first change whose item id matches. It
		/// returns null when the change set has no changes or none of them touch the file, and it
		/// skips folders whose change list is null.
		/// </summary>
		protected static ChangeSyncDTO FindChangeForFile(ChangeSetSyncDTO changeSet, string fileItemId) {
			if (changeSet.Changes == null) {
				return null;
			}
			
			foreach (ChangeFolderSyncDTO changeFolder in changeSet.Changes) {
				if (changeFolder.Changes != null) {
					foreach (ChangeSyncDTO change in changeFolder.Changes) {
						if (change.VersionableItemId == fileItemId) {
							return change;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Same request shape as the local compare: one change set id, resolved in the file's
		/// workspace, with changes included so FindChangeForFile has something to search.
		/// </summary>
		private ParmsGetChangeSets CreateGetChangeSetParms(ITeamRepository repository, string changeSetId) {
			ParmsContext context = new ParmsContext();
			context.repositoryUrl = repository.ConnectionInfo.RepositoryURI;
			context.itemId = fileItem.WorkspaceId;
			context.type = "workspace";
			
			ParmsResolveChangeSet settings = new ParmsResolveChangeSet();
			settings.context = context;
			settings.includeChanges = true;
	
			ParmsGetChangeSets result = new ParmsGetChangeSets();
			result.changeSetItemIds = new string[] { changeSetId };
			result.repositoryUrl = repository.ConnectionInfo.RepositoryURI;
			result.settings = settings;
	
			return result;
		}
	}
}
