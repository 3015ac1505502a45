/*
 * Shows a status message while the history view is busy and turns an operation runner's progress
 * reports into that message. The page fills its text block with a fixed description when it is
 * built. The nested adapter takes progress calls that may come from off the UI thread, keeps the
 * latest formatted text under a lock, and posts at most one pending dispatcher update at a time.
 * That update writes whatever text is newest when it runs. Finish puts the simple description back
 * by the same path.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.foundation.core.operationrunner;
using System.Windows.Threading;

namespace com.ibm.team.scm.ui.historyview.view
{
    /// <summary>
    /// Page shown while the history view is being updated; it displays
    /// the progress of the running operation.
    /// </summary>
    public partial class HistoryViewInProgressPage : UserControl
    {
        private readonly HistoryView historyView;

        public HistoryViewInProgressPage( HistoryView historyView )
        {
            this.historyView = historyView;

            InitializeComponent();

            SetHistoryViewMessage();
        }

        #region UI Population

        public void SetHistoryViewMessage()
        {
            // Clearing first means a second call replaces the description instead of appending
            // another copy.
            historyViewMessage.Inlines.Clear();
            Run updateHistoryViewDescription = new Run(ScmUIHistoryViewResources.HistoryViewInProgressPage_update_simple_description);
            historyViewMessage.Inlines.Add(updateHistoryViewDescription);
        }

        #endregion

        #region Progress Monitor

        /// <summary>
        /// Show, Start and ShowUnhandledException do nothing here, so only ProgressChanged and
        /// Finish change the text on the page.
        /// </summary>
        public class ProgressViewerAdapter : IProgressViewer
        {
            private readonly HistoryViewInProgressPage page;
            private string progressMessage;
            private bool updatePending;
            private readonly object updateLock = new object();

            public ProgressViewerAdapter(HistoryViewInProgressPage page)
            {
                this.page = page;
            }

            #region IProgressViewer Members

            public void Show(bool blocking, EventHandler cancelHandler)
            {
                // we're already displayed by default
            }

            public void Start()
            {
            }

            public void ProgressChanged(double progress, String task, String subTask)
            {
                lock (updateLock)
                {
                    progressMessage = String.Format(ScmUIHistoryViewResources.HistoryViewInProgressPage_update_description, progress);
                    // Several reports can arrive before the UI thread runs; they merge into one
                    // update. For example, reports of 10, 20 and 30 queue one call, and that call
                    // shows 30 because it reads the field when it runs.
                    if (!updatePending)
                    {
                        updatePending = true;
                        page.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(UpdateStatusMessage));
                    }
                }
            }

            /// <summary>
            /// Runs on the page's dispatcher thread. Clearing updatePending under the same lock
            /// lets the next report post a fresh update.
            /// </summary>
            private void UpdateStatusMessage()
            {
                lock (updateLock)
                {
                    page.historyViewMessage.Text = this.progressMessage;
                    updatePending = false;
                }
            }

            /// <summary>
            /// If a progress update is still pending, no new call is posted; the pending call picks
            /// up the reset text instead of the stale percentage.
            /// </summary>
            public void Finish(bool cancelled)
            {
                lock (updateLock)
                {
                    progressMessage = ScmUIHistoryViewResources.HistoryViewInProgressPage_update_simple_description;
                    if (!updatePending)
                    {
                        updatePending = true;
                        page.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(UpdateStatusMessage));
                    }
                }
            }
            
            public void ShowUnhandledException(String exceptionMessage, Exception e)
            {
                // exception is already handled
            }

            #endregion
        }
        #endregion
    }
}
