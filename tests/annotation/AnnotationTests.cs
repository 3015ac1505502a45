/*
 * Exercises the editor annotation code: blame data as a flat list of eight strings per line, the
 * markers and colours built from it, and how edits reshape it. The tests also cover the per-view
 * colour cache and the arithmetic for collapsed regions. LineDataCache.Instance is one shared
 * object, so a test that reads its colours clears the view's entry first. Otherwise colours left
 * from an earlier run would win, because the cache keeps the first colour set for a line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using com.ibm.team.foundation.ui.annotation.handler;
using com.ibm.team.foundation.ui.annotation.marker;
using com.ibm.team.foundation.ui.annotation.utils;
using com.ibm.team.scm.common;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;

namespace Tests.annotation
{
    public class AnnotationTests
    {
        /// <summary>
        /// Records the element id of every marker whose command runs, so a test can check which
        /// change set a click reported and whether any click happened at all.
        /// </summary>
        private class ClickRecorder : IMarkerClickCallbackHandler
        {
            public readonly List<string> Clicked = new List<string>();
            public void HandleCallBack(IMarkerElement marker) { Clicked.Add(marker.GetElementId()); }
        }

        /// <summary>
        /// Current time as whole milliseconds since the Unix epoch, the same string form the blame
        /// timestamps use, so lines stamped with it count as changed this week.
        /// </summary>
        private static readonly string Now = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
        /// <summary>
        /// A fixed millisecond timestamp, far older than a week, that puts a change set among the
        /// older ones.
        /// </summary>
        private const string Year2000 = "946684800000";

        /// <summary>Adds one line of blame: line number, author, change set, date, reason, comment, timestamp, spare.</summary>
        private static void Line(List<string> blames, string changeSet, string timestamp, string comment = "fix")
        {
            // The line number comes from the entries already present: with 16 strings in the list,
            // 16 / 8 + 1 gives "3". The eighth slot stays null.
            blames.AddRange(new[] { (blames.Count / 8 + 1).ToString(), "ann", changeSet, "today", "work item 7", comment, timestamp, null });
        }

        [Fact]
        public void AnnotationGivesOneMarkerAndColourPerChangeSetByAge()
        {
            var blames = new List<string>();
            Line(blames, "A", Now);
            Line(blames, "A", Now, "");
            Line(blames, null, "");
            for (int i = 1; i <= 6; i++) Line(blames, "O" + i, Year2000);
            var clicks = new ClickRecorder();
            var helper = new FileAnnotator.AnnotationHelper(null, null, blames, clicks);
            // Cleared before PrepareMarkers so the colours asserted below are the ones this run
            // adds to view IntPtr.Zero.
            LineDataCache.Instance.ClearCache(IntPtr.Zero);

            helper.PrepareMarkers(blames, clicks);

            var markers = helper.markers;
            // Both lines of change set A get one and the same marker object, and the line with no
            // change set gets none.
            Assert.Same(markers[0], markers[1]);
            Assert.Null(markers[2]);
            var tip = new string[1];
            markers[0].GetTipText(null, tip);
            Assert.Equal("Author: ann\nLast Modified: today\nComment: fix\nReason for change: work item 7", tip[0]);
            // Running the marker's command passes the marker to the click handler, which records
            // change set A once.
            markers[0].ExecMarkerCommand(null, 0);
            Assert.Equal(new[] { "A" }, clicks.Clicked);

            // This week's change sets start from red, older ones from hue 200; five luminosities per hue, then the hue moves on by 10.
            var colours = LineDataCache.Instance.windowFrameCache[IntPtr.Zero];
            Assert.Equal(Color.FromArgb(153, 0, 0), colours[0]);
            Assert.Equal(colours[0], colours[1]);
            Assert.False(colours.ContainsKey(2));
            Color[] older = { Color.FromArgb(0, 102, 153), Color.FromArgb(0, 170, 255), Color.FromArgb(101, 204, 255), Color.FromArgb(153, 221, 255), Color.FromArgb(203, 238, 255) };
            for (int i = 0; i < 5; i++) Assert.Equal(older[i], colours[3 + i]);
            Assert.Equal(Color.FromArgb(0, 76, 153), colours[8]);
        }

        [Fact]
        public void EditsInsertBlankLinesAndDropDeletedOnes()
        {
            var blames = new List<string>();
            Line(blames, "A", Now);
            Line(blames, "B", Now);
            // The listener edits the helper's blame list in place, so the asserts below read it
            // through the local blames variable.
            var listener = new FileAnnotator.TextChangeListener(new FileAnnotator.AnnotationHelper(null, null, blames, null));

            // Enter at the end of line 0 adds line 1; typing within a line changes nothing.
            listener.OnChangeLineText(new[] { new TextLineChange { iStartLine = 0, iOldEndLine = 0, iNewEndLine = 1 } }, 1);
            // Start line, old end line and new end line are all 2, so nothing is inserted or
            // removed.
            listener.OnChangeLineText(new[] { new TextLineChange { iStartLine = 2, iOldEndLine = 2, iNewEndLine = 2 } }, 1);
            Assert.Equal(24, blames.Count);
            // The inserted line gets the next line number, an empty timestamp and null in every
            // other slot, so it carries no change set.
            Assert.Equal(new[] { "2", null, null, null, null, null, "", null }, blames.GetRange(8, 8));
            Assert.Equal("B", blames[18]);

            // Joining lines 0 to 1 removes line 1 again.
            listener.OnChangeLineText(new[] { new TextLineChange { iStartLine = 0, iOldEndLine = 1, iNewEndLine = 0 } }, 1);
            Assert.Equal(16, blames.Count);
            Assert.Equal("B", blames[10]);
        }

        [Fact]
        public void PastingOverASelectionShiftsLaterLinesByTheLinesGainedOrLost()
        {
            var blames = new List<string>();
            foreach (var changeSet in new[] { "A", "B", "C", "D" }) Line(blames, changeSet, Now);
            var listener = new FileAnnotator.TextChangeListener(new FileAnnotator.AnnotationHelper(null, null, blames, null));

            // Three lines pasted over lines 1 to 2 add one line, so D moves from line 3 to 4.
            listener.OnChangeLineText(new[] { new TextLineChange { iStartLine = 1, iOldEndLine = 2, iNewEndLine = 3 } }, 1);
            Assert.Equal(40, blames.Count);
            Assert.Equal("D", blames[4 * 8 + 2]);

            // Two lines typed over lines 0 to 2 remove one, so D is back on line 3.
            listener.OnChangeLineText(new[] { new TextLineChange { iStartLine = 0, iOldEndLine = 2, iNewEndLine = 1 } }, 1);
            Assert.Equal(32, blames.Count);
            Assert.Equal("D", blames[3 * 8 + 2]);
        }

        [Fact]
        public void AskingForAMarkerCommandReportsItWithoutClicking()
        {
            var clicks = new ClickRecorder();
            var marker = new AnnotationTextMarker("tip", "A", clicks, Color.Red);
            var flags = new uint[1];

            // Asking about a command returns 0 and fills the flags, and the click handler is never
            // called.
            Assert.Equal(0, marker.GetMarkerCommandInfo(null, 0x0101, new string[1], flags));

            Assert.Empty(clicks.Clicked);
            Assert.Equal((uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED), flags[0]);
        }

        [Fact]
        public void CacheKeepsTheFirstColourPerLineUntilCleared()
        {
            var cache = new LineDataCache();
            IntPtr view = new IntPtr(1), other = new IntPtr(2);
            cache.AddColorForLine(view, 3, Color.Red);
            cache.AddColorForLine(view, 3, Color.Blue);
            cache.AddColorForLine(other, 3, Color.Green);
            Assert.Equal(Color.Red, cache.windowFrameCache[view][3]);

            // Clearing removes the view's whole entry and leaves other views untouched.
            cache.ClearCache(view);
            Assert.False(cache.windowFrameCache.ContainsKey(view));
            Assert.Equal(Color.Green, cache.windowFrameCache[other][3]);
        }

        [Fact]
        public void CollapsedRegionsAboveARowPushItDown()
        {
            var cache = new LineDataCache();
            var outer = new LineDataCache.Range(3, 7);
            var regions = new List<LineDataCache.Range> { outer };
            // A range inside the region, 4 to 5 within 3 to 7, counts as inner. One that starts
            // after it does not.
            Assert.True(cache.InnerCollapsedRegion(regions, new LineDataCache.Range(4, 5)));
            Assert.False(cache.InnerCollapsedRegion(regions, new LineDataCache.Range(8, 10)));

            // Region 3 to 7 lies above row 10 and hides 7 - 3 = 4 lines.
            Assert.Equal(4, cache.CountCollapsedLinesBeforeThis(10, regions));
            // A region that starts on the row itself does not push that row down.
            Assert.Equal(0, cache.CountCollapsedLinesBeforeThis(3, regions));
            // Regions 3-5 and 8-10 each hide two lines, so row 7 is buffer line 11.
            var two = new List<LineDataCache.Range> { new LineDataCache.Range(3, 5), new LineDataCache.Range(8, 10) };
            Assert.Equal(4, cache.CountCollapsedLinesBeforeThis(7, two));
        }
    }
}
