using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using com.ibm.team.filesystem.changesummary.data;
using com.ibm.team.filesystem.changesummary.view;

namespace com.ibm.team.filesystem.changesummary.merges
{
    /// <summary>
    /// Draws the dependency column of the details pane: each row (a change set's change to the
    /// selected item) is a node; a row whose change starts from the state that the row above
    /// ended in is joined to it ("│" above the node), one that does not is shown apart (a gap:
    /// a change between them is missing from the change sets).
    /// </summary>
    public class DependencyGraphConverter : IValueConverter
    {
        public static readonly DependencyGraphConverter Instance = new DependencyGraphConverter();

        private ChangeSummaryReviewEntry[] entries = new ChangeSummaryReviewEntry[0];

        /// <summary>
        /// The background of the pane the graph is drawn on.
        /// </summary>
        public Brush Background { get; private set; }

        /// <summary>
        /// The rows of the pane, in order, that the graph is drawn for.
        /// </summary>
        public void Initialize(ChangeSummaryReviewEntry[] reviewEntries, Brush background)
        {
            entries = reviewEntries ?? new ChangeSummaryReviewEntry[0];
            Background = background;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DetailPaneViewItem item = value as DetailPaneViewItem;
            int index = item == null ? -1 : Array.IndexOf(entries, item.ReviewEntry);
            if (index < 0)
            {
                return String.Empty;
            }
            bool joined = index > 0 && entries[index].BeforeStateId != null && entries[index].BeforeStateId == entries[index - 1].AfterStateId;
            return (joined ? "│" : " ") + "●";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
