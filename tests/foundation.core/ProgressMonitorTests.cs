/*
 * Tests for the progress monitor helpers: a null monitor handled by BeginWork, CheckCancel and
 * Done; cancellation read through nested SubProgressMonitors; a child's work scaled into its share
 * of the parent; and trips counted on the top monitor. A RecordingMonitor sits at the top of each
 * chain and collects the totals, subtask names and done flag that reach it.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using Xunit;

namespace Tests.foundation.core
{
    public class ProgressMonitorTests
    {
        /// <summary>Records what a monitor is told, as the progress viewers of the UI do.</summary>
        private class RecordingMonitor : IProgressMonitor
        {
            /// <summary>
            /// Total is a double because sub monitors pass fractional work up through
            /// InternalWorked.
            /// </summary>
            public double Total;
            public string LastSubtask;
            public bool IsCanceled;
            public bool IsDone;
            public void BeginWork(string taskName, int work) { }
            public string Subtask { set { LastSubtask = value; } }
            public void Worked(int work) { Total += work; }
            public void InternalWorked(double work) { Total += work; }
            public void Done() { IsDone = true; }
            public bool Canceled { get { return IsCanceled; } }
        }

        [Fact]
        public void BeginWorkWithoutMonitorGivesNullMonitorThatNeverCancels()
        {
            // Without a monitor, BeginWork returns a NullProgressMonitor, and CheckCancel and
            // Done(null) both pass without throwing.
            IProgressMonitor monitor = ProgressMonitorUtil.BeginWork(null, "task", 10);
            Assert.IsType<NullProgressMonitor>(monitor);
            ProgressMonitorUtil.CheckCancel(monitor);
            ProgressMonitorUtil.Done(null);
        }

        [Fact]
        public void CheckCancelThrowsOnceTheTopMonitorIsCanceled()
        {
            RecordingMonitor top = new RecordingMonitor();
            // Two levels of sub monitors sit between sub and top, yet CheckCancel must see the
            // cancel flag set on top.
            IProgressMonitor sub = new SubProgressMonitor(new SubProgressMonitor(top, 50), 10);
            ProgressMonitorUtil.CheckCancel(sub);
            top.IsCanceled = true;
            Assert.Throws<OperationCanceledException>(() => ProgressMonitorUtil.CheckCancel(sub));
        }

        [Fact]
        public void SubMonitorScalesItsWorkToItsShareOfTheParent()
        {
            RecordingMonitor top = new RecordingMonitor();
            IProgressMonitor sub = new SubProgressMonitor(top, 50);
            sub.BeginWork("step", 4);
            sub.Subtask = "copying";
            sub.Worked(1);
            // Worked numbers: the sub monitor owns 50 of the parent's units and began with 4, so
            // one unit becomes 50 / 4 = 12.5 on the parent.
            Assert.Equal(12.5, top.Total, 3);
            Assert.Equal("copying", top.LastSubtask);
            // Ten more units exceed the 3 that remain, and the parent's total is capped at the
            // 50-unit share.
            sub.Worked(10);
            Assert.Equal(50, top.Total, 3);
            sub.Done();
            Assert.Equal(50, top.Total, 3);
        }

        [Fact]
        public void DoneHandsTheUnreportedShareToTheParent()
        {
            RecordingMonitor top = new RecordingMonitor();
            IProgressMonitor sub = new SubProgressMonitor(top, 30);
            sub.BeginWork("step", 3);
            sub.Worked(1);
            // Done passes up the unreported 2/3 of 30, which is 20, bringing the parent to 30. It
            // does not mark the parent itself as done.
            sub.Done();
            Assert.Equal(30, top.Total, 3);
            Assert.False(top.IsDone);
        }

        [Fact]
        public void TripsOfNestedMonitorsAreCountedOnTheTopMonitor()
        {
            RecordingMonitor top = new RecordingMonitor();
            IProgressMonitor inner = new SubProgressMonitor(new SubProgressMonitor(top, 50), 10);
            // GetParentMonitor walks through every level of sub monitor to the topmost one.
            Assert.Same(top, ProgressMonitorUtil.GetParentMonitor(inner));
            ProgressMonitorUtil.IncrementParentMonitorCount(inner, 1);
            ProgressMonitorUtil.IncrementParentMonitorCount(top, 2);
            // Trips reported through an inner monitor and on the top monitor land in the top
            // monitor's list in call order. An inner monitor holds no list.
            Assert.Equal(new List<int> { 1, 2 }, ProgressMonitorUtil.GetTrips(top));
            Assert.Null(ProgressMonitorUtil.GetTrips(inner));
        }
    }
}
