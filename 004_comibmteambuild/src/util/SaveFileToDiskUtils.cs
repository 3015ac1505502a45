using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using com.ibm.team.build.resources;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.RTC.NET.diagnostic;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using InputDialog = com.ibm.team.foundation.ui.wpf.InputDialog;
using MessageBox = System.Windows.MessageBox;

namespace com.ibm.team.build.util
{
	/// <summary>
	/// This util class contains methods to download/save a file from repository to locally.
	/// </summary>
	internal sealed class SaveFileToDiskUtils
	{
		/// <summary>
		/// Gets the name of the file to save locally
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static string GetFileName(DependencyObject parent)
		{
			string fileName = string.Empty;
			// Returns an empty string when the dialog is cancelled; callers treat empty as "stop".
			var inputDialog = new InputDialog(parent, BuildUIResources.FileName, BuildUIResources.FileNameForSave, string.Empty);
			bool? result = inputDialog.ShowModalDialog();
			if (result.HasValue && result.Equals(true))
			{
				fileName = inputDialog.Result;
			}

			return fileName;
		}

		/// <summary>
		/// Gets the system fold to which the file to be saved.
		/// </summary>
		/// <param name="fileName"> </param>
		/// <returns></returns>
		public static string GetFolderToSave(string fileName)
		{
			var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
			                          	{
			                          		Description = String.Format(BuildUIResources.SelectFoldertoSave, fileName),
			                          		SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
			                          	};
			DialogResult dialogResult = 
				folderBrowserDialog.ShowDialog();
			if (dialogResult.Equals(DialogResult.OK))
			{
				// The chosen folder goes through ResilientPath before being combined with the file
				// name.
				return ResilientPath.GetResilientPath(folderBrowserDialog.SelectedPath);
			}

			return string.Empty;
			
		}

		/// <summary>
		/// Gets the path from save the file.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static string GetSaveFilePath(string fileName)
		{
			// An empty name means the user cancelled the name prompt, so the folder dialog is
			// skipped.
			if (String.IsNullOrEmpty(fileName)) return String.Empty;

			string folderPath = GetFolderToSave(fileName);
			if (String.IsNullOrEmpty(folderPath)) return String.Empty;

			return ResilientPath.Combine(folderPath, fileName);
		}

		/// <summary>
		/// Tells whether the file already exists.
		/// </summary>
		/// <param name="filePath"> </param>
		/// <returns></returns>
		public static bool DoesFileExist(string filePath)
		{
			// Existence is tested by opening the file, so a file that exists but cannot be opened
			// raises an exception other than FileNotFoundException, which reaches the caller.
			FileStream fs = null;
			try
			{
				fs = System.IO.File.Open(filePath, FileMode.Open);
				if (fs != null) return true;
			}
			catch (FileNotFoundException fnfe)
			{
				RTCTrace.Exception(fnfe);
				return false;
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
			return false;
		}

		/// <summary>
		/// Asks the user whether an existing file may be overwritten.
		/// </summary>
		/// <param name="filePath"></param>
		public static bool CanOverwriteFile(string filePath)
		{
			// Cancel is the default answer; any other button counts as permission to overwrite.
			MessageBoxResult result = MessageDialog.OkCancel(
				BuildUIResources.FileSaveWarningTitle,
				BuildUIResources.FileSaveWarning,
				MessageBoxResult.Cancel);

			return !result.Equals(MessageBoxResult.Cancel);
		}
	}
}
