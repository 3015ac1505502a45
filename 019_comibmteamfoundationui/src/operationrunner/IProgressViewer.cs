using System;

namespace com.ibm.team.foundation.core.operationrunner
{
    /// <summary>
    /// Shows the progress of an operation that an OperationRunner runs. The runner calls Show and
    /// Start first, then ProgressChanged from its worker thread, then Finish once; an implementation
    /// that touches UI marshals these calls to its own thread.
    /// </summary>
    public interface IProgressViewer
    {
        /// <summary>
        /// Called before the operation starts. cancelHandler is null when the run cannot be
        /// cancelled; otherwise the viewer calls it when the user asks to cancel.
        /// </summary>
        void Show(bool blocking, EventHandler cancelHandler);

        /// <summary>
        /// Called when the operation starts to run.
        /// </summary>
        void Start();

        /// <summary>
        /// progress is the percentage of the work done, 0 to 100.
        /// </summary>
        void ProgressChanged(double progress, String task, String subTask);

        /// <summary>
        /// Called once when the operation has ended, cancelled or not.
        /// </summary>
        void Finish(bool cancelled);

        /// <summary>
        /// Reports an exception that no completion callback took.
        /// </summary>
        void ShowUnhandledException(String exceptionMessage, Exception e);
    }
}
