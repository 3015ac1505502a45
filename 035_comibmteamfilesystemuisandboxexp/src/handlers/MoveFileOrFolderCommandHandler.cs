/*
 * Moves the file or folder selected in a tree view to another folder of the same sandbox. The
 * constructor captures the selection and sandbox, PerformExecute asks for a destination in a modal
 * dialog, and an OperationRunner then runs RunOperation with that folder and calls RunCompleted to
 * report cancellation or failure. The chosen destination is kept in a field so the error message
 * can name it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.dialogs;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;

using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;

using com.ibm.team.scm.ui;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers {
	/// <summary>
	/// Move a file or folder command handler.
	/// </summary>
	internal class MoveFileOrFolderCommandHandler : CommandHandler {
		private TreeView parent = null;
		private SandboxItemWrapper wrapper = null;
		private string sandbox;
		private string fileOrFolderName;
		private string fileOrFolderFullName;
		private string moveDestination = string.Empty;

		/// <summary>
		/// The selected item is read once at construction, so the source is whatever was selected
		/// when the handler was created; a handle that is not a SandboxItemWrapper leaves the name
		/// fields unset.
		/// </summary>
		public MoveFileOrFolderCommandHandler(TreeView parentUI)
			: base(parentUI, SandboxExplorerCommands.MoveInRepository) {
			this.parent = parentUI;
			TreeItem item = (TreeItem)parent.SelectedItem;
			if(item.Handle is SandboxItemWrapper) {
				wrapper = item.Handle as SandboxItemWrapper;
				fileOrFolderName = wrapper.Handle.Name;
				fileOrFolderFullName = wrapper.Handle.FullName;
			}
			this.sandbox = SyncCache.Instance.GetCopyFileArea();
		}

		// Run the command.
		protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args) {
			MoveInSandboxDialog diag = new MoveInSandboxDialog(this.ParentControl, sandbox);
			WPFUtil.ShowModalDialog(diag);
			// A cancelled or closed dialog leaves DialogResult false or null, and nothing is
			// moved.
			if(diag.DialogResult.HasValue && diag.DialogResult == true) {
				moveDestination = diag.DestinationFolder;
				IProgressViewer progress = new ProgressMonitorDialog(this.parent, this.ActionTitle);
				OperationRunner<string, object> op = new OperationRunner<string, object>(progress);
				op.Run(this.RunOperation, diag.DestinationFolder, RunCompleted);
			}
		}

		protected object RunOperation(string destinatinFolder, IProgressMonitor monitor) {
			try {
				// determine total work
				monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SandboxExplorerResources.MOVE_IN_REPOSITORY_MESSAGE, fileOrFolderName, destinatinFolder), 100);
				monitor.Worked(10);
				string source = FilesystemClient.DefaultInstance.GetSandboxPath(sandbox, fileOrFolderFullName, new SubProgressMonitor(monitor, 20));
				// The item keeps its own name under the new folder, e.g. moving report.txt to docs
				// yields docs combined with report.txt.
				string destinationsandboxPath = ResilientPath.Combine(destinatinFolder, fileOrFolderName);
				string destination = FilesystemClient.DefaultInstance.GetSandboxPath(sandbox, destinationsandboxPath, new SubProgressMonitor(monitor, 20));
				FilesystemClient.DefaultInstance.Move(sandbox, source, destination, new SubProgressMonitor(monitor, 40));
				return null;
			} finally {
				monitor.Worked(10);
				monitor.Done();
			}
		}

		protected void RunCompleted(string destinationFolder, object result, bool isCancelled, Exception error) {
			if(isCancelled || error != null) {
				if(error != null) {
					RTC.NET.diagnostic.RTCTrace.Msg(TraceLevel.Warning, "Error renaming file or folder " + error.ToString());
				}

				ExceptionHandler.Handle(this.ParentControl, SandboxExplorerResources.MOVE_IN_REPOSITORY_FAILED_TITLE, ErrorMessage, error);
			}
		}

		public override string ActionTitle {
			get {
				return "MoveSandboxFileOrFolder"; //$NON-NLS-0$
			}
		}

		protected override string ErrorMessage {
			get {
				return String.Format(SandboxExplorerResources.MOVE_IN_REPOSITORY_FAILED_MESSAGE, fileOrFolderFullName, moveDestination);
			}
		}
	}
}
