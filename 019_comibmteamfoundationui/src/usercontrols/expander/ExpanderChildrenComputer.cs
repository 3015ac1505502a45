using System;
using System.Collections.Generic;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.ui.usercontrols.expander
{
    /// <summary>
    /// Asks the contributors of an expander list (such as the sections of team central) for their
    /// sections. Contributors build WPF controls, so each one runs on the dispatcher's thread; a
    /// caller off that thread keeps the UI answering between two contributors.
    /// </summary>
    public class ExpanderChildrenComputer
    {
        private readonly Dispatcher dispatcher;

        public ExpanderChildrenComputer(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Asks each contributor for its sections, each with an equal share of the monitor, and
        /// returns them all in order. A contributor that fails gives none.
        /// </summary>
        public List<T> ComputeSections<T>(IList<Func<IProgressMonitor, List<T>>> contributors, IProgressMonitor monitor)
        {
            List<T> sections = new List<T>();
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, contributors.Count * 10);
            try
            {
                foreach (Func<IProgressMonitor, List<T>> contributor in contributors)
                {
                    ProgressMonitorUtil.CheckCancel(monitor);
                    IProgressMonitor sub = new SubProgressMonitor(monitor, 10);
                    try
                    {
                        List<T> contributed = dispatcher.Invoke(() => contributor(sub));
                        if (contributed != null)
                        {
                            sections.AddRange(contributed);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "A section contributor failed: " + e);
                    }
                }
            }
            finally
            {
                monitor.Done();
            }
            return sections;
        }
    }
}
