/*
 * Static helpers that run source-control actions on sandbox files (ignore rules, locks, check-in,
 * deliver, accept, undo, compare, merge, change-set comments) and gather the data those actions
 * need. Most '...WithProgress' methods open a ProgressMonitorDialog and give an OperationRunner
 * two delegates: one that does the work, and a completion delegate that receives the input,
 * result, cancel flag and exception, returns on cancel and routes errors to ExceptionHandler. The
 * work goes through the shared FilesystemClient.DefaultInstance and SyncCache.Instance.
 * Lower-level methods wrap their monitor with ProgressMonitorUtil.BeginWork, hand
 * SubProgressMonitor slices to nested calls and call Done in finally, so they can be composed
 * inside one runner.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.filesystem.rest.client;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.filesystem.rest.client.locks;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.common.util;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.client;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.scm.ui.util {
	/// <summary>
	/// This class is a helper class to facilitate one click operations on resources in the sandbox. For instance, a wizard
	/// will have its own UI and control flow logic. However FilesystemUtil will help in attaching a progressmonitor to the
	/// task.
	/// </summary>
	public class FilesystemUtil{

		/// <summary>
		/// Adds one ignore rule per pattern to the workspace under a progress dialog. Each
		/// Pattern's Location, Scope and Name become the rule's directory path, scope and pattern
		/// text, all rooted at the given sandbox. An empty pattern list still sends an empty rule
		/// array to the client.
		/// </summary>
		public static void IgnoreWithProgress(string sandbox, string repositoryUrl, string workspaceItemId, IList<Pattern>  ignorePatterns)
		{
			ProgressMonitorDialog dialog = new ProgressMonitorDialog(null, SCMUILibraryResources.IGNORE);
			OperationRunner<object, object> runner = new OperationRunner<object, object>(dialog);
			runner.Run(delegate(object ignoreNullObj, IProgressMonitor ignoreMonitor)
			{
				// The task is sized at 10 units and the whole slice goes to AddIgnorePatterns, so
				// the bar moves only as the client call reports progress.
				ignoreMonitor = ProgressMonitorUtil.BeginWork(ignoreMonitor, SCMUILibraryResources.IGNORING_RESOURCES, 10);
				try
				{
					var ignoreRules = new ParmsJazzIgnoreRule[ignorePatterns.Count];
					int ruleNumber = 0;
					foreach (Pattern pattern in ignorePatterns)
					{
						var ignoreRule = new ParmsJazzIgnoreRule();
						ignoreRule.sandboxRoot = sandbox;
						ignoreRule.directoryPath = pattern.Location;
						ignoreRule.scope = pattern.Scope;
						ignoreRule.pattern = pattern.Name;
						ignoreRules[ruleNumber++] = ignoreRule;
					}
					FilesystemClient client = FilesystemClient.DefaultInstance;
					client.AddIgnorePatterns(sandbox, repositoryUrl, workspaceItemId, ignoreRules, new SubProgressMonitor(ignoreMonitor, 10));
					return null;
				}
				finally
				{
					ignoreMonitor.Done();
				}
			}, null, delegate(object ignoreNullObj, object nullResult, bool ignoreIsCancelled, Exception ignoreError)
			{
				// A cancelled run shows nothing; only an actual exception reaches the error
				// handler, with the ignore title and the could-not-ignore message.
				if (ignoreIsCancelled) return;
				if (ignoreError != null)
				{
					ExceptionHandler.Handle(SCMUILibraryResources.IGNORE, SCMUILibraryResources.COULD_NOT_IGNORE, ignoreError);
				}
			});
		}

		/// <summary>
		/// Removes existing ignore rules. The target workspace and repository are not passed in but
		/// taken from the share of the first path, so paths must hold at least one entry. If that
		/// resource is not shared, the work ends without removing anything and without raising an
		/// error.
		/// </summary>
		public static void UnIgnoreWithProgress(string sandbox, IList<string> paths, IList<JazzIgnoreRuleDTO> ruleList)
		{
			ProgressMonitorDialog unIgnoreDialog = new ProgressMonitorDialog(null, SCMUILibraryResources.UPDATING_IGNORES);
			OperationRunner<object, object> unIgnoreOperation = new OperationRunner<object, object>(unIgnoreDialog);

			unIgnoreOperation.Run(delegate(object nullObj, IProgressMonitor monitor)
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.REMOVING_RULES, 10);
				try
				{
					FilesystemClient client = FilesystemClient.DefaultInstance;
					
					// Of the 10 units, 5 go to this property lookup and 5 to the removal call, so
					// a shared first path fills the bar to 5 and then to 10.
					ResourcePropertiesDTO properties = client.GetResourceProperties(sandbox, paths[0], new SubProgressMonitor(monitor, 5));
					if (properties.Shared)
					{
						string contextItemId = properties.Share.ContextItemId;
						string repositoryUrl = FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);

						var ignoreRules = new ParmsJazzIgnoreRule[ruleList.Count];
						int ruleNumber = 0;
						foreach (JazzIgnoreRuleDTO rule in ruleList)
						{
							var ignoreRule = new ParmsJazzIgnoreRule();
							ignoreRule.sandboxRoot = sandbox;
							// Rule paths from the DTOs are converted with PathUtil.GetResourcePath
							// before sending, whereas IgnoreWithProgress passes the pattern
							// location as given.
							ignoreRule.directoryPath = PathUtil.GetResourcePath(rule.Path);
							ignoreRule.scope = rule.Scope;
							ignoreRule.pattern = rule.Pattern;
							ignoreRules[ruleNumber++] = ignoreRule;
						}
						client.RemoveIgnorePatterns(sandbox, repositoryUrl, contextItemId, ignoreRules, new SubProgressMonitor(monitor, 5));
					}

					return null;
				}
				finally
				{
					monitor.Done();
				}
			}, null, 
			delegate(object nullObj,object nullResult, bool isCancelled, Exception error)
			{
				if (isCancelled)
					return;
				if (error != null)
					ExceptionHandler.Handle(SCMUILibraryResources.IGNORE,
					                        SCMUILibraryResources.COULD_NOT_UNIGNORE,
					                        error);
			});
		}

		/// <summary>
		/// Locks the given resources in the given streams under a progress dialog;
		/// LockResourcesOperation does the work and receives the whole 10-unit slice.
		/// </summary>
		public static void LockWithProgress(ResourcePropertiesDTO[] resources, WorkspaceWrapper[] streams)
		{
			ProgressMonitorDialog lockDialog = new ProgressMonitorDialog(null, SCMUILibraryResources.LOCKING_RESOURCES);
            OperationRunner<object, object> lockOperation = new OperationRunner<object, object>(lockDialog);

			lockOperation.Run(delegate(object nullObj, IProgressMonitor monitor)
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.APPLYING_LOCKS, 10);
				try
				{
					LockResourcesOperation.Run(resources, streams, new SubProgressMonitor(monitor, 10));
					return null;
				}
				finally
				{
					monitor.Done();
				}
			}, null, 
				delegate(object nullObj, object nullResult, bool isCancelled, Exception error)
				{
					if (isCancelled)
						return;
					if (error != null)
						ExceptionHandler.HandleException(SCMUILibraryResources.LOCKING_RESOURCES,
						                                 SCMUILibraryResources.ERROR_LOCKING_RESOURCES, error);
                });
		}
		
		/// <summary>
		/// Unlocks resources under a progress dialog and passes the UnlockResourcesResultDTO to the
		/// completion delegate, which looks only at the cancel flag and the error.
		/// </summary>
		public static void UnlockWithProgress(ResourcePropertiesDTO[] resources, WorkspaceWrapper[] streams)

		{
			// Read on the calling thread before Run is called, so UnlockResourcesOperation
			// receives this thread's dispatcher whatever thread the work delegate later runs on.
			Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
			ProgressMonitorDialog unlockDialog = new ProgressMonitorDialog(null, SCMUILibraryResources.UNLOCKING_RESOURCES);
            OperationRunner<object, UnlockResourcesResultDTO> unlockOperation = new OperationRunner<object, UnlockResourcesResultDTO>(unlockDialog);

			unlockOperation.Run(delegate(object nullObj, IProgressMonitor monitor)
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.REMOVING_LOCKS, 10);
				try
				{
					return UnlockResourcesOperation.Run(dispatcher, resources, streams, new SubProgressMonitor(monitor, 10));
				}
				finally
				{
					monitor.Done();
				}
			}, null, 
			delegate(object nullObj, UnlockResourcesResultDTO result, bool isCancelled, Exception error)
			{
				if (isCancelled)
					return ;
				if (error != null)
					ExceptionHandler.HandleException(SCMUILibraryResources.UNLOCKING_RESOURCES,
					                                 SCMUILibraryResources.ERROR_UNLOCKING_RESOURCES, error);
			});
		}

		/// <summary>
		/// Returns true when every resource is shared, has an item id and belongs to the same
		/// workspace, judged by the share's context item id. Both out values come from the first
		/// resource: its workspace id, and the repository URL looked up from its repository id.
		/// Only workspace ids are compared, not repositories. An empty array returns true with both
		/// outputs null. On a false result the outputs may already hold the first resource's
		/// values.
		/// </summary>
		public static bool AreResourcesFromSameWorkspace(ResourcePropertiesDTO[] resources, out string repositoryUrl, out string workspaceId)
		{
			repositoryUrl = null;
			workspaceId = null;
			foreach (ResourcePropertiesDTO resource in resources)
			{
				// An unshared resource, or one with a null or empty item id, ends the check at
				// once with false.
				if (!resource.Shared || String.IsNullOrEmpty(resource.ItemId))
					return false;
				// The first resource seeds the expected workspace; for example, with ids W1, W1,
				// W2 the third resource makes the method return false.
				if (workspaceId == null)
				{
					workspaceId = resource.Share.ContextItemId;
					repositoryUrl = FilesystemClient.DefaultInstance.GetRepositoryUrl(resource.Share.RepositoryId);
				}

				if (workspaceId != resource.Share.ContextItemId)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true as soon as any path's cached sync status is outgoing. It reads only
		/// SyncCache, so the answer is as current as that cache. An empty list returns false.
		/// </summary>
		public static bool HasPendingChanges(IList<string> paths)
		{
			foreach (string path in paths)
			{
				SyncInfo info = SyncCache.Instance.GetSyncStatus(path);

				if (info.Outgoing)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Fetches the properties of one resource, but only after confirming that no workspace is
		/// out of sync. The 15 units split into 5 for that check and 10 for the lookup. When the
		/// check finds out-of-sync components, the method throws WorkspaceOutofSyncException
		/// carrying their names.
		/// </summary>
		public static ResourcePropertiesDTO DoGetResourceProperties(GetResourcePropertiesArgs args, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SCMUILibraryResources.GETTING_RESOURCE_PROPERTIES, args.Path), 15);
			List<string> outOfSyncComponentNames=null;
			try
			{	

				FilesystemClient client = FilesystemClient.DefaultInstance;
				bool hasOutOfSync = AreThereOutOfSyncWorkspaces(out outOfSyncComponentNames, new SubProgressMonitor(monitor, 5));
				if (hasOutOfSync)
				{
					// Thrown inside the try so the catch below sees it and raises the mediator
					// event before the exception leaves the method.
					throw new WorkspaceOutofSyncException(FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE, outOfSyncComponentNames);
				}
				return client.GetResourceProperties(args.Sandbox, args.Path,args.ComputeFully, new SubProgressMonitor(monitor, 10));
			}
			catch (WorkspaceOutofSyncException)
			{
				// Listeners are told the sandbox and the component names collected by the check.
				// The same exception is then rethrown with its stack intact, so the caller still
				// fails.
				ScmEventMediator.DefaultInstance.OnResourcesOutOfSync(args.Sandbox, outOfSyncComponentNames);
				throw;
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// Opens a 10-unit task and asks the client whether any workspace is out of sync. The
		/// component names come back through the out parameter, and exceptions pass through
		/// unchanged.
		/// </summary>
		public static bool AreThereOutOfSyncWorkspaces(out List<string> outOfSyncComponentNames, IProgressMonitor monitor)
		{
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor,SCMUILibraryResources.Checking_outofsync_workspaces, 10);
				FilesystemClient client = FilesystemClient.DefaultInstance;
				return client.AreThereOutofSyncWorkspaces(out outOfSyncComponentNames, new SubProgressMonitor(monitor, 5));
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Shows the out-of-sync error dialog for an exception. The user action always starts with
		/// the base instruction. When the environment flag asks for navigation help, the USETAN
		/// text and USE_TAN instructions are appended, separated by spaces.
		/// </summary>
		public static void WarnOutOfSyncWorkspaces(WorkspaceOutofSyncException exp)
		{
			String userAction = FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE_UserAction;
			if (FilesystemClientEnvironment.NeedHelpToNavigateToTeamArtifacts)
			{
				userAction = userAction + " " + FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE_USETAN + " " + FilesystemClientCommonMessages.USE_TAN_Instructions;
			}
			String message = FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE;
			// Component names are de-duplicated through a HashSet, whose enumeration order is
			// unspecified. They are then listed one per line after the reload instruction and a
			// blank line; for example, components A, B, A give the instruction, an empty line,
			// then A and B each on its own line.
			if (exp.OutOfSyncComponents.Count > 0)
			{
				HashSet<string> hashSet = new HashSet<string>();
				foreach (string comp in exp.OutOfSyncComponents)
				{
					hashSet.Add(comp);
				}
				string[] outOfSyncComponents = new string[hashSet.Count];
				hashSet.CopyTo(outOfSyncComponents);
				string componentText = FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE_RELOAD_COMPONENT_INSTRUCTION + "\n\n" + String.Join("\n", outOfSyncComponents);
				message = message + " " + componentText;
			}
			MessageDetails details = new MessageDetails(message, FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE_MessageId, userAction, FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE_UserExplanation);
			MessageDialog.Error(null, FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE_Title, details);
		}
		/// <summary>
		/// Batch variant that collects every argument's path and asks the client for all properties
		/// in one call. Unlike the single-argument overload, it does no out-of-sync check and
		/// ignores ComputeFully. A null or empty array returns null after Done has run.
		/// </summary>
		public static ResourcePropertiesDTO[] DoGetResourceProperties(GetResourcePropertiesArgs[] args, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SCMUILibraryResources.GETTING_RESOURCE_PROPERTIES_LIST), 10);
			try
			{
				if (args != null && args.Length > 0)
				{
					FilesystemClient client = FilesystemClient.DefaultInstance;
					string[] paths = new string[args.Length];
					int i = 0;
					foreach (GetResourcePropertiesArgs arg in args)
					{
						paths[i++] = arg.Path;
					}
					// All paths are resolved against args[0].Sandbox, so every argument's sandbox
					// other than the first is ignored.
					return client.GetResourceProperties(args[0].Sandbox, paths, new SubProgressMonitor(monitor, 10));
				}
			}
			finally
			{
				monitor.Done();
			}
			return null;
		}

		/// <summary>
		/// Use this method to create one click checkin
		/// </summary>
		public static void CheckInChangesWithProgress(string sandbox, string[] files)
		{
			// Checks each file in separately under a single progress dialog; the check-in results
			// are not kept. Failures go to the check-in error handler unless the run was
			// cancelled.
			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.CHECKIN_TITLE);
			OperationRunner<object, object> o2 = new OperationRunner<object, object>(progress);
			o2.Run(delegate(Object nullObj, IProgressMonitor monitor)
			{
				// The task is sized at files.Length units and each file gets one, so three files
				// advance the bar in thirds.
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CHECKING_IN, files.Length);
				try
				{
					FilesystemClient client = FilesystemClient.DefaultInstance;

					foreach (string file in files)
						client.CheckInChanges(sandbox, file, new SubProgressMonitor(monitor, 1));

					return null;
				}
				finally
				{
					monitor.Done();
				}
			}, null,
				delegate(object inparam, object outparam, bool isCancelled, Exception e)
				{
				      if (isCancelled)
				      	return;
				      if (e != null)
                        com.ibm.team.foundation.ui.ExceptionHandler.Handle(SCMUILibraryResources.CHECKIN_TITLE, SCMUILibraryResources.ERROR_CHECKIN_LOCAL_CHANGES, e);
				}	
			);
		}

		/// <summary>
		/// To checkin and retrieve the created changset information
		/// </summary>
		public static void CheckInChangesAndCommentWithProgress(string sandbox, string[] files)
		{
			// Checks in each file, gathers the ids of every change set the check-ins committed,
			// and looks those change sets up. The completion delegate can then prompt once for a
			// comment and apply it to all of them.
			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.CHECKIN_TITLE);
			OperationRunner<object, OutgoingFileSyncInformation[]> o2 = new OperationRunner<object, OutgoingFileSyncInformation[]>(progress);
			o2.Run(delegate(Object nullObj, IProgressMonitor monitor)
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CHECKING_IN, files.Length);
				try
				{
					FilesystemClient client = FilesystemClient.DefaultInstance;
					List<string> commitedSets = new List<string>();
					foreach (string file in files)
					{
						var result = client.CheckInChanges(sandbox, file, new SubProgressMonitor(monitor, 1));
						// A check-in that reports itself cancelled, or lists no committed change
						// sets, adds nothing, so the id array passed to the lookup can be empty.
						if(!result.Cancelled && result.ChangeSetsCommitted != null) 
							commitedSets.AddRange(result.ChangeSetsCommitted);
					}
					return GetOutgoingChangeSetInfoFromChangeSetIds(new SubProgressMonitor(monitor, 30), commitedSets.ToArray());
				}
				finally
				{
					monitor.Done();
				}
			}, null,
				delegate(object nullObj, OutgoingFileSyncInformation[] outgoingChangeSetInfos, bool iscancelled, Exception error)
				{
					if (iscancelled)
				      	return;
				      if (error != null)
					  {
                        com.ibm.team.foundation.ui.ExceptionHandler.Handle(SCMUILibraryResources.CHECKIN_TITLE, SCMUILibraryResources.ERROR_CHECKIN_LOCAL_CHANGES, error);
						  return;
					  }
					  // A null lookup result, or an empty array, ends the flow without prompting;
					  // the empty case is also traced as a warning.
					  if (outgoingChangeSetInfos == null)
						  return;
					  if (outgoingChangeSetInfos.Length == 0)
					  {
						  RTCTrace.Msg(TraceLevel.Warning, "CheckInChangesAndCommentWithProgress : Obtained empty changeset information..cannot continue");
						  return;
					  }
					  string comment;
					  string old = String.Empty;
					 
					  // The dialog is prefilled from the first change set's comment, or an empty
					  // string when that entry or its comment is missing. If the user confirms,
					  // the chosen comment is applied to every change set returned, not just the
					  // first.
					  if (outgoingChangeSetInfos[0] != null)
						old = ((String.IsNullOrEmpty(outgoingChangeSetInfos[0].changeSetComment))? "": outgoingChangeSetInfos[0].changeSetComment);
					  bool isOK = GetChangeSetComment(old, out comment);
					  if (isOK)
					  {
						  SetChangesetCommentWithProgress(outgoingChangeSetInfos, comment);
					  }

				});
		}

		/// <summary>
		/// Delivers the given outgoing changes using caller-supplied dilemma handlers. These tell
		/// the client how to treat deliver, pending-change, out-of-sync, sandbox-update and
		/// history-reordering cases. The 100-unit task gives 10 units to the out-of-sync check and
		/// 70 to the delivery. The DeliverResultDTO reaches the completion delegate, but only the
		/// error and cancel flag are used.
		/// </summary>
		public static void DeliverFiles(string sandbox, ParmsDeliverDilemmaHandler deliverDilemmaHandler, 
			ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler, ParmsOutOfSyncInstructions outOfSyncInstructions,
		 	ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler, ParmsDeliveryRequiresHistoryReorderingDilemmaHandler deliveryRequiresHistoryReorderingDilemmaHandler, OutgoingFileSyncInformation[] syncInfos)
		{
			// Start of the operation
			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.DELIVER_TITLE);
			OperationRunner<object, DeliverResultDTO> o2 = new OperationRunner<object, DeliverResultDTO>(progress);
			o2.Run(delegate(Object nullObj, IProgressMonitor monitor)
			       	{
						monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.Deliver_Files,100);

						try
						{
							FilesystemClient client = FilesystemClient.DefaultInstance;
							List<string> outOfSyncComponentNames;
							// Delivery is refused up front when any workspace is out of sync; the
							// exception carries the component names for the warning dialog.
							bool hasOutOfSync = AreThereOutOfSyncWorkspaces(out outOfSyncComponentNames, new SubProgressMonitor(monitor, 10));
							if (hasOutOfSync)
							{
								throw new WorkspaceOutofSyncException(FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE, outOfSyncComponentNames);
							}
							DeliverResultDTO result = client.DeliverFiles(sandbox, deliverDilemmaHandler, pendingChangesDilemmaHandler, outOfSyncInstructions, sandboxUpdateDilemmaHandler, deliveryRequiresHistoryReorderingDilemmaHandler, syncInfos, new SubProgressMonitor(monitor, 70));
				
							return result;
				
						}
						finally
						{	
                   			monitor.Done();
						}	
						
			    }, null, 
				delegate(object nullObj, DeliverResultDTO dto, bool cancelled, Exception e)
				{
				    if (cancelled)
				    	return;
				      if (e != null)
				      {
				      	// Out-of-sync failures get the dedicated warning, with component names and
				      	// reload guidance, instead of the generic deliver-failed report.
				      	if (e is WorkspaceOutofSyncException)
				      	{
				      		FilesystemUtil.WarnOutOfSyncWorkspaces(e as WorkspaceOutofSyncException);
				      		return;
				      	}
						com.ibm.team.foundation.ui.ExceptionHandler.Handle(SCMUILibraryResources.DELIVER_FAILED_TITLE, SCMUILibraryResources.DELIVER_FAILED, e);
				      }
					return ;
	
				});
		}
		
		/// <summary>
		/// Simpler deliver without dilemma handlers. It runs the same up-front out-of-sync check
		/// (10 units), then the client's two-argument deliver (80 units). The completion makes the
		/// same split between the out-of-sync warning and the generic failure report.
		/// </summary>
		public static void DeliverFiles(string sandbox, OutgoingFileSyncInformation[] files)
		{
			// Start of the operation
			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.DELIVER_TITLE);
			OperationRunner<object,object> o2 = new OperationRunner<object,object>(progress);
			o2.Run(delegate(Object nullObj, IProgressMonitor monitor)
			       	{
						monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.Deliver_Files,100);

						try
						{
							List<string> outOfSyncComponentNames;
							bool hasOutOfSync = AreThereOutOfSyncWorkspaces(out outOfSyncComponentNames, new SubProgressMonitor(monitor, 10));
							if (hasOutOfSync)
							{
								throw new WorkspaceOutofSyncException(FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE, outOfSyncComponentNames);
							}
							FilesystemClient client = FilesystemClient.DefaultInstance;
							client.DeliverFiles(sandbox, files, new SubProgressMonitor(monitor, 80));
							return null;
				
						}
						finally
						{	
                   			monitor.Done();
						}	
						
			    }, null, 
				delegate(object args, object result, bool isCancelled, Exception error)
				{
				    if (isCancelled)
				    	return;
				      if (error != null)
				      {
				      	if (error is WorkspaceOutofSyncException)
				      	{
				      		FilesystemUtil.WarnOutOfSyncWorkspaces(error as WorkspaceOutofSyncException);
				      		return;
				      	}
						com.ibm.team.foundation.ui.ExceptionHandler.Handle(SCMUILibraryResources.DELIVER_FAILED_TITLE, SCMUILibraryResources.DELIVER_FAILED, error);
				      }
	
				});
		}

		/// <summary>
		/// Runs SetChangesetComment under its own progress dialog. A null comment or null info
		/// array returns before any dialog is created, while an empty comment string is still
		/// applied. The completion reports any error and does not test the cancel flag first.
		/// </summary>
		public static void SetChangesetCommentWithProgress(OutgoingFileSyncInformation[] outgoingSyncInfos, string changeSetComment)
		{
			if (changeSetComment == null || outgoingSyncInfos == null)
				return;
			ProgressMonitorDialog dialog = new ProgressMonitorDialog(null, SCMUILibraryResources.SETTING_CHANGESET_COMMENT);
			OperationRunner<object, object> runner = new OperationRunner<object, object>(dialog);
			runner.Run(delegate(object nullObj, IProgressMonitor monitor)
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.SETTING_CHANGESET_COMMENT, 100);
				try
				{
					SetChangesetComment(outgoingSyncInfos, changeSetComment, 
					                    new SubProgressMonitor(monitor, 80));
					return null;
				}
				finally
				{
					monitor.Done();
				}
			}, null, delegate(object inparms, object outparms, bool isCancelled, Exception e)
				{
				if (e != null)
					ExceptionHandler.HandleException(SCMUILibraryResources.SETTING_CHANGESET_COMMENT,SCMUILibraryResources.ERROR_SETTING_CHANGESET_COMMENT ,e);
				});
		}


		/// <summary>
		/// This method is meant to be called on a separate thread that does not have UI progress governing it
		/// </summary>
		public static void SetChangesetComment(OutgoingFileSyncInformation[] outgoingSyncInfos, string changeSetComment, IProgressMonitor monitor)
		{
			// Builds one comment request per outgoing change set, pairing its change-set id with
			// its source repository URI, and sends them all in one batch. BeginWork runs before
			// the null check, so the finally block calls Done on the wrapped monitor in every
			// case. 20 units are marked after building and 80 go to the client call, making 100.
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.SETTING_CHANGESET_COMMENT, 100);
				if (changeSetComment == null || outgoingSyncInfos == null)
					return;
				List<ParmsSetChangeSetComment> changeSetCommentParameters = new List<ParmsSetChangeSetComment>();
				foreach (OutgoingFileSyncInformation osyncinfo in outgoingSyncInfos)
				{
					ParmsSetChangeSetComment comment = new ParmsSetChangeSetComment();
					comment.changeSet = new ParmsChangeSet();
					comment.changeSet.changeSetItemId = osyncinfo.changesetId;
					comment.changeSet.repositoryUrl = osyncinfo.sourceRepositoryURI;
					comment.comment = changeSetComment;
					changeSetCommentParameters.Add(comment);
				}
				monitor.Worked(20);
				FilesystemClient.DefaultInstance.SetChangeSetComment(changeSetCommentParameters.ToArray(), new SubProgressMonitor(monitor, 80));
			}
			finally
			{
				monitor.Done();
			}
		}
		
		/// <summary>
		/// This method will be useful if the caller already has the changesets information
		/// </summary>
		public static void SetChangesetComment(string changeSetId, string repoUrl, string changeSetComment, IProgressMonitor monitor)
		{
			// Sets the comment on one known change set. The monitor goes to the client as is,
			// without BeginWork, and Done is called on it here afterwards. Callers therefore pass
			// a monitor this method may finish, such as a SubProgressMonitor slice.
			try
			{
				var setComment = new ParmsSetChangeSetComment();
				setComment.changeSet = new ParmsChangeSet();
				setComment.changeSet.changeSetItemId = changeSetId;
				setComment.changeSet.repositoryUrl = repoUrl;
				setComment.comment = changeSetComment;
				FilesystemClient.DefaultInstance.SetChangeSetComment(setComment, monitor);
			}
			finally
			{
				monitor.Done();
			}
		}
		
		/// <summary>
		/// Accepts incoming change sets and baselines into the sandbox under a progress dialog,
		/// leaving the client to its default dilemma handling. The result and outcome go to
		/// PostAcceptFiles, along with the versionable paths used for the conflict check.
		/// </summary>
		public static void AcceptFiles(string sandbox, string[] versionablePaths, IncomingFileSyncInformation[] fileChangeSetSyncInfos, IncomingBaselineInformation[] baselineSyncInfos)
		{

			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.ACCEPT_TITLE);
			OperationRunner<object,WorkspaceUpdateResultDTO> o2 = new OperationRunner<object,WorkspaceUpdateResultDTO>(progress);
			o2.Run(delegate(Object nullObj, IProgressMonitor monitor)
				{
					monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ACCEPT_FILES, 100);
					try
					{
						FilesystemClient client = FilesystemClient.DefaultInstance;
						return client.AcceptFiles(sandbox, fileChangeSetSyncInfos, baselineSyncInfos, new SubProgressMonitor(monitor, 80));
					}
					finally
					{	
                   		monitor.Done();
					}
			    }, null, 
				delegate(object nullObj, WorkspaceUpdateResultDTO dto, bool cancelled, Exception e)
				{
					PostAcceptFiles(sandbox, versionablePaths, dto, cancelled, e);
				});		
		}

		/// <summary>
		/// Accept with explicit dilemma handlers for workspace update, pending changes, out-of-sync
		/// shares and sandbox update. Apart from those handlers it matches AcceptFiles, including
		/// the shared PostAcceptFiles handling.
		/// </summary>
		public static void AcceptWithDilemmas(string sandbox, string[] versionablePaths, IncomingFileSyncInformation[] fileChangeSetSyncInfos, IncomingBaselineInformation[] incomingBaselineSyncInfos, ParmsWorkspaceUpdateDilemmaHandler workspaceUpdateDilemma, 
		                                      ParmsPendingChangesDilemmaHandler pendingChangesDilemma, ParmsOutOfSyncInstructions outOfSyncInstructionsDilemma, ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemma)
		{

			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.ACCEPT_TITLE);
			OperationRunner<object,WorkspaceUpdateResultDTO> o2 = new OperationRunner<object,WorkspaceUpdateResultDTO>(progress);
			o2.Run(delegate(Object nullObj, IProgressMonitor monitor)
				{
					monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ACCEPT_FILES, 100);
					try
					{
						FilesystemClient client = FilesystemClient.DefaultInstance;
						
						return client.AcceptFiles(sandbox, fileChangeSetSyncInfos, incomingBaselineSyncInfos, workspaceUpdateDilemma,
						pendingChangesDilemma, outOfSyncInstructionsDilemma, sandboxUpdateDilemma, new SubProgressMonitor(monitor, 80));
					}
					finally
					{	
                   		monitor.Done();
					}
			    }, null, 
				delegate(object nullObj, WorkspaceUpdateResultDTO dto, bool cancelled, Exception e)
				{
					PostAcceptFiles(sandbox, versionablePaths, dto, cancelled, e);
				});				
		}

		/// <summary>
		/// Interprets an accept outcome. Cancel ends the method at once. An exception is reported
		/// but does not stop processing, so a non-null dto is still examined. Each problem group in
		/// the dto shows its own error dialog, so one accept can raise several dialogs in a row.
		/// Whenever a dto is present, the method ends by running WarnOnConflict on the versionable
		/// paths.
		/// </summary>
		public static void PostAcceptFiles(string sandbox, string[] versionables, WorkspaceUpdateResultDTO dto, bool cancelled, Exception e)
		{
			 if (cancelled)
		        return;
		      if (e != null)
		      {
				com.ibm.team.foundation.ui.ExceptionHandler.Handle(SCMUILibraryResources.ACCEPT_TITLE, SCMUILibraryResources.ACCEPT_FAILED, e);
		      }
		      if (dto == null)
		        return ;
		      if (dto.CommitDilemma != null)
		      {
		        // A non-empty list in any of these groups sends the user to pending changes:
		        // broken links, encoding failures, line delimiter failures, non-interoperable
		        // links, or shareables whose predecessor was deleted.
		        if (dto.CommitDilemma.BrokenLinks != null && dto.CommitDilemma.BrokenLinks.Length > 0 || 
		        	  (dto.CommitDilemma.EncodingFailures != null && dto.CommitDilemma.EncodingFailures.Length > 0) ||
		        	  (dto.CommitDilemma.LineDelimiterFailures != null && dto.CommitDilemma.LineDelimiterFailures.Length > 0) ||
		        	  (dto.CommitDilemma.NonInteroperableLinks != null && dto.CommitDilemma.NonInteroperableLinks.Length > 0) ||
		        	  (dto.CommitDilemma.PredecessorDeletedShareables != null && dto.CommitDilemma.PredecessorDeletedShareables.Length > 0))
		        {
					com.ibm.team.foundation.ui.MessageDialog.Error(null,SCMUILibraryResources.ACCEPT_TITLE, new MessageDetails(SCMUILibraryResources.ACCEPT_FAILED_USE_PC));
		        }
		      }
		      // Configurations with changes not yet checked in are reported with the
		      // ACCEPT_FAILED_UNRESOLVED text, followed by the USE_PC text on a new line.
		      if (dto.ConfigurationsWithUncheckedInChanges != null && dto.ConfigurationsWithUncheckedInChanges.Length > 0)
		      {
				com.ibm.team.foundation.ui.MessageDialog.Error(null,SCMUILibraryResources.ACCEPT_TITLE, new MessageDetails(SCMUILibraryResources.ACCEPT_FAILED_UNRESOLVED + "\n" + SCMUILibraryResources.USE_PC));
		      }
		      if (dto.SandboxUpdateDilemma != null) 
		      {
                
                // Content backed up to the shed, or shareables whose content was deleted during
                // the sandbox update, also send the user to pending changes.
                if (dto.SandboxUpdateDilemma.BackedUpToShed != null && dto.SandboxUpdateDilemma.BackedUpToShed.Length > 0 
		        	        || (dto.SandboxUpdateDilemma.DeletedContentShareables != null && dto.SandboxUpdateDilemma.DeletedContentShareables.Length > 0))
		        {
						com.ibm.team.foundation.ui.MessageDialog.Error(null, SCMUILibraryResources.ACCEPT_TITLE, new MessageDetails(SCMUILibraryResources.ACCEPT_FAILED_USE_PC));
		      	}
		      }
		      if (dto.UpdateDilemma != null)
		      {
		        // Items inaccessible for update, or sibling shares waiting to be added, raise the
		        // same pending-changes error.
		        if (dto.UpdateDilemma.InaccessibleForUpdate != null && dto.UpdateDilemma.InaccessibleForUpdate.Length > 0 
		              || (dto.UpdateDilemma.SiblingSharesToAdd != null && dto.UpdateDilemma.SiblingSharesToAdd.Length > 0))
		       {
		        	com.ibm.team.foundation.ui.MessageDialog.Error(null, SCMUILibraryResources.ACCEPT_TITLE, new MessageDetails(SCMUILibraryResources.ACCEPT_FAILED_USE_PC));
		       }
		      }
			 if (dto.OutOfSyncShares != null && dto.OutOfSyncShares.Length > 0)
		      {
				com.ibm.team.foundation.ui.MessageDialog.Error(null,SCMUILibraryResources.ACCEPT_TITLE, new MessageDetails(SCMUILibraryResources.ACCEPT_FAILED_USE_PC));
		      }
			 WarnOnConflict(versionables, sandbox);
				return ;
		}

		/// <summary>
		/// Runs CheckFilesInConflict in a blocking, cancellable progress dialog. If any path is in
		/// conflict, it shows an error whose user action depends on the client mode.
		/// </summary>
		public static void WarnOnConflict(string[] versionablePaths, string sandbox)
		{
			ProgressMonitorDialog mmDialog = new ProgressMonitorDialog(null, SCMUILibraryResources.CHECKING_FOR_CONFLICTS);
			OperationRunner<object,bool> checkConflicts = new OperationRunner<object,bool>(mmDialog);
			checkConflicts.IsBlocking = true;
			checkConflicts.CanCancel = true;
			checkConflicts.Run(delegate(object nullObj, IProgressMonitor monitor)
				{
					try
					{
						monitor = ProgressMonitorUtil.BeginWork(monitor, CommonMessages.OPERATION_PROGRESS_MESSAGE, 100);
						return CheckFilesInConflict(versionablePaths,sandbox, new SubProgressMonitor(monitor, 90));
					}
					finally
					{	
                   		monitor.Done();
					}
			    }, new object(),
			    delegate(object nullObj, bool isInConflict, bool isCancelled, Exception error)
			    {			
			    	if (isCancelled)
				      return;
			    	if (error != null)
			    	{
						ExceptionHandler.Handle(SCMUILibraryResources.CHECKING_FOR_CONFLICTS,
						                        SCMUILibraryResources.CHECKING_FOR_CONFLICTS_ERROR, error);
						return;
			    	}
			    	if (isInConflict)
					{						
			    		string userAction = String.Empty;
			    		// Basic mode uses a single basic-mode action text. Other modes use the
			    		// pending changes view action, with navigation instructions appended when
			    		// the environment asks for them.
			    		if (ModeOfOperation.Basic ==(ClientEnvironment.ModeOfOperation))			
							userAction = FilesystemClientCommonMessages.CONFLICT_STATE_USE_UserAction_BASIC_MODE;
			    		else
			    		{
							userAction = FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_UserAction;
							if (FilesystemClientEnvironment.NeedHelpToNavigateToPendingChanges)
							{
								userAction = FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_UserAction + " " + FilesystemClientCommonMessages.NAVIGATE_PC_VIEW_INSTRUCTION;
							}
			    		}
						MessageDetails details = new MessageDetails(FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW, FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_MessageId, userAction, FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_UserExplanation);
						MessageDialog.Error(null, FilesystemClientCommonMessages.CONFLICT_STATE_USE_PC_VIEW_Title, details);
					}
			    });
		}

		/// <summary>
		/// Checks if the versionables are in conflict or not
		/// </summary>
		public static bool CheckFilesInConflict(string[] versionablePaths, string sandbox, IProgressMonitor monitor)
		{
			// Returns true at the first non-null path whose sync status is CONFLICT. Null entries
			// are skipped, a null array returns false, and a path whose status has no value counts
			// as not in conflict. Each path takes a 30-unit slice for properties and a 50-unit
			// slice for sync status.
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CHECKING_FOR_CONFLICTS, 100);
				if (versionablePaths == null)
					return false;
				
				foreach (string versionable in versionablePaths)
				{
					if(versionable != null)
					{
						FilesystemClient client = FilesystemClient.DefaultInstance;
						client.GetResourceProperties(sandbox,versionable, new SubProgressMonitor(monitor, 30));
						FilesystemClient.SyncStatus? status = client.GetSyncStatus(sandbox, versionable,new SubProgressMonitor(monitor, 50));
						if(status.HasValue)
						{
							// A nullable holding CONFLICT is compared with the nullable status;
							// the HasValue test above has already excluded a null status.
							FilesystemClient.SyncStatus? value = FilesystemClient.SyncStatus.CONFLICT;
							if(status == value)
							{	
								return true;
							}
						}
					}
				}
				return false;
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// Reverts local changes to the listed versionables in one component of a workspace by
		/// sending a single undo request. Out-of-sync and sandbox-update behaviour come from the
		/// instructions of freshly created dilemma objects. Progress totals 100: 10 at the start,
		/// 80 for the client call and 10 in the finally block. A null result, or one without
		/// out-of-sync shares, returns true. Out-of-sync shares are handed to the out-of-sync
		/// dilemma to show, and the method returns false.
		/// </summary>
		public static bool UndoLocalChanges(ITeamRepository repository, string workspaceId, string componentId, List<string> versionableIds, string sandbox, IProgressMonitor monitor)
		{
			OutOfSyncDilemma outOfSyncDilemmaHandler = new OutOfSyncDilemma();
			UpdateSandboxDilemma sandboxUpdateDilemmaHandler = new UpdateSandboxDilemma();
			monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.UNDOING_LOCAL_CHANGES, 100);
			try
			{
				monitor.Worked(10);
				FilesystemClient client = FilesystemClient.DefaultInstance;
				ParmsUndoLocalChanges parms = new ParmsUndoLocalChanges();
				parms.undoRequests = new ParmsUndoLocalChangesRequest[1];
				ParmsUndoLocalChangesRequest request = new ParmsUndoLocalChangesRequest();
				parms.undoRequests[0] = request;
				request.componentItemId = componentId;
				request.sandboxPath = sandbox;
				request.workspace = new ParmsWorkspace();
				request.workspace.repositoryUrl = repository.ConnectionInfo.RepositoryURI;
				request.workspace.workspaceItemId = workspaceId;
				// Ids are copied in list order; an empty list sends an empty id array.
				request.versionableItemIds = new string[versionableIds.Count];
				int i = 0;
				foreach (string vId in versionableIds)
				{
					request.versionableItemIds[i] = vId;
					i++;
				}
				parms.outOfSyncInstructions = outOfSyncDilemmaHandler.Instruction;
				parms.sandboxUpdateDilemmaHandler = sandboxUpdateDilemmaHandler.Instruction;
				UndoLocalChangesResultDTO result = client.UndoLocalChanges(sandbox, parms, new SubProgressMonitor(monitor, 80));
				if (result == null)
				{
					return true;
				}
				else if (result.OutOfSyncShares != null)			
				{
					outOfSyncDilemmaHandler.Handle(null,SCMUILibraryResources.UNDO_LOCAL_CHANGES_TITLE, result.OutOfSyncShares);
					return false;
				}
				return true;
			}
			finally
			{
				monitor.Worked(10);
				monitor.Done();
			}	
		}
		/// <summary>
		/// Runs UndoLocalChanges inside a progress dialog and passes null as the completion
		/// delegate, so this method acts on neither the boolean result nor any error.
		/// </summary>
		public static void UndoLocalChangesWithProgress(ITeamRepository repository, string workspaceId, string componentId, List<string> versionableIds, string sandbox)
		{

			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.UNDO_TITLE);
			OperationRunner<object,object> undoLocalOperationRunner = new OperationRunner<object,object>(progress);
			undoLocalOperationRunner.Run(delegate(object nullObj, IProgressMonitor monitor)
				{
					return UndoLocalChanges( repository,workspaceId, componentId, versionableIds, sandbox, monitor);	
			    }, null, null);		
		}
		/// <summary>
		/// This method will undo check in the given change set to the workspace
		/// </summary>
		/// <param name="repository">repository url of the change set and workspace, the urls should be the same</param>
		/// <param name="workspaceId">Workspace item id that should be sync'ed</param>
		/// <param name="componentId">Component id of the change set</param>
		/// <param name="versionableIds">List of versionables included in the change set</param>
		/// <param name="changesetId">The change set to be undone for the given versionables</param>
		/// <param name="sandbox">sandbox to be updated</param>
		/// <param name="monitor">Progress monitor to be used</param>
		/// <returns>if the undo was completed or not</returns>
		public static bool UndoCheckedInChanges(ITeamRepository repository, string workspaceId, string componentId, List<string> versionableIds, string changesetId,string sandbox, IProgressMonitor monitor)
		{
			// Uses the same progress split (10, 80, 10) and result rules as UndoLocalChanges. The
			// request undoes one checked-in change set, restricted to the given versionable ids,
			// in the given workspace.
			OutOfSyncDilemma outOfSyncDilemmaHandler = new OutOfSyncDilemma();
			UpdateSandboxDilemma sandboxUpdateDilemmaHandler = new UpdateSandboxDilemma();
			monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.UNDOING_LOCAL_CHANGES, 100);
			try
			{
				monitor.Worked(10);
				FilesystemClient client = FilesystemClient.DefaultInstance;
				ParmsUndoCheckedInChanges parms = new ParmsUndoCheckedInChanges();
				parms.changesToUndo = new ParmsUndoChanges[1];
				parms.changesToUndo[0] = new ParmsUndoChanges();
				parms.workspace = new ParmsWorkspace();
				parms.workspace.repositoryUrl = repository.ConnectionInfo.RepositoryURI;
				parms.workspace.workspaceItemId = workspaceId;
				parms.changesToUndo[0].changeSetItemId = changesetId;
				parms.changesToUndo[0].versionableItemIds = new string[versionableIds.Count];
				int i = 0;
				foreach (string vId in versionableIds)
				{
					parms.changesToUndo[0].versionableItemIds[i] = vId;
					i++;
				}
				parms.outOfSyncInstructions = outOfSyncDilemmaHandler.Instruction;
				parms.sandboxUpdateDilemmaHandler = sandboxUpdateDilemmaHandler.Instruction;
				UndoCheckedInChangesResultDTO result = client.UndoCheckedInChanges(sandbox, parms, new SubProgressMonitor(monitor, 80));
				if (result == null)
				{
					return true;
				}
				else if (result.OutOfSyncShares != null)			
				{
					outOfSyncDilemmaHandler.Handle(null,SCMUILibraryResources.UNDO_LOCAL_CHANGES_TITLE, result.OutOfSyncShares);
					return false;
				}
				return true;
			}
			finally
			{
				monitor.Worked(10);
				monitor.Done();
			}	
		}
		
		/// <summary>
		/// This method will undo checkin the change set on background, a progress monitor will show for the progress
		/// </summary>
		public static void UndoCheckedInChangesWithProgress(ITeamRepository repository, string workspaceId, string componentId, List<string> versionableIds, string changesetId, string sandbox)
		{
			// Like UndoLocalChangesWithProgress, it passes no completion delegate, so this method
			// does nothing with the result or with errors.
			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.UNDO_TITLE);
			OperationRunner<object,object> undoLocalOperationRunner = new OperationRunner<object,object>(progress);
			undoLocalOperationRunner.Run(delegate(object nullObj, IProgressMonitor monitor)
				{
					return UndoCheckedInChanges( repository, workspaceId, componentId, versionableIds, changesetId, sandbox, monitor);	
			    }, null, null);		
		}

		/// <summary>
		/// Opens a compare of the local file against its previous state. The 10 units split 1 for
		/// properties, 1 for the sandbox path and 8 for opening the editor.
		/// </summary>
		public static void CompareWithProgress(string sandbox, string file)
		{
			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.CompareWithPrevious);
			OperationRunner<object, object> experiment = new OperationRunner<object, object>(progress);
			experiment.Run(delegate(Object nullObj, IProgressMonitor monitor)
			               	{
			               		monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.COMPARING, 10);
			               		try
			               		{
			               			FilesystemClient client = FilesystemClient.DefaultInstance;
			               			ResourcePropertiesDTO properties = client.GetResourceProperties(sandbox, file, new SubProgressMonitor(monitor, 1));
			               			if (properties.Shared)
			               			{
										string repositoryURL = FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
										string itemId = properties.ItemId;
										string previousStateId;
										// When the client finds no previous state id for the item,
										// the resource's current state id is used instead.
										if(!client.GetPreviousStateId(itemId, out previousStateId))
										{
											previousStateId = properties.StateId;
										}
			               			    string localFileLocation = client.GetSandboxPath(sandbox, file, new SubProgressMonitor(monitor, 1));
			               				OpenCompareEditor.OpenOnChangeAndLocal(repositoryURL, sandbox, itemId,previousStateId, localFileLocation, properties.VersionableItemType,new SubProgressMonitor(monitor,8));
			               			}
			               			else
			               			{
			               				// An unshared file has no repository state to compare
			               				// against, so the work fails with this message and the
			               				// completion reports it through the compare error handler.
			               				throw new Exception(SCMUILibraryResources.NO_REMOTE_FILE);
			               			}
			               			return null;
			               		}
			               		finally
			               		{
			               			monitor.Done();
			               		}
			               	}, null,
			                   delegate(object nullObj, object nullResult, bool isCancelled, Exception error)
			                   {
			                   	if (isCancelled)
			                   		return;
			                   	if (error != null)
			                   		ExceptionHandler.Handle(SCMUILibraryResources.CompareWithPrevious,
			                   		                        SCMUILibraryResources.COULD_NOT_COMPARE_PREVIOUS, error);
			                   });
		}

		/// <summary>
		/// Compares the local file with the state an incoming change would produce. It finds the
		/// file's incoming change set in SyncCache and scans its folders for the first change whose
		/// versionable id equals the file's item id. It then opens the compare editor on that
		/// change's after-state. An unshared file, missing incoming info or no matching change
		/// opens nothing.
		/// </summary>
		public static void CompareIncomingWithPreviousProgress(string sandbox, string filePath)
		{
		  ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.CompareWithIncoming);
		  OperationRunner<object,object> experiment = new OperationRunner<object,object>(progress);
		 experiment.IsBlocking = true;
		 experiment.CanCancel = true;
			bool isDeleted = false;
		  experiment.Run(delegate(object inparms, IProgressMonitor monitor)
	           {
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.COMPARING, 100);
			  	try
				{
					var resourceProperties = FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, filePath, new SubProgressMonitor(monitor, 40));
					if (resourceProperties.Shared)
					{
							IncomingFileSyncInformation[] incomingFileSyncInfos;
							SyncCache.Instance.GetChangesetDataForIncomingFiles(new [] {filePath}, new[] {resourceProperties.ItemId}, out incomingFileSyncInfos, new SubProgressMonitor(monitor, 40));
							string compareToStateId = string.Empty;
							if (incomingFileSyncInfos != null && incomingFileSyncInfos.Length > 0 && incomingFileSyncInfos[0] != null)
							{
								var incomingFileSyncInfo = incomingFileSyncInfos[0];
								foreach (ChangeFolderSyncDTO folder in incomingFileSyncInfo.changeSetSyncDTO.Changes)
								{
									foreach(ChangeSyncDTO change in folder.Changes)
									{
										// Changes for other versionables are skipped. The first
										// match sets the after-state id and breaks the inner loop;
										// the non-empty id then breaks the outer loop.
										if (change.VersionableItemId != resourceProperties.ItemId) continue;
										isDeleted = change.DeleteType;
										compareToStateId = change.AfterStateId;
										break;
									}
									if (!String.IsNullOrEmpty(compareToStateId))
										break;
								}
		
								if (!string.IsNullOrEmpty(compareToStateId))
								{
									var repositoryURL = FilesystemClient.DefaultInstance.GetRepositoryUrl(resourceProperties.Share.RepositoryId);
									var localFileLocation = FilesystemClient.DefaultInstance.GetSandboxPath(sandbox, filePath, new SubProgressMonitor(monitor, 1));
									OpenCompareEditor.OpenOnChangeAndLocal(repositoryURL, sandbox, resourceProperties.ItemId, compareToStateId, localFileLocation, new SubProgressMonitor(monitor, 20));
								}
							}
					 }
				  }
				  finally
				  {
					monitor.Done();
				  }
				  // Returns the input object unchanged. The completion returns on cancel and on
				  // error alike without showing anything.
				  return inparms;
			  }, new object(),
			  delegate(object inparms, object outparms, bool isCancelled, Exception exp)
			  {			
			    if (isCancelled)
				    return;
			    if (exp != null)
				    return;
			  });
		}

		/// <summary>
		/// Opens the merge editor for a conflicted file. It looks up conflict data for the file's
		/// item id in SyncCache and opens the first conflict by its conflict id. Unshared files, or
		/// files without conflict data, open nothing. The dialog blocks and can be cancelled.
		/// </summary>
		public static void ConflictCompareWithProgress(string sandbox, string file)
		{
			ProgressMonitorDialog mmDialog = new ProgressMonitorDialog(null, SCMUILibraryResources.Merge);
			OperationRunner<object, object> experiment = new OperationRunner<object, object>(mmDialog);
			experiment.IsBlocking = true;
			experiment.CanCancel = true;
			experiment.Run(delegate(object inparms, IProgressMonitor monitor)
			               	{
			               		monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.OpeningForMerge, 10);
			               		try
			               		{
			               			FilesystemClient client = FilesystemClient.DefaultInstance;
			               			ResourcePropertiesDTO properties = client.GetResourceProperties(sandbox,file, new SubProgressMonitor(monitor,1));
			               			if(properties.Shared)
			               			{
										List<ConflictFileSyncInfo> conflictFileSyncInfo;
										SyncCache.Instance.GetConflictChangesDataById(new List<string> {properties.ItemId}, out conflictFileSyncInfo, new SubProgressMonitor(monitor, 50));							
			               				if (conflictFileSyncInfo != null && conflictFileSyncInfo.Count > 0 && conflictFileSyncInfo[0] != null)
			               				{
			               					var info = conflictFileSyncInfo[0];
			               					OpenCompareEditor.ToMerge(sandbox, info.conflictId, new SubProgressMonitor(monitor, 50));
			               				}
			               			}
			               		}
			               		finally
			               		{
			               			monitor.Done();
			               		}
			               		return inparms;
			               	}, new object(),
				delegate(object inparms, object outparms, bool isCancelled, Exception exp)
			    {			
			    	if (isCancelled)
				return;
			    	if (exp != null)
						ExceptionHandler.HandleException(SCMUILibraryResources.Merge, SCMUILibraryResources.ErrorOpeningMergeEditor, exp);
			    });
		}

		/// <summary>
		/// Returns the distinct repository URLs behind the given paths in first-seen order, looking
		/// up each path's properties with one unit per path. Null or empty input returns an empty
		/// array without touching the monitor. Paths with no properties or no share are traced as
		/// warnings and skipped; for example, paths in repositories X, X, Y give [X, Y].
		/// </summary>
		public static string[] GetRepositoryURLs(string sandbox, IList<string> paths, IProgressMonitor monitor)
		{
			List<string> repoUrlsList = new List<string>();
			if (paths == null)
				return  repoUrlsList.ToArray();
			
			if (paths.Count == 0)
				return repoUrlsList.ToArray();
			
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, CommonMessages.OPERATION_PROGRESS_MESSAGE, paths.Count);

				foreach (string path in paths)
				{
					
					ResourcePropertiesDTO rDto = FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, path, new SubProgressMonitor(monitor, 1));
					
					if (rDto != null && rDto.Share != null)
					{
						string repoUrl = FilesystemClient.DefaultInstance.GetRepositoryUrl(rDto.Share.RepositoryId);
						// Null URLs are dropped, and the Contains test keeps the list free of
						// duplicates.
						if (repoUrl != null && ! repoUrlsList.Contains(repoUrl))
							repoUrlsList.Add(repoUrl);
					}
					else
					{
						RTCTrace.Msg(TraceLevel.Warning, "Obtained null resourceDTO");
					}
				}
			}
			finally
			{
				monitor.Done();
			}
			return repoUrlsList.ToArray();
		}

		/// <summary>
		/// Maps sandbox paths to versionable item ids through one batch property lookup; the output
		/// array is index-aligned with the properties array. Progress is 30 units after building
		/// the arguments, 30 for the lookup and 40 at the end, making 100.
		/// </summary>
		public static string[] GetVersionableIds(IProgressMonitor monitor, IList<string> versionables, string sandbox)
		{
			string[] versionableIds = new List<string>().ToArray();
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.GETTING_RESOURCE_PROPERTIES, 100);
				var args = new GetResourcePropertiesArgs[versionables.Count];
				int i = 0;
				foreach (string path in versionables)
				{
					var argInfo = new GetResourcePropertiesArgs(sandbox, path);
					args[i++] = argInfo;
				}
				monitor.Worked(30);
	
				ResourcePropertiesDTO[] versionableProperties = DoGetResourceProperties(args, new SubProgressMonitor(monitor, 30));

				i = 0;
				versionableIds = new string[versionableProperties.Length];
				foreach (ResourcePropertiesDTO dto in versionableProperties)
				{
					versionableIds[i++] = dto.ItemId;
				}
				monitor.Worked(40);
			}
			finally
			{
				monitor.Done();
			}
			return versionableIds;
		}

		/// <summary>
		/// Resolves the paths to item ids (20 units), then asks SyncCache for the outgoing change
		/// sets touching them (80 units). A null answer is traced and returned as null, so callers
		/// must check for it.
		/// </summary>
		public static OutgoingFileSyncInformation[] GetOutgoingChangeSetInfo(IProgressMonitor monitor, string[] versionables, string sandbox)
		{
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, CommonMessages.OPERATION_PROGRESS_MESSAGE, 100);

				string[] versionableIds = GetVersionableIds(new SubProgressMonitor(monitor, 20), versionables, sandbox);
				
				OutgoingFileSyncInformation[] outgoingChangeSetInfos = null;
				SyncCache.Instance.GetChangesetDataForOutgoingFiles(versionableIds, out outgoingChangeSetInfos, new SubProgressMonitor(monitor, 80));
				if (outgoingChangeSetInfos == null)
				{
					RTCTrace.Msg(TraceLevel.Warning, "ChangeSet information is null");
				}
				return outgoingChangeSetInfos;
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// Same steps and null handling as GetOutgoingChangeSetInfo, but asks SyncCache for active
		/// change-set data.
		/// </summary>
		public static OutgoingFileSyncInformation[] GetActiveOutgoingChangeSetInfo(IProgressMonitor monitor, string[] versionables, string sandbox)
		{
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, CommonMessages.OPERATION_PROGRESS_MESSAGE, 100);

				string[] versionableIds = GetVersionableIds(new SubProgressMonitor(monitor, 20), versionables, sandbox);
				
				OutgoingFileSyncInformation[] outgoingChangeSetInfos = null;
				SyncCache.Instance.GetActiveChangesetDataForOutgoingFiles(versionableIds, out outgoingChangeSetInfos, new SubProgressMonitor(monitor, 80));
				if (outgoingChangeSetInfos == null)
				{
					RTCTrace.Msg(TraceLevel.Warning, "ChangeSet information is null");
				}
				return outgoingChangeSetInfos;
			}
			finally
			{
				monitor.Done();
			}
		}

		
		/// <summary>
		/// Looks up outgoing change-set information for the given change-set ids in SyncCache,
		/// giving it all 100 units. A null answer is traced and returned as is.
		/// </summary>
		public static OutgoingFileSyncInformation[] GetOutgoingChangeSetInfoFromChangeSetIds(IProgressMonitor monitor, string[] changeSetIds)
		{
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, CommonMessages.OPERATION_PROGRESS_MESSAGE, 100);

				OutgoingFileSyncInformation[] outgoingChangeSetInfos = null;
				SyncCache.Instance.GetChangeSetDataForChangeSetIds(changeSetIds, out outgoingChangeSetInfos, new SubProgressMonitor(monitor, 100));
				if (outgoingChangeSetInfos == null)
				{
					RTCTrace.Msg(TraceLevel.Warning, "ChangeSet information is null");
				}
				return outgoingChangeSetInfos;
			}
			finally
			{
				monitor.Done();
			}
		}
		
		/// <summary>
		/// Finds incoming baselines for the components that share the given files. Properties are
		/// fetched in one batch (30 units), and a null batch, which an empty file array produces,
		/// returns null. Component ids of shared resources are collected without duplicates,
		/// marking 5 units per resource. SyncCache is then asked for their incoming baselines (70
		/// units).
		/// </summary>
		public static IncomingBaselineInformation[] GetIncomingBaslinesForShares(string sandbox, string[] files, IProgressMonitor monitor)
		{
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, CommonMessages.OPERATION_PROGRESS_MESSAGE, 100);
				var args = new GetResourcePropertiesArgs[files.Length];
				int i = 0;
				foreach (string path in files)
				{
					var argInfo = new GetResourcePropertiesArgs(sandbox, path);
					args[i++] = argInfo;
				}
				
				ResourcePropertiesDTO[] properties = DoGetResourceProperties(args, new SubProgressMonitor(monitor, 30));
				if (properties == null)
					return null;

				List<string> sharedComponentIds = new List<string>();
				foreach (ResourcePropertiesDTO rDto in properties)
				{
					if (rDto.Share != null && ! sharedComponentIds.Contains(rDto.Share.ComponentItemId))
						sharedComponentIds.Add(rDto.Share.ComponentItemId);
					monitor.Worked(5);
				}
				
				IncomingBaselineInformation[] incomingBaselineInfos = null;
				
				SyncCache.Instance.GetIncomingBaselinesInformation(sharedComponentIds.ToArray(), out incomingBaselineInfos, new SubProgressMonitor(monitor, 70));
				return incomingBaselineInfos;
			}
			finally
			{
				monitor.Done();	
			}
		}

		/// <summary>
		/// Returns true when every element of set1 is in set2 and set1 has fewer entries than set2.
		/// The size test uses list counts, so duplicates count. For example, {a,b} against {a,b,c}
		/// is true, {a,d} against {a,b,c} is false, and {a,a} against {a,b,c} is true. An empty
		/// set1 with a non-empty set2 is true.
		/// </summary>
		public static bool IsProperSubSetOf(List<string> set1, List<string> set2)
		{
			if (set1.Count >= set2.Count)
				return false;

			bool aretheyEqual = true;
			foreach (string element in set1)
			{
				if (!set2.Contains(element))
				{
					aretheyEqual = false;
					break;
				}
			}
			return aretheyEqual;
		}

		/// <summary>
		/// Shows a modal input dialog prefilled with the old comment. A null dialog result, which
		/// comes from cancelling, returns false with newComment null. Any other result, even an
		/// empty string, returns true.
		/// </summary>
		public static bool GetChangeSetComment(string oldComment, out string newComment)
		{
			var inputDialog = new InputDialog(null, SCMUILibraryResources.EDIT_COMMENT, SCMUILibraryResources.ENTER_CHECKIN_COMMENT, oldComment);
			WPFUtil.ShowModalDialog(inputDialog);
			newComment = null;
			if(inputDialog.Result != null)
			{
				newComment = inputDialog.Result;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Makes sure the user is logged into every repository behind the given paths before
		/// running dlg. First it collects repository URLs in a blocking, cancellable dialog; the
		/// worker writes them into the captured repoUrls local, which the completion then reads.
		/// Each URL is then validated in turn, and the method stops without running dlg at the
		/// first repository that is not logged in. dlg is invoked with no arguments, so it must be
		/// a parameterless delegate such as ThreadStart.
		/// </summary>
		public static void DoLoginOperation(string sandbox, IList<string> versionables, string parentOperationTitle, Delegate dlg, bool createNewRepositoryConnection = true)
        {
			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.VALIDATE_REPOSITORIES);
			OperationRunner<object, object> getRepoUrlsProgressMon = new OperationRunner<object, object>(progress);
			getRepoUrlsProgressMon.IsBlocking = true;
			getRepoUrlsProgressMon.CanCancel = true;
			string[] repoUrls = new string[]{};
			getRepoUrlsProgressMon.Run(delegate(object inputObject, IProgressMonitor monitor)
				{
					try
					{
						monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.VALIDATING_REPOSITORIES, 10);
						repoUrls = GetRepositoryURLs(sandbox, versionables, new SubProgressMonitor(monitor, 100));
						return null;
					}
					finally
					{	
                   		monitor.Done();
					}
				}, null, 
				delegate(object inputObject, object outputObject, bool isCancelled, Exception e)
				{
				    if (isCancelled)
				    	return;
				    if (e != null)
				    {
						ExceptionHandler.Handle(parentOperationTitle, SCMUILibraryResources.ERROR_GETTING_REPO_URL, e);
				    }	
				    else
				    {
						// When no repository is found and createNewRepositoryConnection is true,
						// the user is asked for a connection with no URL preset, and dlg runs only
						// if that login succeeds. When the flag is false, dlg runs without any
						// login check.
						if (repoUrls == null || repoUrls.Length == 0)
						{
							if(createNewRepositoryConnection)
							{
								ITeamRepository repo = RepositoryConnectionUtils.ValidateRepositoryConnection(null, null);
								if (!RepositoryConnectionUtils.IsRepoLoggedIn(repo))
								return;
							}
						}
						else
						{
							foreach (string repoUrl in repoUrls)
							{
								ITeamRepository repo = RepositoryConnectionUtils.ValidateRepositoryConnection(null, repoUrl);
								if (!RepositoryConnectionUtils.IsRepoLoggedIn(repo))
								return;
							}							
						}
						dlg.DynamicInvoke();
				    }	
				    
				});
		}

		/// <summary>
		/// Checks files in to either an existing change set or a new one, then sets the comment.
		/// The dialog blocks and cannot be cancelled. For an existing change set, the repository is
		/// taken from the first file's share. That property lookup includes the out-of-sync check,
		/// so an out-of-sync workspace fails the check-in with the generic check-in error.
		/// </summary>
		public static void CheckInChangesToChangesetWithProgress(string sandbox, string[] files, string changeSetItemtId, bool createNew, string comment)
		{
			ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.CHECKIN_TITLE);
			OperationRunner<object, object> o2 = new OperationRunner<object, object>(progress);
			o2.IsBlocking = true;
			o2.CanCancel = false;
			o2.Run(delegate(Object inparm, IProgressMonitor monitor)
			       	{
					try
					{
						monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CHECKING_IN, 100);
						if(!createNew)
						{
							var args = new GetResourcePropertiesArgs(sandbox, files[0]);
							ResourcePropertiesDTO properties = DoGetResourceProperties(args, new SubProgressMonitor(monitor, 10));
							var repoUrl = FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
							CheckInChangesToChangeset(repoUrl, sandbox, files, changeSetItemtId, comment, new SubProgressMonitor(monitor, 90));
						}
						else
						{
							CheckInChangesToNewChangeset(sandbox, files, comment, new SubProgressMonitor(monitor, 90));
						}
					}
						finally
						{	
                   			monitor.Done();
						}	
				return null;

			    }, new object(), 
					delegate(object inparm, object outparm, bool isCancelled, Exception e)
					{
					    if (isCancelled)
					    	return;
					      if (e != null)
							com.ibm.team.foundation.ui.ExceptionHandler.HandleException(SCMUILibraryResources.CHECKIN_TITLE, SCMUILibraryResources.ERROR_CHECKIN_LOCAL_CHANGES, e);
					});
		}

		/// <summary>
		/// Creates a change set in the workspace and component of the first file's share, in that
		/// share's repository. It then checks all files into it and sets the comment. Null or empty
		/// files return null before BeginWork. The slices are 10 for the lookup, 40 for creation
		/// and 60 for the check-in. The lookup includes the out-of-sync check and may throw.
		/// </summary>
		public static CheckInResultDTO CheckInChangesToNewChangeset(string sandbox, string[] files, string comment, IProgressMonitor monitor)
		{
			try
			{
				if (files == null)
					return null;
				
				if (files.Length == 0)
					return null;

				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CREATING_CHANGESET, 100);
				var args = new GetResourcePropertiesArgs(sandbox, files[0]);
				ResourcePropertiesDTO properties = DoGetResourceProperties(args, new SubProgressMonitor(monitor, 10));

				string repoUrl = FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);

				CreateResultDTO results = FilesystemClient.DefaultInstance.CreateNewChangeSet(sandbox, repoUrl, properties.Share.ContextItemId, properties.Share.ComponentItemId, new SubProgressMonitor(monitor, 40));

				return CheckInChangesToChangeset(repoUrl, sandbox, files, results.ChangeSetItemId, comment, new SubProgressMonitor(monitor, 60));
			}
			finally
			{
				monitor.Done();
			}
		}
		
		/// <summary>
		/// Converts each file to a path relative to the sandbox and checks those shareables into
		/// the given change set. The comment is set only when the check-in returned a result and
		/// the comment is not null; an empty comment string is still applied.
		/// </summary>
		public static CheckInResultDTO CheckInChangesToChangeset(string repositoryUrl, string sandbox, string[] files, string changesetItemId, string comment, IProgressMonitor monitor)
		{
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CHECKING_IN, 100);
				List<string> relFiles = new List<string>();
				foreach (string file in files)
				{
					relFiles.Add(FilesystemClient.DefaultInstance.GetRelativePath(file, sandbox));
				}
				CheckInResultDTO result = FilesystemClient.DefaultInstance.CheckInShareables(sandbox, repositoryUrl, changesetItemId, null, relFiles.ToArray(), null, null, null, new SubProgressMonitor(monitor, 40));
				if (result != null && comment != null)
				{
					SetChangesetComment(changesetItemId, repositoryUrl, comment, new SubProgressMonitor(monitor, 10));
				}
				return result;
			}
			finally
			{
				monitor.Done();
			}

		}
		
		/// <summary>
		/// Like CheckInChangesToNewChangeset, but works from versionable item ids with the
		/// repository, workspace and component given directly, so no property lookup or out-of-sync
		/// check happens. Null or empty ids return null; 30 units create the change set and 70
		/// check in.
		/// </summary>
		public static CheckInResultDTO CheckinVersionableIdsToNewChangeset(string sandbox, string repositoryUrl, string [] versionableIds,
			string workspaceItemId, string componentItemId,	IProgressMonitor monitor)
		{
			try
			{
				if (versionableIds == null)
					return null;
				
				if (versionableIds.Length == 0)
					return null;

				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CREATING_CHANGESET, 100);
				
				CreateResultDTO results = FilesystemClient.DefaultInstance.CreateNewChangeSet(sandbox, repositoryUrl, workspaceItemId, componentItemId,new SubProgressMonitor(monitor, 30));
				
				return FilesystemClient.DefaultInstance.CheckInVersionables(sandbox, repositoryUrl, workspaceItemId, componentItemId, results.ChangeSetItemId, null,
				                      versionableIds, null, null, new SubProgressMonitor(monitor, 70));
				
			}
			finally
			{
				monitor.Done();
			}
		}

		/// <summary>
		/// Finds loaded workspaces with out-of-sync shares and opens a reload wizard for each. It
		/// needs a current sandbox with a non-empty display name and otherwise returns at once. It
		/// logs into the repositories of the sandbox's top-level folders via DoLoginOperation, with
		/// createNewRepositoryConnection false. Then, inside that callback, it scans every loaded
		/// workspace in a blocking, cancellable dialog.
		/// </summary>
		public static void ReloadLoadedWorkspaces()
		{
			if (SyncCache.Instance.CurrentSandbox == null)
				return;
			
			string sandbox = SyncCache.Instance.CurrentSandbox.DisplayName;
			if (String.IsNullOrEmpty((sandbox)))
				return ;

			IList<string> allComponentsInTheSandbox = SandboxUtil.GetTopLevelFoldersInTheSandbox(sandbox);
			DoLoginOperation(sandbox, allComponentsInTheSandbox, SCMUILibraryResources.RELOAD_OUTOFSYNC_RESOURCES, new ThreadStart(delegate
			{
				ProgressMonitorDialog progress = new ProgressMonitorDialog(null, SCMUILibraryResources.RELOAD_OUTOFSYNC_RESOURCES);
				OperationRunner<object,object> o2 = new OperationRunner<object,object>(progress);
				o2.IsBlocking = true;
				o2.CanCancel = true;
				
				// Filled by the worker and read by the completion delegate; keyed by workspace
				// item id so each workspace is listed once.
				Dictionary<string, WorkspaceWrapper> outOfSyncWorkspaces = new Dictionary<string, WorkspaceWrapper>();
				o2.Run(delegate(object inparm, IProgressMonitor monitor)
				       	{
						try
						{
							monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_WORKSPACES_INFO, 100);
							List<WorkspaceWrapper> workspaces = SyncCache.Instance.GetLoadedWorkspaces();
							foreach (WorkspaceWrapper wk in workspaces)
							{
								// A workspace counts as out of sync only when the client returns a
								// non-empty OutOfSyncShares array for it.
								var result = FilesystemClient.DefaultInstance.GetOutOfSyncItems(wk.RepositoryURL, wk.ItemId, null, false, new SubProgressMonitor(monitor, 100));
								if (result != null && result.OutOfSyncShares != null && result.OutOfSyncShares.Length > 0)
								{
									if(!outOfSyncWorkspaces.ContainsKey(wk.ItemId))
										outOfSyncWorkspaces.Add(wk.ItemId, wk);
								}
							}
						} 
						finally
						{	
                   				monitor.Done();
						}
						return inparm;

			    	}, new object(), 
					delegate(object inparm, object outparm, bool isCancelled, Exception e)
					{
					    if (isCancelled)
					    	return;
					      if (e != null)
						    com.ibm.team.foundation.ui.ExceptionHandler.HandleException(SCMUILibraryResources.RELOAD_OUTOFSYNC_RESOURCES, SCMUILibraryResources.ERROR_FETCHING_WORKSPACES_INFORMATION, e);
					      else
					      {
						  	// When nothing is out of sync, the user gets an info message naming a
						  	// work area in basic mode and a sandbox otherwise.
						  	if (outOfSyncWorkspaces.Count == 0)
						  	{
                                String modeString = ((ModeOfOperation.Basic).Equals(ClientEnvironment.ModeOfOperation)) ? String.Format(SCMUILibraryResources.SandboxIsInSync, SCMUILibraryResources.WORK_AREA) : String.Format(SCMUILibraryResources.SandboxIsInSync, SCMUILibraryResources.SANDBOX);                              
						  		com.ibm.team.foundation.ui.MessageDialog.Info(SCMUILibraryResources.RELOAD_OUTOFSYNC_RESOURCES,modeString);
						  		return;
						  	}
						  	// Each out-of-sync workspace opens its own load wizard in
						  	// reload-out-of-sync mode, using the team repository for that
						  	// workspace's URL.
						  	foreach (string comp in outOfSyncWorkspaces.Keys)
						  	{
								WorkspaceWrapper wk = outOfSyncWorkspaces[comp];
						  		var repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wk.RepositoryURL);
								new LoadWizardData(null, repo, wk.ItemId, null, LoadWizardData.LoadRepoOption.RELOAD_OUT_OF_SYNC).Show();
						  	} 
					      }
				}	
				);
			}), false);
			
		}

		/**
		 * 
		 * Detects if any pair of unresolved and incoming resources of any workspace resolve to the same physical resource.
		 * The detection is important to detect whether "Accept all" could possibly lead to an incoming and an 
		 * unresolved resource both resolving to the same resource on the disk. If such case is detected, it is prudent to change 
		 * the behavior of the GUI and disable "Accept all" action
		 *
		 * @param newUnresolvedFileSyncInfos unresolved resources
		 * @param incomingFileSyncInfos incoming files changing shared ancestors
		 * @param monitor progress monitor
		 * @return true if the an unresolved and incoming resource are both resolving to the same file. false otherwise
		 */		
		public static bool DoesUnresolvedConflictWithIncoming(string sandbox, IEnumerable<UnresolvedFileSyncInfo> newUnresolvedFileSyncInfos, IEnumerable<IncomingFileSyncInformation> incomingFileSyncInfos, IProgressMonitor monitor)
		{
			// Works in two passes, both returning true on the first hit. The first compares each
			// unresolved path with every non-empty path hint and new path hint of every incoming
			// entry, using ordinal string equality. The second handles unresolved entries whose
			// workspace and component also have incoming changes: if the share root of the
			// unresolved item is a top-level folder, the result is true. A failed top-level check
			// counts as no hit. Both sequences are enumerated more than once, so they must be
			// re-enumerable.
			try
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CHECKING_FOR_POTENTIAL_CONFLICTS,100);
				//find any incoming resource and unresolved resource with matching path
				foreach (UnresolvedFileSyncInfo unresolvedInfo  in newUnresolvedFileSyncInfos)
				{	
					foreach (IncomingFileSyncInformation incomingInfo in incomingFileSyncInfos)
					{
						foreach (string incomingPath in incomingInfo.pathHints)
						{
	                        if(!string.IsNullOrEmpty(incomingPath) && incomingPath.Equals(unresolvedInfo.path))
	                        {
	                            return true;
	                        }
						}
						foreach (string incomingPath in incomingInfo.newPathHints)
						{
							if(!string.IsNullOrEmpty(incomingPath) && incomingPath.Equals(unresolvedInfo.path))
							{
								return true;
							}
						}
					}
				}
				// Progress marks 50 units after the path pass, 5 per share-root lookup, and 30
				// before returning false.
				monitor.Worked(50);
				Dictionary<string, List<string>> wkspIdsVsComponentList = new Dictionary<string, List<string>>();
				//find if the incoming and unresolved resources are from the same share
				foreach (IncomingFileSyncInformation incomingInfo in incomingFileSyncInfos)
				{
					string wkspId = incomingInfo.wkspSyncDTO.WorkspaceItemId;
					List<string> compIdList = null;
					// The component list is stored in the map only when a component is added,
					// which always happens for a new workspace because its list starts empty.
					if (wkspIdsVsComponentList.ContainsKey(wkspId))
					{
						compIdList = wkspIdsVsComponentList[wkspId];
					}
					else
					{
						compIdList = new List<string>();				
					}
					if (! compIdList.Contains(incomingInfo.compSyncDTO.ComponentItemId))
					{
						compIdList.Add(incomingInfo.compSyncDTO.ComponentItemId);
						wkspIdsVsComponentList[wkspId] = compIdList;
					}					
				}
				
				foreach (UnresolvedFileSyncInfo unresolvedFileInfo in newUnresolvedFileSyncInfos)
				{
					if (wkspIdsVsComponentList.ContainsKey(unresolvedFileInfo.workspaceItemId))
					{
						var compIdList = wkspIdsVsComponentList[unresolvedFileInfo.workspaceItemId];
						if (compIdList.Contains(unresolvedFileInfo.componentItemId))
						{
							//try using path
							string unResPath = ResilientPath.Combine(unresolvedFileInfo.sandboxPath, unresolvedFileInfo.path);
							// The share root is computed from the unresolved item's sandbox path
							// and the full path built by combining that sandbox path with the
							// item's relative path.
							string topLevelFolder = SandboxUtil.GetShareRoot2(unresolvedFileInfo.sandboxPath, unResPath, new SubProgressMonitor(monitor,5));
							bool isTopLevelFolder;
							var success = SandboxUtil.IsTopLevelFolder(topLevelFolder, out isTopLevelFolder);
							if (success)
							{
								if (isTopLevelFolder)
								{
									return true;
								}
							}
						}
					}
				}
				
				monitor.Worked(30);
				return false;
			}
			finally
			{
				monitor.Done();
			}
        }
		
		/// <summary>
		/// Arguments to user for GetResourceProperties method
		/// </summary>
		public class GetResourcePropertiesArgs
		{
			/// <summary>
			/// Path-only arguments default ComputeFully to false. The properties are set only by
			/// the constructors. ComputeFully is read only by the single-argument
			/// DoGetResourceProperties; the batch overload uses each argument's Path and only the
			/// first argument's Sandbox.
			/// </summary>
			public GetResourcePropertiesArgs(string sandbox, string path)
			{
				Sandbox = sandbox;
				Path = path;
				ComputeFully = false;
			}

			public GetResourcePropertiesArgs(string sandbox, string path, bool computeFully)
			{
				Sandbox = sandbox;
				Path = path;
				ComputeFully = computeFully;
			}
			public string Sandbox { get; private set; }
			
			public string Path { get; private set; }

			public bool ComputeFully { get; private set; }
		}
	}
}
