/*
 * Runs a file-name search over the pending changes tree. It reads the query from the control's
 * search box, asks TreeItemsUtil for matching file nodes under the control's current view root,
 * and hands the query and the matches back to the control to display. The command is enabled only
 * while that view root exists and has children.
 */
namespace com.ibm.team.filesystem.ui.handlers
{
	using System.Windows.Input;
    using com.ibm.team.foundation.ui;
    using TreeItem = com.ibm.team.filesystem.ui.TreeItem;
    using com.ibm.team.foundation.ui.handlers;
	using com.ibm.team.filesystem.ui.resources;
	using System.Windows;
	using System.Collections.Generic;
	public class FileSearchHandler : CommandHandler
	{

		#region constructor
		readonly PendingChangesControl control;

		public FileSearchHandler(PendingChangesControl parentControl)
			:base(parentControl, PendingChangesCommands.SearchFiles)
		{
			this.control = parentControl;
		}

		#endregion
		public override string ActionTitle
		{
			get
			{
                return FilesystemUIResources.SearchFiles_Title;
			}
		}

		protected override string ErrorMessage
		{
			get { return FilesystemUIResources.SearchFiles_FailedMessage; }
		}
		protected override void PerformExecute(object sender, ExecutedRoutedEventArgs ea)
		{
			string text = control.Search_TextBox.Text;
			// An empty query returns without showing any dialog.
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			TreeItem viewDataContext = control.ViewDataContext;
			if (viewDataContext == null || viewDataContext.Count == 0)
			{
				return;
			}

			List<TreeItem> results = TreeItemsUtil.GetMatchingFileNodes(control, text, viewDataContext);
			// When nothing matches, an info dialog names the query, but ShowResult is still called
			// afterwards with the null or empty list.
			if (results == null || results.Count == 0)
			{
				MessageDialog.Info(control, ActionTitle,string.Format( FilesystemUIResources.SearchFiles_NoResultFoundOf, text));
			}
			control.ShowResult(text, results);
			
		}

		protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			TreeItem viewDataContext = control.ViewDataContext;
			if (viewDataContext == null || viewDataContext.Count == 0)
			{
				return false;
			}
			return true;
		}

	}
}
