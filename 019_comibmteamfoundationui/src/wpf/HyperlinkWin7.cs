using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace com.ibm.team.foundation.ui.wpf
{
    /// <summary>
    /// A hyperlink in the system's link color that is underlined only while the mouse is over it.
    /// </summary>
    public class HyperlinkWin7 : Hyperlink
    {
        public HyperlinkWin7()
        {
            TextDecorations = null;
            SetResourceReference(ForegroundProperty, SystemColors.HotTrackBrushKey);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            TextDecorations = System.Windows.TextDecorations.Underline;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            TextDecorations = null;
        }
    }
}
