/*
 * Turns a group of gap change sets into pending patches, merges them into one result and then
 * reports that result to the user. RunWithProgress sends one accept-as-patch request per gap,
 * gathers every pending patch id the server returns, and merges them all in a single call, storing
 * the merge result in Result as well as returning it. RunComplete receives that result afterwards;
 * it shows any error, and when the merge did not apply cleanly it turns on the pending-patch
 * display and may show a notice. AcceptAsPatchContext optionally names the workspace, baseline or
 * baseline set the patches are taken against.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.foundation.ui.dialogs.preferences;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using com.ibm.team.filesystem.rest.client.changeset;

namespace com.ibm.team.filesystem.ui.core
{
	public class ContentAcceptAsPatchOperation
	{
		/// <summary>
		/// Input
		/// </summary>
		private readonly DependencyObject parentControl;
		private readonly GapChangeSetsDTO[] gaps;
		
		/// <summary>
		/// Outputs
		/// </summary>
		public MergePatchDTO Result { get; set; }

		public ContentAcceptAsPatchOperation(DependencyObject parentControl, GapChangeSetsDTO[] gaps)
		{
			this.parentControl = parentControl;
			this.gaps = gaps;
		}
		
		public MergePatchDTO RunWithProgress(AcceptAsPatchContext context, IProgressMonitor monitor)
		{
			RTCTrace.Msg(TraceLevel.Info, "Executing ContentAcceptAsPatchOperation.RunWithProgress()...");
			
			// Work is sized at two units per gap: one unit for each accept call in the loop, and
			// gaps.Length units for the single merge at the end. For 3 gaps that is 6 units, 3 for
			// the accepts and 3 for the merge.
			monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.AcceptingChangesAsPatches_Progress, 2 * gaps.Length);

			string copyFileArea = SyncCache.Instance.GetCopyFileArea();
			FilesystemClient fsClient = FilesystemClient.DefaultInstance;
			
			List<AcceptAsPatchDTO> result = new List<AcceptAsPatchDTO>();
			
			try
			{
				foreach(GapChangeSetsDTO gap in gaps)
				{
					ParmsAcceptAsPatch parms = new ParmsAcceptAsPatch();
					parms.repositoryUrl = gap.RepositoryURL;
					parms.changeSetItemIds = gap.ChangeSetItemIds;
					// Both flags are fixed to false for every gap; the combined merge happens
					// once, after the loop.
					parms.reverse = false;
					parms.merge = false;
					
					// Without a context, parms.context stays unset. The context's repository URL
					// comes from the gap, not from the context. A ContextType that matches none of
					// the cases, including null, leaves the type unset.
					if (context != null)
					{
						parms.context = new ParmsContext();
						parms.context.repositoryUrl = gap.RepositoryURL;
						parms.context.itemId = context.ContextItemId;
						switch (context.ContextType)
						{
							case AcceptAsPatchContextEnum.Workspace:
								parms.context.type = "workspace";
								break;
							
							case AcceptAsPatchContextEnum.Baseline:
								parms.context.type = "baseline";
								break;
							
							case AcceptAsPatchContextEnum.BaselineSet:
								parms.context.type = "baselineset";
								break;
						}
					}
					
					// Cancellation is checked before each server call, so a cancel stops before
					// the next gap starts; monitor.Done still runs through the finally block.
					ProgressMonitorUtil.CheckCancel(monitor);
					result.Add(fsClient.AcceptAsPatch(copyFileArea, parms, new SubProgressMonitor(monitor, 1)));
				}
				
				// Patch ids from all gaps are joined in gap order, so the merge request covers
				// every patch from this run.
				List<string> pendingPatchIds = new List<string>();
				foreach(AcceptAsPatchDTO dto in result)
				{
					pendingPatchIds.AddRange(dto.PendingPatchIds);
				}
				
				ParmsMergePatch parmsMergePatch = new ParmsMergePatch();
				parmsMergePatch.pendingPatchIds = pendingPatchIds.ToArray();
				
				Result = fsClient.MergePatches(copyFileArea, parmsMergePatch, new SubProgressMonitor(monitor, gaps.Length));
				
				return Result;
			}
			finally
			{
				// Progress is finished whether the run succeeds, is cancelled or throws.
				monitor.Done();
			}
		}
		
		public void RunComplete(AcceptAsPatchContext context, MergePatchDTO result, bool isCanceled, Exception exception)
		{
			// When the run is cancelled nothing is shown. An exception is reported and stops here,
			// so result is only read when the run neither failed nor was cancelled.
			if (isCanceled) return;
			
			if (exception != null)
			{
				ExceptionHandler.HandleException(parentControl, FilesystemUIResources.ApplyingPatch,
				                                                 FilesystemUIResources.ProblemApplyingPatch, exception);
				return;
			}
			
			// When some hunks failed or none matched, the preference to show pending patches is
			// set and the sync view event is raised. Both happen before the notice, and they
			// happen even when the notice is suppressed.
			if(result.SomeHunksFailed || !result.SomeHunksMatched)
			{
				ScmPreferences.Instance.ShowPendingPatchedInPC = true;
				SyncCache.Instance.RaiseSyncViewEvent();
                if (ScmPreferences.Instance.PromptWhenNewPatchAddedInPC)
                {
                    // The checkbox is tied to the preference store name, so ticking it clears
                    // PromptWhenNewPatchAddedInPC and later runs skip this dialog.
                    DoNotAskAgainCheckbox doNotAskAgain = new DoNotAskAgainCheckbox(ScmPreferences.Instance.GetNewPatchAddedIntoPCPrefsStoreName, FilesystemUIResources.ContentAcceptAsPatchOperation_patch_added_dont_prompt);
                    BasicMessageDialog diag = new BasicMessageDialog(parentControl, FilesystemUIResources.PatchAddedToPendingChanges, FilesystemUIResources.PatchAddedToPendingChangesMessage,
                        System.Drawing.SystemIcons.Information, BasicMessageDialog.OK, MessageBoxResult.OK);
                    diag.SetDialogContent(doNotAskAgain.CreateDialogContent());
                    WPFUtil.ShowModalDialog(diag);
                }
            }
		}
	}

	public class AcceptAsPatchContext
	{
		/// <summary>
		/// Nullable even though the constructor always sets it; a null value leaves the request
		/// without a context type.
		/// </summary>
		public AcceptAsPatchContextEnum? ContextType { get; set; }
		public string ContextItemId { get; set; }
		
		public AcceptAsPatchContext(AcceptAsPatchContextEnum contextType, string contextItemId)
		{
			ContextType = contextType;
			ContextItemId = contextItemId;
		}
	}
}
