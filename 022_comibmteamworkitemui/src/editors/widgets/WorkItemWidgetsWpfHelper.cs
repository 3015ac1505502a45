using System.Windows;
using System.Windows.Media;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// The backgrounds of the work item editor: a light vertical gradient behind the sections of
    /// a page, and a slightly darker one behind a section's title.
    /// </summary>
    public static class WorkItemWidgetsWpfHelper
    {
        public static GradientBrush GetStandardBackground()
        {
            LinearGradientBrush brush = new LinearGradientBrush(Color.FromRgb(0xFF, 0xFF, 0xFF), Color.FromRgb(0xF2, 0xF5, 0xFA), new Point(0.5, 0), new Point(0.5, 1));
            brush.Freeze();
            return brush;
        }

        public static GradientBrush GetSectionlabelBackground()
        {
            LinearGradientBrush brush = new LinearGradientBrush(Color.FromRgb(0xE8, 0xEE, 0xF7), Color.FromRgb(0xD5, 0xDF, 0xEE), new Point(0.5, 0), new Point(0.5, 1));
            brush.Freeze();
            return brush;
        }
    }

    /// <summary>The background of the editor's widgets that are not on a page's sections.</summary>
    public static class EditorWidgetDictionaryUtil
    {
        public static Brush GetStandardBackground()
        {
            return WorkItemWidgetsWpfHelper.GetStandardBackground();
        }
    }
}
