using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// <code>IAnnotationServiceProvider</code> declares method to annotate
    /// a file.</summary>
    public interface IAnnotationServiceProvider
    {
        /// <summary>
        /// Annotate a file with blame information retrieved from a remote or a local source.
        /// </summary>
        /// <param name="textView">The text view to annotate.</param>
        /// <param name="windowFrame">The window frame for the file document.</param>
        /// <param name="blames">The blame information local or on the server.</param>
        /// <param name="callbackHandler">A handler to be notified for the marker click.</param>
        /// <returns>The result code of the annotation.</returns>
        int AnnotateFile(IVsTextView textView, IVsWindowFrame windowFrame, IList<string> blames, IMarkerClickCallbackHandler callbackHandler);
    }
}
