/*
 * Command handler that unlocks a list of file items by running UnlockResourcesOperation under its
 * own action title and failure message. The list is fixed when the handler is constructed, and the
 * same list decides whether the command can execute.
 */
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System;
using System.Collections.Generic;

namespace com.ibm.team.filesystem.ui.handlers
{
	/// <summary>
	/// Handler for unlocking resources.
	/// </summary>
	public class UnlockResourcesHandler : OperationCommandHandler
	{
		private readonly List<FileItemWrapper> fileItemWrappers;

		public UnlockResourcesHandler(DependencyObject parent, List<FileItemWrapper> fileItemWrappers) : base(parent, PendingChangesCommands.UnlockResources) 
		{
			this.fileItemWrappers = fileItemWrappers;
		}

	    public override string ActionTitle
	    {
	        get { return FilesystemUIResources.UnlockResourcesTitle; }
	    }

	    protected override string ErrorMessage
	    {
	        get
	        {
	            return FilesystemUIResources.UnlockResourcesFailed;
	        }
	    }

        protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea)
        {
            // Dispatcher.CurrentDispatcher is the dispatcher of the thread running this handler;
            // it is handed to the operation together with the list as given.
            return new UnlockResourcesOperation(Dispatcher.CurrentDispatcher, fileItemWrappers);
        }

        protected override bool EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            // A null list or one with zero items makes the command unable to execute; one or more
            // wrappers enable it.
            if (fileItemWrappers == null || fileItemWrappers.Count == 0)
            {
                return false;
            }
            return true;
        }
    }
}
