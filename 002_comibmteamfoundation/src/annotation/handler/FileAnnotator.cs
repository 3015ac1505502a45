using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Editor;
using System.Diagnostics;
using Microsoft.VisualStudio.Text.Editor;
using System.Globalization;
using com.ibm.team.foundation.annotation.marker;
using System.Windows.Threading;
using com.ibm.team.scm.common;
using System.ComponentModel.Design;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.util;
using System.Windows.Media;
using System.Windows;
using Microsoft.VisualStudio.Text.Outlining;

namespace com.ibm.team.foundation.annotation.handler
{
    /// <summary>
    /// Created per service request by the package; each AnnotateFile call builds a fresh helper, so
    /// no state is shared between annotate requests.
    /// </summary>
    class FileAnnotator : IAnnotationServiceProvider
    {

        public FileAnnotator()
        {
        }

        #region IAnnotationService Members

        public int AnnotateFile()
        {
            IVsTextManager textManager = (IVsTextManager)Package.GetGlobalService(typeof(SVsTextManager));
            IVsTextView textView;
            // Passing 1 asks for the view that most recently had focus; the result is not checked
            // for failure, so a null view reaches the overload below.
            textManager.GetActiveView(1, null, out textView);
            return AnnotateFile(textView, null, null, null);

        }

        /// <summary>
        /// blames is a flat list of 8 entries per line; the no-argument overload passes null, which
        /// yields an empty marker list.
        /// </summary>
        public int AnnotateFile(IVsTextView textView, IVsWindowFrame windowFrame, IList<String> blames, IMarkerClickCallbackHandler callbackHandler)
        {
            return new AnnotationHelper(textView, windowFrame, blames, callbackHandler).Annotate();

        }

        #endregion

        private class AnnotationHelper
        {
            /*
             * Colors cached for usage over repeated calls to annotate operation. This is cleared whenever a new
             * Annotate file request is received. Applicable for entire rulder.
             */
            public Dictionary<string, System.Windows.Media.Color> PreComputedColors { get; private set; }
            // Value corresponding to the number of blame entries per line
            private const int NUMBER_OF_PRINT_COLUMNS = 8;

            private readonly TextMarkerPackage package;
            private MarkerElement markerElement;
            private IList<MarkerHelperObject> input;
            /*
             * The objects received from core. They are collectively assigned from input to
             * markerElement
             */
            readonly IVsTextView textView;
            readonly IVsWindowFrame windowFrame;
            readonly IList<String> blames;
            /*
             * Method handler present inside extension to invoke annotation specific operations as
             * present in core. Can be used to invoke OpenWithAnnotation editor window.
             */
            readonly IMarkerClickCallbackHandler callbackHandler;
            IOutliningManager outliningManager;
            IWpfTextViewHost eventHost;
            IConnectionPoint textLinesConnectionPoint;
            uint textLinesCookie;

            /* Generates the class to use when extension class contains helper methods */
            public AnnotationHelper(IVsTextView textView, IVsWindowFrame windowFrame, IList<String> blames, IMarkerClickCallbackHandler callbackHandler)
            {
                this.textView = textView;
                this.windowFrame = windowFrame;
                this.blames = blames;
                this.callbackHandler = callbackHandler;

                this.package = TextMarkerPackage.Instance;
            }
            /*
             * Performs annotate operation and adds different objects on ruler canvas to depict
             * annotate view.
             */
            public int Annotate()
            {
                Console.WriteLine("***** Invoked Annotate file method in VS2010");
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** Invoked Annotate file method in VS2010"));

                IVsUserData vsUserData = textView as IVsUserData;

                if (vsUserData == null)
                {
                    Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: Instance of IVsUserData received as null"));
                    // 0x80004005, E_FAIL, returned when the view cannot supply editor user data.
                    return -2147467259;
                }


                /* Retrieves the text view object for use with coloring ruler */
                IWpfTextViewHost wpfTextViewHost = null;
                object objectTextViewHost;
                

                Guid guidIwpfTextViewHost = DefGuidList.guidIWpfTextViewHost;
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: Going to retrieve IWpfTextViewHost instance"));
                vsUserData.GetData(ref guidIwpfTextViewHost, out objectTextViewHost);

                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: IWpfTextViewHost == null: " + (objectTextViewHost == null)));


                // The cast and the event hookups below run even when GetData returned null, so a
                // view without a WPF host throws here.
                wpfTextViewHost = (IWpfTextViewHost)objectTextViewHost;

                AnnotationHelper previousHelper;
                if (wpfTextViewHost.TextView.Properties.TryGetProperty(typeof(AnnotationHelper), out previousHelper))
                {
                    previousHelper.Detach();
                }
                wpfTextViewHost.TextView.Properties[typeof(AnnotationHelper)] = this;

                wpfTextViewHost.HostControl.MouseLeftButtonUp += new MouseButtonEventHandler(HostControl_MouseLeftButtonUp);

                /* Retrieves margin for drawing visuals on ruler */
                IWpfTextViewMargin margin = wpfTextViewHost.GetTextViewMargin(TextMarker.MarginName);
                // Each annotate request adds a LayoutChanged handler; the previous helper of this
                // view has its handlers removed above.
                wpfTextViewHost.TextView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(TextView_LayoutChanged);
                eventHost = wpfTextViewHost;

                if (margin != null)
                {
                    Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: Custom margin not null"));
                    TextMarker textMarker = margin as TextMarker;
                    if (textMarker != null)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: Obtained instance of text marker"));
                        // Outlining is resolved before drawing so that collapsed regions are
                        // already honoured on the first draw.
                        markerElement = textMarker.GetMarginFrameworkElement() as MarkerElement;
                        Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "***** VS2010: MarkerElement not null, going to draw rectangles"));
                        // code for collpasing classic
                        IOutliningManagerService outliningManagerService = textMarker.MarginProvider.OutliningManagerService;
                        if (outliningManagerService != null)
                        {
                            outliningManager = outliningManagerService.GetOutliningManager(wpfTextViewHost.TextView);
                        }

                        if (markerElement != null)
                        {
                            // True forces the colour cache to be rebuilt from the new blame list.
                            input = PrepareMarkerInput(blames, callbackHandler, true);
                            markerElement.Draw(input, outliningManager);
                        }
                    }
                    // Buffer edits are only tracked when the margin exists, even if no marker
                    // element was found.
                    RegisterTextChangeListener(textView);
                }
                return VSConstants.S_OK;
            }

            // for classic collapsing

            private bool IsRegionCollapsed(ICollapsed region)
            {
                if (!region.IsCollapsed)
                {
                    return false;
                }
                return true;
            }


            private void Draw()
            {
                if (markerElement != null && input != null)
                {
                    markerElement.Draw(input, outliningManager);
                }
            }

            private void TextView_LayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
            {
                Draw();
            }
            private void HostControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {

            }

            private void Detach()
            {
                if (eventHost != null)
                {
                    eventHost.HostControl.MouseLeftButtonUp -= HostControl_MouseLeftButtonUp;
                    eventHost.TextView.LayoutChanged -= TextView_LayoutChanged;
                    eventHost = null;
                }
                if (textLinesConnectionPoint != null)
                {
                    textLinesConnectionPoint.Unadvise(textLinesCookie);
                    textLinesConnectionPoint = null;
                }
            }

            private void RegisterTextChangeListener(IVsTextView textView)
            {
                //Get the IVsTextLines from the IVsTextView
                IVsTextLines textLines;
                int hr = textView.GetBuffer(out textLines);
                if (hr == VSConstants.S_OK && textLines != null)
                {
                    //Hook up the events now
                    IConnectionPointContainer cpc = (IConnectionPointContainer)textLines;
                    IConnectionPoint cp;
                    uint cookie = 0;
                    Guid textLinesEventsGuid = typeof(IVsTextLinesEvents).GUID;
                    cpc.FindConnectionPoint(ref textLinesEventsGuid, out cp);
                    // The cookie is kept so the listener can be unadvised when a later annotate
                    // request on the view replaces this helper.
                    cp.Advise(new TextChangeListener(this), out cookie);
                    textLinesConnectionPoint = cp;
                    textLinesCookie = cookie;
                }

            }
            private IList<MarkerHelperObject> PrepareMarkerInput(IList<String> blames, IMarkerClickCallbackHandler annotationClickCallbackHandler, bool preComputeColors)
            {
                // Colours are rebuilt on a new request; on refresh after edits the cache is reused
                // so unchanged change sets keep their colours and locally added lines, having no
                // change set, add nothing.
                if(preComputeColors || PreComputedColors == null)
                    this.PreComputedColors = PreComputeColors(blames);
                IList<MarkerHelperObject> input = new List<MarkerHelperObject>();
                if (blames == null)
                    return input;

                // Integer division drops any trailing partial line; 17 entries give 2 lines.
                int numberOfLines = blames.Count / NUMBER_OF_PRINT_COLUMNS;
                int currentLineStart = 0, currentLineEnd = 0;
                int lineIndex = 1;
                string previousChangeSetId = null;

                for (int i = 0; i < numberOfLines; i++)
                {
                    currentLineEnd = i;
                    // Entry 2 of each 8-entry line is the change set id; entries 1, 3, 4 and 5
                    // feed the tooltip and entry 6 the timestamp.
                    string changeSetId = blames[NUMBER_OF_PRINT_COLUMNS * i + 2];
                    // Runs of lines with no change set are skipped entirely and produce no marker.
                    if (changeSetId != null || previousChangeSetId != null)
                    {
                        if (previousChangeSetId != null && changeSetId == null)
                        {
                            /* Current change set is null, fundamentally the last known change set has come to an
                             * end mid way through the loop and the end index i.e. currentLineEnd should 
                             * immediately be (i - 1) rather than (i). The information should also be stored into 
                             * input list. Make sure checks in previous if-else are correct 
                             */
                            int immediatePreviousLine = i - 1;
                            string tooltipTextChangeSetEnd = CreateTooltipText(
                                blames[NUMBER_OF_PRINT_COLUMNS * immediatePreviousLine + 1],
                                blames[NUMBER_OF_PRINT_COLUMNS * immediatePreviousLine + 3],
                                blames[NUMBER_OF_PRINT_COLUMNS * immediatePreviousLine + 5],
                                blames[NUMBER_OF_PRINT_COLUMNS * immediatePreviousLine + 4]);
                            // The run ends at i, so its EndLine is the first line without a change
                            // set, one past its last annotated line.
                            input.Add(CreateMarkerHelperObject(lineIndex++, PreComputedColors, currentLineStart, currentLineEnd, previousChangeSetId, tooltipTextChangeSetEnd, annotationClickCallbackHandler));
                        }
                        else if (previousChangeSetId == null && changeSetId != null)
                        {
                            // Previous change set is null but a new change set just began
                            currentLineStart = i;
                        }
                        else if (!changeSetId.Equals(previousChangeSetId))
                        {
                            /*
                             * A new change set ID has started but the previous change set ID is also not null
                             * Previous sequence of same change sets have come to an end here
                             */
                            int immediatePreviousLine = i - 1;
                            string tooltipTextChangeSetEnd = CreateTooltipText(
                               blames[NUMBER_OF_PRINT_COLUMNS * immediatePreviousLine + 1],
                               blames[NUMBER_OF_PRINT_COLUMNS * immediatePreviousLine + 3],
                               blames[NUMBER_OF_PRINT_COLUMNS * immediatePreviousLine + 5],
                               blames[NUMBER_OF_PRINT_COLUMNS * immediatePreviousLine + 4]);
                            input.Add(CreateMarkerHelperObject(lineIndex++, PreComputedColors, currentLineStart, currentLineEnd, previousChangeSetId, tooltipTextChangeSetEnd, annotationClickCallbackHandler));
                            // The next run starts at i, the same value just used as the end of the
                            // closed run, so adjacent runs share a boundary line.
                            currentLineStart = currentLineEnd;
                        }
                        /*
                         * This should be the final check in loop as currentLineEnd is always assigned to i 
                         * at the beginning of loop.
                         */
                        if (i == numberOfLines - 1)
                        {
                            string tooltipTextChangeSetEnd = CreateTooltipText(
                               blames[NUMBER_OF_PRINT_COLUMNS * i + 1],
                               blames[NUMBER_OF_PRINT_COLUMNS * i + 3],
                               blames[NUMBER_OF_PRINT_COLUMNS * i + 5],
                               blames[NUMBER_OF_PRINT_COLUMNS * i + 4]);

                            if (changeSetId != null) //  Special check to handle the case of last few blame lines being null
                            {
                                // The final run ends at numberOfLines, one past the last index,
                                // matching the exclusive ends used for earlier runs.
                                input.Add(CreateMarkerHelperObject(lineIndex++, PreComputedColors, currentLineStart, numberOfLines, changeSetId, tooltipTextChangeSetEnd, annotationClickCallbackHandler));
                            }
                        }
                        // Only updated inside the guard, but the guard skips only when both ids
                        // are null, so the value stays consistent.
                        previousChangeSetId = changeSetId;
                    }
                }
                return input;
            }
            private String CreateTooltipText(String author, String date, String comment, String reason)
            {
                if (string.IsNullOrEmpty(comment))
                {
                    comment = ScmCommonConstants.Tooltip_NoComment;
                }
                StringBuilder tooltipText = new StringBuilder(String.Format(ScmCommonConstants.Tooltip_Author, author));
                tooltipText.Append("\n" + String.Format(ScmCommonConstants.Tooltip_Date, date));
                tooltipText.Append("\n" + String.Format(ScmCommonConstants.Tooltip_Comment, comment));
                tooltipText.Append("\n" + String.Format(ScmCommonConstants.Tooltip_Reason, reason));
                return tooltipText.ToString();
            }
            private MarkerHelperObject CreateMarkerHelperObject(int index, Dictionary<string, System.Windows.Media.Color>
                cache, int beginLine, int endLine, string changeSetId, string tooltipText, IMarkerClickCallbackHandler callbackHandler)
            {
                System.Windows.Media.Color markerColor;

                // Ids missing from the cache, such as ones that appeared after a refresh without
                // recomputing, fall back to black.
                if (cache.ContainsKey(changeSetId))
                {
                    markerColor = cache[changeSetId];
                }
                else
                {
                    markerColor = Colors.Black;
                }
                MarkerHelperObject markerHelperObject = new MarkerHelperObject()
                {
                    BeginLine = beginLine,
                    EndLine = endLine,
                    ChangeSetId = changeSetId,
                    MarkerColor = markerColor,
                    Tooltip = tooltipText,
                    CallbackHandler = callbackHandler
                };
                return markerHelperObject;
            }

            private Dictionary<string, System.Windows.Media.Color> PreComputeColors(IList<String> blames)
            {
                const int LAST_SIX_MONTHS = 0;
                const int LAST_YEAR = 1;
                const int CURRENT_YEAR = 2;
                const int OLDER = 3;
                int arrayBounds = 4;
                // The capacity is only an initial hint; the dictionary grows with the number of
                // distinct change sets.
                Dictionary<string, System.Windows.Media.Color> colorBox = new Dictionary<string, System.Windows.Media.Color>(arrayBounds + 1);
                DateTime now = System.DateTime.Today;

                IList<String>[] booleanMatrix = new IList<String>[arrayBounds + 1];
                booleanMatrix[LAST_SIX_MONTHS] = new List<String>(arrayBounds + 1);
                booleanMatrix[LAST_YEAR] = new List<String>(arrayBounds + 1);
                booleanMatrix[CURRENT_YEAR] = new List<String>(arrayBounds + 1);
                booleanMatrix[OLDER] = new List<String>(arrayBounds + 1);

                // A default Color is transparent black, used as a placeholder until a bucket
                // colour is assigned.
                System.Windows.Media.Color black = new System.Windows.Media.Color();

                /* Use this hack to trim dates to desired metrics to calculate weeks, months and years back */
                DateTime thisWeek = TimelineUtils.TrimToWeek(now.Ticks);
                DateTime thisMonth = TimelineUtils.TrimToMonth(now.Ticks);
                DateTime thisYear = TimelineUtils.TrimToYear(now.Ticks);

                int numberOfLines = blames == null ? 0 : blames.Count / NUMBER_OF_PRINT_COLUMNS;
                for (int i = 0; i < numberOfLines; i++)
                {
                    string changeSetId = blames[NUMBER_OF_PRINT_COLUMNS * i + 2];
                    // Only the first line of each change set decides its age bucket; later lines
                    // of the same set are skipped.
                    if (changeSetId != null && !colorBox.ContainsKey(changeSetId))
                    {
                        // Entry 6 must be an integer timestamp; a non-numeric value throws
                        // FormatException and aborts the whole annotate call.
                        long timestamp = long.Parse(blames[NUMBER_OF_PRINT_COLUMNS * i + 6]);
                        DateTime calcDate = DateUtils.GetDateFromTimestamp(timestamp);
                        // Despite the constant names, buckets are: after the start of this week,
                        // this month, this year, or older; the comparisons are strict, so a date
                        // exactly on a boundary falls into the older bucket.
                        if (calcDate.CompareTo(thisWeek) > 0)
                        {
                            booleanMatrix[LAST_SIX_MONTHS].Add(changeSetId);
                        }
                        else if (calcDate.CompareTo(thisMonth) > 0)
                        {
                            booleanMatrix[LAST_YEAR].Add(changeSetId);
                        }
                        else if (calcDate.CompareTo(thisYear) > 0)
                        {
                            booleanMatrix[CURRENT_YEAR].Add(changeSetId);
                        }
                        else
                        {
                            booleanMatrix[OLDER].Add(changeSetId);
                        }
                        colorBox.Add(changeSetId, black);
                    }
                }
                /* Changed this week */
                AssignColorForChangesets(colorBox, booleanMatrix[LAST_SIX_MONTHS], 0);
                /* This month but not this week */
                AssignColorForChangesets(colorBox, booleanMatrix[LAST_YEAR], 240);
                /* This year but not this month */
                AssignColorForChangesets(colorBox, booleanMatrix[CURRENT_YEAR], 120);
                /* Older than this year */
                AssignColorForChangesets(colorBox, booleanMatrix[OLDER], 200);
                return colorBox;
            }
            private void AssignColorForChangesets(IDictionary<string, System.Windows.Media.Color> colorBox, IList<String> changeSets, int baseHueValue)
            {
                if (changeSets.Count > 0)
                {
                    float[] luminanceValues = { 0.3f, 0.5f, 0.7f, 0.8f, 0.9f };
                    // One hue per five change sets; 12 sets give 3 hues, each stepping 10 degrees
                    // from the base.
                    int[] hueValues = new int[(changeSets.Count / luminanceValues.Length) + 1];
                    for (int k = 0; k < hueValues.Length; k++)
                    {
                        hueValues[k] = (baseHueValue + k * 10) % 360;
                    }
                    int hueIndex = 0, luminanceIndex = 0;
                    foreach (string changeSetId in changeSets)
                    {
                        int R, G, B;
                        // Luminance cycles through five steps within each hue at full saturation,
                        // so sets 0 to 4 share hue 0 and set 5 starts hue 1.
                        HSLColorUtil.GetRGBFromHSLColor(hueValues[hueIndex], 1f, luminanceValues[luminanceIndex], out R, out G, out B);
                        System.Windows.Media.Color rgbColor = GetColorFromRGB(R, G, B);
                        if (colorBox.ContainsKey(changeSetId))
                        {
                            colorBox[changeSetId] = rgbColor;
                        }
                        if (luminanceIndex == luminanceValues.Length - 1)
                        {
                            hueIndex++;
                        }
                        luminanceIndex = (++luminanceIndex) % (luminanceValues.Length);
                    }
                }
            }
            private System.Windows.Media.Color GetColorFromRGB(int R, int G, int B)
            {
                // Convert.ToByte throws if the HSL conversion yields a component outside 0 to 255.
                return System.Windows.Media.Color.FromRgb(System.Convert.ToByte(R), System.Convert.ToByte(G), System.Convert.ToByte(B));
            }

            /* ========================== Logic Refresh bar Begins ========================= */
            /*
             * Inserts artificial lines into empty index of input corresponding to lines which are locally
             * added.
             */
            private void AddLocalLine(IList<String> blames, int addedLinenumber)
            {
                /*
                 * Newly added lines get 8 entries in the blame list like any other line: the first holds
                 * the 1-based local line number, the others are null or empty so that no change set
                 * is attached to the line.
                 */
                int startIndex = addedLinenumber * NUMBER_OF_PRINT_COLUMNS;
                // List.Insert accepts an index equal to Count, so both branches place the null at
                // startIndex.
                if (startIndex == blames.Count)
                {
                    // Append when the new line comes after the last one.
                    blames.Add(null);
                }
                else
                {
                    blames.Insert(startIndex, null);
                }

                blames.Insert(startIndex, string.Empty);

                blames.Insert(startIndex, null);
                blames.Insert(startIndex, null);
                blames.Insert(startIndex, null);
                blames.Insert(startIndex, null);
                blames.Insert(startIndex, null);

                // A line number past the end of the list throws ArgumentOutOfRangeException; the
                // caller logs and continues.
                blames.Insert(startIndex, Convert.ToString(addedLinenumber + 1));
            }

            /*
             * Removes the 8 blame entries of each deleted line from the input of Refresh Bar. The implementation
             * is based on a List structure which provides API RemoveRange, as compared to a vanilla array
             */
            private void RemoveLocalLines(IList<String> blames, int startLine, int linesToRemove)
            {
                // Requires blames to be a List; any other IList gives null here and a
                // NullReferenceException, which the caller logs.
                List<String> list = blames as List<String>;
                int startIndex = startLine * NUMBER_OF_PRINT_COLUMNS;
                int lengthIndex = linesToRemove * NUMBER_OF_PRINT_COLUMNS;
                list.RemoveRange(startIndex, lengthIndex);
            }

            /// <summary>
            /// Additions are applied before deletions, each at indexes from the edit event;
            /// modified lines are collected but not used.
            /// </summary>
            internal void UpdateInput(IList<int> addedLines, IList<LineRange> deletedLines, IList<int> modifiedLines)
            {
                if (blames == null)
                {
                    return;
                }
                // Locks the shared blame list so concurrent updates do not interleave insertions
                // and removals.
                lock (blames)
                {
                    foreach (int addedLine in addedLines)
                    {
                        try
                        {
                            AddLocalLine(blames, addedLine);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Error occurred in updating blames with locally added line" + ex));
                        }
                    }
                    foreach (LineRange deletedLine in deletedLines)
                    {
                        try
                        {
                            RemoveLocalLines(blames, deletedLine.BeginLine, deletedLine.Size);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Error occurred in updating blames with locally deleted line" + ex));
                        }
                    }
                }
                // Rebuilt outside the lock using the cached colours, so newly added lines stay
                // unmarked.
                input = PrepareMarkerInput(blames, callbackHandler, false);
                Draw();
            }
            /* =================== Logic for Refreshbar Ends =============================*/

        }


        private class TextChangeListener : IVsTextLinesEvents
        {
            // Value corresponding to the number of blame entries per line
            private const int NUMBER_OF_PRINT_COLUMNS = 8;

            readonly AnnotationHelper annotator;
            public TextChangeListener(AnnotationHelper annotationHelper)
            {
                annotator = annotationHelper;
            }
            #region IVsTextLinesEvents Members

            public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
            {

            }

            /*
             * Computes actual line changes which can be added, modified or deleted in a view. One operation
             * (add, delete, modify) may span over one or multiple lines. Detailed comments have been added
             * to intelligently compute this information which can be forwarded to input refresh operations.
             */
            public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
            {
                // Each batch of edits from the buffer is reduced to line indexes and forwarded in
                // one update call.
                List<int> modifiedLines = new List<int>();
                List<int> addedLines = new List<int>();
                List<LineRange> deletedLines = new List<LineRange>();
                foreach (TextLineChange textLineChange in pTextLineChange)
                {
                    /*
                     * For Modify operations, the resultant Start Line and resultant end lines are equal, i.e.
                     * the refreshed lines should end where change started. For modify the change events
                     * are sent for all lines individually.
                     * For Add operations, resultant end line = new end line = start line as indices are zero based.
                     * For Delete operation, resultant end line = legacy end line = start line as indices are zero based.
                     */
                    if (textLineChange.iOldEndLine == textLineChange.iNewEndLine)
                    {
                        /* Modify operation: all lines are aggregated and provided in one go */
                        for (int i = textLineChange.iStartLine; i <= textLineChange.iOldEndLine; i++)
                        {
                            modifiedLines.Add(i);
                        }
                    }
                    else if (textLineChange.iOldEndLine < textLineChange.iNewEndLine)
                    {
                        /* 
                         * Addition: The vanilla event is sent for a range of lines and can start from middle of one
                         * line but ends with new line (Enter at end of one line). The first line is not taken
                         * into account for the blnk spaces to accomodate artificial lines. This is due to the fact that
                         * startLine is not visible to user when arrow key is initiated before successful enter key.
                         * It is also validated from Eclipse implementation
                         */
                        for (int i = textLineChange.iOldEndLine + 1; i <= textLineChange.iNewEndLine; i++)
                        {
                            addedLines.Add(i);
                        }
                    }
                    else if (textLineChange.iNewEndLine < textLineChange.iOldEndLine)
                    {
                        /*
                         * Delete: The vanilla event is sent for a range of lines. The event is also sent 
                         * for the start line which is partially deleted if any. The artificial blank blame lines are added
                         * in LineRanges starting from next line of start line. This is due to the fact that start line
                         * should not be replaced itself and the lines to be replaced whoever delete only the
                         * start line and no content, should have a valid non negative value assigned.
                         * This is similar to Eclipse implementation.
                         */
                        deletedLines.Add(new LineRange(textLineChange.iNewEndLine + 1, textLineChange.iOldEndLine));
                    }
                }
                // Perform the actual refresh of operation with negotiated values.
                annotator.UpdateInput(addedLines, deletedLines, modifiedLines);
            }

            #endregion
        }

        private class LineRange
        {
            public int BeginLine { get; private set; }
            public int EndLine { get; private set; }
            /// <summary>
            /// Inclusive range, so BeginLine 3 and EndLine 5 give a size of 3 lines.
            /// </summary>
            public int Size { get { return EndLine - BeginLine + 1; } }

            /*
             * BeginLine and EndLine are zero based here.
             */
            public LineRange(int begin, int end)
            {
                this.BeginLine = begin;
                this.EndLine = end;
            }
        }

    }
}
