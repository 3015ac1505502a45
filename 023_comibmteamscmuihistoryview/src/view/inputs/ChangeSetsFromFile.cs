/*
 * Lists the change sets that touched one file and builds its context menu. ComputeResult runs four
 * client calls in order: item history, the change sets by id, details for the distinct authors,
 * and the workspace used to describe the result. It splits ten progress units 4/3/2/1 between
 * them. GetContextMenuItems offers four actions for one selected change set: open, load, compare
 * with local and compare with previous. For two selected change sets it offers one
 * compare-with-other action, with the ids ordered by their position in the history.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.handlers;
using com.ibm.team.scm.ui.historyview.setup;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.historyview.view.inputs
{
	public class ChangeSetsFromFile : ChangeSetResultInput
	{
		public ChangeSetsFromFile(FileItemWrapper wrapper)
			: base(wrapper)
		{
		}

		protected override ScmChangeSetList ComputeResult(Wrapper wrapper, ITeamRepository repository, out ComponentWrapper componentWrapper, out string description, out Dictionary<string, ScmContributor> userMap, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.ChangeSetResultInput_operation_description, 10);
			try
			{
				// The wrapper must be a FileItemWrapper; any other type throws
				// InvalidCastException.
				FileItemWrapper fileWrapper = (FileItemWrapper)wrapper;
				ScmClient client = ScmClient.DefaultInstance;
				ScmItemHistory history = client.GetItemHistory(repository, fileWrapper.WorkspaceId, fileWrapper.ComponentId, fileWrapper.FileItemId, new SubProgressMonitor(monitor, 4));
				// The raw history is kept on the input before the change sets are fetched.
				this.MergeHistory = history;

				int historyLength = history.HistoryEntries.Length;
				string[] historyIds = new string[historyLength];
				// The ids keep the order of the history entries.
				for (int i = 0; i < historyLength; i++)
				{
					historyIds[i] = history.HistoryEntries[i].ChangeSetItemId;
				}
				ScmChangeSetList changeSets = client.GetChangeSets(repository, historyIds, new SubProgressMonitor(monitor, 3));

				List<string> authorIds = new List<string>();
				foreach (ScmChangeSet changeSet in changeSets.ChangeSets)
				{
					// Each author is requested once, however many change sets they wrote.
					if (!authorIds.Contains(changeSet.AuthorId))
					{
						authorIds.Add(changeSet.AuthorId);
					}
				}
				ScmContributorList allUsers = client.GetUserDetails(repository, authorIds, new SubProgressMonitor(monitor, 2));
				userMap = new Dictionary<string, ScmContributor>();
				foreach (ScmContributor user in allUsers.Contributors)
				{
					// The indexer overwrites on a repeated ItemId instead of throwing.
					userMap[user.ItemId] = user;
				}

				// The workspace comes from the history's context, not from the file wrapper.
				com.ibm.team.scm.rest.dto.WorkspaceDTO workspaceSummary = client.GetWorkspace(repository, history.Context.ItemId, new SubProgressMonitor(monitor, 1));
				description = string.Format(ScmUIHistoryViewResources.ChangeSetsFromFile_description, fileWrapper.Name, workspaceSummary.Workspace.Name);
				componentWrapper = fileWrapper.ComponentWrapper;
				return changeSets;
			}
			finally
			{
				monitor.Done();
			}
		}

		public override ContributedMenuItem[] GetContextMenuItems(HistoryView historyView, Selection selection)
		{
			// Returns null when any selected element is not a change set, so a mixed selection
			// gets no items.
			if (!selection.AreAllOfType(typeof(ChangeSetWrapper)))
			{
				return null;
			}
			FileItemWrapper fileWrapper = (FileItemWrapper)this.Wrapper;
			List<ContributedMenuItem> items = new List<ContributedMenuItem>(4);
			// Any count other than 1 or 2 yields an empty array, not null.
			if (selection.Count == 1)
			{
				ChangeSetWrapper wrapper = (ChangeSetWrapper)selection.SelectedElements[0];
				ContributedMenuItem focusItem = new ContributedMenuItem();
				focusItem.Command = HistoryCommands.OpenChangeSetFile;
				focusItem.Header = HistoryCommands.OpenChangeSetFile.Text;
				focusItem.MenuGroup = MenuGroup.OPEN_AND_COMPARE;
				focusItem.CommandBindings.Add(new OpenChangeSetFileHandler(historyView, fileWrapper, wrapper.ChangeSetId).Binding);
				focusItem.Relevance = 8;
				items.Add(focusItem);

				// Load and compare-with-local are disabled when no copy file area is set;
				// compare-with-previous stays enabled.
				bool copyFileAreaDefined = SyncCache.Instance.GetCopyFileArea() != null;
				ContributedMenuItem loadItem = new ContributedMenuItem();
				loadItem.Command = HistoryCommands.LoadFile;
				loadItem.Header = HistoryCommands.LoadFile.Text;
				loadItem.MenuGroup = MenuGroup.LOAD;
				loadItem.Relevance = 8;
				loadItem.IsEnabled = copyFileAreaDefined;
				loadItem.CommandBindings.Add(new LoadFileHandler(historyView, fileWrapper, new AfterChangeSetFileStateProvider(fileWrapper, wrapper.ChangeSetId)).Binding);
				items.Add(loadItem);

				ContributedMenuItem localItem = new ContributedMenuItem();
				localItem.Command = HistoryCommands.CompareWithLocal;
				localItem.Header = HistoryCommands.CompareWithLocal.Text;
				localItem.MenuGroup = MenuGroup.LOAD;
				localItem.Relevance = 6;
				localItem.IsEnabled = copyFileAreaDefined;
				localItem.CommandBindings.Add(new CompareFileWithLocalHandler(historyView, fileWrapper, wrapper.ChangeSetId).Binding);
				items.Add(localItem);

				ContributedMenuItem previousItem = new ContributedMenuItem();
				previousItem.Command = HistoryCommands.CompareWithPrevious;
				previousItem.Header = HistoryCommands.CompareWithPrevious.Text;
				previousItem.MenuGroup = MenuGroup.LOAD;
				previousItem.Relevance = 4;
				previousItem.CommandBindings.Add(new CompareFileWithPreviousHandler(historyView, fileWrapper, wrapper.ChangeSetId).Binding);
				items.Add(previousItem);
			}
			else if (selection.Count == 2)
			{
				ChangeSetWrapper wrapper1 = (ChangeSetWrapper)selection.SelectedElements[0];
				ChangeSetWrapper wrapper2 = (ChangeSetWrapper)selection.SelectedElements[1];
				int index1 = -1;
				int index2 = -1;
				// With no view, both indexes stay -1, and the else branch keeps the selection
				// order.
				if (historyView != null)
				{
					index1 = historyView.GetHistoryIndex(wrapper1.ChangeSetId);
					index2 = historyView.GetHistoryIndex(wrapper2.ChangeSetId);
				}
				string[] sortedIds;
				// The id with the larger history index goes first. For example, with wrapper1 at
				// index 0 and wrapper2 at index 3, the order is {wrapper2, wrapper1}; equal
				// indexes keep the selection order.
				if (index1 < index2)
				{
					sortedIds = new string[] { wrapper2.ChangeSetId, wrapper1.ChangeSetId };
				}
				else
				{
					sortedIds = new string[] { wrapper1.ChangeSetId, wrapper2.ChangeSetId };
				}
				ContributedMenuItem item = new ContributedMenuItem();
				item.Command = HistoryCommands.CompareWithOther;
				item.Header = HistoryCommands.CompareWithOther.Text;
				item.MenuGroup = MenuGroup.LOAD;
				item.Relevance = 2;
				item.CommandBindings.Add(new CompareFileWithOtherHandler(historyView, fileWrapper, sortedIds).Binding);
				items.Add(item);
			}
			return items.ToArray();
		}
	}
}
