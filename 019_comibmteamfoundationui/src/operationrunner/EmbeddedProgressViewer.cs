/*
 * Mirrors an operation runner's calls onto one text block. Show clears and reveals the block and
 * may disable an element, ProgressChanged writes the newest task or subtask, and Finish undoes the
 * disabling and may hide the block. Each call is sent to the block's dispatcher, so the runner may
 * call from its worker thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.foundation.ui.operationrunner
{
    /// <summary>
    /// Shows the progress of an operation as text in a text block of a dialog or page. When
    /// hideWhenFinished is set the text block is collapsed once the run ends, else it keeps the
    /// last text. A blocking run disables the given element while it runs.
    /// </summary>
    public class EmbeddedProgressViewer : IProgressViewer
    {
        private readonly TextBlock block;
        private readonly bool hideWhenFinished;
        private readonly UIElement disabledWhileBlocking;
        /// <summary>
        /// True only while this viewer itself disabled the element, so Finish re-enables that
        /// element and never one that was already disabled before the run.
        /// </summary>
        private bool disabled;

        public EmbeddedProgressViewer(TextBlock block, bool hideWhenFinished)
            : this(block, hideWhenFinished, null)
        {
        }

        public EmbeddedProgressViewer(TextBlock block, bool hideWhenFinished, UIElement disabledWhileBlocking)
        {
            this.block = block;
            this.hideWhenFinished = hideWhenFinished;
            this.disabledWhileBlocking = disabledWhileBlocking;
        }

        public void Show(bool blocking, EventHandler cancelHandler)
        {
            // Invoke waits until the block is shown and the element disabled before the run goes
            // on.
            block.Dispatcher.Invoke(new Action(delegate
            {
                block.Text = String.Empty;
                block.Visibility = Visibility.Visible;
                if (blocking && disabledWhileBlocking != null && disabledWhileBlocking.IsEnabled)
                {
                    disabledWhileBlocking.IsEnabled = false;
                    disabled = true;
                }
            }));
        }

        public void Start()
        {
        }

        public void ProgressChanged(double progress, string task, string subTask)
        {
            // The subtask wins when set: task "Loading" with subtask "" shows "Loading", and with
            // subtask "item 3" shows "item 3".
            string text = String.IsNullOrEmpty(subTask) ? task : subTask;
            // BeginInvoke lets the worker go on without waiting for the UI thread.
            block.Dispatcher.BeginInvoke(new Action(delegate
            {
                block.Text = text ?? String.Empty;
            }));
        }

        public void Finish(bool cancelled)
        {
            block.Dispatcher.Invoke(new Action(delegate
            {
                if (disabled)
                {
                    disabledWhileBlocking.IsEnabled = true;
                    disabled = false;
                }
                if (hideWhenFinished)
                {
                    block.Text = String.Empty;
                    block.Visibility = Visibility.Collapsed;
                }
            }));
        }

        public void ShowUnhandledException(string exceptionMessage, Exception e)
        {
            block.Dispatcher.BeginInvoke(new Action(delegate
            {
                // The block is made visible again, since Finish may already have collapsed it.
                block.Visibility = Visibility.Visible;
                block.Text = exceptionMessage;
            }));
        }
    }
}
