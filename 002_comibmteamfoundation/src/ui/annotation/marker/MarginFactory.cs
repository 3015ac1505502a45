/*
 * Supplies the editor, through a MEF export, with the provider that builds the annotation margin
 * for interactive text views with text content, placed in the left selection margin container
 * after the line number margin. When the editor asks for a margin, CreateMargin logs the request
 * and passes the view host, the container margin and itself to TextMarker.Create, whose result
 * becomes the margin. The Name attribute reuses TextMarker.MarginName, so the same name identifies
 * the margin in both places.
 */
namespace com.ibm.team.foundation.ui.annotation.marker
{
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Globalization;
    using com.ibm.team.RTC.NET.diagnostic;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.Text.Outlining;
    using Microsoft.VisualStudio.Utilities;

    /// <summary>
    /// Export of the provider that creates the annotation margin for text views.
    /// </summary>
    [MarginContainer("LeftSelection")]
    [ContentType("text")]
    [Export(typeof(IWpfTextViewMarginProvider))]
    [Name(TextMarker.MarginName)]
    [TextViewRole("INTERACTIVE")]
    [Order(After = "Wpf Line Number Margin")]
    internal sealed class MarginFactory : OutliningMarginControl, IWpfTextViewMarginProvider
    {
        public MarginFactory()
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format(CultureInfo.CurrentCulture, "***** VS2010: Margin factory constructor invoked"));
        }

        /// <summary>
        /// MEF fills this import after construction, so it is not yet set while the constructor
        /// runs.
        /// </summary>
        [Import]
        internal IOutliningManagerService OutliningManagerService { get; private set; }

        public IWpfTextViewMargin CreateMargin(IWpfTextViewHost textViewHost, IWpfTextViewMargin containerMargin)
        {
            RTCTrace.Msg(TraceLevel.Info, string.Format(CultureInfo.CurrentCulture, "***** VS2010: Entered method to create custom margin"));

            if (textViewHost != null && containerMargin != null)
            {
                RTCTrace.Msg(TraceLevel.Info, string.Format(CultureInfo.CurrentCulture, "***** VS2010: Going to create custom margin"));
                // The factory passes itself so the new margin can reach it later through
                // TextMarker.MarginProvider.
                return TextMarker.Create(textViewHost, containerMargin, this);
            }

            return null;
        }
    }
}
