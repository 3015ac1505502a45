/*
 * Base for WPF multi-value converters that draw one row of a merge history graph onto a Canvas for
 * a list view cell. Subclasses implement Convert. InitializeColorBox fills the per-lane palette;
 * without it every lane uses the item's foreground. totalLinesOfDescent sets how many lanes share
 * the column width. PaintCanvas draws both the tail of the row above and this row's own lines and
 * dot, so adjacent cells join up. DrawLowerLines does the geometry, and getColorFor maps a lane
 * index to its brush.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace com.ibm.team.scm.ui.merges
{
  public abstract class MergeGraphConverter : MarkupExtension, IMultiValueConverter
  {
    /// <summary>
    /// Palette generated last time; only its length is compared, to decide whether
    /// InitializeColorBox must rebuild.
    /// </summary>
    private System.Windows.Media.Brush[] currentColors = new System.Windows.Media.Brush[0];
    /// <summary>
    /// Brushes ordered so neighbouring lanes contrast; the index is the lane number read by
    /// getColorFor.
    /// </summary>
    protected System.Windows.Media.Brush[] allocatedColors;
    protected Hashtable mergeData = new Hashtable();
    /// <summary>
    /// Number of lanes the column width is divided into when placing lines.
    /// </summary>
    protected int totalLinesOfDescent;

    //the indices here are important, this method expects
    //as its 1st value: the ListViewItem for the row
    //as its 2nd value: the GridViewColumn for which we are drawing the connector
    public abstract Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture);

    //Converting back isn't sensible in most cases
    public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
    { throw new NotSupportedException(); }

    public void InitializeColorBox(int numberOfDistinctColors, System.Windows.Media.Brush backgroundColor)
    {
      System.Windows.Media.Brush[] currentColors = this.currentColors;
      // Rebuilt only when the requested count changes; a repeat call with the same count keeps the
      // existing colors even if backgroundColor differs.
      if (currentColors.Length != numberOfDistinctColors)
      {
        System.Windows.Media.Brush[] contrastingColors = ColorUtil.chooseContrastingColors(backgroundColor, numberOfDistinctColors);
        HashSet<System.Windows.Media.Brush> possibleColor = new HashSet<Brush>();
        for (int i = 0; i < contrastingColors.Length; i++)
        {
          possibleColor.Add(contrastingColors[i]);
        }

        System.Windows.Media.Brush currentColor = backgroundColor;
        System.Windows.Media.Brush[] colors = new System.Windows.Media.Brush[numberOfDistinctColors];
        for (int i = 0; i < numberOfDistinctColors; i++)
        {
          // Greedy ordering: each lane takes the remaining brush farthest from the previous lane's
          // brush, starting from the background, and removing it means no two lanes share a brush.
          System.Windows.Media.Brush nextColor = ColorUtil.pickFarthestColor(possibleColor, currentColor);
          possibleColor.Remove(nextColor);
          currentColor = nextColor;
          colors[i] = nextColor;
        }

        this.allocatedColors = colors;
        this.currentColors = contrastingColors;
      }
    }

    protected Canvas PaintCanvas(MergeInfo mergeInfo, ListViewItem item, GridViewColumn column)
    {
      // Returns null when any input is missing.
      if (mergeInfo == null || item == null || column == null)
      {
        return null;
      }
      bool isTopOfChain = true;
      double height = item.ActualHeight;
      double width = column.ActualWidth;
      Canvas rect = new Canvas();
      rect.Width = width;
      rect.Height = height;

      var tt = item.Padding.Top;
      var ttt = item.Padding.Bottom;
      
      var pad = tt + ttt;
      var tm = item.Margin.Top;
      var tmb = item.Margin.Bottom;

      var marg = tm + tmb;
      // Vertical space between neighbouring rows' canvases, taken from the item's padding and
      // margin, so lines can bridge it.
      double gap = pad + marg;

      MergeInfo next = mergeInfo.getNextInHistory();
      if (next != null)
      {
        // The row above is drawn shifted up by one row plus the gap so its lower half lands in
        // this cell. With height 20 and gap 4, y = -24, its center sits at -14 and its lines end
        // at -14+20+4+1 = 11, one pixel below this row's center at 10.
        DrawLowerLines(next, rect, 0, 0 - (rect.Height + gap), gap, isTopOfChain, item.Foreground, true);
      }
      // The row's own lower half is drawn only when a row follows it, so the last row shows just
      // its dot.
      bool drawLowerHalf = ((mergeInfo.getPreviousInHistory() == null) ? false : true);
      DrawLowerLines(mergeInfo, rect, 0, 0, gap, isTopOfChain, item.Foreground, drawLowerHalf);

      return rect;
    }

    private void DrawLowerLines(MergeInfo mergeInfo, Canvas rect, double x, double y, double gap, bool forwards, System.Windows.Media.Brush defaultColour, bool drawLowerHalf)
    {
      int height = 0;
      double width = rect.Width - height;
      // Lane spacing: width 60 with 4 lanes and height 20 gives unit 15, placing lane k at 7.5 +
      // 15k. The row height caps the spacing, and with zero lanes the double division gives
      // infinity, so the height is used.
      double unit = Math.Min(width / totalLinesOfDescent, rect.Height);

      //This is the half way accross the box
      double halfRectHeight = y + rect.Height / 2;

      double start = y;
      // The lower end point is the next row's center, one row plus the gap below, plus one pixel
      // of overlap.
      double end = halfRectHeight + rect.Height + gap + 1;

      // Reversed drawing swaps the vertical end points; PaintCanvas always passes forwards as
      // true.
      if (!forwards)
      {
        double swap = start;
        start = end;
        end = swap;
        halfRectHeight = y + rect.Height - (halfRectHeight - y);
      }

      Brush lowerColour = defaultColour;

      double otherOffset = x + height + unit / 2;

      int currentBranch = mergeInfo.getCurrentBranch();
      double curLineX = otherOffset + unit * currentBranch;
      double curLineXB = otherOffset + unit * currentBranch;

      int unchangedMerge = mergeInfo.getUnchangedMerge();
      int[] merges = mergeInfo.getMerges();
      int[] branches = mergeInfo.getBranches();
      /////Lower part

      if (drawLowerHalf)
      {
        // A row whose currentBranch is -1 gets neither merge lines nor a dot.
        if (currentBranch != -1)
        {
          for (int i = 0; i < merges.Length; i++)
          {
            int mergeIndex = merges[i];
            double mergeX = otherOffset + unit * mergeIndex;
            Line line = new Line();
            // When one merge is the unchanged one, the other merges are drawn with a one-unit dash
            // pattern to set it apart.
            if (unchangedMerge != -1 && mergeIndex != unchangedMerge)
            {
              DoubleCollection array = new DoubleCollection();
              array.Add(1);
              line.StrokeDashArray = array;
            }
            // A single merge takes the current lane's color; with several, each takes the color of
            // its own lane.
            if (merges.Length == 1)
            {
              line.Stroke = getColorFor(lowerColour, currentBranch);
            }
            else
            {
              line.Stroke = getColorFor(lowerColour, mergeIndex);
            }
            line.StrokeThickness = 1.5;
            // Each merge line runs from the merge lane at the lower end point up to the current
            // lane at this row's center.
            line.X1 = mergeX;
            line.Y1 = end;
            line.X2 = curLineX;
            line.Y2 = halfRectHeight;

            rect.Children.Add(line);
          }
        }
        for (int i = 0; i < branches.Length; i++)
        {
          // branches[i] is the lane that lane i joins at the lower end point; -1 means nothing is
          // drawn for lane i.
          int index = branches[i];
          if (index != -1)
          {
            double indexLine = otherOffset + unit * index;
            double iLine = otherOffset + unit * i;
            Line line = new Line();

            line.Stroke = getColorFor(lowerColour, i);
            line.StrokeThickness = 1.5;
            line.X1 = iLine;
            line.Y1 = halfRectHeight;
            line.X2 = indexLine;
            line.Y2 = end;

            rect.Children.Add(line);
          }
        }
      }

      if (currentBranch != -1)
      {
        // The dot is a 7x7 square (2*3+1) centered on the current lane at mid-height.
        int radius = 3;
        Rectangle circle = new Rectangle();
        circle.Fill = getColorFor(lowerColour, currentBranch);
        circle.Width = radius*2+1;
        circle.Height = radius*2+1;
        Canvas.SetLeft(circle, curLineXB-radius);
        Canvas.SetTop(circle, halfRectHeight-radius);
        rect.Children.Add(circle);
      }
    }

    /// <summary>
    /// Falls back to defaultColour when no palette is allocated or the lane lies beyond it, for
    /// example lane 5 with a 4-brush palette.
    /// </summary>
    protected Brush getColorFor(Brush defaultColour, int column)
    {
      if (allocatedColors != null && allocatedColors.Length > column)
      {
        return allocatedColors[column];
      }
      else
        return defaultColour;
    }
  }
}
