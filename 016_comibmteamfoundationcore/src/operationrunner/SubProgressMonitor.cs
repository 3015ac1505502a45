using System;

namespace com.ibm.team.foundation.core.operationrunner
{
    /// <summary>
    /// A monitor for a step of a task: the units of the step, whatever their number, take up
    /// the given number of units of the parent monitor.
    /// </summary>
    public class SubProgressMonitor : IProgressMonitor
    {
        private readonly IProgressMonitor parent;
        private readonly int parentTicks;
        private double scale;
        private double sentToParent;
        private bool begun;

        public SubProgressMonitor(IProgressMonitor monitor, int ticks)
        {
            parent = monitor;
            parentTicks = ticks;
        }

        /// <summary>
        /// The monitor that this step reports to.
        /// </summary>
        public IProgressMonitor ParentMonitor
        {
            get { return parent; }
        }

        public void BeginWork(string taskName, int work)
        {
            begun = true;
            sentToParent = 0;
            scale = work <= 0 ? 0 : (double)parentTicks / work;
            if (!String.IsNullOrEmpty(taskName))
            {
                Subtask = taskName;
            }
        }

        public string Subtask
        {
            set
            {
                if (parent != null)
                {
                    parent.Subtask = value;
                }
            }
        }

        public void Worked(int work)
        {
            InternalWorked(work);
        }

        public void InternalWorked(double work)
        {
            if (!begun || work <= 0)
            {
                return;
            }
            double delta = Math.Min(work * scale, parentTicks - sentToParent);
            if (delta > 0)
            {
                sentToParent += delta;
                if (parent != null)
                {
                    parent.InternalWorked(delta);
                }
            }
        }

        public void Done()
        {
            // The units of the step that were not reported yet are handed to the parent now.
            double rest = parentTicks - sentToParent;
            if (rest > 0 && parent != null)
            {
                parent.InternalWorked(rest);
            }
            sentToParent = parentTicks;
            begun = false;
        }

        public bool Canceled
        {
            get { return parent != null && parent.Canceled; }
        }
    }
}
