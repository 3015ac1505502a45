/*
 * Wraps a multi-select ListBox whose items are the control's DataContext, bound through an empty
 * Binding. Each row's CheckBox is two-way bound to its ListBoxItem's IsSelected, so being checked
 * and being selected are one state. SelectAll, GetSelectedItemsCount and GetDeselectedItems read
 * or change that selection directly. The ListBox's SelectionChanged is passed on as
 * OnSelectionChanged_CheckedListBox with empty arguments.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace com.ibm.team.foundation.ui.usercontrols
{
    /// <summary>
    /// A list of the items of its DataContext, each with a check box; an item is checked when it
    /// is selected. Each item shows its Image and DisplayName.
    /// </summary>
    public class CheckedListBoxControl : UserControl
    {
        /// <summary>
        /// In Multiple mode a click toggles one item without clearing the others, as separate check
        /// boxes would.
        /// </summary>
        private readonly ListBox list = new ListBox { SelectionMode = SelectionMode.Multiple };

        /// <summary>
        /// Raised when an item has been checked or unchecked.
        /// </summary>
        public event EventHandler OnSelectionChanged_CheckedListBox;

        public CheckedListBoxControl()
        {
            // A Binding with no path takes the DataContext itself, so the DataContext must be the
            // collection of items.
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());
            list.ItemTemplate = CreateItemTemplate();
            list.SelectionChanged += delegate
            {
                // Copying the delegate to a local first means a handler removed after the null
                // check does not cause a call on null.
                EventHandler handler = OnSelectionChanged_CheckedListBox;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            };
            Content = list;
        }

        public void SelectAll()
        {
            // ListBox.SelectAll throws in Single mode, so this call relies on the Multiple mode
            // set above.
            list.SelectAll();
        }

        public int GetSelectedItemsCount()
        {
            return list.SelectedItems.Count;
        }

        /// <summary>
        /// The items that are not checked, in list order.
        /// </summary>
        public List<object> GetDeselectedItems()
        {
            List<object> result = new List<object>();
            foreach (object item in list.Items)
            {
                // SelectedItems.Contains scans the list, so n items with k checked cost about n×k
                // comparisons.
                if (!list.SelectedItems.Contains(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        private static DataTemplate CreateItemTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // FindAncestor at level 1 finds the ListBoxItem that holds this row, and TwoWay lets a
            // click on the box change that item's selection.
            check.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
                new Binding("IsSelected") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1), Mode = BindingMode.TwoWay });
            panel.AppendChild(check);
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(FrameworkElement.WidthProperty, 16.0);
            image.SetValue(FrameworkElement.HeightProperty, 16.0);
            image.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 4, 0));
            // Image and DisplayName are property paths on each item; an item without them shows
            // that part empty.
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            panel.AppendChild(image);
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
            panel.AppendChild(text);
            // WPF builds a fresh copy of this tree for each item.
            return new DataTemplate { VisualTree = panel };
        }
    }
}
