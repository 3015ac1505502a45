/*
 * Shows modal message boxes and detail dialogs and returns the button the user chose. Every public
 * overload ends in Show, which uses the standard WPF MessageBox, or in ShowDetailed, which uses
 * DetailedInfoDisplayDialog. Both run their work through OnUiThread, so a call from a worker
 * thread blocks until the box is closed on the dispatcher's thread. The owner window is resolved
 * inside that delegate by OwnerOf, and overloads without a parent pass null so that the
 * application's main window is tried. Icons given as System.Drawing icons are mapped to a
 * MessageBoxImage by ImageOf.
 */
using System;
using System.Drawing;
using System.Windows;
using com.ibm.team.foundation.ui.dialogs;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// Message boxes owned by the window of the given parent (else the IDE's main window). They
    /// may be called from any thread: the box is shown on the UI thread.
    /// </summary>
    public static class MessageDialog
    {
        public static void Info(string title, string message)
        {
            Info(null, title, message);
        }

        public static void Info(DependencyObject parent, string title, string message)
        {
            Show(parent, title, message, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }

        public static void Warn(string title, string message)
        {
            Warn(null, title, message);
        }

        public static void Warn(DependencyObject parent, string title, string message)
        {
            Show(parent, title, message, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
        }

        public static void Error(string title, string message)
        {
            Error(null, title, message);
        }

        public static void Error(DependencyObject parent, string title, string message)
        {
            Show(parent, title, message, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        public static void Error(string title, MessageDetails details)
        {
            Error(null, title, details);
        }

        /// <summary>
        /// The message with its code; the explanation, the user action and the exception show as
        /// the details.
        /// </summary>
        public static void Error(DependencyObject parent, string title, MessageDetails details)
        {
            // When Details is null or empty the plain error box is enough; otherwise the detail
            // dialog shows details.ToString() as the message and Details as its extra text.
            string more = details.Details;
            if (String.IsNullOrEmpty(more))
            {
                Error(parent, title, details.ToString());
            }
            else
            {
                DetailedError(parent, title, details.ToString(), more);
            }
        }

        public static MessageBoxResult OkCancel(string title, string message, MessageBoxResult defaultResult)
        {
            return OkCancel(null, title, message, defaultResult);
        }

        public static MessageBoxResult OkCancel(DependencyObject parent, string title, string message, MessageBoxResult defaultResult)
        {
            return Show(parent, title, message, MessageBoxButton.OKCancel, MessageBoxImage.Question, defaultResult);
        }

        public static MessageBoxResult OkCancel(DependencyObject parent, string title, string message, Icon icon, MessageBoxResult defaultResult)
        {
            return Show(parent, title, message, MessageBoxButton.OKCancel, ImageOf(icon), defaultResult);
        }

        public static MessageBoxResult YesNo(string title, string message, MessageBoxResult defaultResult)
        {
            return YesNo(null, title, message, defaultResult);
        }

        public static MessageBoxResult YesNo(DependencyObject parent, string title, string message, MessageBoxResult defaultResult)
        {
            return Show(parent, title, message, MessageBoxButton.YesNo, MessageBoxImage.Question, defaultResult);
        }

        /// <summary>
        /// closedResult is returned when the box is closed without an answer.
        /// </summary>
        public static MessageBoxResult YesNo(DependencyObject parent, string title, string message, MessageBoxResult defaultResult, MessageBoxResult closedResult)
        {
            MessageBoxResult result = YesNo(parent, title, message, defaultResult);
            // A None answer is replaced by closedResult and any other answer passes through, so
            // the caller can only tell a closed box from Yes or No by passing a closedResult that
            // differs from both.
            return result == MessageBoxResult.None ? closedResult : result;
        }

        public static MessageBoxResult YesNoCancel(string title, string message, MessageBoxResult defaultResult)
        {
            return YesNoCancel(null, title, message, defaultResult);
        }

        public static MessageBoxResult YesNoCancel(DependencyObject parent, string title, string message, MessageBoxResult defaultResult)
        {
            return Show(parent, title, message, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, defaultResult);
        }

        public static void DetailedInfo(DependencyObject parent, string title, string message, string details)
        {
            // The Cancel button is collapsed, so the dialog's answer is not used here.
            ShowDetailed(parent, title, message, details, false);
        }

        public static void DetailedError(DependencyObject parent, string title, string message, string details)
        {
            // As in DetailedInfo, the Cancel button is collapsed.
            ShowDetailed(parent, title, message, details, false);
        }

        public static MessageBoxResult DetailedOkCancel(DependencyObject parent, string title, string message, string details, MessageBoxResult defaultResult)
        {
            // Only this caller keeps Cancel visible; if the dialog reports None, defaultResult is
            // returned instead.
            MessageBoxResult result = ShowDetailed(parent, title, message, details, true);
            return result == MessageBoxResult.None ? defaultResult : result;
        }

        /// <summary>
        /// The details follow the message in the box.
        /// </summary>
        public static MessageBoxResult DetailedYesNoCancel(DependencyObject parent, string title, string message, string details, MessageBoxResult defaultResult)
        {
            // Two line breaks separate the message from the details; with null or empty details
            // the message is shown alone.
            string text = String.IsNullOrEmpty(details) ? message : message + Environment.NewLine + Environment.NewLine + details;
            return YesNoCancel(parent, title, text, defaultResult);
        }

        private static MessageBoxResult ShowDetailed(DependencyObject parent, string title, string message, string details, bool withCancel)
        {
            return OnUiThread(delegate
            {
                // The dialog is created inside the delegate, so it is built on the same thread
                // that shows it.
                DetailedInfoDisplayDialog dialog = new DetailedInfoDisplayDialog(parent, title, message, details);
                if (!withCancel)
                {
                    // Collapsed rather than hidden, so the button also takes no space in the
                    // layout.
                    dialog.CancelButton.Visibility = Visibility.Collapsed;
                }
                return dialog.ShowInfoDialog();
            });
        }

        private static MessageBoxResult Show(DependencyObject parent, string title, string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return OnUiThread(delegate
            {
                // The owner is resolved here, on the dispatcher's thread, where the window's
                // properties may be read.
                Window owner = OwnerOf(parent);
                if (owner != null)
                {
                    return MessageBox.Show(owner, message, title, buttons, image, defaultResult);
                }
                // Without a loaded owner the box is shown unowned.
                return MessageBox.Show(message, title, buttons, image, defaultResult);
            });
        }

        private static MessageBoxResult OnUiThread(Func<MessageBoxResult> show)
        {
            Application app = Application.Current;
            // CheckAccess is false only on a thread other than the dispatcher's; Invoke then runs
            // the delegate synchronously on the dispatcher and hands back its result. Without an
            // Application the delegate runs on the calling thread.
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return app.Dispatcher.Invoke(show);
            }
            return show();
        }

        private static Window OwnerOf(DependencyObject parent)
        {
            // The parent's containing window comes first; if there is none, or no parent was
            // given, the application's main window is used.
            Window owner = parent != null ? Window.GetWindow(parent) : null;
            if (owner == null && Application.Current != null)
            {
                owner = Application.Current.MainWindow;
            }
            // A window that is not loaded is never used as owner, and null makes Show fall back to
            // an unowned box.
            return owner != null && owner.IsLoaded ? owner : null;
        }

        private static MessageBoxImage ImageOf(Icon icon)
        {
            // Each MessageBoxImage is reached by either of two system icons; any other icon,
            // including null, falls through to Question.
            if (icon == SystemIcons.Warning || icon == SystemIcons.Exclamation)
            {
                return MessageBoxImage.Warning;
            }
            if (icon == SystemIcons.Error || icon == SystemIcons.Hand)
            {
                return MessageBoxImage.Error;
            }
            if (icon == SystemIcons.Information || icon == SystemIcons.Asterisk)
            {
                return MessageBoxImage.Information;
            }
            return MessageBoxImage.Question;
        }
    }
}
