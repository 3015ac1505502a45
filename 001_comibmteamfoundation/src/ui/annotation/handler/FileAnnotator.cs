using System;
using System.Collections.Generic;
using System.Text;
using com.ibm.team.foundation.ui.annotation.marker;
using System.Drawing;
using com.ibm.team.foundation.ui.annotation.resources;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE;
using com.ibm.team.foundation.ui.annotation.utils;
using com.ibm.team.foundation.ui.util;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.foundation.core.utils;
using Microsoft.VisualStudio.OLE.Interop;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace com.ibm.team.foundation.ui.annotation.handler
{
    public class FileAnnotator : IAnnotationServiceProvider
    {
        #region Private Properties
        #region Private Classes

        /// <summary>
        /// Colours one text view from a flat blame list that holds eight strings per source line,
        /// so line j owns entries 8*j to 8*j+7.
        /// </summary>
        internal class AnnotationHelper
        {
            private readonly IVsTextView textView;
            private readonly IList<string> blames;
            private readonly IMarkerClickCallbackHandler callbackHandler;
            private readonly TextMarkerPackage package;

            private IntPtr handle;
            private Dictionary<string, AnnotationTextMarker> hash;
            internal AnnotationTextMarker[] markers;
            private readonly List<IVsTextLineMarker> lineMarkers = new List<IVsTextLineMarker>();
            private const int NUMBER_OF_PRINT_COLUMNS = 8;
            private bool isTextChangeListenerRegistered;
            private IConnectionPoint textLinesConnectionPoint;
            private uint textLinesCookie;

            public AnnotationHelper(IVsTextView textView, IVsWindowFrame frame, IList<string> blames, IMarkerClickCallbackHandler callbackHandler)
            {
                this.textView = textView;
                this.blames = blames;
                this.callbackHandler = callbackHandler;
                this.package = TextMarkerPackage.Instance;
            }

            /**
             * Annotate the file for the current VS version
             * 
             * @param expandMargin - If TRUE then expand all nodes, FALSE means that we do a new annotation onTextChange
             */
            public int Annotate(bool expandMargin)
            {
                RTCTrace.Msg(TraceLevel.Info, "Annotation Check point 1 - entered Handle annotation method in VS2008/VS2005");
                if (package == null || blames == null) {
					return VSConstants.E_FAIL;
				}
                    
				try {
                    IVsTextManager textMgr = (IVsTextManager)(package.GetService(typeof(SVsTextManager)));
                    int iType = 0;
                    // Outlining is only reset on the first annotation, since collapsed regions
                    // would hide lines. A failure here is logged and annotation still goes ahead.
                    if (expandMargin) {
                        try {
                            DTE dte = (DTE)package.GetService(typeof(DTE));
                            dte.ExecuteCommand(
                                "Edit.CollapsetoDefinitions", string.Empty);
                            dte.ExecuteCommand("Edit.ToggleOutliningExpansion",
                                string.Empty);
                            dte.ExecuteCommand("Edit.ToggleAllOutlining",
                                string.Empty);
                        
						} catch (Exception e) {
                            RTCTrace.Msg(TraceLevel.Warning, "An exception occurred in removing outlining for the editor. We will still go ahead with annotations, although decorations might look incorrect." + e);
                        }
					}
                    
					
					Guid guiMarkerType = typeof(AnnotationTextMarker).GUID;
					
					// Get the internal type ID for this marker
					textMgr.GetRegisteredMarkerTypeID(ref guiMarkerType, out iType);
					RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 2 - Marker id=" + iType);
					
					if (this.textView == null) {
						return VSConstants.E_FAIL;
					}
					
					handle = textView.GetWindowHandle();
					
					RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 3 - Text view not null");
					IVsTextLines textBuffer;
					textView.GetBuffer(out textBuffer);
					if (textBuffer == null) {
						return VSConstants.E_FAIL;
					}
					
					RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 4 - Text lines not null");
					var ppBenigns = default(IVsTextLineMarker[]);

                    int lineHeight;
                    textView.GetLineHeight(out lineHeight);
                    // The cache is cleared before PrepareMarkers refills it, so no colours are
                    // left over from a longer earlier list of lines.
                    LineDataCache.Instance.ClearCache(handle);
                    LineDataCache.Instance.LineHeight = lineHeight;
                    

					// Integer division drops any partial record at the end, so a list of 17
					// entries yields 2 lines.
					var lines = blames.Count / NUMBER_OF_PRINT_COLUMNS;
					
					#region Create markers
					
					PrepareMarkers(blames, callbackHandler);

                    RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 5 - Prepared markers. number of lines=" + lines);
					foreach (IVsTextLineMarker oldMarker in lineMarkers)
					{
						oldMarker.Invalidate();
					}
					lineMarkers.Clear();
					
					for (int i = 0;  i < lines; ++i)
					{
						IVsTextLineMarker pMarker;
						// Looks up the marker on the previous line, so the first pass asks for
						// line -1; a style of 128 found there is later switched to 96.
						textBuffer.FindMarkerByLineIndex(iType, i - 1, 0, 0, out pMarker);
						
						if (pMarker != null)
						{
							pMarker.SetVisualStyle(128);
						}

						// A line whose change set is null has a null entry in markers, and that
						// null is cast and passed as the marker client.
						ppBenigns = new IVsTextLineMarker[1];
						textBuffer.CreateLineMarker(iType, i, 0, i, 0, markers[i], ppBenigns);
						if (ppBenigns[0] != null)
						{
							lineMarkers.Add(ppBenigns[0]);
						}
					}
					
					IVsTextLineMarker pLineMarker;
					// Line -1 is asked for again after the loop, and only a marker whose style is
					// still 128 is changed to 96.
					textBuffer.FindMarkerByLineIndex(iType, -1, 0, 0, out pLineMarker);
					uint style;
					
					if (pLineMarker != null)
					{
						pLineMarker.GetVisualStyle(out style);
						
						if (style == 128)
						{
							pLineMarker.SetVisualStyle(96);
						}
						
					}
					
					#endregion Create markers
					
					#region textChangeHandling
					// Annotate runs again after every edit that adds or removes lines, and this
					// flag keeps the buffer from getting a second listener each time.
					if (!isTextChangeListenerRegistered) {
					    RegisterTextChangeListener(textView);
						isTextChangeListenerRegistered = true;
					}
					#endregion textChangeHandling
					
					RTCTrace.Msg(TraceLevel.Verbose, "********Annotation Check point 6 - Finished annotation, no error");
					
				} catch (Exception e) {
				    RTCTrace.Msg(TraceLevel.Info, "Failed to decorate editor with annotations: " + e);
					return VSConstants.E_FAIL;
				}
                return VSConstants.S_OK;
			}
            /**
             * Delete all the markers from the viw
             */
			public void DeleteAnnotations()
			{
				if (markers != null)
				{
                    foreach (var m in markers) {
                        m.MarkerInvalidated();
                    }
				}
			}
			
			/**
			 * Create a new set of markers with appropriate descriptions and highlights
			 * 
			 * @param blames the output list of the annotator
			 */
			internal void PrepareMarkers(IList<string> blames, IMarkerClickCallbackHandler annotationClickCallbackHandler)
			{
				var lineDataCache = LineDataCache.Instance;
				int nullLines = 0;
				
				if (blames == null)
				{
					return;
				}
				
				Dictionary<string, Color> colorBox = PreComputeColors(blames);
				
				hash = new Dictionary<string, AnnotationTextMarker>(colorBox.Count);

				int lines = blames.Count / NUMBER_OF_PRINT_COLUMNS;
				
				markers = new AnnotationTextMarker[lines];
				
				for (int j = 0; j < lines; j++)
				{
					// Column 2 holds the change set id and is the key shared by the colour map and
					// the marker cache. Columns 1, 3, 4 and 5 hold author, date, reason and
					// comment.
					string changeSet = blames[NUMBER_OF_PRINT_COLUMNS * j + 2];
					
				    if (changeSet == null)
					{
						markers[j] = null;
						++nullLines;
					}
					else if (hash.ContainsKey(changeSet))
					{
						markers[j] = hash[changeSet];
						lineDataCache.AddColorForLine(handle, j, hash[changeSet].MarkerColor);
					}
					else
					{
						var tooltip = new StringBuilder(TextMarkerResources.Tooltip_Author + blames[NUMBER_OF_PRINT_COLUMNS * j + 1]);
						var date = blames[NUMBER_OF_PRINT_COLUMNS * j + 3];
                        tooltip.Append("\n" + TextMarkerResources.Tooltip_Date + date);
						var comment = blames[NUMBER_OF_PRINT_COLUMNS * j + 5];

						if (String.IsNullOrEmpty(comment))
						{
						    comment = TextMarkerResources.Tooltip_NoComment;
						}

					    tooltip.Append("\n" + TextMarkerResources.Tooltip_Comment + comment);

					    tooltip.Append("\n" + TextMarkerResources.Tooltip_Reason + blames[NUMBER_OF_PRINT_COLUMNS * j + 4]);

					    var actualChangeSet = blames[NUMBER_OF_PRINT_COLUMNS * j + 2];
						
						// PreComputeColors scans the same list with the same null rule, so every
						// non-null change set already has a colour here.
						var color = colorBox[actualChangeSet];
						var textMarker = new AnnotationTextMarker(tooltip.ToString(), actualChangeSet, annotationClickCallbackHandler, color);
						hash.Add(changeSet, textMarker);
						markers[j] = textMarker;
						lineDataCache.AddColorForLine(handle, j, textMarker.MarkerColor);

					    ++nullLines;
					}
					
				}
			}

		    /**
		     * Compute the colors for the blames found in the set. Change sets are grouped by age
		     * (this week, this month, this year, older) with the base hues 0, 240, 120 and 200.
		     * Within a group the luminosity varies first, then the hue is shifted by 10.
		     * 
		     * @param blames - List of the change sets
		     * @return - Map of the changeset to the TextMarkerColor
		     */
		    private Dictionary<string, Color> PreComputeColors(IList<string> blames)
		    {
		        var colorBoxtemp = new Dictionary<string, Color>(5);
		        var today = DateTime.Today;
                IList<string> todayChangeSets = new List<string>(5);
                IList<string> thisWeekChangeSets = new List<string>(5);
                IList<string> thisYearChangeSets = new List<string>(5);
                IList<string> pastChangeSets = new List<string>(5);

		        var trimmedDateTodayWeek = TimelineUtils.TrimToWeek(today.Ticks);
		        var trimmedDateMonth = TimelineUtils.TrimToMonth(today.Ticks);
		        var trimmedDateYear = TimelineUtils.TrimToYear(today.Ticks);

                int lines = blames.Count / NUMBER_OF_PRINT_COLUMNS;
				
				for (int lineNumber = 0; lineNumber < lines; lineNumber++)
				{
					var changeSet = blames[NUMBER_OF_PRINT_COLUMNS * lineNumber + 2];

					if (changeSet == null)
					{
						continue;
					}
					
					if (colorBoxtemp.ContainsKey(changeSet))
					{
						continue;
					}
					
				    var actualTicks = Int64.Parse(blames[NUMBER_OF_PRINT_COLUMNS * lineNumber + 6]);
                    var actualDate = DateUtils.GetDateFromTimestamp(actualTicks);

                    // The comparisons are strict, so a date equal to a boundary falls into the
                    // next older group.
                    if (actualDate.CompareTo(trimmedDateTodayWeek) > 0)
                    {
					    todayChangeSets.Add(changeSet);
                    }
                    else if (actualDate.CompareTo(trimmedDateMonth) > 0)
                    {
					    thisWeekChangeSets.Add(changeSet);
                    }
                    else if (actualDate.CompareTo(trimmedDateYear) > 0)
                    {
					    thisYearChangeSets.Add(changeSet);
                    }
                    else
                    {
					    pastChangeSets.Add(changeSet);
                    }
					
					colorBoxtemp.Add(changeSet, Color.Empty);
				}
				
				// Each group starts from its own base hue, so groups are told apart by hue and
				// change sets within a group by luminosity.
				AssignColorForChangesets(colorBoxtemp, todayChangeSets, 0);
				AssignColorForChangesets(colorBoxtemp, thisWeekChangeSets, 240);
				AssignColorForChangesets(colorBoxtemp, thisYearChangeSets, 120);
				AssignColorForChangesets(colorBoxtemp, pastChangeSets, 200);
				
				return colorBoxtemp;
		    }
			
			/// <summary>
			/// Cycles through the five luminosities and then moves the hue on by 10, wrapping at
			/// 360. For example, with 7 change sets at base 240, the first five get hue 240 and the
			/// next two get hue 250 at luminosity 0.3 and 0.5.
			/// </summary>
			private void AssignColorForChangesets(IDictionary<string, Color> colorBox, IList<string> changeSets, int baseHueValue)
		    {
				if (changeSets.Count > 0) {
					float[] luminosities = new float[] { 0.3f, 0.5f, 0.7f, 0.8f, 0.9f };
					// Count/5 + 1 entries cover every change set, because hueIndex only goes up
					// after a full cycle of five.
					int[] hues = new int[changeSets.Count/luminosities.Length + 1];
					
					for (int i = 0; i < hues.Length; ++i)
					{
						hues[i] = (baseHueValue + i * 10) % 360;
					}
					
					int hueIndex = 0, luminosityIndex = 0;
					
					foreach (var changeSet in changeSets) {
						int red, green, blue;
						HSLColorUtil.GetRGBFromHSLColor(hues[hueIndex], 1, luminosities[luminosityIndex], out red, out green, out blue);
						var textMarkerColorEnum = Color.FromArgb(255, red, green, blue);
						if (colorBox.ContainsKey(changeSet)) {
						    colorBox[changeSet] = textMarkerColorEnum;
						}

					    if (luminosityIndex == luminosities.Length - 1)
						{
						    hueIndex++;
						}

					    luminosityIndex = (luminosityIndex + 1) % luminosities.Length;
					}
				}
            }

			/**
			 * Method to register a event handler on the text buffer object. Needed for partial text annotations
			 * 
			 * @param textView the view associated with the source code
			 */
			private void RegisterTextChangeListener(IVsTextView textView)				
			{
				IVsTextLines mLines;
			    var hr = textView.GetBuffer(out mLines);
				if(hr == VSConstants.S_OK && mLines != null)
				{
					// Tap into the textBuffer events.
					#region Find IConnectionPoint
					IConnectionPointContainer prov =	(IConnectionPointContainer)mLines;
					IConnectionPoint pPoint = null;
					uint pdwCookie = 0;
					
					Guid	guidTextLinesEvents = typeof(IVsTextLinesEvents).GUID;
					
					prov.FindConnectionPoint(ref guidTextLinesEvents, out pPoint);
					#region Advise	
					// The cookie is kept so that Detach can remove the listener when the view is
					// annotated again.
					pPoint.Advise(new TextChangeListener(this), out pdwCookie);
					textLinesConnectionPoint = pPoint;
					textLinesCookie = pdwCookie;
					#endregion Advise	
					#endregion Find IConnectionPoint
				}
            }

			/// <summary>
			/// Removes this helper's text-change listener and line markers, when a later annotate
			/// request on the view replaces it.
			/// </summary>
			internal void Detach()
			{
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
			
			/// <summary>
			/// Puts one eight-column placeholder record at each new line. Inserting at the same
			/// index in reverse order leaves a line number, five nulls, an empty string and then a
			/// null. The null change set column means the line gets no colour.
			/// </summary>
			private void AddLocalLine(IList<string> blames, int startLine, int numberOfLines)
			{
				for (int i = 0; i < numberOfLines; ++i)
				{
					var lineIndex = startLine + i;
					var index = lineIndex * NUMBER_OF_PRINT_COLUMNS;
					
					// Insert at index == Count would also work, but appending handles a line added
					// at the end of the list.
					if (index == blames.Count)
					{
					    blames.Add(null);
					}
					else
					{
					    blames.Insert(index, null);
					}

				    blames.Insert(index, String.Empty);

				    blames.Insert(index, null);
				    blames.Insert(index, null);
				    blames.Insert(index, null);
				    blames.Insert(index, null);
				    blames.Insert(index, null);

				    blames.Insert(index, System.Convert.ToString(lineIndex + 1));
				}
			}
			
			private void RemoveLocalLines(IList<string> blames, int startLine, int linesToRemove)
			{
				// This assumes blames is a List<string>; any other IList makes bList null and
				// throws here.
				var bList = blames as List<string>;
				var startIndex = startLine * NUMBER_OF_PRINT_COLUMNS;
				var size = linesToRemove * NUMBER_OF_PRINT_COLUMNS;
				
				bList.RemoveRange(startIndex, size);
			}
				
	        internal void UpdateInput(IList<LineRange> addedLines,
				    						IList<LineRange> deletedLines,
				    						IList<int> modifiedLines)
			{
				// Added ranges are applied before deleted ones, and every index uses the line
				// numbers the editor reports.
				foreach (var addedLine in addedLines)
				{
					AddLocalLine(blames, addedLine.BeginLine, addedLine.Size);
				}
				
				foreach (var delLine in deletedLines)
				{
					RemoveLocalLines(blames, delLine.BeginLine, delLine.Size);
				}
				
				if ((addedLines.Count > 0) || (deletedLines.Count > 0))
				{
					// When the line count has changed, all markers are rebuilt from the updated
					// list without resetting outlining. Changes that only modify lines leave the
					// colours as they are.
					Annotate(false);
				}
			}
			
			
			
		}
		/**
		 * Event handler for text changes, when text is changes, it decides if it has to re-annotate part or full text
		 */
		internal class TextChangeListener : IVsTextLinesEvents
		{
		    private readonly AnnotationHelper annotator;

		    public TextChangeListener(AnnotationHelper annotationHelper)
			{
				this.annotator = annotationHelper;
			}

            public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
			{
			}

		    public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
			{
				var modifiedLines = new List<int>();
				var addedLines = new List<LineRange>();
                var deletedLines = new List<LineRange>();
				
				foreach (var change in pTextLineChange)
				{
					// The same end line before and after means the edit stayed within existing
					// lines. Those lines are collected, but no colour changes for them.
					if (change.iOldEndLine == change.iNewEndLine) {
					    for (int modifiedLine = change.iStartLine; modifiedLine <= change.iOldEndLine; ++modifiedLine) {
						    modifiedLines.Add(modifiedLine);
					    }
                    } else if (change.iOldEndLine < change.iNewEndLine) {
                        // Lines after the old end line count as new, up to the new end line. For
                        // example, old end 4 and new end 6 gives lines 5 to 6, so Size is 2.
                        addedLines.Add(new LineRange(change.iOldEndLine + 1, change.iNewEndLine));
					} else if (change.iNewEndLine < change.iOldEndLine) {
                        deletedLines.Add(new LineRange(change.iNewEndLine + 1, change.iOldEndLine));
					}
				}
				
				annotator.UpdateInput(addedLines, deletedLines, modifiedLines);
				return;
			}
		}
		
		/**
		 * A range of lines, both ends included
		 */
		internal class LineRange
		{
		    public int BeginLine { get; private set; }

		    public int EndLine { get; private set; }

		    public int Size
		    {
		        // Both ends are included, so 5 to 5 is 1 line.
		        get { return EndLine - BeginLine + 1; }
		    }

		    public LineRange(int begin, int end)
		    {
		        BeginLine = begin;
		        EndLine = end;
		    }
		}
		#endregion Private Classes

		// The helper that last annotated each view.
		private static readonly ConditionalWeakTable<IVsTextView, AnnotationHelper> helpers = new ConditionalWeakTable<IVsTextView, AnnotationHelper>();
		#endregion Private Properties
		#region Public Methods
		/*
		 * <summary>
		 * Annotates a file with the specified blaming information, and adds listeners to text changes, to allow additional annotations
		 * This method obtains the active code view itself
		 * </summary>
		 * <param name="blames">Blaming information</param>
		 * <returns>Returns E_FAIL if the procedure is unsuccessful, S_OK otherwise</returns>
		 */
		public int AnnotateFile(IList<string> blames)
		{
		    var package = TextMarkerPackage.Instance;

		    if (package == null) {
				return VSConstants.E_FAIL;
			}
		    
            var textMgr = (IVsTextManager2)(package.GetService(typeof(SVsTextManager)));
		    
			IVsTextView textView;
			// Finds the active code window view and annotates it without a window frame or a click
			// callback.
			textMgr.GetActiveView2(1, null, (uint)_VIEWFRAMETYPE.vftCodeWindow, out textView);
		    
			return AnnotateFile(textView, null, blames, null);
		}
		
		
		/*
		 * <summary>
		 * Annotates a file with the specified blaming information, and adds listeners to text changes, to allow additional annotations
		 * </summary>
		 * <param name="textView">TextView from Visual Studio</param>
		 * <param name="windowFrame">Window frame from Visual Studio</param>
		 * <param name="blames">Blaming information</param>
		 * <param name="callbackHandler">Callback handler for when hte user clicks on the marker</param>
		 * <returns>Returns E_FAIL if the procedure is unsuccessful, S_OK otherwise</returns>
		 */
		public int AnnotateFile(IVsTextView textView, IVsWindowFrame windowFrame, IList<string> blames, IMarkerClickCallbackHandler callbackHandler)
		{
            // A new helper is made on every call; the one that annotated the same view before is
            // detached first, so the view keeps one text-change listener.
            var helper = new AnnotationHelper(textView, windowFrame, blames, callbackHandler);
            if (textView != null)
            {
                AnnotationHelper previous;
                if (helpers.TryGetValue(textView, out previous))
                {
                    previous.Detach();
                    helpers.Remove(textView);
                }
                helpers.Add(textView, helper);
            }
            return helper.Annotate(true);
        }
		#endregion Public Methods
	}
}
