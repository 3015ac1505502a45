/*
 * Tests for OperationRunner. By default the operation runs on a worker thread; IsBlocking makes
 * Run return only after the callback. Progress reaches an IProgressViewer as percentages, and a
 * cancel from the viewer ends the run as cancelled. An exception goes to the callback, to the
 * viewer, or out of Run, and a scheduled run can be dropped before it starts. RecordingViewer and
 * Outcome capture what the runner reports so the tests can assert on it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.ibm.team.foundation.core.operationrunner;
using Xunit;

namespace Tests.foundation.ui
{
    public class OperationRunnerTests
    {
        /// <summary>A viewer without UI that records what the runner tells it.</summary>
        private class RecordingViewer : IProgressViewer
        {
            /// <summary>
            /// Holds the handler the runner passed to Show. A test calls it to cancel as a user
            /// would, and it is null when the runner passed none.
            /// </summary>
            public EventHandler CancelHandler;
            public readonly List<double> Progress = new List<double>();
            public bool? FinishedCancelled;
            public Exception Unhandled;
            public void Show(bool blocking, EventHandler cancelHandler) { CancelHandler = cancelHandler; }
            public void Start() { }
            /// <summary>
            /// The lock guards the list, because progress is reported from the worker thread in the
            /// non-blocking test.
            /// </summary>
            public void ProgressChanged(double progress, string task, string subTask) { lock (Progress) Progress.Add(progress); }
            public void Finish(bool cancelled) { FinishedCancelled = cancelled; }
            public void ShowUnhandledException(string exceptionMessage, Exception e) { Unhandled = e; }
        }

        private class Outcome
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public int Result;
            public bool Cancelled;
            public Exception Error;
            public void Completed(string arg, int result, bool isCancelled, Exception error)
            {
                // Done is set last, after the fields, so a test that waits on it sees all of them.
                Result = result; Cancelled = isCancelled; Error = error; Done.Set();
            }
        }

        [Fact]
        public void RunsOnAWorkerThreadAndHandsTheResultToTheCallback()
        {
            RecordingViewer viewer = new RecordingViewer();
            OperationRunner<string, int> runner = new OperationRunner<string, int>(viewer);
            Outcome outcome = new Outcome();
            // worker starts equal to caller, so the NotEqual check below also fails if the
            // operation never ran.
            int caller = Thread.CurrentThread.ManagedThreadId, worker = caller;
            runner.Run((arg, monitor) =>
            {
                worker = Thread.CurrentThread.ManagedThreadId;
                // With 4 units of work, one worked unit is reported to the viewer as 25 percent,
                // and the run ends at 100.
                monitor = ProgressMonitorUtil.BeginWork(monitor, "count", 4);
                monitor.Worked(1);
                monitor.Done();
                return arg.Length;
            }, "abc", outcome.Completed);
            // The run is asynchronous here, so the test waits up to five seconds for the callback.
            Assert.True(outcome.Done.WaitOne(5000));
            Assert.NotEqual(caller, worker);
            Assert.Equal(3, outcome.Result);
            Assert.False(outcome.Cancelled);
            Assert.Null(outcome.Error);
            Assert.Contains(25.0, viewer.Progress);
            Assert.Equal(100.0, viewer.Progress[viewer.Progress.Count - 1]);
            Assert.False(viewer.FinishedCancelled.Value);
        }

        [Fact]
        public void CancelFromTheViewerEndsTheRunAsCancelled()
        {
            RecordingViewer viewer = new RecordingViewer();
            OperationRunner<string, int> runner = new OperationRunner<string, int>(viewer) { IsBlocking = true };
            Outcome outcome = new Outcome();
            runner.Run((arg, monitor) =>
            {
                // Calling the viewer's cancel handler inside the operation makes the next
                // CheckCancel throw. The runner then reports a cancelled run with no error and the
                // default result 0.
                viewer.CancelHandler(viewer, EventArgs.Empty);
                ProgressMonitorUtil.CheckCancel(monitor);
                return 1;
            }, "x", outcome.Completed);
            // Blocking: the callback has run when Run returns.
            Assert.True(outcome.Done.WaitOne(0));
            Assert.True(outcome.Cancelled);
            Assert.Null(outcome.Error);
            Assert.Equal(0, outcome.Result);
            Assert.True(viewer.FinishedCancelled.Value);

            // With CanCancel false, the runner passes no cancel handler to Show, so CancelHandler
            // is overwritten with null.
            runner.CanCancel = false;
            runner.Run((arg, monitor) => 1, "x", outcome.Completed);
            Assert.Null(viewer.CancelHandler);
        }

        [Fact]
        public void AnExceptionGoesToTheCallbackOrElseToTheViewer()
        {
            RecordingViewer viewer = new RecordingViewer();
            OperationRunner<string, int> runner = new OperationRunner<string, int>(viewer) { IsBlocking = true };
            Outcome outcome = new Outcome();
            InvalidOperationException failure = new InvalidOperationException("server down");
            // When a callback is given, the exception reaches it as the error argument and the
            // viewer is not told.
            runner.Run((arg, monitor) => { throw failure; }, "x", outcome.Completed);
            Assert.Same(failure, outcome.Error);
            Assert.False(outcome.Cancelled);
            Assert.Null(viewer.Unhandled);

            // Without a callback, the same exception goes to the viewer's ShowUnhandledException.
            runner.Run((arg, monitor) => { throw failure; }, "x");
            Assert.Same(failure, viewer.Unhandled);

            // With ThrowExceptions set, an exception thrown by the callback itself escapes from
            // Run.
            runner.ThrowExceptions = true;
            Assert.Throws<InvalidOperationException>(() =>
                runner.Run((arg, monitor) => 1, "x", (a, r, c, e) => { throw new InvalidOperationException("in callback"); }));
        }

        [Fact]
        public void CancelDropsAScheduledRunBeforeItStarts()
        {
            OperationRunner<string, int> runner = new OperationRunner<string, int>(new HiddenProgressViewer());
            bool ran = false;
            // Both the operation and the callback set ran, so either one running after Cancel
            // fails the check after the 400 ms sleep.
            runner.Schedule(200, (arg, monitor) => { ran = true; return 1; }, "x", (a, r, c, e) => { ran = true; });
            // The runner counts as busy from the moment a run is scheduled, before the run starts.
            Assert.True(runner.IsBusy);
            runner.Cancel();
            Assert.False(runner.IsBusy);
            Thread.Sleep(400);
            Assert.False(ran);

            Outcome outcome = new Outcome();
            // After a cancel, the same runner accepts and completes a new scheduled run.
            runner.Schedule(10, (arg, monitor) => 7, "x", outcome.Completed);
            Assert.True(outcome.Done.WaitOne(5000));
            Assert.Equal(7, outcome.Result);
        }
    }
}
