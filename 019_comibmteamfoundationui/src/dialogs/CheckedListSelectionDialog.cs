using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using com.ibm.team.foundation.ui.usercontrols;

namespace com.ibm.team.foundation.ui.dialogs
{
    /// <summary>
    /// Lets the user check some of the given items; all start checked. OK needs at least one.
    /// </summary>
    public class CheckedListSelectionDialog : RTCDialog
    {
        private readonly List<CheckBox> boxes = new List<CheckBox>();
        private readonly ICheckedSelectionDialogData[] items;

        public CheckedListSelectionDialog(DependencyObject parent, string title, string message, ICheckedSelectionDialogData[] items)
            : base(parent)
        {
            this.items = items ?? new ICheckedSelectionDialogData[0];
            Title = title;
            Width = 420;
            SizeToContent = SizeToContent.Height;
            DialogButtonPanel buttons = new DialogButtonPanel();
            StackPanel list = new StackPanel();
            foreach (ICheckedSelectionDialogData item in this.items)
            {
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
                if (item.Icon != null)
                {
                    row.Children.Add(new Image { Source = new System.Windows.Media.Imaging.BitmapImage(item.Icon), Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
                }
                row.Children.Add(new TextBlock { Text = item.ToString() });
                CheckBox box = new CheckBox { Content = row, IsChecked = true, Margin = new Thickness(0, 2, 0, 2) };
                box.Click += delegate { buttons.EnableActionButton = GetSelectedItems().Length > 0; };
                boxes.Add(box);
                list.Children.Add(box);
            }
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
            panel.Children.Add(new ScrollViewer { Content = list, MaxHeight = 300, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            panel.Children.Add(buttons);
            Content = panel;
            buttons.SetActionHandler(this);
            buttons.EnableActionButton = this.items.Length > 0;
        }

        /// <summary>
        /// The checked items, in the given order.
        /// </summary>
        public object[] GetSelectedItems()
        {
            List<object> selected = new List<object>();
            for (int i = 0; i < boxes.Count; i++)
            {
                if (boxes[i].IsChecked == true)
                {
                    selected.Add(items[i]);
                }
            }
            return selected.ToArray();
        }
    }
}
