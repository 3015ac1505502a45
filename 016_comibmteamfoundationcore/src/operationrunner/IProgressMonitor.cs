namespace com.ibm.team.foundation.core.operationrunner
{
    /// <summary>
    /// Reports the progress of a long running operation and tells it when the user has canceled.
    /// </summary>
    public interface IProgressMonitor
    {
        /// <summary>
        /// Starts the task; work is the number of units that Worked calls add up to.
        /// </summary>
        void BeginWork(string taskName, int work);

        /// <summary>
        /// Sets the text of the step that runs now.
        /// </summary>
        string Subtask { set; }

        /// <summary>
        /// Adds the given number of units to the work done.
        /// </summary>
        void Worked(int work);

        /// <summary>
        /// Adds a fraction of units; sub monitors report through it.
        /// </summary>
        void InternalWorked(double work);

        /// <summary>
        /// Ends the task.
        /// </summary>
        void Done();

        /// <summary>
        /// True once the user has asked to cancel.
        /// </summary>
        bool Canceled { get; }
    }
}
