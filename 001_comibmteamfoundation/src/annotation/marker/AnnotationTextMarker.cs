/*
 * Defines a Visual Studio text marker type whose gutter glyph is a half-transparent rectangle
 * tinted with the colour cached for the line at the glyph's vertical position. One object serves
 * as the marker type, its own type provider and the marker client. GetTextMarkerType hands back
 * this instance when asked for its own GUID. Tooltip and command-info queries return the tooltip
 * given at construction. Executing a marker command passes the marker to the click handler.
 * Instances from the parameterless constructor leave the handler, id and colour unset.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.annotation.resources;
using com.ibm.team.foundation.annotation.utils;
using com.ibm.team.scm.common;

namespace com.ibm.team.foundation.annotation.marker
{
    [Guid( "6F05982A-DE27-4ca1-8727-284CAF510EC4" )]
    public class AnnotationTextMarker :
        IVsPackageDefinedTextMarkerType,
        IVsMergeableUIItem,
        IVsTextMarkerClient,
        IVsTextMarkerTypeProvider,
        IMarkerElement
    {
        /// <summary>
        /// Command item ids that GetMarkerCommandInfo fills in; for any other item id the output
        /// arrays are left untouched.
        /// </summary>
        private const int pcbstrDisplay = 259;

        private const int pcbstrUseThisMarker = 257;

        private readonly String tooltip;

        public Color MarkerColor { get; private set; }

        readonly IMarkerClickCallbackHandler callbackHandler;

        private readonly String markerElementId;

        private Boolean firstPass = true;

        // This constructor is basically just for reflection. Some of the constructors
        // in the parent tree are looking up the name of the type. Hence, this
        // stubbed constructor.
        public AnnotationTextMarker()
        {
            // The tooltip is set to an empty string so that tooltip and command-info queries
            // return empty text rather than null.
            this.tooltip = string.Empty;
        }

        public AnnotationTextMarker( 
            String tooltip,
            String id,
            IMarkerClickCallbackHandler handle,
            Color markerColor )
        {
            this.tooltip = tooltip;
            this.markerElementId = id;
            this.callbackHandler = handle;
            this.MarkerColor = markerColor;
        }

        #region IVsPackageDefinedTextMarkerType Members

        public int GetDefaultFontFlags( out uint pdwFontFlags )
        {
            pdwFontFlags = 0;
            return VSConstants.S_OK;
        }

        public int GetPriorityIndex( out int piPriorityIndex )
        {
            piPriorityIndex = 150;
            return VSConstants.S_OK;
        }

        public int GetVisualStyle( out uint pdwVisualFlags )
        {
            // Both visual style flags are combined as a bit mask, so the marker is always drawn
            // and takes part in hit testing.
            pdwVisualFlags = ( uint )VisualStyleFlags.MarkerAlwaysDraw | ( uint )VisualStyleFlags.MarkerFeedbackHitTest;
            return VSConstants.S_OK;
        }

        public int GetDefaultLineStyle( COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex )
        {
            piLineColor[ 0 ] = COLORINDEX.CI_AQUAMARINE;
            piLineIndex[ 0 ] = LINESTYLE.LI_SOLID;
            return VSConstants.S_OK;
        }

        public int GetBehaviorFlags( out uint pdwFlags )
        {
            pdwFlags = ( uint )BehaviorFlags.NoTextBufferExplicitMergeOnCopy;
            return VSConstants.S_OK;
        }

        public int GetDefaultColors( COLORINDEX[] piForeground, COLORINDEX[] piBackground )
        {
            // Foreground and background are both maroon, but DrawGlyphWithColors ignores the
            // supplied colour set and paints with the cached line colour instead.
            piForeground[ 0 ] = COLORINDEX.CI_MAROON;
            piBackground[ 0 ] = COLORINDEX.CI_MAROON;
            return VSConstants.S_OK;
        }

        public int DrawGlyphWithColors( IntPtr hdc, RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight )
        {
            using ( var graphic = Graphics.FromHdc( hdc ) )
            {
                // An empty rectangle array returns E_FAIL, and the using block still disposes the
                // Graphics object.
                if ( pRect.Length < 1 )
                {
                    return VSConstants.E_FAIL;
                }

                var rect = pRect[ 0 ];
                int x = rect.left;
                int y = rect.top;
                // Size comes from the rect's edges: left 0, right 16, top 32, bottom 48 gives a 16
                // by 16 fill placed at (0, 32).
                int width = rect.right - rect.left;
                int height = rect.bottom - rect.top;

                // The colour is looked up by the rectangle's top pixel, so the glyph takes the
                // cached colour for that screen row, not this marker's MarkerColor.
                var annotationColor = LineDataCache.Instance.GetColorFromPosition( y );

                // don't draw if there is no color for the line
                if ( annotationColor == Color.Empty )
                    return VSConstants.S_OK;

                // Alpha 128 of 255 makes the fill about half transparent, and the brush is
                // disposed right after the single fill.
                using ( var brush = new SolidBrush( Color.FromArgb( 128, annotationColor ) ) )
                {
                    graphic.FillRectangle( brush, x, y, width, height );
                }

                return VSConstants.S_OK;
            }
        }

        public int GetDisplayName( out string pbstrDisplayName )
        {
            pbstrDisplayName = TextMarkerResources.AnnotationMarkerName;
            return VSConstants.S_OK;
        }

        public int GetMergingPriority( out int piMergingPriority )
        {
            piMergingPriority = 256;
            return VSConstants.S_OK;
        }

        public int GetCanonicalName( out string pbstrNonLocalizeName )
        {
            pbstrNonLocalizeName = TextMarkerResources.AnnotationMarkerName;
            return VSConstants.S_OK;
        }

        public int GetDescription( out string pbstrDesc )
        {
            pbstrDesc = TextMarkerResources.AnnotationMarkerDescription;
            return VSConstants.S_OK;
        }

        public int GetMarkerCommandInfo( IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf )
        {
            // Only these two command items are reported as supported and enabled. Any other item
            // id returns S_OK without filling anything.
            if ( pcbstrDisplay == iItem || pcbstrUseThisMarker == iItem )
            {
                // Each output array is checked for null and length separately, so a caller may ask
                // for the text only, the flags only, or neither.
                if ( pbstrText != null && pbstrText.Length > 0 )
                {
                    pbstrText[ 0 ] = this.tooltip;
                }
                if ( pcmdf != null && pcmdf.Length > 0 )
                {
                    // Supported and enabled are OR-ed together so the command shows as available.
                    pcmdf[ 0 ] = ( uint )( OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED );
                }
            }
            return VSConstants.S_OK;
        }

        public void MarkerInvalidated()
        {
        }

        public void OnAfterSpanReload()
        {
        }

        public void OnBufferSave( string pszFileName )
        {
        }

        public void OnBeforeBufferClose()
        {
        }

        public int ExecMarkerCommand( IVsTextMarker pMarker, int iItem )
        {
            // Every item id triggers the click handler with this marker, not only the two ids
            // reported in GetMarkerCommandInfo.
            this.callbackHandler.HandleCallBack( this );
            return VSConstants.S_OK;
        }

        public int OnAfterMarkerChange( IVsTextMarker pMarker )
        {
            return VSConstants.S_OK;
        }

        #endregion

        #region Tooltip Code

        public int GetTipText( IVsTextMarker pMarker, string[] pbstrText )
        {
            // Unlike GetMarkerCommandInfo, this does not check the array, so the caller must pass
            // at least one slot.
            pbstrText[0] = this.tooltip;
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsTextMarkerTypeProvider Members

        public int GetTextMarkerType( ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType )
        {
            // Only a request for this class's own GUID, from its Guid attribute, returns this
            // instance. Any other GUID yields null and E_FAIL.
            if ( pguidMarker == typeof( AnnotationTextMarker ).GUID )
            {
                RTCTrace.Msg( TraceLevel.Verbose, "********* Requested TextMarkerType" );
                ppMarkerType = this;
                return VSConstants.S_OK;
            }

            ppMarkerType = null;
            return VSConstants.E_FAIL;
        }

        #endregion

        #region IMarkerElement Members

        /// <summary>
        /// Returns the id given to the constructor; instances built with the parameterless
        /// constructor return null.
        /// </summary>
        public String GetElementId()
        {
            return this.markerElementId;
        }

        #endregion
    }
}
