/*
 * Lets the user hide pending patches in the pending changes view after confirming a warning. No
 * operation is started: the handler clears the display preference and refreshes the view directly.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using com.ibm.team.filesystem.ui.core;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class RemovePendingPatchesHandler : CommandHandler, IMenuItemProvider
	{
		private readonly PendingChangesControl control;

		public RemovePendingPatchesHandler(PendingChangesControl parentControl) : base(parentControl, PendingChangesCommands.RemovePendingPatches)
		{
			this.control = parentControl;
		}

		/// <summary>
		///  Get the display title describing this action.
		/// </summary>
		public override string ActionTitle
		{
			get { return FilesystemUIResources.RemovePendingPatches_Title; }
		}

		protected override string ErrorMessage
		{
			get
			{
				return FilesystemUIResources.RemovePendingPatches_Failed;
			}
		}

		public ContributedMenuItem GetContributedMenuItem()
		{
			return new ContributedMenuItem(){
				Command = PendingChangesCommands.RemovePendingPatches,			
				Header = PendingChangesCommands.RemovePendingPatches.Text,
				Icon = Icons.GetImage("images\\clear.gif"),
				CommandBindings = { Binding },
				MenuGroup = MenuGroup.Block,
				Relevance = 9
			};
		}

        #region Internals

        /// <summary>
        /// Cancel is the dialog's default, and only OK changes anything. The change is to a shared
        /// preference, not to the selected items, and it is followed by a view refresh so the
        /// patches disappear at once.
        /// </summary>
        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
		{
			MessageBoxResult ret = MessageDialog.OkCancel(FilesystemUIResources.PendingPatchedWarningDialogTitle,
				FilesystemUIResources.PendingPatchedWarningDialogMessage, MessageBoxResult.Cancel);
			if (ret == MessageBoxResult.OK) {
				ScmPreferences.Instance.ShowPendingPatchedInPC = false;
                control.RefreshView();
			}
		}

		/// <summary>
		/// Any non-empty selection enables the command, even though PerformExecute never reads the
		/// selected items.
		/// </summary>
		protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			List<TreeItem> items = control.GetSelectedItems();
			if (items.Count == 0) return false;
			return true;
        }

        #endregion Internals
    }
}
