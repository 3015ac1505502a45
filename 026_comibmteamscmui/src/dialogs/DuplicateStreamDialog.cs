using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace com.ibm.team.scm.ui.dialogs
{
	/// <summary>
	/// Prompts for a name for a copy of a stream, creates it on a worker with the same components
	/// and baselines, then announces the new stream through the event mediator.
	/// </summary>
	public class DuplicateStreamDialog
	{
		private DependencyObject parent;
		private StreamWorkingCopy originalStream;

		/// <summary>
		/// Starts false and is set true nowhere in this class, so a cancelled run always reaches
		/// the error/announce branches in WorkerComplete.
		/// </summary>
		private bool isCancellable;

		internal DuplicateStreamDialog(DependencyObject parent, StreamWorkingCopy originalStream)
		{
			this.parent = parent;
			this.originalStream = originalStream;
		}

		public static void CreateDuplicateStream(DependencyObject parent, StreamWorkingCopy originalStream)
		{
			DuplicateStreamDialog dialog = new DuplicateStreamDialog(parent, originalStream);
			dialog.CreateDuplicateStream();
		}

		/// <summary>
		/// Nothing runs unless the name dialog returns a non-empty name; a blank or dismissed
		/// dialog leaves the stream untouched.
		/// </summary>
		private void CreateDuplicateStream()
		{
			// The names of the new stream and the original component are almost certainly
			// going to be the same so prepopulate the text field with a unique name identifying
			// that this is a duplicate stream
			string streamName = string.Format(SCMUILibraryResources.DUPLICATE_OF, originalStream.DTO.Name);

			NameAndDescriptionDialog newStreamDialog = new NameAndDescriptionDialog(parent, SCMUILibraryResources.DUPLICATE_STREAM_DIALOG_TTLE,
				SCMUILibraryResources.DUPLICATE_STREAM_DIALOG_MESSAGE, streamName);

			// We will receive the new workspace from the background worker
			// so that we can complete the duplicated stream with the new components
			WorkspaceDTO returnedWorkspace = null;

			newStreamDialog.ShowDialog();
			string streamName1 = newStreamDialog.Result;
			string streamDescription = newStreamDialog.Description;
			// CreateStream receives an empty string rather than null when no description was
			// entered.
			streamDescription = (streamDescription == null) ? string.Empty : streamDescription;
			ITeamRepository repository = originalStream.Repository;
			if (!string.IsNullOrEmpty(streamName1))
			{
				ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(parent as FrameworkElement, SCMUILibraryResources.CREATE_NEW_COMPONENT_TITLE);
				OperationRunner<StreamWorkingCopy, WorkspaceWithComponents> runner = new OperationRunner<StreamWorkingCopy, WorkspaceWithComponents>(progressDialog);
				runner.Run(
				delegate(StreamWorkingCopy stream, IProgressMonitor monitor)
				{
					// The 100 units split as 5 + 50 + 5 for fetching components and 25 for
					// creating the stream; the last 15 are never claimed before Done.
					monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SCMUILibraryResources.CREATE_NEW_STREAM_MESSAGE, streamName1), 100);
					try
					{
						List<ComponentWorkingCopy> components = new List<ComponentWorkingCopy>();

						monitor.Subtask = SCMUILibraryResources.FETCHING_COMPONENTS_MESSAGE;
						// The copy file area must be held while components are fetched and is
						// released straight after, before the cancel check, so it is not kept
						// during stream creation.
						string copyFileAreaPath = CopyFileAreaUtils.DefaultInstance.AcquireACopyFileArea(new SubProgressMonitor(monitor, 5));
						List<WorkspaceComponentDTO> componentsInJazz = FilesystemClient.DefaultInstance.GetComponentsForWorkspace(
							repository, stream.DTO.ItemId, copyFileAreaPath, new SubProgressMonitor(monitor, 50));
						CopyFileAreaUtils.DefaultInstance.ReleaseCopyFileAreaIfTemporary(new SubProgressMonitor(monitor, 5));

						// Convert to a list of component UUIDs so that we can stash the new components
						// into the new stream
						List<string> toAdd = new List<string>();
						foreach (WorkspaceComponentDTO component in componentsInJazz)
						{
							toAdd.Add(component.ItemId);
						}

						// The last point where cancelling stops the work; once CreateStream has
						// run the stream exists on the server.
						if (monitor.Canceled) { throw new OperationCanceledException(); }
						monitor.Subtask = SCMUILibraryResources.CREATING_STREAM_MESSAGE;

						// Go off to create the stream
						SubProgressMonitor spm = new SubProgressMonitor(monitor, 25);
						// The new stream is owned by the same team area as the original when there
						// is one, otherwise by its project area.
						if (stream.ParentTeamArea != null)
						{
							returnedWorkspace = ScmClient.DefaultInstance.CreateStream(repository, stream.ParentTeamArea.ItemId, ScmClient.TEAM_AREA, streamName1,
								streamDescription, toAdd, originalStream.DTO, spm);
						}
						else
						{
							returnedWorkspace = ScmClient.DefaultInstance.CreateStream(repository, stream.ParentProjectArea.DTO.ItemId, ScmClient.PROJECT_AREA,
								streamName1, streamDescription, toAdd, originalStream.DTO, spm);
						}

						// Past this point the server-side stream exists, so a cancel should no
						// longer be treated as having done nothing.
						this.isCancellable = false;

						// Stream is officially created -- just need to decorate users return model with the workspace
						// so that we can return the underlying hjandle calls present on Component
						foreach (WorkspaceComponentDTO dto in componentsInJazz)
						{
							BaselineDTO baseline = dto.Baseline;
							// A component without a baseline still adds a null entry, keeping the
							// list the same length as componentsInJazz; listeners of
							// OnStreamCreated receive those nulls.
							ComponentWorkingCopy wc = null;
							if (baseline != null)
							{
								wc = new ComponentWorkingCopy(dto.ItemId, dto.Name, returnedWorkspace.Workspace, repository, null, baseline.Id, baseline.Name, null);
							}
							else
							{
								RTCTrace.Msg(TraceLevel.Warning, "Null baseline info for component " + dto.Name);
							}
							components.Add(wc);
						}

						return new WorkspaceWithComponents(returnedWorkspace.Workspace, components);
					}
					finally
					{
						monitor.Done();
					}
				},
				originalStream,
				WorkerComplete
				);
			}
		}

		/// <summary>Completion handler for CreateDuplicateStream</summary>
		/// <param name="originalStream">earlier value of stream</param>
		/// <param name="workspace">stream value after op completes</param>
		/// <param name="isCancelled">true if op was cancelled</param>
		/// <param name="error">non-null if exception thrown from Run()</param>
		private void WorkerComplete(StreamWorkingCopy originalStream, WorkspaceWithComponents workspace, bool isCancelled, Exception error)
		{
			// Returns silently only when both flags are set; otherwise a cancel falls through to
			// error handling or the announcement.
			if (isCancelled && isCancellable) { return; }

			if (error != null)
			{
				ExceptionHandler.Handle(this.parent, SCMUILibraryResources.CREATE_NEW_STREAM_TITLE, SCMUILibraryResources.CREATE_NEW_STREAM_ERROR, error);
			}
			else
			{
				if (workspace != null)
				{
					try
					{
						StreamWorkingCopy wc;
						// Rebuilds the working copy under the same owner chosen for CreateStream
						// so the event names the right parent.
						if (originalStream.ParentTeamArea != null)
						{
							wc = new StreamWorkingCopy(originalStream.ParentTeamArea, workspace.Workspace);
						}
						else
						{
							wc = new StreamWorkingCopy(originalStream.ParentProjectArea, workspace.Workspace);
						}

						var components = workspace.Components;
						// With an empty component list the component-less overload is used.
						if (components.Count > 0)
						{
							ScmEventMediator.DefaultInstance.OnStreamCreated(this.parent, wc, components);
						}
						else
						{
							// No components so just fire stream add
							ScmEventMediator.DefaultInstance.OnStreamCreated(this.parent, wc);
						}
					}
					catch (Exception ex)
					{
						string msg = "DuplicateStreamDialog::WorkerComplete: error on stream add event " + ex;
						RTCTrace.Msg(TraceLevel.Warning, msg);
					}
				}
			}
		}

		private class WorkspaceWithComponents
		{
			internal WorkspaceWithComponents(
				Workspace workspace, List<ComponentWorkingCopy> components)
			{
				this.Workspace = workspace;
				this.Components = components;
			}

			internal Workspace Workspace { get; private set; }

			internal List<ComponentWorkingCopy> Components { get; private set; }
		}
	}
}
