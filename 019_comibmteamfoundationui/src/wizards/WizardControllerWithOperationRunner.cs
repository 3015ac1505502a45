using System;
using System.Windows;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.resources;

namespace com.ibm.team.foundation.ui.wizards
{
    /// <summary>
    /// A wizard that, once finished, runs RunOperation on a worker thread with a progress dialog;
    /// Show returns after RunCompleted has run.
    /// </summary>
    public abstract class WizardControllerWithOperationRunner : WizardController
    {
        protected WizardControllerWithOperationRunner(DependencyObject parent, string dialogTitle)
            : base(parent, dialogTitle)
        {
        }

        public override void Show()
        {
            base.Show();
            if (Result != WizardResult.Finish)
            {
                return;
            }
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new ProgressMonitorDialog(Parent, DialogTitle));
            runner.IsBlocking = true;
            runner.Run(RunOperation, null, RunCompleted);
        }

        /// <summary>
        /// The work of the finished wizard, on the worker thread; arg is null.
        /// </summary>
        protected virtual object RunOperation(object arg, IProgressMonitor monitor)
        {
            return null;
        }

        /// <summary>
        /// Reports a failure of RunOperation; a cancel is silent.
        /// </summary>
        protected virtual void RunCompleted(object arg, object result, bool isCancelled, Exception error)
        {
            if (!isCancelled && error != null)
            {
                ExceptionHandler.Handle(Parent, DialogTitle, UiUtilsResources.UNEXPECTED_PROBLEM_WIZARD, error);
            }
        }
    }
}
