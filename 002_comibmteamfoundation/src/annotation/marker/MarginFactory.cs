using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Text.Outlining;

/*
 * This class provides the IWpfTextViewMargin in which the annotation markers are drawn for text views.
 */
namespace com.ibm.team.foundation.annotation.marker
{
    /// <summary>
    /// Export a <see cref="IWpfTextViewMarginProvider"/>, which returns an instance of the margin for the editor
    /// to use.
    /// </summary>
    [Export(typeof(IWpfTextViewMarginProvider))]
    [Name(TextMarker.MarginName)]
    // Do not remove this as it is necessary to acivate/load custom marker.
    [Order(After = "Wpf Line Number Margin")]
    [MarginContainer(PredefinedMarginNames.LeftSelection)]
    [ContentType("text")]
    [TextViewRole("INTERACTIVE")]
    internal sealed class MarginFactory : OutliningMarginControl, IWpfTextViewMarginProvider
    {
        public MarginFactory()
        {
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: Margin factory constructor invoked"));
        }

        // Outlining Manager As Service component
        [Import]
        internal IOutliningManagerService OutliningManagerService { get; private set; }



        #region IWpfTextViewMarginProvider Members


        /// <summary>
        /// Creates IWpfTextMargin object to use depending on the argument values.
        /// </summary>
        /// <param name="textViewHost">The text view host object.</param>
        /// <param name="containerMargin">The margin to use so that the custom margin maintains configured space.</param>
        /// <returns>IWpfTextMargin instance or NULL in case of invalid inputs.</returns>
        public IWpfTextViewMargin CreateMargin(IWpfTextViewHost textViewHost, IWpfTextViewMargin containerMargin)
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: Entered method to create custom margin"));
            // Returning null tells the editor not to add this margin to the view.
            if ((textViewHost != null) && (containerMargin != null))
            {

                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: Going to create custom margin"));
                return TextMarker.Create(textViewHost, containerMargin, this);
            }
            return null;
        }

        #endregion
    }
}
