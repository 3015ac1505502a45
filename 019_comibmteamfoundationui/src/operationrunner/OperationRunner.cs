using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace com.ibm.team.foundation.core.operationrunner
{
    /// <summary>
    /// Runs an operation on a worker thread, reports its progress to the viewers and hands its
    /// result, its cancel or its exception to a completion callback.
    /// A blocking run returns only after the completion callback has run on the calling thread
    /// (the UI stays painted meanwhile). A non-blocking run returns at once; the completion
    /// callback runs on the synchronization context of the thread that started the run, or on the
    /// worker thread where there is none.
    /// </summary>
    public class OperationRunner<TArg, TResult>
    {
        public delegate TResult RunWithProgress(TArg arg, IProgressMonitor monitor);

        public delegate void RunCompleted(TArg arg, TResult result, bool isCancelled, Exception error);

        private readonly List<IProgressViewer> viewers = new List<IProgressViewer>();
        private readonly object sync = new object();
        private RunState current;

        public OperationRunner(IProgressViewer viewer)
        {
            if (viewer != null)
            {
                viewers.Add(viewer);
            }
            CanCancel = true;
        }

        /// <summary>
        /// When true, Run waits for the operation and its completion callback.
        /// </summary>
        public bool IsBlocking { get; set; }

        /// <summary>
        /// When false, the viewers get no cancel handler, so the user cannot cancel the run.
        /// </summary>
        public bool CanCancel { get; set; }

        /// <summary>
        /// When true, an exception thrown by the completion callback (or by an operation that has
        /// no callback) is thrown on rather than handed to the viewers.
        /// </summary>
        public bool ThrowExceptions { get; set; }

        /// <summary>
        /// True from Run or Schedule until the completion callback has run, unless cancelled.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                RunState state = current;
                return state != null && !state.Canceled && !state.Finished;
            }
        }

        /// <summary>
        /// Adds a viewer that is told of the next runs too.
        /// </summary>
        public void AddProgressViewer(IProgressViewer viewer)
        {
            if (viewer != null)
            {
                lock (sync)
                {
                    viewers.Add(viewer);
                }
            }
        }

        public void Run(RunWithProgress operation, TArg arg, RunCompleted completed = null)
        {
            RunState state = NewState(operation, arg, completed);
            ShowViewers(state);
            if (IsBlocking)
            {
                Thread worker = new Thread(delegate() { Execute(state); });
                worker.IsBackground = true;
                worker.Start();
                Wait(state.Done);
                Complete(state);
            }
            else
            {
                Thread worker = new Thread(delegate() { Execute(state); CompleteOn(state); });
                worker.IsBackground = true;
                worker.Start();
            }
        }

        /// <summary>
        /// Runs the operation, without blocking, once delayMillis have passed. Cancel before then
        /// drops the run: it neither starts nor calls its completion callback.
        /// </summary>
        public void Schedule(int delayMillis, RunWithProgress operation, TArg arg, RunCompleted completed)
        {
            RunState state = NewState(operation, arg, completed);
            state.Timer = new Timer(delegate
            {
                lock (sync)
                {
                    if (state.Canceled)
                    {
                        return;
                    }
                    state.Timer.Dispose();
                    state.Timer = null;
                }
                ShowViewers(state);
                Execute(state);
                CompleteOn(state);
            }, null, Math.Max(0, delayMillis), Timeout.Infinite);
        }

        /// <summary>
        /// Cancels the latest run: a pending scheduled run is dropped; a running operation sees
        /// its monitor canceled and ends with isCancelled true.
        /// </summary>
        public void Cancel()
        {
            lock (sync)
            {
                if (current == null)
                {
                    return;
                }
                current.Canceled = true;
                if (current.Timer != null)
                {
                    current.Timer.Dispose();
                    current.Timer = null;
                }
            }
        }

        private RunState NewState(RunWithProgress operation, TArg arg, RunCompleted completed)
        {
            RunState state = new RunState();
            state.Operation = operation;
            state.Arg = arg;
            state.Completed = completed;
            state.Context = SynchronizationContext.Current;
            lock (sync)
            {
                state.Viewers = viewers.ToArray();
                current = state;
            }
            state.Monitor = new RunnerMonitor(state);
            return state;
        }

        private void ShowViewers(RunState state)
        {
            EventHandler cancelHandler = null;
            if (CanCancel)
            {
                cancelHandler = delegate { state.Canceled = true; };
            }
            foreach (IProgressViewer viewer in state.Viewers)
            {
                viewer.Show(IsBlocking, cancelHandler);
                viewer.Start();
            }
        }

        private void Execute(RunState state)
        {
            try
            {
                ProgressMonitorUtil.CheckCancel(state.Monitor);
                state.Result = state.Operation(state.Arg, state.Monitor);
            }
            catch (OperationCanceledException)
            {
                state.Canceled = true;
            }
            catch (Exception e)
            {
                state.Error = e;
            }
            finally
            {
                state.Done.Set();
            }
        }

        private void CompleteOn(RunState state)
        {
            if (state.Context != null)
            {
                state.Context.Post(delegate { Complete(state); }, null);
            }
            else
            {
                Complete(state);
            }
        }

        private void Complete(RunState state)
        {
            try
            {
                bool cancelled = state.Canceled;
                foreach (IProgressViewer viewer in state.Viewers)
                {
                    viewer.Finish(cancelled);
                }
                Exception error = cancelled ? null : state.Error;
                TResult result = cancelled || error != null ? default(TResult) : state.Result;
                if (state.Completed == null)
                {
                    if (error != null)
                    {
                        Report(state, error);
                    }
                    return;
                }
                try
                {
                    state.Completed(state.Arg, result, cancelled, error);
                }
                catch (Exception e)
                {
                    Report(state, e);
                }
            }
            finally
            {
                state.Finished = true;
            }
        }

        private void Report(RunState state, Exception e)
        {
            if (ThrowExceptions)
            {
                throw e;
            }
            foreach (IProgressViewer viewer in state.Viewers)
            {
                viewer.ShowUnhandledException(e.Message, e);
            }
        }

        /// <summary>
        /// On a WPF UI thread the wait keeps the dispatcher running, so the viewers stay painted
        /// and their cancel buttons answer; elsewhere it simply blocks.
        /// </summary>
        private static void Wait(ManualResetEvent done)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null && context.GetType().FullName == "System.Windows.Threading.DispatcherSynchronizationContext")
            {
                WaitOnDispatcher(done);
            }
            else
            {
                done.WaitOne();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WaitOnDispatcher(ManualResetEvent done)
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            DispatcherFrame frame = new DispatcherFrame();
            ThreadPool.RegisterWaitForSingleObject(done, delegate
            {
                dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate { frame.Continue = false; }));
            }, null, Timeout.Infinite, true);
            Dispatcher.PushFrame(frame);
        }

        private class RunState
        {
            public RunWithProgress Operation;
            public TArg Arg;
            public RunCompleted Completed;
            public SynchronizationContext Context;
            public IProgressViewer[] Viewers;
            public IProgressMonitor Monitor;
            public Timer Timer;
            public volatile bool Canceled;
            public volatile bool Finished;
            public TResult Result;
            public Exception Error;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
        }

        /// <summary>
        /// The monitor handed to the operation: turns its work units into a percentage for the
        /// viewers and reports the run's cancel.
        /// </summary>
        private class RunnerMonitor : IProgressMonitor
        {
            private readonly RunState state;
            private string task;
            private string subTask;
            private double total;
            private double worked;

            public RunnerMonitor(RunState state)
            {
                this.state = state;
            }

            public void BeginWork(string taskName, int work)
            {
                task = taskName;
                total = work;
                worked = 0;
                Notify();
            }

            public string Subtask
            {
                set
                {
                    subTask = value;
                    Notify();
                }
            }

            public void Worked(int work)
            {
                InternalWorked(work);
            }

            public void InternalWorked(double work)
            {
                worked += work;
                Notify();
            }

            public void Done()
            {
                worked = total;
                Notify();
            }

            public bool Canceled
            {
                get { return state.Canceled; }
            }

            private void Notify()
            {
                double progress = total > 0 ? Math.Min(100.0, worked * 100.0 / total) : 0;
                foreach (IProgressViewer viewer in state.Viewers)
                {
                    viewer.ProgressChanged(progress, task, subTask);
                }
            }
        }
    }
}
