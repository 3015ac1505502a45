/*
 * Generates a palette of random opaque brushes and, from a set of brushes, picks the one farthest
 * in RGB from a given brush. MergeGraphConverter calls both to build its per-lane colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace com.ibm.team.scm.ui.merges
{
  public class ColorUtil
  {
    public static Brush[] chooseContrastingColors(Brush originalColor, int numberOfDesiredColors)
    {
      System.Windows.Media.Brush[] colors = new System.Windows.Media.Brush[numberOfDesiredColors];
      // The fixed seed repeats the same sequence on every call, so a given count always yields the
      // same colors, and the first n brushes of a longer palette match a shorter one.
      System.Random r = new System.Random(2);
      for (int i = 0; i < numberOfDesiredColors; i++)
      {
        byte[] bytes = new byte[3];
        r.NextBytes(bytes);
        System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(255, bytes[0], bytes[1], bytes[2]);
        colors[i] = new System.Windows.Media.SolidColorBrush(c);
        // Frozen brushes cannot be changed afterwards.
        if (colors[i].CanFreeze) {
          colors[i].Freeze();
        }
      }
      return colors;
    }
    /// <summary>
    /// Will select the color that is the farthest from the curent color
    /// </summary>
    /// <param name="unselectedColors"></param>
    /// <param name="currentColor"></param>
    /// <returns></returns>
    public static Brush pickFarthestColor(HashSet<Brush> unselectedColors, Brush currentColor)
    {
      Brush nextColor = currentColor;
      double distance = 0;
      foreach (Brush next in unselectedColors)
      {
        Color c = ((SolidColorBrush)currentColor).Color;
        Color r = ((SolidColorBrush)next).Color;
        // Squared RGB distance with no square root; black against pure red gives 255² = 65025.
        double possibleDist = Math.Pow(c.R - r.R, 2) + Math.Pow(c.G - r.G, 2) + Math.Pow(c.B - r.B, 2);
        // With >=, ties go to the brush enumerated last; an empty set returns currentColor itself,
        // and a brush that is not a SolidColorBrush makes the cast throw.
        if (possibleDist >= distance)
        {
          distance = possibleDist;
          nextColor = next;
        }
      }

      return nextColor;
    }
  }
}
