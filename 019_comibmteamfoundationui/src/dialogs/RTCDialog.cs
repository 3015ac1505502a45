using System;
using System.Windows;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.foundation.ui.dialogs
{
    /// <summary>
    /// What a DialogButtonPanel calls when its action (OK) or Cancel button is clicked.
    /// </summary>
    public interface IDialogActionHandler
    {
        void PerformAction();

        void CancelAction();
    }

    /// <summary>
    /// The base of the extension's dialogs: owned by the window of its parent (else the IDE),
    /// centered on it, not in the task bar. Its DialogButtonPanel's action button ends it with
    /// DialogResult true, Cancel with false; subclasses check and store their input first.
    /// </summary>
    public class RTCDialog : Window, IDialogActionHandler
    {
        public RTCDialog()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public RTCDialog(DependencyObject parent)
            : this()
        {
            WPFUtil.ParentToWin32Window(parent, this);
        }

        /// <summary>
        /// Shows the dialog modal to the IDE.
        /// </summary>
        public bool? ShowModalDialog()
        {
            return WPFUtil.ShowModalDialog(this);
        }

        public virtual void PerformAction()
        {
            CloseWith(true);
        }

        public virtual void CancelAction()
        {
            CloseWith(false);
        }

        /// <summary>
        /// Sets the dialog result when shown modally; a window shown otherwise is just closed.
        /// </summary>
        protected void CloseWith(bool result)
        {
            try
            {
                DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                Close();
            }
        }
    }
}
