/*
 * Provides a Pending Changes command that shows the locks in flow targets. It passes the control's
 * map from stream ID to repository URL to SearchLocksHandler.DisplayFlowTargetLocks, and stays
 * disabled while the control shows no nodes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.ui.resources;

namespace com.ibm.team.filesystem.ui.handlers
{
	public class FindLocksHandler : CommandHandler
	{
        private readonly PendingChangesControl parentControl;


		/** constructor
		 */
        public FindLocksHandler(PendingChangesControl parentControl)
			: base(parentControl, PendingChangesCommands.FindLocks)
		{
            this.parentControl = parentControl;
		}

        public override string ActionTitle
        {
            get { return FilesystemUIResources.FindLocksTitle; }
        }

        protected override String ErrorMessage
        {
            get { return FilesystemUIResources.FindLocksFailed; }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs ea)
        {
            if (parentControl != null)
            {
                // Nothing happens when the handler was built without a control.
                SearchLocksHandler.DisplayFlowTargetLocks(parentControl.GetStreamId2RepositoryURL());
            }
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // This uses the visible nodes rather than the selection, so the command is enabled
            // whenever the tree shows anything, whether or not something is selected.
            List<TreeItem> items = parentControl.GetVisibleNodes();
            if (items == null || items.Count == 0)
            {
                return false;
            }

            return true;
        }
        }
}
