using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.usercontrols.expander;

namespace com.ibm.team.process.ui.events
{
    /// <summary>
    /// Process-wide hub through which the parts contribute to the process views (team central)
    /// without referencing each other.
    /// </summary>
    public partial class ProcessUIEventMediator
    {
        private static ProcessUIEventMediator instance = null;
        private static object lockInstance = new object();

        private ProcessUIEventMediator()
        {
        }

        public static ProcessUIEventMediator DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new ProcessUIEventMediator();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Raised when team central loads its sections; each handler returns the sections it
        /// contributes.
        /// </summary>
        public event Func<IProgressMonitor, List<ExpanderItem>> TeamCentralLoaded;

        /// <summary>
        /// Asks every TeamCentralLoaded handler, through the computer, for its sections. Without
        /// handlers the list is empty, never null.
        /// </summary>
        public List<ExpanderItem> RaiseTeamCentralLoadedEvent(ExpanderChildrenComputer computer, IProgressMonitor monitor)
        {
            List<Func<IProgressMonitor, List<ExpanderItem>>> contributors = new List<Func<IProgressMonitor, List<ExpanderItem>>>();
            Func<IProgressMonitor, List<ExpanderItem>> handlers = TeamCentralLoaded;
            if (handlers != null)
            {
                foreach (Delegate handler in handlers.GetInvocationList())
                {
                    contributors.Add((Func<IProgressMonitor, List<ExpanderItem>>)handler);
                }
            }
            return computer.ComputeSections(contributors, monitor);
        }
    }
}
