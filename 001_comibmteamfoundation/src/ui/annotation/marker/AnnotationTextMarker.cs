/*
 * Defines the custom annotation marker type that the editor uses to paint coloured line
 * backgrounds, tooltips and context menu entries. The package registers one instance built with
 * the parameterless constructor as a service. GetTextMarkerType hands that instance out as the
 * marker type when the requested GUID matches. Instances built with the full constructor carry a
 * tooltip, an element id and a click handler, and answer tip, menu and command requests for their
 * marker. Painting does not use per-instance state: DrawGlyphWithColors asks the shared
 * LineDataCache for the colour under the rectangle being drawn.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.ui.annotation.utils;
using com.ibm.team.foundation.ui.annotation.resources;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Design;
using com.ibm.team.foundation.ui.annotation;

namespace com.ibm.team.foundation.ui.annotation.marker
{
    #region Marker Guids
    // This attribute sets typeof(AnnotationTextMarker).GUID, which GetTextMarkerType compares
    // against the requested marker GUID.
    [Guid("6F05982A-DE27-4ca1-8727-284CAF510EC4")]
    #endregion Marker Guids
    
    public class AnnotationTextMarker : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsTextMarkerClient, IVsTextMarkerTypeProvider, IMarkerElement
    {
        /// <summary>
        /// Text returned both as the tooltip and as the context menu text; it is empty for the
        /// parameterless instance.
        /// </summary>
        private readonly String tooltip;
        /// <summary>
        /// Receives this marker when a marker command is executed; the parameterless constructor
        /// leaves it null.
        /// </summary>
        private readonly IMarkerClickCallbackHandler callbackHandler;
        /// <summary>
        /// Id returned through IMarkerElement so a callback handler can tell which marker was
        /// clicked; it is null for the parameterless instance.
        /// </summary>
        private readonly String markerElementId;

        /// <summary>
        /// Set only by the full constructor; DrawGlyphWithColors takes its colour from
        /// LineDataCache rather than from this property.
        /// </summary>
        public Color MarkerColor
        {
            get; 
            private set;
        }      

        private bool firstPass = true;
        
        /// <summary>
        /// Builds the marker-type instance that the package registers; its tooltip is empty and it
        /// has no handler or id.
        /// </summary>
        public AnnotationTextMarker()
        {
            tooltip = String.Empty;
        }

        public AnnotationTextMarker(String tooltip, String id, IMarkerClickCallbackHandler handle, Color markerColor)
        {
            this.tooltip = tooltip;
            markerElementId = id;
            callbackHandler = handle;
            MarkerColor = markerColor;
        }

        #region IVsPackageDefinedTextMarkerType Members        
        public int GetDefaultFontFlags(out uint pdwFontFlags)
        {
            pdwFontFlags = (uint)(FONTFLAGS.FF_DEFAULT);            
            return VSConstants.S_OK;               
        }

        public int GetPriorityIndex(out int piPriorityIndex)
        {
            piPriorityIndex = 150;
            return VSConstants.S_OK;                   
        }

        public int GetVisualStyle(out uint pdwVisualFlags)
        {
            unchecked
            {
                // Marks the marker body as contributing to the context menu and as showing a
                // tooltip, which is what routes menu and tip requests to GetMarkerCommandInfo,
                // ExecMarkerCommand and GetTipText.
                pdwVisualFlags = (int)MARKERVISUAL.MV_CONTEXT_CONTRIBUTION_FOR_BODY | (int)MARKERVISUAL.MV_TIP_FOR_BODY;
            }
            return VSConstants.S_OK;                   
        }

        /**
         * This gets the default line style. return E_NOTIMPL for a custom line style
	     * @param piLineColor OUT, Default is COLORINDEX_USERTEXT
         * @param piLineIndex OUT, Default is LI_SOLID
         */
        public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
        {
            piLineColor[0] = COLORINDEX.CI_PURPLE;            
            piLineIndex[0] = LINESTYLE.LI_SOLID;     
            return VSConstants.S_OK;     
        }

        public int GetBehaviorFlags(out uint pdwFlags)
        {
            // Allows one marker to cover several lines instead of being confined to a single line.
            pdwFlags = (int)MARKERBEHAVIORFLAGS.MB_MULTILINESPAN;            
            return VSConstants.S_OK;                   
        }

        public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
        {
            piForeground[0] = COLORINDEX.CI_WHITE;
            piBackground[0] = COLORINDEX.CI_WHITE;

            return VSConstants.S_OK;    
        }

        /// <summary>
        /// Fills the marker rectangle with the colour that LineDataCache maps to the rectangle's
        /// top edge, at alpha 128 so the text stays readable. For example, red becomes
        /// ARGB(128,255,0,0). When the cache has no colour for that position, nothing is painted
        /// and S_OK is still returned.
        /// </summary>
        public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
        {
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                // An empty rectangle array fails the call; the using block still disposes the
                // Graphics created from the device context.
                if (pRect.Length < 1)
                {
                    return VSConstants.E_FAIL;    
                }

                RECT renderRect = pRect[0];

                int startX = renderRect.left;
                int startY = renderRect.top;
                int width = renderRect.right - renderRect.left;
                int height = renderRect.bottom - renderRect.top;

                // The top pixel offset is what LineDataCache divides by its LineHeight to find the
                // line number, so drawing depends on LineHeight having been set.
                Color toPaint = LineDataCache.Instance.GetColorFromPosition(startY);

                if (toPaint == Color.Empty)
                {
                    return VSConstants.S_OK;                
                }

                using (Brush brush = new SolidBrush(Color.FromArgb(128, toPaint)))
                {
                    graphics.FillRectangle(brush, startX, startY, width, height);
                }

                return VSConstants.S_OK;
            }
        }

        public int GetDisplayName(out String pbstrDisplayName)
        {            
            pbstrDisplayName = TextMarkerResources.AnnotationMarkerName;
            return VSConstants.S_OK;                   
        }

        public int GetMergingPriority(out int piMergingPriority)
        {
            piMergingPriority = 0x100;
            return VSConstants.S_OK;                   
        }


        public int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            pbstrNonLocalizeName = TextMarkerResources.AnnotationMarkerName;
            return VSConstants.S_OK;                   
        }

        public int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = TextMarkerResources.AnnotationMarkerDescription;
            return VSConstants.S_OK;                   
        }


        /// <summary>
        /// Only item ids 0x0101 and 0x0103 receive the tooltip text and the supported-and-enabled
        /// flags; every item id returns S_OK.
        /// </summary>
        public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
        {
            switch (iItem)
            {
                // Only item ids 0x0101 and 0x0103 are reported as supported and enabled; all other
                // items are ignored.
                case 0x0103:
                case 0x0101:
                    // Each out array is written only when the caller supplied one with room, so
                    // either array may be null.
                    if (pbstrText != null && pbstrText.Length > 0)
                    {
                        pbstrText[0] = tooltip;
                    }
                    if (pcmdf != null && pcmdf.Length > 0)
                    {
                        pcmdf[0] = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                    }
                    break;
                default:
                    break;
            }

            return VSConstants.S_OK;
        }

        public void MarkerInvalidated()
        {                                              
        }

        public void OnAfterSpanReload()
        {            
        }

        public void OnBufferSave(string pszFileName)
        {            
        }

        public void OnBeforeBufferClose()
        {                                            
        }        

        /**
         * Called when the context menu button is pressed in the marker.
         */
        public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
        {
            // Passes this marker whatever iItem is, so the handler tells markers apart through
            // GetElementId.
            callbackHandler.HandleCallBack(this);
            return VSConstants.S_OK;                   
        }

        public int OnAfterMarkerChange(IVsTextMarker pMarker)
        {      
            return VSConstants.S_OK;                   
        }

        public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
        {
            // Uses the same text as the context menu entry.
            pbstrText[0] = tooltip;            
                        
            return VSConstants.S_OK;                   
        }

        /// <summary>
        /// Returns this object as the marker type only for its own GUID; for any other GUID it sets
        /// the out value to null and returns E_FAIL.
        /// </summary>
        public int GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType)
        {
            if (pguidMarker == typeof(AnnotationTextMarker).GUID)
            {
                RTCTrace.Msg(TraceLevel.Verbose, "********* Requested TextMarkerType");                                
                ppMarkerType = this;                
                return VSConstants.S_OK;
            }

            ppMarkerType = null;

            return VSConstants.E_FAIL;
        }

        public String GetElementId()
        {
            return this.markerElementId;
        }

        #endregion        
    }
}
