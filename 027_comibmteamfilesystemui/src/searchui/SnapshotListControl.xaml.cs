using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for SnapshotListControl.xaml
    /// </summary>
    public partial class SnapshotListControl : UserControl
    {
        /// <summary>
        /// Event for a selection changed in the Snapshot List.  Convenient handler for other
        /// controls like the bookmark control.
        /// </summary>
        public event EventHandler<EventArgs> OnSelectionChanged_SnapshotList;

        /// <summary>
        /// Event for mouse double click on a Snapshot List item. Convenient for handlers of
        /// other controls like the bookmark control.
        /// </summary>
        public event EventHandler<EventArgs> OnMouseDoubleClick_SnapshotList;

        public SnapshotListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Widens the Comment column, the second column, to fit the longest comment measured so
        /// far. A NaN width means the column is still auto-sized and is replaced by the measured
        /// width. The column never shrinks.
        /// </summary>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            GridView gridView = ListView_Snapshots.View as GridView;
            if ((gridView != null) && (gridView.Columns.Count >= 2))
            {
                TextBlock textBlock = (TextBlock)sender;
                textBlock.Measure(new Size(Double.MaxValue, Double.MaxValue));
                double width = textBlock.DesiredSize.Width;
                GridViewColumnCollection columns = gridView.Columns;
                if ((width > columns[1].Width) || Double.IsNaN(columns[1].Width))
                {
                    columns[1].Width = width;
                }

                ContentPresenter contentPresenter = VisualTreeHelper.GetParent(textBlock) as ContentPresenter;
                if (contentPresenter != null)
                {
                    // Removes the presenter's default margin so the measured text width matches
                    // the cell.
                    contentPresenter.Margin = new Thickness(0.0);
                }
            }
        }

        private void ListView_Snapshots_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Both events are raised with null event args; subscribers must read the selection
            // from the control.
            if (OnMouseDoubleClick_SnapshotList != null)
            {
                OnMouseDoubleClick_SnapshotList(this, null);
            }
        }

        private void ListView_Snapshots_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (OnSelectionChanged_SnapshotList != null)
            {
                OnSelectionChanged_SnapshotList(this, null);
            }
        }
    }
}
