/*
 * Saves one repository content item to a local file. The file name comes from the item or from a
 * prompt, and the user then picks a folder. An empty name or path, or a refused overwrite, stops
 * the save. The transfer runs as a non-blocking, cancellable operation behind a progress dialog. A
 * ContentDownloader writes the chunks that BuildClient.GetContent delivers to the file, and the
 * completion callback reports both operation errors and write errors.
 */
using System;
using System.IO;
using com.ibm.team.build.data;
using System.Windows;
using com.ibm.team.build.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.build.util
{
	internal sealed class RepositoryContentDownloader
	{
		private readonly DependencyObject _parent;
		private readonly DownloadItem _downloadItem;

		public RepositoryContentDownloader(DependencyObject parent, DownloadItem item)
		{
			_downloadItem = item;
			_parent = parent;
		}

		public void StartDownload()
		{
			string fileName = _downloadItem.Name;
			if (String.IsNullOrEmpty(fileName))
			{
				fileName = SaveFileToDiskUtils.GetFileName(_parent);
			}
			string filePath = SaveFileToDiskUtils.GetSaveFilePath(fileName);
			if (String.IsNullOrEmpty(filePath)) return;

			bool doesFileExist;
			try
			{
				 doesFileExist = SaveFileToDiskUtils.DoesFileExist(filePath);
			}
			catch (Exception e)
			{
				RTCTrace.Exception(e);
				ExceptionHandler.Handle(BuildUIResources.DownloadFileTitle,
											BuildUIResources.OpenFileForSaveError, e);
				return;
			}
			if (doesFileExist && SaveFileToDiskUtils.CanOverwriteFile(filePath) == false ) return;

			// These are declared outside the delegates so the completion callback can read the
			// write error that the downloader stored.
			Stream streamToSave = null;
			ContentDownloader cdl = null;
			var dialog = new ProgressMonitorDialog(_parent, BuildUIResources.DownloadFileTitle);

			var contentDownloader = new OperationRunner<object, object>(dialog)
			                        	{IsBlocking = false, CanCancel = true};

			contentDownloader.Run(
				delegate(object obj, IProgressMonitor monitor)
					{
						try
						{
							monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResources.DownloadContentProgress, 100);
							var teamRepository 
								= TeamRepositoryClient.DefaultInstance.GetTeamRepository(_downloadItem.RepositoryURL);
							// The content transfer gets 80 of the 100 units begun above.
							var contentProgressMonitor = new SubProgressMonitor(monitor, 80);
							
							// FileMode.Create truncates an existing file, so the overwrite prompt
							// has to come first.
							streamToSave = new FileStream(filePath, FileMode.Create);
							cdl = new ContentDownloader(_downloadItem.ContentLength, streamToSave, contentProgressMonitor);
							
							com.ibm.team.build.client.BuildClient.DefaultInstance.GetContent(teamRepository, _downloadItem.ContentId, contentProgressMonitor, cdl);
							
							return null;
						}
						finally
						{
							// Closing the stream in finally releases the file handle whether the
							// fetch succeeds, fails or is cancelled.
							if (streamToSave != null) streamToSave.Close();
							monitor.Done();
						}
					}, null,
				delegate(Object obj1, Object obj2, bool isCancelled, Exception exp1)
					{
						if (exp1 != null)
						{
							ExceptionHandler.HandleException(BuildUIResources.DownloadFileTitle, 
									BuildUIResources.DownloadFileError, exp1);
						}

						// ContentDownloader catches write failures instead of throwing them, so
						// they are reported here on their own, and one download can show both
						// messages.
						if (cdl != null && cdl.StreamException != null)
						{
							ExceptionHandler.HandleException(BuildUIResources.DownloadFileTitle,
								BuildUIResources.SaveFileError, cdl.StreamException);
						}
					});
		}
	}
}
