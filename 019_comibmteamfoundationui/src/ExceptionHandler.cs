using System;
using System.Text;
using System.Windows;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// Reports the exception of a failed action to the user: the action's title, the message
    /// that says what failed, and the exception's messages as the details. A cancel is no failure
    /// and is not shown.
    /// </summary>
    public static class ExceptionHandler
    {
        public static void Handle(string title, string message, Exception e)
        {
            Handle(null, title, message, e);
        }

        public static void Handle(DependencyObject parent, string title, string message, Exception e)
        {
            if (IsCancel(e))
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "ExceptionHandler: cancelled: " + title);
                return;
            }
            DisplayExceptionInDialog(parent, title, message, e);
        }

        public static void HandleException(string title, string message, Exception e)
        {
            Handle(null, title, message, e);
        }

        public static void HandleException(DependencyObject parent, string title, string message, Exception e)
        {
            Handle(parent, title, message, e);
        }

        /// <summary>
        /// Shows the exception whatever it is; without one, the message alone.
        /// </summary>
        public static void DisplayExceptionInDialog(DependencyObject parent, string title, string message, Exception e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "ExceptionHandler: " + title + ": " + message + " " + e);
            if (e == null)
            {
                MessageDialog.Error(parent, title, message);
                return;
            }
            MessageDialog.DetailedError(parent, title, message, MessagesOf(e));
        }

        private static bool IsCancel(Exception e)
        {
            for (; e != null; e = e.InnerException)
            {
                if (e is OperationCanceledException)
                {
                    return true;
                }
            }
            return false;
        }

        private static string MessagesOf(Exception e)
        {
            StringBuilder sb = new StringBuilder();
            for (; e != null; e = e.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                sb.Append(e.Message);
            }
            return sb.ToString();
        }
    }
}
