/*
 * Keeps annotation colours per editor window and line, and turns a pixel position in the active
 * code view into the colour for the buffer line shown there. Callers add colours with
 * AddColorForLine and must set LineHeight. Drawing code calls GetColorFromPosition, which finds
 * the active view through TextMarkerPackage.Instance and reads its vertical scroll position. It
 * then calls GetRealLineNumber to add the lines hidden in collapsed outlining regions. A single
 * shared instance is exposed through Instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using com.ibm.team.foundation.ui.annotation;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.ui.annotation.utils
{
    /**
     * Simple Cache used to store metadata associated with a line.
     * Acts as a mapping: Frame -> Line# -> Color
     */
    public class LineDataCache
    {
        /// <summary>
        /// Keyed by the window handle of a text view; each value maps a zero-based buffer line to
        /// its colour.
        /// </summary>
        internal readonly Dictionary<IntPtr, Dictionary<int, Color>> windowFrameCache = new Dictionary<IntPtr, Dictionary<int, Color>>();

        /// <summary>
        /// Creates the frame's line map on first use. The first colour stored for a line wins, and
        /// later calls for the same line are ignored until ClearCache removes the frame.
        /// </summary>
        public void AddColorForLine(IntPtr frame, int line, Color color)
        {
            Dictionary<int, Color> colorCache;

            if (!windowFrameCache.ContainsKey(frame))
            {
                colorCache = new Dictionary<int, Color>(10);
                windowFrameCache.Add(frame, colorCache);
            }
            else
            {
                colorCache = windowFrameCache[frame];
            }

            if (!colorCache.ContainsKey(line))
            {
                colorCache.Add(line, color);
            }
        }

        public Color GetColorFromPosition(int position)
        {
            Color toReturn = Color.Empty;

            // Needs TextMarkerPackage.Instance, which is set only once the package's Initialize
            // has run.
            IVsTextManager2 textManager = (IVsTextManager2)TextMarkerPackage.Instance.GetService(typeof(SVsTextManager));
            IVsTextView textView;
            textManager.GetActiveView2(1, null, (uint)_VIEWFRAMETYPE.vftCodeWindow, out textView);
            if (textView == null)
            {
                return toReturn;
            }

            // Lookups use the active view's window handle, so colours must have been added under
            // that same handle to be found.
            IntPtr frame = textView.GetWindowHandle();
                
            if (!windowFrameCache.ContainsKey(frame))
            {
                return toReturn;
            }

            Dictionary<int, Color> colorCache = windowFrameCache[frame];

            return GetColorFromPosition(colorCache, position, textView);
        }    

        private Color GetColorFromPosition(Dictionary<int, Color> colorCache, int position, IVsTextView textView)
        {
            Color toReturn = Color.Empty;
            int piMinUnit;
            int piMaxUnit;
            int piVisibleUnits;
            int piFirstVisibleUnit;
            // Only piFirstVisibleUnit is used: it is the first line visible at the top of the
            // view.
            textView.GetScrollInfo((int)SB.SB_VERT, out piMinUnit, out piMaxUnit,                                   
                                    out piVisibleUnits, out piFirstVisibleUnit);

            // LineHeight starts at 0, so no colour is found until a caller sets it; the check also
            // avoids a division by zero.
            if (LineHeight > 0)
            {
                int potentialLineNumber = position / LineHeight + piFirstVisibleUnit;
                int realLineNumber = GetRealLineNumber(potentialLineNumber, textView);            
                
                return !colorCache.ContainsKey(realLineNumber) ? toReturn : colorCache[realLineNumber];                        
            }

            return toReturn;
        }

        public int LineHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Removes every colour stored for the frame; an unknown frame is ignored.
        /// </summary>
        public void ClearCache(IntPtr frame)
        {
            if (windowFrameCache.ContainsKey(frame))
            {
                windowFrameCache.Remove(frame);
            }
        }

        /// <summary>
        /// The first and last buffer lines of a hidden region, as reported by its span.
        /// </summary>
        internal class Range
        {
            public int BeginLine
            {
                get; 
                private set;
            }

            public int EndLine
            {
                get; 
                private set;
            }

            public Range(int begin, int end)
            {
                BeginLine = begin;
                EndLine = end;
            }
        }

        public static LineDataCache Instance = new LineDataCache();                

        /// <summary>
        /// Converts a display line to a buffer line by adding the lines hidden in collapsed regions
        /// above it. With no hidden text session, or on any exception, the input is returned
        /// unchanged.
        /// </summary>
        public int GetRealLineNumber(int potentialLineNumber, IVsTextView textView)
        {
            List<Range> allRegions = new List<Range>();
            
            try
            {
                IVsTextManager2 textManager = (IVsTextManager2)TextMarkerPackage.Instance.GetService(typeof(SVsTextManager));
                
                IVsTextLines textLines;        
                textView.GetBuffer(out textLines);        
                IVsHiddenTextSession hiddenTextSession;
                IVsHiddenTextManager hiddenTextManager = (IVsHiddenTextManager)textManager;                    
                
                TextSpan ts = new TextSpan();
                ts.iStartLine = 0;
                ts.iStartIndex = 0;
                int lineCount;
                textLines.GetLineCount(out lineCount);

                ts.iEndLine = lineCount - 1;
                ts.iEndIndex = 0;
                hiddenTextManager.GetHiddenTextSession(textLines, out hiddenTextSession);

                TextSpan[] tsArr = new TextSpan[1];
                tsArr[0] = ts;
                                               
                //Even when hide completelly is true, hide some regions is still false and internal 
                //hidden regions (if in hide completelly mode) aren't passed in here, so still need 
                //to do the later
                if (hiddenTextSession == null)
                {                    
                    return potentialLineNumber;
                }
               
                IVsEnumHiddenRegions IEnumRegions;
                hiddenTextSession.EnumHiddenRegions(0, IntPtr.Zero, tsArr, out IEnumRegions);
                
                uint count;            
                IEnumRegions.GetCount(out count);                       
                uint fetched;
                IVsHiddenRegion[] ihra = new IVsHiddenRegion[count];
                IEnumRegions.Next(count, ihra, out fetched);

                foreach (IVsHiddenRegion region in ihra)
                {
                    uint state;
                    region.GetState(out state);
                    // Only regions reporting state 0 are counted as collapsed; all others are
                    // skipped.
                    if (state == 0)
                    {
                        var iArr = new TextSpan[1];
                        region.GetSpan(iArr);

                        Range currentRange = new Range(iArr[0].iStartLine, iArr[0].iEndLine);

                        // A region lying strictly inside one already collected is skipped so its
                        // lines are not counted twice. This relies on the outer region being
                        // enumerated first, and a region that shares a first or last line with the
                        // outer one is still kept.
                        if (!InnerCollapsedRegion(allRegions, currentRange))
                        {
                            allRegions.Add(currentRange);                                                
                        }                        
                    }
                }

                int plus = CountCollapsedLinesBeforeThis(potentialLineNumber, allRegions);
                
                return plus + potentialLineNumber;
            }
            catch(Exception ex)
            {
                // The exception is logged at Warning level, and control falls through to return
                // the display line unchanged.
                RTCTrace.Msg(TraceLevel.Warning, "*** Exception occurred in getting real line number from potential line number. " + ex);                
            }

            return potentialLineNumber;
        }

        /// <summary>
        /// True when r starts after and ends before some range in the list; equal boundaries do not
        /// count as inside.
        /// </summary>
        internal bool InnerCollapsedRegion(IEnumerable<Range> collapsed, Range r)
        {                        
            foreach (Range otherRange in collapsed)
            {
                if (r.BeginLine > otherRange.BeginLine && r.EndLine < otherRange.EndLine)
                {
                    return true;
                }                
            }

            return false;
        }

        internal int CountCollapsedLinesBeforeThis(int linenumber, IEnumerable<Range> collapsedRanges)
        {             
            int plus = 0;
            foreach (Range r in collapsedRanges)
            {
                if (r.BeginLine >= linenumber + plus)
                {
                    break;
                }

                plus += r.EndLine - r.BeginLine; 
            }

            return plus;            
         }
    }
}
