/*
 * Lets the user replace the comment of one or more change sets through a modal input dialog.
 * CreateOperation resolves the repository, records the ids of the given change sets, asks for the
 * new comment and builds the edit operation. RunCompleted then raises a refresh event for those
 * same ids. The ids are kept in a field between the two calls, so RunCompleted depends on
 * CreateOperation having run first for this handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.common.events;

namespace com.ibm.team.filesystem.ui.handlers
{
	public class EditChangeSetCommentHandler : OperationCommandHandler
	{
		private readonly string repositoryURL;
		private readonly List<ChangeSetWrapper> wrappers;
		
		private string comment;
		private List<string> changeSetItemsIds;
		
		public EditChangeSetCommentHandler(DependencyObject parentControl, string repositoryURL, List<ChangeSetWrapper> wrappers)
			: base(parentControl, PendingChangesCommands.EditChangeSetComment)
		{
			this.repositoryURL = repositoryURL;
			this.wrappers = wrappers;
		}

		#region  Overrides

		public override string ActionTitle
		{
			get
			{
				return FilesystemUIResources.EditCommentTitle;
			}
		}

		protected override string ErrorMessage
		{
			get
            {
                return FilesystemUIResources.EditCommentFailed;
            }
		}

		/// <summary>
		/// Returns null, meaning no operation runs, when the repository is unknown or has no
		/// connection info, or when the user dismisses the dialog.
		/// </summary>
		protected override com.ibm.team.foundation.core.operations.AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
        	ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
            if (repo == null || repo.ConnectionInfo == null)
            {
                return null;
            }
            
            // With exactly one change set, its current comment prefills the dialog. With several,
            // a generic prompt text is shown, since no single comment applies to all of them.
            bool isOldComment = wrappers.Count == 1;
			
            changeSetItemsIds = new List<string>(wrappers.Count);
            foreach(ChangeSetWrapper wrapper in wrappers)
            {
            	changeSetItemsIds.Add(wrapper.ChangeSetId);
			}
            
			InputDialog dialog;
			if (isOldComment)
			{
				dialog = new InputDialog(ParentControl,
				                                               ActionTitle,
					FilesystemUIResources.EditCommentMessage, wrappers[0].ChangeSetComment);
			}
			else
			{
				dialog = new InputDialog(ParentControl,
				                                               ActionTitle,
				                                               FilesystemUIResources.EditCommentMessage,
				                                               FilesystemUIResources.EnterComment);
			}
			
			WPFUtil.ShowModalDialog(dialog);
			// A null Result means the dialog was dismissed. An empty string is not null, so it is
			// still sent as the new comment.
			if (dialog.Result != null)
			{
				comment = dialog.Result;
                return new EditChangeSetCommentOperation(repositoryURL, changeSetItemsIds.ToArray(), comment);
			}
			
			return null;
		}
		
		protected override void RunCompleted(com.ibm.team.foundation.core.operations.AbstractOperation operation, bool result, bool cancelled, Exception error)
		{
            // The refresh event fires only when the run was not cancelled, raised no error and
            // reported true. The base completion handling runs in every case.
            if (!cancelled && error == null)
            {
            	if(result)
            	{
            		ScmEventMediator.DefaultInstance.OnChangeSetsRefreshed(ParentControl, repositoryURL, changeSetItemsIds);
            	}
            }
			
			base.RunCompleted(operation, result, cancelled, error);
		}

		/// <summary>
		/// Always enabled; a missing or disconnected repository is only detected when the command
		/// runs.
		/// </summary>
		protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			return true;
		}
		#endregion
	}
}
