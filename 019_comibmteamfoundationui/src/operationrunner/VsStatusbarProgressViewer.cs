/*
 * Shows an operation's progress in the IDE status bar through the IVsStatusbar service. Every
 * status bar call is queued with BeginInvoke on the stored dispatcher, so callers on any thread
 * return at once and the calls run later, in the order they were queued. Start turns on the
 * general animation and shows the title, ProgressChanged moves the progress bar, and Finish clears
 * the bar, stops the animation and empties the text. The cookie and animation fields are shared by
 * these queued delegates, so the bar that ProgressChanged opens is the one Finish closes.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.foundation.ui.operationrunner
{
    /// <summary>
    /// Shows the progress of an operation in the IDE's status bar: the title with the running
    /// task, a progress bar and the busy animation. The status bar is used on the thread of the
    /// given dispatcher (or element).
    /// </summary>
    public class VsStatusbarProgressViewer : IProgressViewer
    {
        private readonly Dispatcher dispatcher;
        private readonly string title;
        /// <summary>
        /// Starts at 0; Progress takes it by ref, so the status bar can assign it on the first call
        /// and later calls pass the same value back.
        /// </summary>
        private uint cookie;
        /// <summary>
        /// Boxed short handed by ref to both Animation calls, so Start and Finish name the same
        /// icon.
        /// </summary>
        private object animation = (short)Constants.SBAI_General;

        public VsStatusbarProgressViewer(Dispatcher dispatcher, string title)
        {
            this.dispatcher = dispatcher;
            this.title = title;
        }

        /// <summary>
        /// A null element falls back to the dispatcher of the thread that runs this constructor.
        /// </summary>
        public VsStatusbarProgressViewer(DependencyObject element, string title)
            : this(element != null ? element.Dispatcher : Dispatcher.CurrentDispatcher, title)
        {
        }

        public void Show(bool blocking, EventHandler cancelHandler)
        {
        }

        public void Start()
        {
            OnStatusbar(delegate(IVsStatusbar bar)
            {
                bar.Animation(1, ref animation);
                bar.SetText(title);
            });
        }

        public void ProgressChanged(double progress, string task, string subTask)
        {
            // Example: task "Load" and subTask "a.cs" give "Load: a.cs"; an empty task with no
            // subTask gives just the title.
            string label = String.IsNullOrEmpty(task) ? title : task;
            if (!String.IsNullOrEmpty(subTask))
            {
                label = label + ": " + subTask;
            }
            OnStatusbar(delegate(IVsStatusbar bar)
            {
                // The bar is out of 100, so progress is read as a percentage and the cast drops
                // the fraction, e.g. 42.7 shows as 42.
                bar.Progress(ref cookie, 1, label, (uint)progress, 100);
            });
        }

        public void Finish(bool cancelled)
        {
            OnStatusbar(delegate(IVsStatusbar bar)
            {
                bar.Progress(ref cookie, 0, String.Empty, 0, 0);
                bar.Animation(0, ref animation);
                bar.SetText(String.Empty);
            });
        }

        public void ShowUnhandledException(string exceptionMessage, Exception e)
        {
            // Runs the handler on the dispatcher's thread, with the title passed alongside the
            // message.
            dispatcher.BeginInvoke(new Action(delegate
            {
                ExceptionHandler.Handle(title, exceptionMessage, e);
            }));
        }

        private void OnStatusbar(Action<IVsStatusbar> action)
        {
            dispatcher.BeginInvoke(new Action(delegate
            {
                // The service is looked up on the dispatcher thread; when it is not there, the
                // action is dropped without a word.
                IVsStatusbar bar = Package.GetGlobalService(typeof(SVsStatusbar)) as IVsStatusbar;
                if (bar != null)
                {
                    action(bar);
                }
            }));
        }
    }
}
