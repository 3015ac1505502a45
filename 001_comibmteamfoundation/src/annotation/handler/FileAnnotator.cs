/*
 * Draws per-line annotation markers in a code editor view from a flat string list that holds eight
 * entries per source line: column 2 is the changeset key, columns 1, 3, 4 and 5 go into the
 * tooltip, and column 6 is a numeric timestamp. AnnotateFile keeps one AnnotationHelper per view
 * and detaches the earlier one before the new helper runs. The helper groups lines by changeset,
 * gives each changeset a colour by age, stores each line's colour in LineDataCache under the
 * view's window handle, and creates one line marker per line. On its first run it also subscribes
 * a TextChangeListener to the buffer. When lines are added or removed, the listener has the helper
 * splice placeholder entries into the flat list or cut entries from it, then re-annotate without
 * changing outlining.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.foundation.annotation.marker;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.annotation.resources;


namespace com.ibm.team.foundation.annotation.handler
{
    public class FileAnnotator : IAnnotationServiceProvider
    {
        #region IAnnotationServiceProvider members 

        /// <summary>
        ///  Annotates the current editor. Do not use this one if there are multiple editors open.
        ///  <br/>
        ///  It Is assumed that only the current source editor Is opened. This Is used in
        ///  the command, which will find an Active editor And decorate it with blames.
        /// </summary>
        /// <param name="blames">The blames to decorate the editor with; Each
        /// 	line should have a blame for correct decoration.</param>
        /// <returns>0 if success. E_FAIL if the editor was not opened.</returns>
        public int AnnotateFile(IList<string> blames)
        {
            TextMarkerPackage package = TextMarkerPackage.Instance;
            if (package == null)
            {
                return VSConstants.E_FAIL;
            }
            IVsTextManager2 textManager = (IVsTextManager2)package.GetService(typeof(SVsTextManager));
            IVsTextView textView;
            // The argument 1 asks for a code-window view that has focus; if there is none,
            // textView stays null and the call below ends in E_FAIL.
            textManager.GetActiveView2(1, null, (uint)(_VIEWFRAMETYPE.vftCodeWindow), out textView);
            return AnnotateFile(textView, null, blames, null);
        }

        public int AnnotateFile(IVsTextView textView, IVsWindowFrame windowFrame, IList<string> blames, com.ibm.team.scm.common.IMarkerClickCallbackHandler callbackHandler)
        {
            // The helper is built even when textView is null, but only helpers with a view are
            // remembered in the table.
            AnnotationHelper annotator = new AnnotationHelper(textView, windowFrame, blames, callbackHandler);
            // The helper that annotated the same view before is detached first, so the view keeps
            // one text-change listener.
            if (textView != null)
            {
                AnnotationHelper previous;
                // ConditionalWeakTable.Add throws on a key that is already present, so an existing
                // entry is removed first; the table does not keep the view alive.
                if (helpers.TryGetValue(textView, out previous))
                {
                    previous.Detach();
                    helpers.Remove(textView);
                }
                helpers.Add(textView, annotator);
            }
            // The true argument makes the first pass collapse and reset the editor's outlining
            // before markers are placed.
            return annotator.Annotate(true);
        }

        // The helper that last annotated each view.
        private static readonly ConditionalWeakTable<IVsTextView, AnnotationHelper> helpers = new ConditionalWeakTable<IVsTextView, AnnotationHelper>();
        #endregion

        #region AnnotationHelper class
        /// <summary>
        /// Holds everything for one annotated view: the flat list, the shared marker per changeset,
        /// the created line markers and the text-change subscription, so later edits can rebuild
        /// the markers from the same list.
        /// </summary>
        private class AnnotationHelper
        {

            /// <summary>
            /// Width of one line's group in the flat list; entry (line * 8 + column) is that line's
            /// column.
            /// </summary>
            private const int NUMBER_OF_PRINT_COLUMNS = 8;
            private const uint PREVIOUS_LINE_VISUAL_STYLE = 128;
            private const uint FIRST_LINE_VISUAL_STYLE = 96;
            private IVsTextView textView;
            private IntPtr handle;
            private IList<string> blames;
            private AnnotationTextMarker[] markers = null;
            private com.ibm.team.scm.common.IMarkerClickCallbackHandler callbackHandler;
            private TextMarkerPackage package;
            private Dictionary<string, AnnotationTextMarker> hash;
            /// <summary>
            /// Line markers created by the last Annotate run, invalidated before the next run or on
            /// Detach so markers do not stack up.
            /// </summary>
            private List<IVsTextLineMarker> lineMarkers = new List<IVsTextLineMarker>();
            private IConnectionPoint textLinesConnectionPoint;
            private uint textLinesCookie;
            /// <summary>
            /// Set after the first Annotate, so re-annotation triggered by edits does not subscribe
            /// a second listener.
            /// </summary>
            private bool isTextChangeListenerRegistered = false;

            public AnnotationHelper(IVsTextView textView, IVsWindowFrame frame, IList<string> blames, com.ibm.team.scm.common.IMarkerClickCallbackHandler callbackHandler)
            {
                this.textView = textView;
                this.blames = blames;
                this.callbackHandler = callbackHandler;
                this.package = TextMarkerPackage.Instance;

            }
            /// <summary>
            /// Handles the annotation.
            /// </summary>
            /// <returns>0 if success. E_FAIL if the editor was not opened or another failure occured.</returns> 
            public int Annotate(bool expandMargin)
            {
                
                RTCTrace.Msg(TraceLevel.Info, "Annotation Check point 1 - entered Handle annotation method in VS2008/VS2005");

                if (package == null || blames == null)
                {
                    return VSConstants.E_FAIL;
                }
                try
                {
                    IVsTextManager textManager = (IVsTextManager)package.GetService(typeof(SVsTextManager));
                    int markerType = 0;

                    // Collapse margin before annotating.
                    if (expandMargin)
                    {
                        // Outlining is collapsed and toggled open so that hidden regions do not
                        // shift the drawn markers; a failure here is logged and annotation
                        // continues.
                        try {
                            EnvDTE.DTE dte = (EnvDTE.DTE)package.GetService(typeof(EnvDTE.DTE));
                            dte.ExecuteCommand("Edit.CollapsetoDefinitions", string.Empty);
                            dte.ExecuteCommand("Edit.ToggleOutliningExpansion", string.Empty);
                            dte.ExecuteCommand("Edit.ToggleAllOutlining", string.Empty);
                        } catch (Exception e) {
                            RTCTrace.Msg(TraceLevel.Warning, "An exception occurred in removing outlining for the editor. We will still go ahead with annotations, although decorations might look incorrect." + e);
                        }

                    }
                    Guid textMarkerType = typeof(AnnotationTextMarker).GUID;
                    // Looks up the numeric id under which the AnnotationTextMarker type was
                    // registered; every marker created or searched below uses this id.
                    textManager.GetRegisteredMarkerTypeID(ref textMarkerType, out markerType);
                    RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 2 - Marker id=" + markerType);



                    if (textView == null)
                    {
                        return VSConstants.E_FAIL;
                    }
                    // The window handle must be set before PrepareMarkers, which files colours in
                    // LineDataCache under it.
                    handle = textView.GetWindowHandle();
                    RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 3 - Text view not null");

                    IVsTextLines lines;
                    textView.GetBuffer(out lines);
                    if (lines == null)
                    {
                        return VSConstants.E_FAIL;
                    }
                    RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 4 - Text lines not null");

                    IVsTextLineMarker[] textLineMarkers = null;
                    int iHeight;
                    textView.GetLineHeight(out iHeight);

                    // Drops this view's old line colours and records the current line height,
                    // which LineDataCache divides pixel offsets by.
                    utils.LineDataCache.Instance.ClearCache(handle);
                    utils.LineDataCache.Instance.LineHeight = iHeight;
                    // Integer division ignores a trailing partial group, e.g. 83 entries give 10
                    // lines.
                    int numLines = blames.Count / NUMBER_OF_PRINT_COLUMNS;
                    PrepareMarkers(blames, callbackHandler);
                    RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 5 - Prepared markers. number of lines=" + numLines);
                    IVsTextLineMarker marker;
                    int i;
                    // Markers from an earlier run on this same helper are invalidated first, so a
                    // re-annotation after an edit replaces them.
                    foreach (IVsTextLineMarker oldMarker in lineMarkers)
                    {
                        oldMarker.Invalidate();
                    }
                    lineMarkers.Clear();

                    for (i = 0; i < numLines; i++)
                    {
                        // Bug 278930 - Backup annotation visual studio 07
                        // there seems to be a bug in CreateLineMarker: it does not update IVsTextLineMarker after update has been made
                        // so someone might request IVsTextLineMarker and receive a null while still being updated when annotation view is updated.
                        lines.FindMarkerByLineIndex(markerType, i - 1, 0, (uint)(FINDMARKERFLAGS.FM_FORWARD), out marker);
                        // The marker found searching forward from the previous line gets
                        // PREVIOUS_LINE_VISUAL_STYLE before the marker for line i is created.
                        if (marker != null)
                        {
                            marker.SetVisualStyle(PREVIOUS_LINE_VISUAL_STYLE);
                        }

                        textLineMarkers = new IVsTextLineMarker[1];
                        // markers[i] is null for lines with no changeset; the marker object for a
                        // changeset is shared by all its lines.
                        lines.CreateLineMarker(markerType, i, 0, i, 0, (IVsTextMarkerClient)markers[i], textLineMarkers);
                        if (textLineMarkers[0] != null)
                        {
                            lineMarkers.Add(textLineMarkers[0]);
                        }
                    }

                    IVsTextLineMarker firstMarker;
                    // After the loop the first marker in the buffer is looked up; if it still has
                    // PREVIOUS_LINE_VISUAL_STYLE it gets FIRST_LINE_VISUAL_STYLE.
                    lines.FindMarkerByLineIndex(markerType, -1, 0, (uint)(FINDMARKERFLAGS.FM_FORWARD), out firstMarker);
                    if (firstMarker != null)
                    {
                        uint visualStyle;
                        firstMarker.GetVisualStyle(out visualStyle);
                        if (visualStyle == PREVIOUS_LINE_VISUAL_STYLE)
                        {
                            firstMarker.SetVisualStyle(FIRST_LINE_VISUAL_STYLE);
                        }
                    }

                    if (!isTextChangeListenerRegistered)
                    {
                        RegisterTextChangeListener(this.textView);
                        isTextChangeListenerRegistered = true;
                    }
                    RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 6 - Finished annotation, no error");
                }
                catch (Exception e)
                {
                    // Any exception thrown along the way, including a bad timestamp in column 6,
                    // ends here and is reported as E_FAIL.
                    RTCTrace.Msg(TraceLevel.Info, "Failed to decorate editor with annotations: " + e);
                    return VSConstants.E_FAIL;
                }
                return VSConstants.S_OK;
            }

            /// <summary>
            /// A marker shared by several lines appears several times in the array, so it gets
            /// MarkerInvalidated once for each of those lines.
            /// </summary>
            public void DeleteAnnotations() {
                // invalidate all markers for this line
                if (markers != null) {
                    foreach (AnnotationTextMarker marker in markers) {
                        if (marker != null) {
                            marker.MarkerInvalidated();
                        }
                    }
                }
            }
            /// <summary>
            /// Fills markers with one entry per line and records each annotated line's colour in
            /// LineDataCache under the current handle.
            /// </summary>
            private void PrepareMarkers(IList<string> blames, com.ibm.team.scm.common.IMarkerClickCallbackHandler annotationClickCallbackHandler)
            {
                com.ibm.team.foundation.annotation.utils.LineDataCache cache = com.ibm.team.foundation.annotation.utils.LineDataCache.Instance;
                
                int numDuplicateMarkers = 0;

                if (blames == null)
                {
                    return;
                }

                // Compute colours for changesets
                Dictionary<string, Color> colorCache = PreComputeColors(blames);

                // Keyed by changeset, so every line of the same changeset reuses one
                // AnnotationTextMarker with one tooltip and colour.
                hash = new Dictionary<string, com.ibm.team.foundation.annotation.marker.AnnotationTextMarker>(colorCache.Count);
                int numLines = blames.Count / NUMBER_OF_PRINT_COLUMNS;

                markers = new com.ibm.team.foundation.annotation.marker.AnnotationTextMarker[numLines];

                for (int i = 0; i < numLines; i++)
                {
                    string changeset = blames[NUMBER_OF_PRINT_COLUMNS * i + 2];
                    // Lines without a changeset get no marker and no colour in the cache.
                    if (changeset == null)
                    {
                        // No annotation information, don't bother to colour it
                        markers[i] = null;
						numDuplicateMarkers++;
						continue;
                    }
                    if (hash.ContainsKey(changeset))
                    {
                        markers[i] = hash[changeset];
                        cache.AddColorForLine(handle, i, hash[changeset].MarkerColor);
                    }
                    else
                    {
                        // The tooltip takes the author from column 1, the date text from column 3,
                        // the comment from column 5 (or a fixed text when empty) and the reason
                        // from column 4.
                        StringBuilder tip = new StringBuilder(TextMarkerResources.Tooltip_Author + blames[NUMBER_OF_PRINT_COLUMNS * i + 1]);

                        string creationDateStringLargeFormat = blames[NUMBER_OF_PRINT_COLUMNS * i + 3];
                        tip.Append("\n" + TextMarkerResources.Tooltip_Date + creationDateStringLargeFormat);

                        String comment = blames[NUMBER_OF_PRINT_COLUMNS * i + 5];
                        if (String.IsNullOrEmpty(comment))
                        {
                            comment = TextMarkerResources.Tooltip_NoComment;
                        }
                        tip.Append("\n" + TextMarkerResources.Tooltip_Comment + comment);
                        tip.Append("\n" + TextMarkerResources.Tooltip_Reason + blames[NUMBER_OF_PRINT_COLUMNS * i + 4]);
                        String msg = tip.ToString();

                        string thischangeset = blames[NUMBER_OF_PRINT_COLUMNS * i + 2];
                        // PreComputeColors added every non-null changeset, so this lookup finds an
                        // entry.
                        Color c = colorCache[thischangeset];
                        com.ibm.team.foundation.annotation.marker.AnnotationTextMarker marker =
                            new AnnotationTextMarker(msg, changeset, annotationClickCallbackHandler, c);
                        hash.Add( changeset, marker);
                        markers[i] = marker;
                        cache.AddColorForLine(handle, i, marker.MarkerColor);

						numDuplicateMarkers++;
                    }
                }
            }


            /// <summary>
            /// Sorts each distinct changeset, in order of first appearance, into four age buckets
            /// by its column 6 timestamp, then colours each bucket from its own base hue.
            /// </summary>
            private Dictionary<string, Color> PreComputeColors(IList<string> blames)
            {

                Dictionary<string, Color> colorBox = new Dictionary<string, Color>(5);

                DateTime today = DateTime.Today;

                IList<String> lThisWeek = new List<String>(5);
                IList<String> lLastWeek = new List<String>(5);
                IList<String> lLastMonth = new List<String>(5);
                IList<String> lOlder = new List<String>(5);

                // Bucket limits come from today trimmed to week, month and year; a creation date
                // strictly after a limit falls into the newer bucket.
                DateTime lastWeek = TimelineUtils.TrimToWeek(today.Ticks);
                DateTime lastMonth = TimelineUtils.TrimToMonth(today.Ticks);
                DateTime lastYear = TimelineUtils.TrimToYear(today.Ticks);


                int maxIndex = blames.Count / NUMBER_OF_PRINT_COLUMNS;
                for (int index = 0; index < maxIndex; index++)
                {
                    string currentChangeSetUUID = blames[NUMBER_OF_PRINT_COLUMNS * index + 2];

                    if (currentChangeSetUUID != null && !colorBox.ContainsKey(currentChangeSetUUID))
                    {
                        string creationDateString = blames[NUMBER_OF_PRINT_COLUMNS * index + 6];
                        // A column 6 value that is not a whole number makes Int64.Parse throw,
                        // which fails the whole Annotate call.
                        long creationDateTimestamp = Int64.Parse(creationDateString);
                        DateTime creationDate = DateUtils.GetDateFromTimestamp(creationDateTimestamp);

                        if (creationDate.CompareTo(lastWeek) > 0)
                        {
                            lThisWeek.Add(currentChangeSetUUID);
                        }
                        else if (creationDate.CompareTo(lastMonth) > 0)
                        {
                            lLastWeek.Add(currentChangeSetUUID);
                        }
                        else if (creationDate.CompareTo(lastYear) > 0)
                        {
                            lLastMonth.Add(currentChangeSetUUID);
                        }
                        else
                        {
                            lOlder.Add(currentChangeSetUUID);
                        }

                        // Color.Empty marks the changeset as seen so later lines of it are
                        // skipped; AssignColorForChangesets overwrites it.
                        colorBox.Add(currentChangeSetUUID, Color.Empty);
                    }
                }

                AssignColorForChangesets(colorBox, lThisWeek, 0 /* red hue*/);
                AssignColorForChangesets(colorBox, lLastWeek, 240 /* blue hue*/);
                AssignColorForChangesets(colorBox, lLastMonth, 120 /* green hue*/);
                AssignColorForChangesets(colorBox, lOlder, 200 /*cyan hue*/);

                return colorBox;
            }

            /// <summary>
            /// Cycles through the five values of the saturation array and moves to the next hue
            /// after every fifth changeset, so nearby changesets in a bucket still differ. Example
            /// with base 240 and 7 changesets: hueValues is [240, 250]; the first five use 240 with
            /// .3 to .9, the last two use 250 with .3 and .5.
            /// </summary>
            private void AssignColorForChangesets(IDictionary<string, Color> colorBox, IList<string> changeSets, int baseHueValue)
            {
                if (changeSets.Count > 0)
                {
                    float[] saturation = {.3f,.5f, .7f, .8f, .9f};

                    // Count / 5 + 1 slots are enough for the hue index, which advances once per
                    // five changesets.
                    int[] hueValues = new int[(changeSets.Count / saturation.Length) + 1];

                    for (int i = 0; i < hueValues.Length; ++i)
                    {
                        // Each step adds 10 degrees, wrapping at 360; slot 36 is the base hue
                        // again, so colours repeat after 180 changesets in one bucket.
                        hueValues[i] = (baseHueValue + ((10 * i) % 360)) % 360;
                    }

                    int iHue = 0;
                    int iSat = 0;
                    foreach (string currentChangeSetUUID in changeSets)
                    {
                        int r, g, b;
                        // Passes the hue, a fixed 1, and the current entry of the saturation
                        // array; alpha is fixed at 255.
                        HSLColorUtil.GetRGBFromHSLColor(hueValues[iHue], 1, saturation[iSat], out r, out g, out b);
                        Color col = System.Drawing.Color.FromArgb(255, r, g, b);

                        if (colorBox.ContainsKey(currentChangeSetUUID))
                        {
                            colorBox[currentChangeSetUUID] = col;
                        }

                        if (iSat == saturation.Length - 1)
                        {
                            ++iHue;
                        }
                        iSat = (iSat + 1) % saturation.Length;
                    }
                }
            }

            /// <summary>
            /// Subscribes a TextChangeListener to the buffer's IVsTextLinesEvents connection point
            /// and keeps the point and cookie for Detach.
            /// </summary>
            private void RegisterTextChangeListener(IVsTextView textView)
            {
                IVsTextLines lines;
                int hr = textView.GetBuffer(out lines);

                // If the buffer cannot be obtained nothing is stored, and Detach then has no
                // subscription to undo.
                if (hr == VSConstants.S_OK && lines != null)
                {
                    IConnectionPointContainer connectionPointContainer = (IConnectionPointContainer)lines;
                    uint cookie = 0;
                    IConnectionPoint connectionPoint;
                    Guid interfaceGuid = typeof(IVsTextLinesEvents).GUID;
                    connectionPointContainer.FindConnectionPoint(ref interfaceGuid, out connectionPoint);
                    connectionPoint.Advise(new TextChangeListener(this), out cookie);
                    textLinesConnectionPoint = connectionPoint;
                    textLinesCookie = cookie;
                }
            }

            /// <summary>
            /// Removes this helper's text-change listener and line markers, when a later annotate
            /// request on the view replaces it.
            /// </summary>
            internal void Detach()
            {
                // Unadvise uses the cookie from RegisterTextChangeListener; clearing the point
                // makes a second Detach skip this step.
                if (textLinesConnectionPoint != null)
                {
                    textLinesConnectionPoint.Unadvise(textLinesCookie);
                    textLinesConnectionPoint = null;
                }
                foreach (IVsTextLineMarker oldMarker in lineMarkers)
                {
                    oldMarker.Invalidate();
                }
                lineMarkers.Clear();
            }

            #region Edit experiment
            //	a1 ->	Adding a line

            void AddLocalLine(IList<string> blames, int startLine, int numberOfLines)
            {
                // Each new line gets its own eight-entry placeholder group, inserted at that
                // line's offset in the flat list. Example: startLine 3 with 2 lines inserts groups
                // at entries 24 and 32 with line numbers "4" and "5".
                for (int line = 0; line < numberOfLines; line++)
                {
                    int newLine = startLine + line;
                    int index = newLine * NUMBER_OF_PRINT_COLUMNS;

                    // index == blames.Count means index is the last line.
                    if (index == blames.Count)
                    {
                        // Each Insert goes in at the same index, so entries end up in reverse
                        // order of insertion: column 7 null, column 6 empty, columns 1 to 5 null,
                        // column 0 the one-based line number.
                        blames.Add(null);
                    }
                    else
                    {
                        blames.Insert(index, null);
                    }
                    // Column 6 is empty text rather than a timestamp, which is only read when
                    // column 2 is non-null, and column 2 here is null.
                    blames.Insert(index, String.Empty);

                    // Clear away columns 1-5
                    for (int i = 0; i < 5; i++)
                    {
                        blames.Insert(index, null);
                    }

                    blames.Insert(index, Convert.ToString(newLine + 1));

                }
            }

            /// <summary>
            /// Cuts whole eight-entry groups for the removed lines; e.g. startLine 2 with 3 lines
            /// removes 24 entries starting at entry 16. The list must be a List&lt;string&gt; for
            /// the cast to yield a list to call RemoveRange on.
            /// </summary>
            void RemoveLocalLines(IList<string> blames, int startLine, int linesToRemove)
            {
                List<string> list = blames as List<String>;

                int index = startLine * NUMBER_OF_PRINT_COLUMNS;
                int numberOfItemsToRemove = linesToRemove * NUMBER_OF_PRINT_COLUMNS;

                list.RemoveRange(index, numberOfItemsToRemove);

            }

            /// <summary>
            /// Splices added lines first, then deleted ones, in the order the listener collected
            /// them.
            /// </summary>
            internal void UpdateInput(IList<LineRange> addedLines, IList<LineRange> deletedLines, IList<int> modifiedLines)
            {
                foreach (LineRange range in addedLines)
                {
                    AddLocalLine(blames, range.BeginLine, range.Size);
                }

                foreach (LineRange range in deletedLines)
                {
                    RemoveLocalLines(blames, range.BeginLine, range.Size);
                }

                // Only a change in line count triggers a rebuild; false keeps the user's outlining
                // unchanged on these repeated runs.
                if (addedLines.Count > 0 || deletedLines.Count > 0)
                {
                    Annotate(false);
                }
            }

            #endregion 
        }
        #endregion

        #region LineRange class
        /// <summary>
        /// An inclusive range of buffer lines.
        /// </summary>
        private class LineRange
        {
            public int BeginLine { get; private set; }
            public int EndLine { get; private set; }

            public int Size
            {
                get
                {
                    return EndLine - BeginLine + 1;
                }
            }

            public LineRange(int begin, int end)
            {
                BeginLine = begin;
                EndLine = end;
            }
        }
        #endregion

        #region TextChangeListener class
        /// <summary>
        /// Receives buffer change events for one helper and turns each change into modified, added
        /// or deleted line ranges.
        /// </summary>
        private class TextChangeListener : IVsTextLinesEvents
        {
            private AnnotationHelper annotator;
            public TextChangeListener(AnnotationHelper annotationHelper)
            {
                this.annotator = annotationHelper;
            }

            /// <summary>
            /// Attribute changes do not affect the line list, so they are ignored.
            /// </summary>
            public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
            {
            }

            public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
            {
                List<int> modifiedLines = new List<int>();
                List<LineRange> added = new List<LineRange>();
                List<LineRange> deleted = new List<LineRange>();

                foreach (TextLineChange ptlc in pTextLineChange)
                {
                    // Equal old and new end lines mean no lines were added or removed; the lines
                    // from the start through the end count as modified.
                    if (ptlc.iOldEndLine == ptlc.iNewEndLine)
                    {
                        for (int i = ptlc.iStartLine; i <= ptlc.iOldEndLine; i++)
                        {
                            modifiedLines.Add(i);
                        }
                    }
                    else if (ptlc.iOldEndLine < ptlc.iNewEndLine)
                    {
                        // Lines after the old end up to the new end are the added ones.
                        added.Add(new LineRange(ptlc.iOldEndLine + 1, ptlc.iNewEndLine));
                    }
                    else if (ptlc.iNewEndLine < ptlc.iOldEndLine)
                    {
                        // Lines after the new end line up to the old end are removed; the start line
                        // itself remains.
                        deleted.Add(new LineRange(ptlc.iNewEndLine + 1, ptlc.iOldEndLine));
                    }
                }

                // Notify the annotator about the change
                annotator.UpdateInput(added, deleted, modifiedLines);

            }
        }
        #endregion
    }
}
