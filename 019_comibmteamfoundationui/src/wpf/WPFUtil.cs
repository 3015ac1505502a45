using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.foundation.ui.wpf
{
    /// <summary>
    /// Helpers that tie the WPF windows of the extension to the IDE's main window.
    /// </summary>
    public static class WPFUtil
    {
        /// <summary>
        /// Gives the window an owner: the window that holds parent when there is one, else the
        /// IDE's main window, so a dialog stays on top of the IDE and centers on its owner.
        /// </summary>
        public static void ParentToWin32Window(DependencyObject parent, Window window)
        {
            Window owner = parent != null ? Window.GetWindow(parent) : null;
            if (owner != null && owner != window && owner.IsLoaded)
            {
                window.Owner = owner;
                return;
            }
            IntPtr hwnd = GetIdeWindow();
            if (hwnd != IntPtr.Zero)
            {
                new WindowInteropHelper(window).Owner = hwnd;
            }
        }

        public static void ParentToWin32Window(Window window)
        {
            ParentToWin32Window(null, window);
        }

        /// <summary>
        /// Shows the window modal to the IDE: the IDE's modeless windows are disabled while it is open.
        /// </summary>
        public static bool? ShowModalDialog(Window dialog)
        {
            IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
            if (dialog.Owner == null && new WindowInteropHelper(dialog).Owner == IntPtr.Zero)
            {
                ParentToWin32Window(dialog);
            }
            if (shell != null)
            {
                shell.EnableModeless(0);
            }
            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                if (shell != null)
                {
                    shell.EnableModeless(1);
                }
            }
        }

        /// <summary>
        /// Shows the window modal without taking the IDE's modal state, so the dialogs that it opens
        /// in turn can each be shown with ShowModalDialog.
        /// </summary>
        public static bool? ShowModalDialogOverridableByChildren(Window dialog)
        {
            if (dialog.Owner == null && new WindowInteropHelper(dialog).Owner == IntPtr.Zero)
            {
                ParentToWin32Window(dialog);
            }
            return dialog.ShowDialog();
        }

        private static IntPtr GetIdeWindow()
        {
            IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
            IntPtr hwnd = IntPtr.Zero;
            if (shell != null)
            {
                shell.GetDialogOwnerHwnd(out hwnd);
            }
            return hwnd;
        }
    }
}
