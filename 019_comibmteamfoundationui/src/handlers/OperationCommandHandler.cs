using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.operationrunner;

namespace com.ibm.team.foundation.ui.handlers
{
    /// <summary>
    /// A command handler whose execution is an operation: CreateOperation makes it (null runs
    /// nothing), the OperationContext may stop it, it runs on a worker thread with a progress
    /// dialog, and RunCompleted reports the outcome. An operation whose Run returns false has
    /// failed with a result to look at: HandleOperationFailure may ask the user and run it again.
    /// PostRun ends every run that is not run again.
    /// </summary>
    public abstract class OperationCommandHandler : CommandHandler
    {
        protected OperationCommandHandler(DependencyObject parent, ICommand command)
            : base(parent, command)
        {
            OperationContext = new OperationContext();
        }

        public OperationContext OperationContext { get; set; }

        /// <summary>
        /// The operation to run, or null to run none; a handler that overrides PerformExecute
        /// need not make one.
        /// </summary>
        protected virtual AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs e)
        {
            return null;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {
            AbstractOperation operation = CreateOperation(sender, e);
            if (operation != null && PreRun(operation))
            {
                RunOperationWithProgressViewer(operation);
            }
        }

        /// <summary>
        /// False stops the operation; asks the OperationContext.
        /// </summary>
        public virtual bool PreRun(AbstractOperation operation)
        {
            return OperationContext == null || OperationContext.PreRunOperation(operation, this);
        }

        /// <summary>
        /// Tells the OperationContext that the operation has ended.
        /// </summary>
        public virtual bool PostRun(AbstractOperation operation, bool exceptionOrCancelled)
        {
            return OperationContext == null || OperationContext.PostRunOperation(operation, this, exceptionOrCancelled);
        }

        /// <summary>
        /// Runs the operation without blocking, its progress in a dialog titled ActionTitle.
        /// </summary>
        protected void RunOperationWithProgressViewer(AbstractOperation operation)
        {
            OperationRunner<AbstractOperation, bool> runner = new OperationRunner<AbstractOperation, bool>(new ProgressMonitorDialog(ParentControl, ActionTitle));
            runner.Run(RunOperationInBackground, operation, RunCompleted);
        }

        /// <summary>
        /// Runs on the worker thread.
        /// </summary>
        protected virtual bool RunOperationInBackground(AbstractOperation operation, IProgressMonitor monitor)
        {
            return operation.Run(monitor);
        }

        protected virtual void RunCompleted(AbstractOperation operation, bool result, bool cancelled, Exception error)
        {
            if (cancelled)
            {
                PostRun(operation, true);
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(ParentControl, ActionTitle, ErrorMessage, error);
                PostRun(operation, true);
                return;
            }
            if (!result)
            {
                if (HandleOperationFailure(operation))
                {
                    // The operation runs again; that run ends with its own RunCompleted.
                    return;
                }
                PostRun(operation, true);
                return;
            }
            PostRun(operation, false);
        }

        /// <summary>
        /// True when the failure was dealt with by running the operation again; this one tells
        /// the user that the action failed and returns false.
        /// </summary>
        protected virtual bool HandleOperationFailure(AbstractOperation operation)
        {
            MessageDialog.Error(ParentControl, ActionTitle, ErrorMessage);
            return false;
        }
    }
}
