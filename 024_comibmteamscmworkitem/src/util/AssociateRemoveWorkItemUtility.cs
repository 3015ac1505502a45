/*
 * Links, lists and unlinks work items on the outgoing change sets of the given versionables in a
 * sandbox. Each public entry point first runs a login operation and defers the real work to a
 * ThreadStart callback. That callback fetches outgoing change set information inside a blocking,
 * cancellable progress dialog. Its completion delegate then asks the user to choose work items and
 * starts a second progress operation that calls FilesystemWorkItemClient once per change set and
 * work item. After an association, the chosen work items are written to the work item history
 * through ScmWorkItemUtil; the class itself keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.workitem.resources;
using com.ibm.team.workitem.ui.wrappers;

using RTCTrace = com.ibm.team.RTC.NET.diagnostic.RTCTrace;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.scm.workitem.handlers;
using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.dialogs.workitemselection;

namespace com.ibm.team.scm.workitem.util
{
	/// <summary>
	/// Stateless holder of static methods; every operation creates its own ProgressMonitorDialog
	/// and OperationRunner, so calls share nothing but the static services they reach.
	/// </summary>
	public class AssociateRemoveWorkItemUtility
	{

		#region Associate Work Items

		/// <summary>
		/// Utility method that associates work items with the outgoing changesets of given outgoing versionables 
		/// of specified sandbox. It also updates the work item history with these work items.
		/// 
		/// This method shows progress dialog box.
		/// 
		/// </summary>
		public static void AssociateWorkItemsWithProgress(String[] versionables, String sandbox)
		{
			// The association work is wrapped in a delegate so that it runs only as the post-login
			// callback, after DoLoginOperation has dealt with the sandbox and versionables.
			Delegate post = new System.Threading.ThreadStart(delegate()
			{
				AssociateWorkItemsPostLogin(versionables, sandbox);
			}); // Bug 148553: CallBack has been modified to fix this bug.

			FilesystemUtil.DoLoginOperation(sandbox, versionables, ScmWorkItemLibraryResources.Associateworkitems, post, true);
		}

		/// <summary>
		/// First phase of the associate flow: the worker delegate only reads change set
		/// information, and all user interaction happens in the completion delegate once that read
		/// has finished.
		/// </summary>
		private static void AssociateWorkItemsPostLogin(String[] versionables, String sandbox)
		{
			ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.Associateworkitems);
			OperationRunner<System.Object, OutgoingFileSyncInformation[]> runner = new OperationRunner<object, OutgoingFileSyncInformation[]>(progressDialog);
			// The runner is marked blocking and cancellable; a user cancel reaches the completion
			// delegate as isCancelled.
			runner.IsBlocking = true;
			runner.CanCancel = true;
			runner.Run(new OperationRunner<System.Object, OutgoingFileSyncInformation[]>.RunWithProgress(
					delegate(System.Object obj, IProgressMonitor monitor)
					{
						try
						{
							// BeginWork sets a total of 100 units, and the fetch receives a
							// sub-monitor worth 50 of them; Done in the finally block closes the
							// monitor even when the fetch throws.
							monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.GetChangeSetInfo, 100);

							return FilesystemUtil.GetActiveOutgoingChangeSetInfo(new SubProgressMonitor(monitor, 50),
									versionables, sandbox);
						}
						finally
						{
							monitor.Done();
						}


					}), new Object(), new OperationRunner<System.Object, OutgoingFileSyncInformation[]>.RunCompleted(
					   delegate(System.Object obj, OutgoingFileSyncInformation[] outgoingChangeSetInfo, Boolean isCancelled, Exception e)
					   {
						   // A cancelled fetch ends the flow without any message.
						   if (isCancelled)
						   {
							   return;
						   }

						   // The error is reported but the method does not return here; the null
						   // check below ends the flow when no result came back.
						   if (e != null)
						   {
							   ExceptionHandler.Handle(
									   ScmWorkItemLibraryResources.Associateworkitems,
									   ScmWorkItemLibraryResources.ErrorAssociateWorkItem, e);
						   }

						   if (outgoingChangeSetInfo == null)
						   {
							   return;
						   }

						   // An empty result is only traced as a warning, and the user sees no
						   // dialog.
						   if (outgoingChangeSetInfo.Length == 0)
						   {
							   RTCTrace.Msg(TraceLevel.Warning, "OutgoingChangeSetInfo is of zero length");
							   return;
						   }

						   List<WorkItemSummary> wiSummaryList = null;
						   // The repository for the selection dialog comes from the first entry
						   // only; if that entry is null, wiSummaryList stays null and the flow
						   // stops below.
						   if (outgoingChangeSetInfo[0] != null)
						   {
							   ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(outgoingChangeSetInfo[0].sourceRepositoryURI);
							   wiSummaryList = WorkItemSelectionDialog.GetWorkItems(null, repository);
						   }


						   // A null list from the selection dialog ends the flow with nothing
						   // associated.
						   if (wiSummaryList == null)
						   {
							   return;
						   }

						   // The arguments select the private overload that takes sync infos and
						   // summaries, so every selected work item is linked to every returned
						   // change set.
						   AssociateWorkItemsWithProgress(outgoingChangeSetInfo, wiSummaryList.ToArray());
					   }


				   ));
		}

		/// <summary>
		/// Second phase: links the chosen summaries to the change sets under a new progress dialog,
		/// then hands the summaries to the completion handler for the history update.
		/// </summary>
		private static void AssociateWorkItemsWithProgress(OutgoingFileSyncInformation[] syncinfos, WorkItemSummary[] wisummaryArray)
		{
			ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.Associateworkitems);
			OperationRunner<System.Object, List<WorkItemSummary>> runner = new OperationRunner<object, List<WorkItemSummary>>(progressDialog);
			runner.IsBlocking = true;
			runner.CanCancel = true;
			// The method group AssociateWIRunCompleted binds to the IEnumerable<WorkItemSummary>
			// overload, because a List<WorkItemSummary> result converts to that parameter type and
			// not to the history-wrapper one.
			runner.Run(new OperationRunner<System.Object, List<WorkItemSummary>>.RunWithProgress(
					delegate(System.Object nullObj, IProgressMonitor monitor)
					{
						try
						{
							monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.Associteworkitemsprogress, 100);

							// Linking receives 70 of the 100 units.
							AssociateWorkItems(new SubProgressMonitor(monitor, 70), syncinfos, wisummaryArray);

							// The selected summaries are returned as the result so that the
							// completion handler can add them to history.
							List<WorkItemSummary> returnList = new List<WorkItemSummary>();
							returnList.AddRange(wisummaryArray);

							return returnList;
						}
						finally
						{
							monitor.Done();
						}
					}
				), null, // parameter to the RunWithProgress delegate, not needed here
				new OperationRunner<System.Object, List<WorkItemSummary>>.RunCompleted(
					AssociateWIRunCompleted));
		}

		/// <summary>
		/// A null work item list returns before BeginWork, so the monitor is neither begun nor
		/// marked done; syncinfos must be non-null because the loop reads it without a check.
		/// </summary>
		public static void AssociateWorkItems(IProgressMonitor monitor, OutgoingFileSyncInformation[] syncinfos, WorkItemSummary[] wisummaryList)
		{
			if (wisummaryList == null)
			{
				return;
			}

			monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.Associteworkitemsprogress, 100);
			try
			{
				// Per-call work is 100 divided by the number of work items, with a minimum of 1.
				// For example, 3 items give 33 units each and 150 items give 0, which is raised to
				// 1. With an empty list the value stays 10 but the inner loop never runs.
				int work = 10;
				if (wisummaryList.Length > 0)
				{
					work = 100 / wisummaryList.Length;
					if (work <= 0)
					{
						work = 1;
					}
				}

				// Nested loops make one AddWorkItem call per pair of change set and work item, so
				// 2 change sets and 3 items give 6 calls.
				foreach (OutgoingFileSyncInformation syncinfo in syncinfos)
				{
					foreach (WorkItemSummary wisummary in wisummaryList)
					{
						FilesystemWorkItemClient.DefaultInstance.AddWorkItem(
								syncinfo.sourceRepositoryURI, syncinfo.sourceWorkspaceId, syncinfo.changesetId, wisummary.ItemId,
								new SubProgressMonitor(monitor, work));

						monitor.Worked(work);
						// Cancellation is checked between calls, so an AddWorkItem call already in
						// progress is not interrupted.
						ProgressMonitorUtil.CheckCancel(monitor);
					}
				}
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// Completion handler for the summary-based association. The history update depends only on
		/// the list being non-null, so it still runs after an error has been reported when a list
		/// was returned.
		/// </summary>
		private static void AssociateWIRunCompleted(Object obj, IEnumerable<WorkItemSummary> wiSummaryList, Boolean isCancelled, Exception e)
		{
			if (isCancelled)
			{
				return;
			}

			if (e != null)
			{
				ExceptionHandler.Handle(
						ScmWorkItemLibraryResources.Associateworkitems,
						ScmWorkItemLibraryResources.ErrorAssociateWorkItem, e);
			}

			if (wiSummaryList != null)
			{
				ScmWorkItemUtil.AddWorkItemsToHistory(wiSummaryList);
			}
		}

		/// <summary>
		/// Completion handler for the explicit change set path. It follows the same order, cancel
		/// first, then error report, then history update, but works with history wrappers instead
		/// of summaries.
		/// </summary>
		private static void AssociateWIRunCompleted(Object obj, IEnumerable<WorkItemHistoryWrapper> wiHistoryWrappers, Boolean isCancelled, Exception e)
		{
			if (isCancelled)
			{
				return;
			}

			if (e != null)
			{
				ExceptionHandler.Handle(
						ScmWorkItemLibraryResources.Associateworkitems,
						ScmWorkItemLibraryResources.ErrorAssociateWorkItem, e);
			}

			if (wiHistoryWrappers != null)
			{
				ScmWorkItemUtil.AddWorkItemsToHistory(wiHistoryWrappers);
			}

		}

		/// <summary>
		/// Utility method that associates work items with the specified changeset of workspace in work items 
		/// repository and updates the work items history.
		/// 
		/// This method shows progress dialog box for associating work items.
		/// 
		/// </summary>
		/// <param name="repoURL">URL of the source repository.</param>
		/// <param name="workspaceItemId">Source workspace item identifier.</param>
		/// <param name="changeSetItemId">Source changeset item identifier.</param>
		/// <param name="workItemWrappers">Work item wrappers to be associated with the changeset and to be updated in history.</param>
		public static void AssociateWorkItemsWithProgress(String repoURL, String workspaceItemId, String changeSetItemId, WorkItemWrapper[] workItemWrappers)
		{
			// Runs the association and the history-wrapper fetch in one blocking, cancellable
			// operation, so the history update in the completion handler uses wrappers fetched
			// after the links were made.
			ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.Associateworkitems);
			OperationRunner<System.Object, IEnumerable<WorkItemHistoryWrapper>> runner = new OperationRunner<object, IEnumerable<WorkItemHistoryWrapper>>(progressDialog);
			runner.IsBlocking = true;
			runner.CanCancel = true;
			runner.Run(new OperationRunner<System.Object, IEnumerable<WorkItemHistoryWrapper>>.RunWithProgress(
					delegate(System.Object nullObj, IProgressMonitor monitor)
					{
						try
						{
							monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.Associteworkitemsprogress, 100);

							// The links take 70 units, and the cancel check after them stops the
							// 30-unit history fetch if the user has already cancelled.
							AssociateWorkItems(repoURL, workspaceItemId, changeSetItemId, workItemWrappers, new SubProgressMonitor(monitor, 70));

							// Bug 149913: Added progress monitor check so that after associating work items we cancel the fetch if 
							// cancellation is requested.
							ProgressMonitorUtil.CheckCancel(monitor);

							return GetWorkItemHistoryWrappers(repoURL, workItemWrappers, new SubProgressMonitor(monitor, 30));
						}
						finally
						{
							monitor.Done();
						}
					}
				), null, // parameter to the RunWithProgress delegate, not needed here
				new OperationRunner<System.Object, IEnumerable<WorkItemHistoryWrapper>>.RunCompleted(
					AssociateWIRunCompleted));
		}

		/// <summary>
		/// Looks up the repository once by URL and fetches one history wrapper per work item,
		/// keeping the input order. Each fetch receives 2 of the 10 units that BeginWork declares.
		/// </summary>
		private static List<WorkItemHistoryWrapper> GetWorkItemHistoryWrappers(
				String repoURL, IEnumerable<WorkItemWrapper> workItemWrappers, IProgressMonitor monitor)
		{
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.UpatingWIHistoryProgress, 10);

				List<WorkItemHistoryWrapper> wiHistoryWrappers = new List<WorkItemHistoryWrapper>();

				ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoURL);

				foreach (WorkItemWrapper wiWrapper in workItemWrappers)
				{
					// Bug 153359: Fetch work item history wrapper
					WorkItemHistoryWrapper wiHistoryWrapper = WorkItemWrapperUtil.GetWorkItemHistoryWrapper(
							repository, wiWrapper.WorkItemItemID, new SubProgressMonitor(monitor, 2));

					wiHistoryWrappers.Add(wiHistoryWrapper);

					// Bug 149913: Added progress monitor check so that after fetching each WI History Wrapper we cancel the fetch 
					// if cancellation is requested. 
					ProgressMonitorUtil.CheckCancel(monitor);
				}

				return wiHistoryWrappers;
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// A null or empty array returns before BeginWork, leaving the monitor untouched; the
		/// caller's own finally block still closes the parent monitor.
		/// </summary>
		private static void AssociateWorkItems(String repoURL, String workspaceItemId, String changeSetItemId, WorkItemWrapper[] workItemWrappers, IProgressMonitor monitor)
		{
			if (workItemWrappers == null)
			{
				return;
			}

			if (workItemWrappers.Length == 0)
			{
				// Nothing to associate
				return;
			}

			try
			{
				// The total work equals the number of wrappers, and each AddWorkItem call receives
				// a one-unit sub-monitor.
				monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.AssociatingWorkItemsInProgress, workItemWrappers.Length);

				foreach (WorkItemWrapper wiWrapper in workItemWrappers)
				{
					FilesystemWorkItemClient.DefaultInstance.AddWorkItem(
							repoURL, workspaceItemId, changeSetItemId, wiWrapper.WorkItemItemID, new SubProgressMonitor(monitor, 1));

					// Bug 149913: Added progress monitor check so that after associating each work item we cancel the operation if
					// cancellation is requested.
					ProgressMonitorUtil.CheckCancel(monitor);
				}

			}
			finally
			{
				monitor.Done();
			}
		}

		#endregion Associate Work Items

		#region Show Associated Work Items

		/// <summary>
		/// Entry point for listing the work items on the outgoing change sets. It goes through the
		/// same login step as association, using a different dialog title.
		/// </summary>
		public static void ShowWorkItems(String[] versionables, String sandbox, String commandDescription)
		{
			Delegate post = new System.Threading.ThreadStart(delegate()
			{
				ShowWorkItemsPostLogin(versionables, sandbox, commandDescription);
			}); // Bug 148553: CallBack has been modified to fix this bug.

			FilesystemUtil.DoLoginOperation(sandbox, versionables, ScmWorkItemLibraryResources.AssociatedWorkItems, post, true);
		}

		/// <summary>
		/// Fetches outgoing change set information and then opens one read-only listing dialog per
		/// change set in the completion delegate.
		/// </summary>
		private static void ShowWorkItemsPostLogin(String[] versionables, String sandbox, String commandDescription)
		{
			ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.AssociatedWorkItems);
			OperationRunner<System.Object, OutgoingFileSyncInformation[]> runner = new OperationRunner<object, OutgoingFileSyncInformation[]>(progressDialog);
			runner.IsBlocking = true;
			runner.CanCancel = true;
			runner.Run(new OperationRunner<System.Object, OutgoingFileSyncInformation[]>.RunWithProgress(
					delegate(System.Object obj, IProgressMonitor monitor)
					{
						try
						{
							monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.AssociatedWorkItems, 100);

							// Unlike the associate and remove flows, which call
							// GetActiveOutgoingChangeSetInfo, this flow reads through
							// GetOutgoingChangeSetInfo and gives it 80 of the 100 units.
							return FilesystemUtil.GetOutgoingChangeSetInfo(new SubProgressMonitor(monitor, 80),
									versionables, sandbox);
						}
						finally
						{
							monitor.Done();
						}


					}), new Object(), new OperationRunner<System.Object, OutgoingFileSyncInformation[]>.RunCompleted(
					   delegate(System.Object obj, OutgoingFileSyncInformation[] outgoingChangeSetInfos, Boolean isCancelled, Exception e)
					   {
						   if (isCancelled)
						   {
							   return;
						   }

						   if (e != null)
						   {

							   ExceptionHandler.Handle(
									   ScmWorkItemLibraryResources.AssociatedWorkItems,
									   ScmWorkItemLibraryResources.OutgoingChangeSetError, e);
						   }
						   if (outgoingChangeSetInfos == null)
						   {
							   return;
						   }

						   if (outgoingChangeSetInfos.Length == 0)
						   {
							   RTCTrace.Msg(TraceLevel.Warning, "OutgoingChangeSetInfo is of zero length");
							   return;
						   }

						   // One dialog is built per change set and shown in turn; its last
						   // constructor argument is false here and true in the remove flow.
						   foreach (OutgoingFileSyncInformation outgoingChangeSetInfo in outgoingChangeSetInfos)
						   {
							   AddRemoveWorkItemDialog dialog = new AddRemoveWorkItemDialog(null,
									   outgoingChangeSetInfo.sourceRepositoryURI, commandDescription, false);

							   dialog.ShowWorkItems(ScmWorkItemUtil.GetWorkItemInfos(outgoingChangeSetInfo));
						   }
					   }

				   ));
		}

		#endregion Show Associated Work Items

		#region Remove Work Items

		/// <summary>
		/// Entry point for unlinking work items; the login step runs first and removal continues in
		/// RemoveWorkItemsPostLogin.
		/// </summary>
		public static void RemoveWorkItems(String[] versionables, String sandbox, String commandDescription)
		{

			Delegate post = new System.Threading.ThreadStart(delegate()
			{
				RemoveWorkItemsPostLogin(versionables, sandbox, commandDescription);
			}); // Bug 148553: CallBack has been modified to fix this bug.

			FilesystemUtil.DoLoginOperation(sandbox, versionables, ScmWorkItemLibraryResources.RemoveWorkItems, post, true);
		}

		/// <summary>
		/// Fetches the active outgoing change sets. Then, for each one, it asks the user which
		/// linked work items to drop and starts a removal operation for that change set.
		/// </summary>
		private static void RemoveWorkItemsPostLogin(String[] versionables, String sandbox, String commandDescription)
		{
			ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.RemoveWorkItems);
			OperationRunner<System.Object, OutgoingFileSyncInformation[]> runner = new OperationRunner<object, OutgoingFileSyncInformation[]>(progressDialog);
			runner.IsBlocking = true;
			runner.CanCancel = true;
			runner.Run(new OperationRunner<System.Object, OutgoingFileSyncInformation[]>.RunWithProgress(
					delegate(System.Object obj, IProgressMonitor monitor)
					{
						try
						{
							monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.RemoveWorkItemsInProgress, 100);

							return FilesystemUtil.GetActiveOutgoingChangeSetInfo(new SubProgressMonitor(monitor, 80),
									versionables, sandbox);
						}
						finally
						{
							monitor.Done();
						}


					}), new Object(), new OperationRunner<System.Object, OutgoingFileSyncInformation[]>.RunCompleted(
					   delegate(System.Object obj, OutgoingFileSyncInformation[] outgoingChangeSetInfos, Boolean isCancelled, Exception e)
					   {
						   if (isCancelled)
						   {
							   return;
						   }
						   if (e != null)
						   {

							   ExceptionHandler.Handle(
									   ScmWorkItemLibraryResources.RemoveWorkItems,
									   ScmWorkItemLibraryResources.ErrorRemoveWorkItem, e);
						   }

						   if (outgoingChangeSetInfos == null)
						   {
							   return;
						   }

						   if (outgoingChangeSetInfos.Length == 0)
						   {
							   RTCTrace.Msg(TraceLevel.Warning, "OutgoingChangeSetInfo is of zero length");
							   return;
						   }

						   foreach (OutgoingFileSyncInformation outgoingChangeSetInfo in outgoingChangeSetInfos)
						   {
							   AddRemoveWorkItemDialog dialog = new AddRemoveWorkItemDialog(null,
									   outgoingChangeSetInfo.sourceRepositoryURI, commandDescription, true);

							   // The dialog result must be non-null, because its Length is read
							   // without a check.
							   WorkitemInfo[] removedWorkItems = dialog.GetRemovedWorkItems(ScmWorkItemUtil.GetWorkItemInfos(outgoingChangeSetInfo));

							   // Change sets with nothing chosen for removal are skipped; each of
							   // the others starts its own progress dialog, one after another.
							   if (removedWorkItems.Length != 0)
							   {
								   RemoveWorkItemsWithProgress(outgoingChangeSetInfo, removedWorkItems);
							   }
						   }
					   }

				   ));
		}

		/// <summary>
		/// 
		/// Command invocation method to remove work items from the outgoing changeset.
		/// This method shows progress during removal of work items.
		/// 
		/// </summary>
		public static void RemoveWorkItemsWithProgress(OutgoingFileSyncInformation outgoingSyncInfo, WorkitemInfo[] removedWorkItems)
		{
			// Unlike the other runners in this class, this one leaves IsBlocking and CanCancel at
			// the runner's defaults.
			ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.RemoveWorkItems);
			OperationRunner<System.Object, System.Object> runner = new OperationRunner<object, object>(progressDialog);
			runner.Run(new OperationRunner<System.Object, System.Object>.RunWithProgress(
					delegate(System.Object nullObj, IProgressMonitor monitor)
					{
						try
						{
							monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.RemoveWorkItemsInProgress, 100);

							// The removal receives all 100 units, and the null return value is
							// ignored by the completion delegate.
							RemoveWorkItems(new SubProgressMonitor(monitor, 100), outgoingSyncInfo, removedWorkItems);

							return null;
						}
						finally
						{
							monitor.Done();
						}


					}), new Object(), new OperationRunner<System.Object, System.Object>.RunCompleted(

					   delegate(System.Object obj, System.Object nullobj, Boolean cancelled, Exception error)
					   {
						   // The completion delegate only reports errors; nothing is refreshed or
						   // written to history after a removal.
						   if (cancelled)
						   {
							   return;
						   }
						   if (error != null)
						   {
							   ExceptionHandler.Handle(
									   ScmWorkItemLibraryResources.RemoveWorkItems,
									   ScmWorkItemLibraryResources.ErrorRemoveWorkItem, error);
						   }

					   }
				   ));
		}

		/// <summary>
		/// BeginWork runs before the try block, and removedWorkItems must be non-null. Per-item
		/// work is 100 divided by the item count, with a minimum of 1, so 4 items give 25 units
		/// each.
		/// </summary>
		public static void RemoveWorkItems(IProgressMonitor monitor, OutgoingFileSyncInformation outgoingSyncInfo, WorkitemInfo[] removedWorkItems)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.RemoveWorkItemsInProgress, 100);
			try
			{
				int work = 10;
				if (removedWorkItems.Length > 0)
				{
					work = 100 / removedWorkItems.Length;
					if (work <= 0)
					{
						work = 1;
					}
				}

				foreach (WorkitemInfo workItemInfo in removedWorkItems)
				{
					// Each removal targets the single change set in outgoingSyncInfo and uses the
					// work item's ID from the dialog result.
					FilesystemWorkItemClient.DefaultInstance.RemoveWorkItem(
							outgoingSyncInfo.sourceRepositoryURI, outgoingSyncInfo.sourceWorkspaceId, outgoingSyncInfo.changesetId, workItemInfo.ID,
							new SubProgressMonitor(monitor, work));

					monitor.Worked(work);
					ProgressMonitorUtil.CheckCancel(monitor);
				}
			}
			finally
			{
				monitor.Done();
			}
		}

		#endregion Remove Work Items

	}
}
