/*
 * Maps editor window handles to per-line colours filled by the annotator, and answers which colour
 * belongs at a vertical pixel offset in the active code view. The public GetColorFromPosition
 * finds the active view and its handle map, converts the offset to a line using LineHeight and the
 * top visible line, adds the lines hidden in collapsed outlining regions above it, and returns
 * that line's colour. It returns Color.Empty when there is no view, no map, no positive line
 * height or no colour for the line. LineHeight is a single value shared by all windows and holds
 * the height from the last annotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using com.ibm.team.RTC.NET.diagnostic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Drawing;

namespace com.ibm.team.foundation.annotation.utils
{
    public class LineDataCache
    {
        /// <summary>
        /// Keyed by the handle from IVsTextView.GetWindowHandle; each inner map goes from
        /// zero-based buffer line to colour.
        /// </summary>
        readonly Dictionary<IntPtr, Dictionary<int, Color>> windowFrameCache =
            new Dictionary<IntPtr, Dictionary<int, Color>>();

        public int LineHeight { get; set; }

        /// <summary>
        /// One shared instance used by both the annotator and the colour lookup.
        /// </summary>
        public static LineDataCache Instance = new LineDataCache();

        /// <summary>
        /// Creates the handle's map on first use; a line that already has a colour keeps it, so
        /// ClearCache must run before a new set is filed.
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
            Color defC = Color.Empty;
            // Uses the code-window view that has focus, matching the view AnnotateFile picks.
            TextMarkerPackage package = TextMarkerPackage.Instance;
            IVsTextManager2 textManager = (IVsTextManager2)package.GetService(typeof(SVsTextManager));
            IVsTextView textView;
            textManager.GetActiveView2(1, null, (uint)_VIEWFRAMETYPE.vftCodeWindow, out textView);
            if (textView == null) return defC;

            IntPtr handle = (IntPtr)textView.GetWindowHandle();
            if (!windowFrameCache.ContainsKey(handle)) return defC;
            Dictionary<int, Color> colorCache = windowFrameCache[handle];
            return GetColorFromPosition(colorCache, position, textView);
        }

        private Color GetColorFromPosition(Dictionary<int, Color> colorCache, int position, IVsTextView textView)
        {
            Color defC = Color.Empty;
            int minUnit;
            int maxUnit;
            int visiblelines;
            int topline;
            // Bar 1 is the vertical scroll bar; its current position is the first visible line.
            textView.GetScrollInfo(1, out minUnit, out maxUnit, out visiblelines, out topline);
            // A LineHeight of zero or less means no annotation set it, and Color.Empty is
            // returned.
            if (LineHeight > 0)
            {
                int potentialLineNumber = position / this.LineHeight + topline;

                // take into account that there might collapsed regions, in which case lines are hidden.
                int realLineNumber = GetRealLineNumber(potentialLineNumber, textView);

                //Check for color in cache
                if (!colorCache.ContainsKey(realLineNumber))
                {
                    return defC;
                }
                else
                {
                    return colorCache[realLineNumber];
                }
            }
            return defC;
        }

        /// <summary>
        /// Removing a handle with no map does nothing.
        /// </summary>
        public void ClearCache(IntPtr frame)
        {
            if (windowFrameCache.ContainsKey(frame))
            {
                windowFrameCache.Remove(frame);
            }
        }

        /// <summary>
        /// Converts a line counted among visible lines into a buffer line by adding the lines
        /// hidden in collapsed regions before it; on any exception it logs and returns the input
        /// unchanged.
        /// </summary>
        public int GetRealLineNumber(int potentialLineNumber, IVsTextView textView)
        {
            List<Range> collapsedRanges = new List<Range>();
            try
            {
                TextMarkerPackage package = TextMarkerPackage.Instance;
                IVsTextManager2 textManager = (IVsTextManager2)package.GetService(typeof(SVsTextManager));
                
                IVsTextLines buffer;
                textView.GetBuffer(out buffer);
                IVsHiddenTextSession hiddenTextSession;
                IVsHiddenTextManager htManager = (IVsHiddenTextManager)textManager;

                // start line is the likely real number, except if it is in a middle of a collapsed region
                // start line bounds the hidden spans
                TextSpan hiddenSpan = new TextSpan();
                // The span runs from the first to the last line of the buffer, so regions anywhere
                // in it are enumerated.
                hiddenSpan.iStartLine = 0;
                hiddenSpan.iStartIndex = 0;
                int numLines;
                buffer.GetLineCount(out numLines);
                hiddenSpan.iEndLine = numLines - 1;
                hiddenSpan.iEndIndex = 0;

                TextSpan[] hiddenSpans = { hiddenSpan };
                htManager.GetHiddenTextSession(buffer, out hiddenTextSession);

                // With no hidden-text session nothing is collapsed and the visible line is the
                // buffer line.
                if (hiddenTextSession == null) return potentialLineNumber;

                IVsEnumHiddenRegions enumHiddenRegions;

                hiddenTextSession.EnumHiddenRegions(0, 0, hiddenSpans, out enumHiddenRegions);
                uint count;
                enumHiddenRegions.GetCount(out count);
                uint realCount;
                IVsHiddenRegion[] regions = new IVsHiddenRegion[count];
                // The array is sized from GetCount, so all regions are fetched in one call.
                enumHiddenRegions.Next(count, regions, out realCount);

                foreach (IVsHiddenRegion r in regions)
                {
                    uint state;
                    r.GetState(out state);
                    // only count collapsed regions
                    if (state == 0)
                    {
                        TextSpan[] span = new TextSpan[1];
                        r.GetSpan(span);
                        // we are only interested in full lines collapsed (might not work for multiple regions in one line)
                        Range range = new Range(span[0].iStartLine, span[0].iEndLine);
                        // remove nested regions
                        if (!InnerCollapsedRegion(collapsedRanges, range))
                        {
                            collapsedRanges.Add(range);
                        }
                    }
                }
     
                return CountCollapsedLinesBeforeThis(potentialLineNumber, collapsedRanges) + potentialLineNumber ;
            }
            catch (Exception e)
            {

                RTCTrace.Msg(TraceLevel.Warning,"*** Exception occurred in getting real line number from potential line number. "+ e);
            }
            return potentialLineNumber;
        }
        /// <summary>
        /// True only when r lies strictly inside a region already kept; a region sharing a first or
        /// last line with one is kept as its own entry.
        /// </summary>
        private bool InnerCollapsedRegion(IEnumerable<Range> collapsed, Range r)
        {
            foreach (Range r2 in collapsed)
            {
                if (r.BeginLine > r2.BeginLine && r.EndLine < r2.EndLine)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the regions in enumeration order and stops at the first one starting at or past
        /// the shifted line; each region adds End minus Begin lines, since its first line stays
        /// visible.
        /// </summary>
        private int CountCollapsedLinesBeforeThis(int linenumber, IEnumerable<Range> collapsedRanges)
        {
            int total = 0;
            foreach (Range r in collapsedRanges)
            {
                // The limit grows with the running total, because lines hidden earlier push the
                // target further down the buffer.
                if (r.BeginLine >= (linenumber + total))
                {
                    break;
                }
                total += (r.EndLine - r.BeginLine);
            }
            return total;
        }

        /// <summary>
        /// First and last buffer lines of a collapsed region, both inclusive.
        /// </summary>
        private class Range
        {
            public int BeginLine { get; private set; }
            public int EndLine { get; private set; }

            public Range(int begin, int end)
            {
                BeginLine = begin;
                EndLine = end;
            }
        }
    }
}
