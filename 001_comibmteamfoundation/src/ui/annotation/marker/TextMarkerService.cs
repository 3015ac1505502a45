/*
 * Text marker type provider that the package registers with a reference to itself. It answers no
 * marker type requests: GetTextMarkerType always returns E_NOTIMPL. InsertMarker only checks that
 * the package can supply the text manager.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio;
using com.ibm.team.foundation.ui.annotation.marker;

namespace com.ibm.team.foundation.ui.annotation.marker
{               
    [Guid("EB8CEAC1-21C7-4905-9981-014A1ED433CA")]
    class TextMarkerService : IVsTextMarkerTypeProvider
    {
        private readonly AnnotationTextMarker annotationTextMarker;
        
        private readonly TextMarkerPackage package;
        
        public TextMarkerService(TextMarkerPackage package)
        {
            this.package = package;            
        }

        /// <summary>
        /// Returns false when the package cannot supply the text manager service and true
        /// otherwise; the span, handle and rectangle arguments are not read.
        /// </summary>
        public bool InsertMarker(uint cmdID, TextSpan ts, IntPtr handle, RECT[] pRect)
        {            
            IVsTextManager textManager = (IVsTextManager)package.GetService(typeof(SVsTextManager));

            if (textManager == null)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Leaves the out value null and returns E_NOTIMPL for every GUID.
        /// </summary>
        public int GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType)
        {
            ppMarkerType = null;
            return VSConstants.E_NOTIMPL;
        }
    }
}
