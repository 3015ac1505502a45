/*
 * Hosts a bar and a task line in a dock panel that stays collapsed, taking no space, until a run
 * shows it. Show and Finish wait on the control's dispatcher, while progress updates are only
 * posted so the worker thread goes on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.foundation.ui.operationrunner
{
    /// <summary>
    /// A progress bar with the running task beside it, placed in a dialog's XAML. It is shown
    /// while an operation runs and collapsed when it ends.
    /// </summary>
    public class StatusBarProgressViewer : UserControl, IProgressViewer
    {
        private readonly ProgressBar bar = new ProgressBar { Minimum = 0, Maximum = 100, Width = 120, Height = 14, Margin = new Thickness(0, 0, 6, 0) };
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };

        public StatusBarProgressViewer()
        {
            DockPanel panel = new DockPanel();
            // The bar docks left, and the text, added last, fills the rest, trimming with an
            // ellipsis.
            DockPanel.SetDock(bar, Dock.Left);
            panel.Children.Add(bar);
            panel.Children.Add(text);
            Content = panel;
            Visibility = Visibility.Collapsed;
        }

        public void Show(bool blocking, EventHandler cancelHandler)
        {
            Dispatcher.Invoke(new Action(delegate
            {
                // Values left by the previous run are cleared before the control appears.
                bar.Value = 0;
                text.Text = String.Empty;
                Visibility = Visibility.Visible;
            }));
        }

        public void Start()
        {
        }

        public void ProgressChanged(double progress, string task, string subTask)
        {
            // The label is picked on the calling thread; a non-empty subtask replaces the task.
            string label = String.IsNullOrEmpty(subTask) ? task : subTask;
            Dispatcher.BeginInvoke(new Action(delegate
            {
                bar.Value = progress;
                text.Text = label ?? String.Empty;
            }));
        }

        public void Finish(bool cancelled)
        {
            Dispatcher.Invoke(new Action(delegate
            {
                Visibility = Visibility.Collapsed;
            }));
        }

        public void ShowUnhandledException(string exceptionMessage, Exception e)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                // The message serves as both title and text of the report.
                ExceptionHandler.Handle(this, exceptionMessage, exceptionMessage, e);
            }));
        }
    }
}
