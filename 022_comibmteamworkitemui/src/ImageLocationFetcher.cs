/*
 * Resolves a work item icon URL to a `Uri`, preferring a file already on local disk and otherwise
 * asking the server's image content client for a location. The static overload works without an
 * instance and logs any failure. The instance overload runs the server fetch through an
 * `OperationRunner` with a status bar progress viewer, using `GetLocation` as the work and
 * `SetLocation` as the completion callback. `SetLocation` writes the shared `imageLocation` field,
 * which the instance overload then returns. On an authentication error, `SetLocation` starts a
 * login and, once logged in, re-runs the whole lookup.
 */
using System.Diagnostics;
using System.IO;
using System;
using System.Windows;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.client.util;

namespace com.ibm.team.workitem.ui
{
	internal class ImageLocationFetcher
	{
		private readonly ITeamRepository repository;
		private readonly DependencyObject parent;
		/// <summary>
		/// Holds the last resolved location; `SetLocation` writes it and `GetImageLocation(string)`
		/// returns it, so a cancelled fetch leaves any earlier value in place.
		/// </summary>
		public Uri imageLocation;

		public ImageLocationFetcher(ITeamRepository repository, DependencyObject parent)
		{
			this.repository = repository;
			this.parent = parent;
		}

		public static Uri GetImageLocation(string iconURL, ITeamRepository repository, IProgressMonitor monitor)
		{

			// Stays null for an empty URL, for an empty server answer, and when the server call
			// throws.
			Uri localVariableLocation = null;

			if (!String.IsNullOrEmpty(iconURL))
			{
				// Check cache
				string localFile = WorkItemPathUtility.GetFilePathFromIconURL(iconURL);
				// if it's in the local workspace, use the local file, else use the http.
				if (File.Exists(localFile))
				{
					// The cached path is wrapped as a file URI, so the image loads from disk
					// without a server call.
					localVariableLocation = new Uri(localFile);
				}
				else
				{
					try
					{
						// fetch image location from the server
						string imageLocation = ImageContentClient.DefaultInstance.GetImageLocation(iconURL, repository, monitor);
						localVariableLocation = !String.IsNullOrEmpty(imageLocation) ? new Uri(imageLocation) : null;
					}
					catch (Exception e)
					{
						// The exception is only traced, and the caller receives null instead of an
						// error.
						RTCTrace.Msg(TraceLevel.Error, "Error fetching Image Icon " + e.Message);
					}
				}
			}
			return localVariableLocation;
		}
		public Uri GetImageLocation(string iconURL)
		{
			// Fetch image location if possible
			if (!String.IsNullOrEmpty(iconURL))
			{
				// Check cache
				string localFile = WorkItemPathUtility.GetFilePathFromIconURL(iconURL);
				// if it's in the local workspace, use the local file, else use the http.
				if (File.Exists(localFile))
				{
					imageLocation = new Uri(localFile);
				}
				else
				{
					// fetch it from the server in a progress window					
					IProgressViewer pv = new VsStatusbarProgressViewer(parent, "Fetching icon");
					OperationRunner<String, String> runner = new OperationRunner<String, String>(pv);
					runner.IsBlocking = true;
					// `GetLocation` produces the location string, and `SetLocation` receives it
					// together with the cancel and error state.
					runner.Run(GetLocation, iconURL, SetLocation);
				}
			}
			// Holds whatever `SetLocation` stored, or the earlier value if the URL was empty or
			// the fetch was cancelled.
			return imageLocation;
		}

		public String GetLocation(String iconURL, IProgressMonitor monitor)
		{

			// The work is split into 100 units, and `Done` in the finally block closes the monitor
			// even when the server call throws.
			monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FETCHING_ICON, 100);
			try
			{
				return ImageContentClient.DefaultInstance.GetImageLocation(iconURL, repository, monitor);
			}
			finally
			{
				ProgressMonitorUtil.Done(monitor);
			}
		}

		private void SetLocation(String iconURL, String result, Boolean isCancelled, Exception error)
		{
			// A cancelled run returns here without changing `imageLocation`.
			if (isCancelled)
			{
				return;
			}
			if (error != null)
			{
				if (error is AuthenticationRequiredException)
				{
					// force the login
					repository.State = TeamRepositoryState.STATE_LOGGING_IN;
					repository.ErrorState = TeamRepositoryErrorState.ERROR_STATE_AUTH_REQUIRED;
					//run a login
					RepositoryConnectionUtils.Login(this.parent, repository);
					if (repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN)
					{
						// After a successful login the lookup is repeated from the start, and this
						// nested call's result becomes the stored location.
						GetImageLocation(iconURL);
						return;
					}
				}
			}

			// Reached on success, and also when an error was not an authentication error or the
			// login did not succeed.
			if (result != null)
			{
				imageLocation = new Uri(result);
			}
			else
			{
				imageLocation = null;
			}
		}

	}
}
