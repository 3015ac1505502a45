using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace com.ibm.team.foundation.ui.wpf
{
    /// <summary>
    /// A text box for WPF content hosted in a Windows Forms dialog (such as an options page):
    /// it asks the hosting dialog for all keys while it has the focus, so arrows, Enter and Tab
    /// reach it rather than the dialog.
    /// </summary>
    public class HostedTextBox : TextBox
    {
        private const int WM_GETDLGCODE = 0x0087;
        private const int DLGC_WANTALLKEYS = 0x0004;
        private const int DLGC_WANTARROWS = 0x0001;
        private const int DLGC_HASSETSEL = 0x0008;
        private const int DLGC_WANTCHARS = 0x0080;

        private HwndSource source;

        public HostedTextBox()
        {
            Loaded += delegate
            {
                source = PresentationSource.FromVisual(this) as HwndSource;
                if (source != null)
                {
                    source.AddHook(WndProc);
                }
            };
            Unloaded += delegate
            {
                if (source != null)
                {
                    source.RemoveHook(WndProc);
                    source = null;
                }
            };
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETDLGCODE && IsKeyboardFocusWithin)
            {
                handled = true;
                return new IntPtr(DLGC_WANTALLKEYS | DLGC_WANTARROWS | DLGC_HASSETSEL | DLGC_WANTCHARS);
            }
            return IntPtr.Zero;
        }
    }
}
