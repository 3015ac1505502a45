/*
 * Unlocks a fixed list of locks as a background operation. The list is given once to the
 * constructor, and each run builds a new UnlockLocksOperation over it, so the command is always
 * enabled whatever the selection.
 */
namespace com.ibm.team.filesystem.ui.handlers
{
    using com.ibm.team.filesystem.ui.resources;
    using com.ibm.team.foundation.ui.handlers;
    using System.Windows.Input;
    using System.Windows.Threading;
    using com.ibm.team.foundation.core.operations;
    using System.Windows;
    using com.ibm.team.filesystem.client.operations;
	using com.ibm.team.filesystem.common.wrappers;
    using System.Collections.Generic;
    public class UnlockLocksHandler : OperationCommandHandler
    {
        readonly List<LockWrapper> lockWrappers;
        public UnlockLocksHandler(DependencyObject parent, List<LockWrapper> lockWrappers)
            : base (parent,  PendingChangesCommands.UnlockResources)
        {
            this.lockWrappers = lockWrappers;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.UnlockResourcesTitle;
            }
        }
        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.UnlockResourcesFailed;
            }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            // Dispatcher.CurrentDispatcher belongs to the thread that calls CreateOperation, so
            // the operation gets the UI dispatcher only when this method runs on the UI thread.
            return new UnlockLocksOperation(Dispatcher.CurrentDispatcher, lockWrappers);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            return true;
        }

    }
}
