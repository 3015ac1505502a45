using System.Windows;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.foundation.ui.dialogs
{
    /// <summary>
    /// A resizable window of the extension, owned by the window of its parent (else the IDE) and
    /// centered on it.
    /// </summary>
    public class RTCWindow : RTCDialog
    {
        public RTCWindow()
        {
            ResizeMode = ResizeMode.CanResizeWithGrip;
        }

        public RTCWindow(DependencyObject parent)
            : this()
        {
            WPFUtil.ParentToWin32Window(parent, this);
        }
    }
}
