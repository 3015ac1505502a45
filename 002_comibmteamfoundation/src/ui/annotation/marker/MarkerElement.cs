/*
 * Draws one coloured rectangle for each annotation in a narrow canvas beside the editor text,
 * lined up with the lines the annotation covers, and sends a click on a rectangle to that
 * annotation's callback handler. Each Draw call rebuilds the canvas.
 * FindFirstAndLastLinesInVisibleArea finds the visible document lines and a pixel correction.
 * GetCollapsedRegionLineRange turns collapsed outlining regions into line ranges.
 * IsAnnotationRegionVisible clips each annotation and subtracts hidden lines to get its top and
 * height. Each rectangle keeps its MarkerHelperObject in Tag, which is how the click handler finds
 * the callback.
 */
#define CODE_ANALYSIS
namespace com.ibm.team.foundation.annotation.marker
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.Text.Formatting;
    using Microsoft.VisualStudio.Text.Outlining;

    /// <summary>
    /// Container element for the marker margin.
    /// </summary>
    internal class MarkerElement : Canvas
    {
        /// <summary>
        /// EditorOptionKey for retrieving the configured height of the marker margin.
        /// </summary>
        public static readonly EditorOptionKey<double> MarkMarginWidthId = new EditorOptionKey<double>("TextMarkerClone1/MarkMarginWidth");
        /// <summary>
        /// Height of the mark in pixel.
        /// </summary>
        private const double MarkHeight = 4;
        /// <summary>
        /// Vertical space between two marks in pixel.
        /// </summary>
        private const double MarkSpacing = 6;
        /// <summary>
        /// Top marg of the mark in pixel.
        /// </summary>
        private const double MarkOffset = 2;
        /// <summary>
        /// Source of the visible lines, the line height and the current snapshot used for every
        /// conversion from position to line number.
        /// </summary>
        private readonly IWpfTextView textView;
        private readonly Pen pen;
	    private readonly DrawingVisual drawingVisual;
        private VisualCollection visualChildren;
        private DrawingContext drawingContext;

        /// <summary>
        /// Creates a margin element for a particular window.
        /// </summary>
        /// <param name="textView">The text view to display marks for.</param>
        /// <param name="drawingVisual">DrawingVisual used for separate rendering</param>
        public MarkerElement(IWpfTextView textView, DrawingVisual drawingVisual)
        {
            this.textView = textView;

            this.visualChildren = new VisualCollection(this);

            // Set initial margin width
            this.Width = 9;

            this.pen = new Pen(
                          new SolidColorBrush(Colors.DarkBlue),
                          3);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// called when this object requires visual state description
        /// </summary>
        /// <paramref name="drawingContext"/>drawing context
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

     
	    /// <summary>
	    /// Called when someone wants to draw the margin elements <br>
        /// </summary>
	    /// <param name="markerHelpers">Annotation helper to render</param>
	    /// <param name="outliningManager">Outlining manager used to find collapsed regions</param>
	    public void Draw(IList<MarkerHelperObject> markerHelpers, IOutliningManager outliningManager)
        {
           // Starts of the first and last visible view lines; the span between them limits which
           // collapsed regions are fetched below.
           SnapshotPoint startPoint = this.textView.TextViewLines.FirstVisibleLine.Start;
           SnapshotPoint endPoint = this.textView.TextViewLines.LastVisibleLine.Start;

           // Rectangles from the previous call are removed first, so each call redraws the whole
           // set from markerHelpers alone.
           this.Children.Clear();

           double lineHeight = this.textView.LineHeight;
            
           int firstVisibleLine;
           int lastVisibleLine;
           double firstPartialLineHeight;
            
           // Supplies the visible line range and the pixel correction that is added to every
           // rectangle's top further down.
           this.FindFirstAndLastLinesInVisibleArea(outliningManager, out firstVisibleLine, out lastVisibleLine, out firstPartialLineHeight);

           var visibleSpan = new SnapshotSpan(startPoint, endPoint);
           IEnumerable<ICollapsible> collapsed = outliningManager.GetCollapsedRegions(visibleSpan, true);
           IList<Region> collapsedLineRange = this.GetCollapsedRegionLineRange(collapsed);

           foreach (var helper in markerHelpers)
           {
               // Quick rejection of annotations lying wholly above or below the visible lines;
               // partial overlap falls through and is clipped in IsAnnotationRegionVisible.
               if (helper.BeginLine > lastVisibleLine || helper.EndLine < firstVisibleLine)
               {
                   continue;
               }

               double top, height;

               var isVisible = this.IsAnnotationRegionVisible(collapsedLineRange, helper.BeginLine, helper.EndLine, firstVisibleLine, lastVisibleLine, lineHeight, out top, out height);
               
               if (!isVisible)
               {
                   continue;
               }

               // Width 8 fits inside the 9-pixel canvas; Tag holds the helper so the click handler
               // can call back into it.
               var rect = new Rectangle();
               rect.Width = 8;
               rect.Height = height;
               rect.Fill = new SolidColorBrush(helper.MarkerColor);
               rect.ToolTip = helper.Tooltip;
               rect.Tag = helper;

               this.Children.Add(rect);

               // firstPartialLineHeight is zero unless the first view line is partly scrolled out
               // and its offset is zero or within 3 pixels of a full line.
               SetTop(rect, top + firstPartialLineHeight);

               // Removing before adding keeps exactly one subscription of the handler on the
               // canvas, however many rectangles or Draw calls there are; the handler finds the
               // clicked rectangle through the event source.
               this.MouseLeftButtonDown -= new MouseButtonEventHandler(this.Marker_MouseLeftButtonDown);
               this.MouseLeftButtonDown += new MouseButtonEventHandler(this.Marker_MouseLeftButtonDown);
           }
        }

       /// <summary>
       /// Computes a rectangle's canvas top and height in pixels from line arithmetic only, and
       /// returns false when the annotation lies inside a single collapsed region.
       /// </summary>
       private bool IsAnnotationRegionVisible(IList<Region> collapsedLineRange, int markerBeginLine, int markerEndLine, int firstVisibleLine, int lastVisibleLine, double lineHeight, out double top, out double height)
       {
           int startLine = markerBeginLine < firstVisibleLine ? firstVisibleLine : markerBeginLine;
           int endLine = markerEndLine < lastVisibleLine ? markerEndLine : lastVisibleLine;

           if (collapsedLineRange == null || collapsedLineRange.Count == 0)
           {
               top = (startLine - firstVisibleLine) * lineHeight;
               height = (endLine - startLine) * lineHeight;
               return true;
           }

           // Containment is strict, so a start or end line that is a region's first or last line
           // counts as outside it.
           Region startRegion = this.GetRegionContainingLine(startLine, collapsedLineRange);
           Region endRegion = this.GetRegionContainingLine(endLine, collapsedLineRange);

           // the whole marker lies inside one collapsed region
           if (startRegion != null && startRegion == endRegion)
           {
               // Both ends fall strictly inside the same collapsed region, so no part of the
               // annotation shows; top is still assigned because it is an out parameter.
               top = (startLine - firstVisibleLine) * lineHeight;
               height = 0;
               return false;
           }

           // An end that falls inside a collapsed region is moved to that region's edge: the start
           // moves to the region's last line and the end to its first line.
           int visibleStartLine = startRegion != null ? startRegion.EndLine : startLine;
           int visibleEndLine = endRegion != null ? endRegion.BeginLine : endLine;

           IList<Region> innerRegions = this.GetRegionsInLineRange(visibleStartLine, visibleEndLine, collapsedLineRange);
           if (innerRegions == null)
           {
               top = (visibleStartLine - firstVisibleLine) * lineHeight;
               height = (visibleEndLine - visibleStartLine) * lineHeight;
               return true;
           }

           // Lines hidden by collapsed regions lying wholly inside the moved range shorten the
           // rectangle; each region counts EndLine minus BeginLine lines.
           int hiddenInside = 0;
           foreach (Region region in innerRegions)
           {
               hiddenInside += region.EndLine - region.BeginLine;
           }

           // Regions lying wholly between the first visible line and the moved start shift the
           // rectangle up by the lines they hide.
           IList<Region> regionsAbove = this.GetRegionsInLineRange(firstVisibleLine, visibleStartLine, collapsedLineRange);
           int hiddenAbove = 0;
           foreach (Region region in regionsAbove)
           {
               hiddenAbove += region.EndLine - region.BeginLine;
           }

           top = (visibleStartLine - firstVisibleLine - hiddenAbove) * lineHeight;
           height = (visibleEndLine - visibleStartLine - hiddenInside) * lineHeight;
           return true;
       }

        /// <summary>
        /// Returns the first region that strictly contains lineNumber, or null when none does.
        /// </summary>
        private Region GetRegionContainingLine(int lineNumber, IList<Region> regions)
        {
            foreach (Region region in regions)
            {
                if (lineNumber > region.BeginLine && lineNumber < region.EndLine)
                {
                    return region;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the regions lying wholly within beginLine to endLine, with both ends included.
        /// The loop stops at the first region that starts after endLine, so it finds every match
        /// only when the regions are ordered by BeginLine. An empty list comes back when none
        /// match.
        /// </summary>
        private IList<Region> GetRegionsInLineRange(int beginLine, int endLine, IList<Region> regions)
        {
            var result = new List<Region>(regions.Count);
            foreach (Region region in regions)
            {
                if (region.BeginLine > endLine)
                {
                    return result;
                }

                if (region.BeginLine >= beginLine && region.EndLine <= endLine)
                {
                    result.Add(region);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts each collapsed region's tracked extent to its first and last line numbers in
        /// the view's current snapshot. Count() enumerates the sequence once just to size the list.
        /// A null input gives null, which IsAnnotationRegionVisible treats like having no regions.
        /// </summary>
        private IList<Region> GetCollapsedRegionLineRange(IEnumerable<ICollapsible> collapsed)
        {
            if (collapsed == null)
            {
                return null;
            }

            IList<Region> regions = new List<Region>(collapsed.Count());
            foreach (ICollapsible collapsible in collapsed)
            {
                ITrackingSpan extent = collapsible.Extent;
                SnapshotPoint regionStart = extent.GetStartPoint(this.textView.TextSnapshot);
                SnapshotPoint regionEnd = extent.GetEndPoint(this.textView.TextSnapshot);
                regions.Add(new Region
                    {
                        BeginLine = regionStart.GetContainingLine().LineNumber,
                        EndLine = regionEnd.GetContainingLine().LineNumber
                    });
            }

            return regions;
        }

        /// <summary>
        /// Outputs the first and last visible document line numbers and, in adjustment, the pixel
        /// offset that Draw adds to every rectangle's top.
        /// </summary>
        private void FindFirstAndLastLinesInVisibleArea(IOutliningManager outliningManager, out int firstLineNumber, out int lastLineNumber, out double adjustment)
        {
            var firstViewLine = this.textView.TextViewLines.FirstVisibleLine;
            var lastLine = this.textView.TextViewLines.LastVisibleLine;

            SnapshotPoint startPoint = firstViewLine.Start;
            SnapshotPoint endPoint = lastLine.Start;

            ITextSnapshotLine startLineSnapShot = startPoint.GetContainingLine();
            int firstLineSnapShot = startLineSnapShot.LineNumber;

            double lineHeight = this.textView.LineHeight;

            // Defaults used when the first line is fully visible: that line, with no correction.
            firstLineNumber = firstLineSnapShot;
            adjustment = 0;

            // checks if the first line is not fully visible,
            // then the next line has to be taken and realigned
            if (firstViewLine.VisibilityState == VisibilityState.PartiallyVisible)
            {
                Rect rect = firstViewLine.VisibleArea;
                double vtop = rect.Y;

                // The offset of the view line's top within a line height. C# % keeps the sign of
                // the dividend, so a negative remainder is moved into the range from 0 to
                // lineHeight. Example: vtop -1 with lineHeight 16 gives -1, which becomes 15.
                double hiddenPortion = vtop % lineHeight;

                if (hiddenPortion < 0)
                {
                    hiddenPortion += lineHeight;
                }

                // A correction is applied only when the offset is exactly zero or within 3 pixels
                // of a full line.
                if (IsAlmostHidden(hiddenPortion, lineHeight)) // line nears both sides of scroll wheel - adjust
                {
                    // Pixels needed to reach the next line boundary: 16 minus 15 gives 1 in the
                    // example above, and an offset of 0 gives 16 % 16, which is 0.
                    adjustment = (lineHeight - hiddenPortion) % lineHeight;
                    // Probes just below the shifted top to find which line sits there.
                    ITextViewLine adjustToLine = this.textView.TextViewLines.GetTextViewLineContainingYCoordinate(vtop + adjustment + 1);
                    SnapshotPoint sp = adjustToLine.Start;
                    ITextSnapshotLine line = sp.GetContainingLine();
                    int adjustedFirstLineNumber = line.LineNumber;

                    var ss = new SnapshotSpan(startPoint, endPoint);
                    int collapsedLinesCount;
                    // If a collapsed region starts on the first line, its hidden lines are skipped
                    // too, so the corrected line follows the region's end; otherwise
                    // collapsedLinesCount stays 0.
                    IsStartingOfRegion(outliningManager, ss, firstLineSnapShot, out collapsedLinesCount);
                    int adjustedLineSnapShot = 1 + firstLineSnapShot + collapsedLinesCount;
                    // The corrected number is used only when the probe found a different line than
                    // the first one.
                    firstLineNumber = firstLineSnapShot != adjustedFirstLineNumber
                                          ? adjustedLineSnapShot
                                          : firstLineSnapShot;
                }
            }
            
            // Only the first line is ever corrected; the last is simply the line holding the last
            // visible view line's start.
            ITextSnapshotLine lastLineSnapShot = endPoint.GetContainingLine();
            lastLineNumber = lastLineSnapShot.LineNumber;
        }

        /// <summary>
        /// Checks whether the first collapsed region in the span starts at the given line
        /// and returns the number of lines it hides.
        /// </summary>
        private bool IsStartingOfRegion(IOutliningManager outliningManager, SnapshotSpan snapshotSpan, int firstVisibleLine, out int collapsedLinesCount)
        {
            // Looks only at the first collapsed region returned for the span, and the count stays
            // 0 on every path that returns false.
            collapsedLinesCount = 0;

            IEnumerable<ICollapsible> collapsed = outliningManager.GetCollapsedRegions(snapshotSpan, true);
            if (collapsed == null)
            {
                return false;
            }

            IEnumerator<ICollapsible> enumerator = collapsed.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                return false;
            }

            ITrackingSpan extent = enumerator.Current.Extent;
            SnapshotPoint regionStart = extent.GetStartPoint(this.textView.TextSnapshot);
            SnapshotPoint regionEnd = extent.GetEndPoint(this.textView.TextSnapshot);

            int regionStartLine = regionStart.GetContainingLine().LineNumber;
            if (regionStartLine != firstVisibleLine)
            {
                return false;
            }

            int regionEndLine = regionEnd.GetContainingLine().LineNumber;
            // Counts hidden lines as end line minus start line, the same measure
            // IsAnnotationRegionVisible uses.
            collapsedLinesCount = regionEndLine - regionStartLine;
            return true;
        }

        /// <summary> 
        /// Is the line hidden by almost nothing or by almost all of it. 
        /// </summary> 
        /// <param name="hiddenPortion"> 
        /// hidden portion of the line 
        /// </param> 
        /// <param name="lineHeight"> 
        /// line height 
        /// </param> 
        private static bool IsAlmostHidden(double hiddenPortion, double lineHeight)
        {
            // Example with lineHeight 16: portions 0, 14 and 15 count as almost hidden, while 13
            // does not because 16 minus 13 is not below 3.
            return hiddenPortion == 0 || lineHeight - hiddenPortion < 3;
        }
        
        /// <summary>
        /// Called when a mark is clicked; passes the mark's data to its callback handler.
        /// </summary>
        /// <param name="sender">Source sending the event to handle.</param>
        /// <param name="e">Mouse event arguments.</param>
        private void Marker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose source is a rectangle tagged with a MarkerHelperObject reach the
            // callback.
            var rect = e.Source as Rectangle;
            if (rect != null)
            {
                var handleData = rect.Tag as MarkerHelperObject;
                if (handleData != null)
                {
                    handleData.CallbackHandler.HandleCallBack(handleData);
                }
            }

            // The event is marked handled in every case, including clicks that hit no mark.
            e.Handled = true;
        } // OnMouseLeftButtonDown

        /// <summary>
        /// Line range of a collapsed region.
        /// </summary>
        private class Region
        {
            /// <summary>
            /// Zero-based snapshot line numbers of the region's first and last lines.
            /// </summary>
            internal int BeginLine { get; set; }

            internal int EndLine { get; set; }
        }
    }
}
