/*
 * Shows an operation's progress in a new window each time Show is called. The worker's percentage
 * drives a 0 to 100 bar, and its task and subtask fill two text lines. Show and Finish wait on the
 * chosen dispatcher, so the window exists before the run starts and is gone before completion goes
 * on, while progress updates are only posted. A Cancel click passes the request to the runner's
 * handler, which the operation sees through its monitor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.resources;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.foundation.ui.operationrunner
{
    /// <summary>
    /// Shows the progress of an operation in a small window owned by the parent's window, with a
    /// Cancel button when the run can be cancelled. A blocking run disables the owner while the
    /// window is open. It can be made on any thread; its window lives on the UI thread.
    /// </summary>
    public class ProgressMonitorDialog : IProgressViewer
    {
        private readonly DependencyObject parent;
        private readonly string title;
        private readonly Dispatcher dispatcher;
        private Window window;
        private TextBlock taskText;
        private TextBlock subTaskText;
        private ProgressBar bar;
        private Window disabledOwner;

        public ProgressMonitorDialog(DependencyObject parent, string title)
        {
            this.parent = parent;
            this.title = title;
            // The window's thread is the parent's dispatcher, else the application's, else the
            // calling thread's.
            if (parent != null)
            {
                dispatcher = parent.Dispatcher;
            }
            else if (Application.Current != null)
            {
                dispatcher = Application.Current.Dispatcher;
            }
            else
            {
                dispatcher = Dispatcher.CurrentDispatcher;
            }
        }

        public void Show(bool blocking, EventHandler cancelHandler)
        {
            dispatcher.Invoke(new Action(delegate
            {
                CreateWindow(cancelHandler);
                WPFUtil.ParentToWin32Window(parent, window);
                window.Show();
                // Owner is read after the parenting call. A window with no owner, or with an owner
                // already disabled, leaves nothing disabled, and disabledOwner records exactly
                // what Finish must enable again.
                if (blocking && window.Owner != null && window.Owner.IsEnabled)
                {
                    disabledOwner = window.Owner;
                    disabledOwner.IsEnabled = false;
                }
            }));
        }

        public void Start()
        {
        }

        public void ProgressChanged(double progress, string task, string subTask)
        {
            dispatcher.BeginInvoke(new Action(delegate
            {
                // A posted update can run after Finish closed the window or before Show made one;
                // it is then dropped.
                if (window == null)
                {
                    return;
                }
                bar.Value = progress;
                taskText.Text = task ?? String.Empty;
                subTaskText.Text = subTask ?? String.Empty;
            }));
        }

        public void Finish(bool cancelled)
        {
            dispatcher.Invoke(new Action(delegate
            {
                // The owner is enabled before the window closes, so it can take the focus back.
                if (disabledOwner != null)
                {
                    disabledOwner.IsEnabled = true;
                    disabledOwner = null;
                }
                if (window != null)
                {
                    window.Close();
                    window = null;
                }
            }));
        }

        public void ShowUnhandledException(string exceptionMessage, Exception e)
        {
            dispatcher.BeginInvoke(new Action(delegate
            {
                ExceptionHandler.Handle(parent, title, exceptionMessage, e);
            }));
        }

        private void CreateWindow(EventHandler cancelHandler)
        {
            taskText = new TextBlock { TextWrapping = TextWrapping.Wrap };
            subTaskText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 4) };
            // Maximum 100 matches the percentage the runner reports.
            bar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 18 };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(taskText);
            panel.Children.Add(subTaskText);
            panel.Children.Add(bar);
            if (cancelHandler != null)
            {
                Button cancel = new Button
                {
                    Content = UiUtilsResources.Cancel_Button,
                    MinWidth = 75,
                    Margin = new Thickness(0, 8, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Right
                };
                cancel.Click += delegate
                {
                    // Disabling the button keeps a second click from calling the handler again;
                    // the message stays until the next progress update replaces the subtask line.
                    cancel.IsEnabled = false;
                    subTaskText.Text = UiUtilsResources.Cancelling_Message;
                    cancelHandler(this, EventArgs.Empty);
                };
                panel.Children.Add(cancel);
            }
            // The width is fixed and the height follows the content, so long wrapped task texts
            // make the window taller.
            window = new Window
            {
                Title = title,
                Content = panel,
                Width = 420,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
        }
    }
}
