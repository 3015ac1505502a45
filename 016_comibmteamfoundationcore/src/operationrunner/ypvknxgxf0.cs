/*
 * Supplies a do-nothing progress monitor and static helpers that replace a null monitor, check for
 * cancellation and record integer trip counts for each root monitor. Trip values are keyed by the
 * outermost monitor, found by walking SubProgressMonitor parents, so work reported through any
 * nested sub-monitor lands in one shared list. Every access to that shared dictionary locks
 * lockMap, and an entry stays until Remove is called.
 */
namespace com.ibm.team.foundation.core.operationrunner {
    using System;
    using System.Collections.Generic;

    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.foundation.core.operationrunner;
    /// <summary>
    /// Stands in when no monitor is given: every member ignores its input and Canceled is always
    /// false, so code using it is never canceled.
    /// </summary>
    public class NullProgressMonitor : IProgressMonitor {
        
        #region IProgressMonitor Members

        public void BeginWork(string taskName, int work) {
          
        }

        public string Subtask {
            set {
           
            }
        }

        public void Worked(int work) {
        
        }

        public void InternalWorked(double work) {

        }

        public void Done() {

        }

        public bool Canceled {
            get { return false; }
        }

        #endregion

    }
    /**

      <developer_doc type="design">
        This class will manage the progress monitors and keep a list of all the progress monitors
        in the system, to get the information about number of trips. Please do not
        use this class to update the work for a particular progressmonitor
      </developer_doc>
    */
    public static class ProgressMonitorUtil {
        /**
         * @param monitor IProgressMonitor
         * @param taskName String
         * @param steps int
         *
         * @return Returns the IProgressMonitor that was used (maybe a new one)
         */
        public static IProgressMonitor BeginWork(IProgressMonitor monitor, String taskName, int steps) {
            // A null monitor is replaced so callers can use the returned monitor without null
            // checks; the caller must keep the return value, not its own argument.
            if (monitor == null) {
                monitor = new NullProgressMonitor();
            }
            monitor.BeginWork(taskName, steps);
            return monitor;
        }

        /**
         * @param monitor IProgressMonitor
         */
        public static void Done(IProgressMonitor monitor) {
            if (monitor != null) {
                monitor.Done();
            }
        }

        public static void CheckCancel(IProgressMonitor monitor) {
            // A null monitor counts as never canceled; a canceled one stops the running operation
            // by throwing OperationCanceledException.
            if (monitor != null && monitor.Canceled) {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Follows ParentMonitor links until one is null or belongs to a monitor that is not a
        /// SubProgressMonitor. For example, sub B whose parent is sub A, whose parent is plain
        /// monitor M, returns M; a plain monitor returns itself.
        /// </summary>
        public static IProgressMonitor GetParentMonitor(IProgressMonitor monitor) {
            IProgressMonitor pmAsSubProgressMonitor = monitor as SubProgressMonitor;
            IProgressMonitor parent = pmAsSubProgressMonitor is object ? ((SubProgressMonitor)monitor).ParentMonitor: null;
            IProgressMonitor localChild = monitor;
            while(parent!=null) {
                pmAsSubProgressMonitor = parent as SubProgressMonitor;
                localChild = parent;
                parent = pmAsSubProgressMonitor is object ? ((SubProgressMonitor)parent).ParentMonitor : null;
            }
            return localChild;

        }

        public static Object lockMap = new Object();
    
        public static Dictionary<Object, List<Int32>> pmMap = new Dictionary<Object, List<Int32>>();
        
        
        /// <summary>
        /// Returns the live list held in the map after the lock is released, so later increments
        /// appear in it; null means nothing was recorded under this exact key, which must be the
        /// root monitor.
        /// </summary>
        public static List<Int32> GetTrips(IProgressMonitor pm) {
            lock (lockMap) {
                if (pmMap.ContainsKey(pm)) {
                    return pmMap[pm];
                }
            }
            return null;
        }
       
        public static void IncrementParentMonitorCount(IProgressMonitor pm, Int32 param) {
            lock (lockMap) {
                try {
                    // Trips are filed under the root monitor so all sub-monitors of one operation
                    // share a list; a null monitor records nothing.
                    if (pm is object) {

                        IProgressMonitor parentPM = GetParentMonitor(pm);
                        if (pmMap.ContainsKey(parentPM)) {
                            List<int> pmTripsDetail = pmMap[parentPM];
                            pmTripsDetail.Add(param);
                        } else {
                            List<int> pmTripsDetail = new List<Int32>();
                            pmTripsDetail.Add(param);
                            pmMap.Add(parentPM, pmTripsDetail);
                        }

                    }
                } catch (Exception e) {
                    // Errors are traced as warnings and swallowed, so trip accounting never makes
                    // the caller fail.
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Exception in computing Progress Monitor Hierarchy " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Removing the entry lets the map release the monitor; without this call entries build up
        /// in the static map.
        /// </summary>
        internal static void Remove(IProgressMonitor pm) {
            lock (lockMap) {
                if (pmMap.ContainsKey(pm)) {
                    pmMap.Remove(pm);
                }
            }
        }
    }

}
