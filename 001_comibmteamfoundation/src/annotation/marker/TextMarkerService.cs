/*
 * Registers a text-marker type provider under the service GUID listed in GuidList, bound to the
 * package passed to the constructor. InsertMarker reports only whether the package can supply the
 * text manager service. It returns false when the service is unavailable. GetTextMarkerType always
 * answers E_NOTIMPL with a null marker type.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;

namespace com.ibm.team.foundation.annotation.marker
{
    [Guid( "EB8CEAC1-21C7-4905-9981-014A1ED433CA" )]
    internal class TextMarkerService : IVsTextMarkerTypeProvider
    {        
        readonly AnnotationTextMarker annotationTextMarker;
        readonly TextMarkerPackage package;

        /// <summary>
        /// Creates the service for the given package.
        /// </summary>
        public TextMarkerService( TextMarkerPackage package )
        {
            this.package = package;
        }

        public bool InsertMarker( uint cmdID, TextSpan ts, System.IntPtr handle, RECT[] pRect )
        {
            // The text manager is requested from the package on every call; a null result makes
            // InsertMarker return false.
            var manager = ( IVsTextManager )package.GetService( typeof( SVsTextManager ) );
            if ( manager == null )
            {
                return false;
            }

            return true;
        }

        #region IVsTextMarkerTypeProvider Members

        public int GetTextMarkerType( ref System.Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType )
        {
            ppMarkerType = null;
            return VSConstants.E_NOTIMPL;
        }

        #endregion
    }
}
