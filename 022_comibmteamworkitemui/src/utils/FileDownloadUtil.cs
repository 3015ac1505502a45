/*
 * Downloads work item attachment content from a logged-in team repository in the background, then
 * lets the user save it to disk. Each entry point builds a progress dialog and a non-blocking
 * OperationRunner. The runner runs a download operation and hands the resulting byte array to a
 * completion callback. The two paths differ only in how the file is identified: by an attachment
 * DTO's item id, or by a service URL string. Both pass the repository and that identifier in a
 * two-element object array, which the operation and the callback unpack by position.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.common.rest.internalrest;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.resources;
using Microsoft.Win32;

namespace com.ibm.team.workitem.ui.utils
{
	public class FileDownloadUtil
	{
		/// <summary>
		/// Returns at once when the repository or DTO is null, so no progress dialog opens with
		/// nothing to fetch. The argument order is repository, then DTO; the operation and the
		/// completion callback both read them at index 0 and 1.
		/// </summary>
		internal static void DownloadFileUsingAttachmentDto(DependencyObject dependencyObject, ITeamRepository repository, AttachmentDTO attachmentDto)
		{
			if (repository == null || attachmentDto == null){
				return;
			}
			
			IProgressViewer viewer = new ProgressMonitorDialog(dependencyObject,WorkItemUIResources.FileDownload);
			OperationRunner<object[], byte[]> runner = new OperationRunner<object[], byte[]>(viewer) { IsBlocking = false };
		    runner.Run(DownloadArtifactOperation, new object[] { repository, attachmentDto },
		               DownloadArtifactOperationComplete);
		}

		/// <summary>
		/// Work is split into 10 units: 3 once the content service is obtained, 5 handed to a
		/// sub-monitor for the transfer itself, and 2 at the end, so a finished download reports
		/// 3+5+2 = 10. Returns null when the arguments do not cast or the repository is not logged
		/// in.
		/// </summary>
		private static byte[] DownloadArtifactOperation(object[] arguments, IProgressMonitor monitor)
		{
			RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "FileDownloadUtil: Entering DownloadArtifactOperation");
			try
			{				
				monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FileDownload, 10);
				ITeamRepository repository = arguments[0] as ITeamRepository;
				AttachmentDTO attachmentDto = arguments[1] as AttachmentDTO;
				if (repository == null || attachmentDto == null){
					RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "FileDownloadUtil: Exiting DownloadArtifactOperation with NULL Value");
					return null;
				}
				
				if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
				{

				    IAttachmentRestService contentService = WorkItemEditorProviderUtil.GetContentService(repository);
					monitor.Worked(3);
                    var fileContentArray = contentService.getFile(new com.ibm.team.workitem.common.rest.internalrest.Attachmentparams { itemId = attachmentDto.ItemId }, new SubProgressMonitor(monitor, 5));
					// Cancellation is checked only after the transfer returns, before the last 2
					// units are reported.
					ProgressMonitorUtil.CheckCancel(monitor);
					monitor.Worked(2);
					RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "FileDownloadUtil: Exiting DownloadArtifactOperation successfully");
					return fileContentArray;
				}
			}
			finally
			{
				// Runs on every exit, including the early null returns, so the monitor is always
				// marked done.
				monitor.Done();
			}
			RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "FileDownloadUtil: Exiting DownloadArtifactOperation with NULL Value");
			return null;
		}

		/// <summary>
		/// Nothing is saved when the run was cancelled or produced an empty or null array. An
		/// exception is only traced, and the remaining checks still run. The save dialog proposes
		/// the attachment's name, and its filter is built from the content type when one is given.
		/// </summary>
		private static void DownloadArtifactOperationComplete(object[] arguments, byte[] attachmentByteArray, bool iscanceled, Exception exception)
		{
			if (iscanceled){
				return;
			}
			if (exception != null) { RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error downloading file " + exception.Message);}
			try
			{
				if (attachmentByteArray == null || attachmentByteArray.Length <= 0) {return; }
				ITeamRepository repository = arguments[0] as ITeamRepository;
				AttachmentDTO attachmentDto = arguments[1] as AttachmentDTO;
				if (repository == null || attachmentDto == null) { return; }

				SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                     FileName=attachmentDto.Name,
                };
				
				if (!string.IsNullOrEmpty(attachmentDto.ContentType))
				{
				    saveFileDialog.Filter = attachmentDto.ContentType +  "| *.*";
				}

				// Writes only when the user confirms with a non-empty file name; after writing,
				// the user is asked whether to open the file.
				if (saveFileDialog.ShowDialog() == true && saveFileDialog.FileName != string.Empty && saveFileDialog.CheckPathExists)
				{
					File.WriteAllBytes(saveFileDialog.FileName, attachmentByteArray);
					BasicMessageDialog dialog = null;
					// If the chosen path does not split into both a directory and a file name, the
					// prompt shows the whole path through FileDownloadMessage1. Otherwise
					// FileDownloadMessage2 gets the name and the directory as separate arguments.
					if (String.IsNullOrEmpty(ResilientPath.GetDirectoryName(saveFileDialog.FileName))
						|| String.IsNullOrEmpty(ResilientPath.GetFileName(saveFileDialog.FileName)))
					{
						var question = string.Format(WorkItemUIResources.FileDownloadMessage1, saveFileDialog.FileName);
						dialog = new BasicMessageDialog(null, WorkItemUIResources.FileDownload, question, SystemIcons.Question,
						                                BasicMessageDialog.Yes_No, MessageBoxResult.Yes);
					}
					else
				{
						var question = string.Format(WorkItemUIResources.FileDownloadMessage2, ResilientPath.GetFileName(saveFileDialog.FileName), ResilientPath.GetDirectoryName(saveFileDialog.FileName));
						dialog = new BasicMessageDialog(null, WorkItemUIResources.FileDownload, question, SystemIcons.Question,
						                                BasicMessageDialog.Yes_No, MessageBoxResult.Yes);
					}
					WPFUtil.ShowModalDialog(dialog);
					if (dialog.Result == MessageBoxResult.Yes)
					{
						// A Yes answer hands the saved path to Process.Start, so it opens as a
						// document rather than as a program.
						System.Diagnostics.Process.Start(saveFileDialog.FileName);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure while saving or prompting, such as a write error, is only traced,
				// not shown to the user.
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error saving file " + e.Message);
			}
		}

        /// <summary>
        /// Follows the same flow as the DTO variant, but the file is identified by a service URL
        /// string; a null or empty URL returns at once.
        /// </summary>
        internal static void DownloadFileUsigServiceUrl(DependencyObject dependencyObject, ITeamRepository repository, string serviceUrl)
        {
            if (repository == null || string.IsNullOrEmpty(serviceUrl)) { return; }

            IProgressViewer viewer = new ProgressMonitorDialog(dependencyObject, WorkItemUIResources.FileDownload);
            OperationRunner<object[], byte[]> runner = new OperationRunner<object[], byte[]>(viewer) { IsBlocking = false };
            runner.Run(DownloadUrlOperation, new object[] { repository, serviceUrl },
                       DownloadUrlOperationComplete);
        }

		/// <summary>
		/// Mirrors DownloadArtifactOperation with the same 3/5/2 split of 10 units, but fetches
		/// through the URL overload of getFile.
		/// </summary>
		private static byte[] DownloadUrlOperation(object[] arguments, IProgressMonitor monitor)
        {
			RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "FileDownloadUtil: Entering DownloadUrlOperation");
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FileDownload, 10);
                ITeamRepository repository = arguments[0] as ITeamRepository;
                string serviceUrl = arguments[1] as string;
                if (repository == null || string.IsNullOrEmpty(serviceUrl))
                {
					RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "FileDownloadUtil: Exiting DownloadUrlOperation with NULL Value");
                    return null;
                }

                if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    var contentService = WorkItemEditorProviderUtil.GetContentService(repository);
                    monitor.Worked(3);
                    var fileContentArray = contentService.getFile(serviceUrl, new SubProgressMonitor(monitor, 5));
                    ProgressMonitorUtil.CheckCancel(monitor);
                    monitor.Worked(2);
					RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "FileDownloadUtil: Exiting DownloadUrlOperation successfully");
                    return fileContentArray;
                }
            }
            finally
            {
                monitor.Done();
            }
			RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "FileDownloadUtil: Exiting DownloadUrlOperation with NULL Value");
            return null;
        }

        /// <summary>
        /// Only index 0 is checked, since the URL is not needed after the download. No file name or
        /// filter is suggested. Once the user accepts the dialog, an information message built from
        /// FileDownloadMessage1 and the chosen path is shown instead of an open prompt.
        /// </summary>
        private static void DownloadUrlOperationComplete(object[] arguments, byte[] attachmentByteArray, bool iscanceled, Exception exception)
        {
            if (iscanceled) { return; }
            if (exception != null) { RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error downloading file " + exception.Message); }
            try
            {
                if (attachmentByteArray == null || attachmentByteArray.Length <= 0) { return; }
                ITeamRepository repository = arguments[0] as ITeamRepository;
                if (repository == null) { return; }

                SaveFileDialog saveFileDialog = new SaveFileDialog();
                if (saveFileDialog.ShowDialog() == true)
                {
                    if (saveFileDialog.FileName != string.Empty && saveFileDialog.CheckPathExists)
                    {
                        File.WriteAllBytes(saveFileDialog.FileName, attachmentByteArray);
                    }
                    MessageDialog.Info(WorkItemUIResources.FileDownload,
                                   string.Format(WorkItemUIResources.FileDownloadMessage1, saveFileDialog.FileName));
                }
            }
            catch (Exception e)
            {
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error saving file " + e.Message);
            }
        }	
	}
}
