/*
 * Lets the user pick a query's result columns and sort order from the attributes under the editor
 * data's tree. In the upper half, attributes move from leftlistbox to rightlistbox, and columnids
 * follows each add, remove and move. In the lower half, sortlistbox gets one row per sort key: a
 * grid holding the attribute label and an Ascending/Descending combo. sortcolumns and
 * sortdirections stay aligned with those rows by position. The return methods hand out these lists
 * and substitute defaults when the matching list box is empty.
 */
namespace com.ibm.team.workitem.ui.query.tabs 
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.ui.query.controller;

    /// <summary>
    /// Interaction logic for columndisplay.xaml
    /// </summary>
    public partial class columndisplay : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Source of the attributes: each child of its TreeDto carries one attribute in Item.
        /// </summary>
        private com.ibm.team.workitem.ui.query.controller.QueryEditorData data;
        /// <summary>
        /// Ids of the chosen columns. The handlers below change it in the same step as
        /// rightlistbox, and returncolumnid may also leave the default ids in it.
        /// </summary>
        private List<String> columnids = new List<String>();
        /// <summary>
        /// Sort attribute ids and their directions, where entry i belongs to row i of sortlistbox.
        /// A direction of "true" means ascending and "false" means descending.
        /// </summary>
        private List<String> sortcolumns = new List<String>();
        private List<String> sortdirections = new List<String>();
        public columndisplay(com.ibm.team.workitem.ui.query.controller.QueryEditorData editordata)
        {
            InitializeComponent();
            this.data = editordata;
            leftlistbox.Items.Clear();
            bottomleftlistbox.Items.Clear();
            rightlistbox.DisplayMemberPath = "Label";
            // Both source lists get the same attributes in tree order. The chosen-column list
            // starts empty, so returncolumnid falls back to defaults until something is added.
            foreach (TreeDTO curitem in data.TreeDto.Children)
            {
                var curatt = curitem.Item;
                leftlistbox.Items.Add(curatt);
                bottomleftlistbox.Items.Add(curatt);
            }
            leftlistbox.DisplayMemberPath = "Label";
            bottomleftlistbox.DisplayMemberPath = "Label";
            rightlistbox.Items.Clear();
            leftlistbox.SelectedIndex = 0;
            bottomleftlistbox.SelectedIndex = 0;

        }
        /// <summary>
        /// When no column was chosen, columnids is replaced by nine default ids. "modified" is then
        /// appended if absent, so a choice of [summary, id] returns [summary, id, modified]. The
        /// field itself is returned, so the appended id stays in columnids and callers share the
        /// list.
        /// </summary>
        public List<String> returncolumnid()
        {
            if (rightlistbox.Items.Count == 0)
            {
                columnids.Clear();
                columnids.Add("workItemType");
                columnids.Add("id");
                columnids.Add("owner");
                columnids.Add("internalState");
                columnids.Add("summary");
                columnids.Add("internalPriority");
                columnids.Add("internalSeverity");
                columnids.Add("creator");
                columnids.Add("modified");
            }
            if (!columnids.Contains("modified"))
            {
                columnids.Add("modified");
            }
            return columnids; 
        }

        /// <summary>
        /// With no sort row, sorting falls back to id alone; otherwise the list built by the sort
        /// handlers is returned.
        /// </summary>
        public List<String> returnsortcolumns()
        {
            if (sortlistbox.Items.Count == 0)
            {
                sortcolumns.Clear();
                sortcolumns.Add("id");
            }
            return sortcolumns;
        }

        /// <summary>
        /// Pairs with returnsortcolumns: with no sort row, the single default direction is "true",
        /// ascending.
        /// </summary>
        public List<String> returnsortdirections()
        {
            if (sortlistbox.Items.Count == 0)
            {
                sortdirections.Clear();
                sortdirections.Add("true");
            }
            return sortdirections;
        }

        /// <summary>
        /// Resets the chosen columns to the nine default ids. rightlistbox shows only those found
        /// among the tree's attributes, in tree order, while columnids keeps all nine in the fixed
        /// order. If the tree has no "creator" attribute, "creator" is in columnids but is not
        /// shown.
        /// </summary>
        private void SetToDefaults(object sender, RoutedEventArgs e)
        {
            columnids.Clear();
            rightlistbox.Items.Clear();
            columnids.Add("workItemType");
            columnids.Add("id");
            columnids.Add("owner");
            columnids.Add("internalState");
            columnids.Add("summary");
            columnids.Add("internalPriority");
            columnids.Add("internalSeverity");
            columnids.Add("creator");
            columnids.Add("modified");

            foreach (TreeDTO curitem in data.TreeDto.Children)
            {
                var curatt = curitem.Item;
                if (curatt != null && columnids.Contains(curatt.Id))
                {
                    rightlistbox.Items.Add(curatt);
                }
            }
            rightlistbox.DisplayMemberPath = "Label";
        }

        private void addconditions(object sender, RoutedEventArgs e)
        {
            // An empty rightlistbox may still leave defaults in columnids from returncolumnid, so
            // they are dropped before the first chosen column is added.
            if (rightlistbox.Items.Count == 0)
            {
                columnids.Clear();
            }
            foreach (AttributeDTO curitem in leftlistbox.SelectedItems)
            {
                // An attribute already shown is skipped, which keeps this path from adding
                // repeated ids to columnids.
                if (curitem != null && !rightlistbox.Items.Contains(curitem))
                {
                    rightlistbox.Items.Add(curitem);
                    columnids.Add(curitem.Id);
                }
            }
        }

        private void removeconditions(object sender, RoutedEventArgs e)
        {
            // Indices are collected first, because removing rows would change SelectedItems while
            // it is being enumerated. Removing from the highest index down keeps the lower indices
            // valid: with rows 1 and 3 selected, row 3 goes before row 1.
            List<int> removeindices = new List<int>();
            foreach (AttributeDTO curitem in rightlistbox.SelectedItems)
            {
                removeindices.Add(rightlistbox.Items.IndexOf(curitem));
                columnids.Remove(curitem.Id);
            }
            removeindices.Sort();
            removeindices.Reverse();
            foreach (int curindex in removeindices)
            {
                rightlistbox.Items.RemoveAt(curindex);
            }
        }
        private void BottomSetToDefaults(object sender, RoutedEventArgs e)
        {
            // Replaces every sort row with a single row for id, ascending, and resets both lists
            // to match it.
            sortlistbox.Items.Clear();
            sortcolumns.Clear();
            sortdirections.Clear();
            sortcolumns.Add("id");
            sortdirections.Add("true");

            Grid newsorter = new Grid();
            newsorter.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            newsorter.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            TextBlock newattribute = new TextBlock();
            newattribute.Text = "Id";
            newattribute.MinWidth = 200;
            ComboBox newcombo = new ComboBox();
            newcombo.Items.Add("Ascending");
            newcombo.Items.Add("Descending");
            // SelectedIndex is set before the handler is attached, so this initial selection does
            // not run newcombo_SelectionChanged while the row is not yet in sortlistbox.
            newcombo.SelectedIndex = 0;
            // The Tag links the combo back to its row grid, which the handler uses to find the
            // row's position.
            newcombo.Tag = newsorter;
            newcombo.MinWidth = 50;
            newcombo.SelectionChanged += newcombo_SelectionChanged;
            Grid.SetColumn(newattribute, 0);
            Grid.SetColumn(newcombo, 1);
            newsorter.Children.Add(newattribute);
            newsorter.Children.Add(newcombo);

            sortlistbox.Items.Add(newsorter);

        }

        private void bottomaddconditions(object sender, RoutedEventArgs e)
        {
            // As in addconditions, an empty sortlistbox may still leave defaults in the lists from
            // the return methods, so both lists start fresh.
            if (sortlistbox.Items.Count == 0)
            {
                sortcolumns.Clear();
                sortdirections.Clear();
            }
            foreach (AttributeDTO curselected in bottomleftlistbox.SelectedItems)
            {
                if (curselected == null)
                {
                    continue;
                }
                Grid newsorter = new Grid();
                newsorter.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                newsorter.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                TextBlock newattribute = new TextBlock();
                newattribute.Text = curselected.Label;
                newattribute.MinWidth = 200;
                ComboBox newcombo = new ComboBox();
                newcombo.Items.Add("Ascending");
                newcombo.Items.Add("Descending");
                newcombo.SelectedIndex = 0;
                newcombo.Tag = newsorter;
                newcombo.MinWidth = 50;
                newcombo.SelectionChanged += newcombo_SelectionChanged;
                Grid.SetColumn(newattribute, 0);
                Grid.SetColumn(newcombo, 1);
                newsorter.Children.Add(newattribute);
                newsorter.Children.Add(newcombo);

                // A row counts as a duplicate when an existing row shows the same label text. In
                // that case found becomes 1 and nothing is added for this attribute.
                int found = 0;
                foreach (Grid currentsorter in sortlistbox.Items)
                {
                    foreach (Object curobj in currentsorter.Children)
                    {
                        if (curobj is System.Windows.Controls.TextBlock)
                        {
                            if ((curobj as System.Windows.Controls.TextBlock).Text == newattribute.Text)
                            {
                                found = 1;
                            }
                        }
                    }
                }
                // The column id, the default direction and the row are added together, keeping
                // index i of each list on row i.
                if(found == 0)
                {   
                    sortcolumns.Add(curselected.Id);
                    sortdirections.Add("true");
                    sortlistbox.Items.Add(newsorter);
                }
            }
        }

        /// <summary>
        /// Writes the changed combo's choice into sortdirections at the position of its row;
        /// sortcolumns is not touched.
        /// </summary>
        void newcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox curcombo = sender as ComboBox;
            Grid curgrid = curcombo.Tag as Grid;
            string attributelabel = "";
            string attributestr = "";
            foreach (Object curobj in curgrid.Children)
            {
                if (curobj is TextBlock)
                {
                    attributelabel = (curobj as TextBlock).Text;
                }
            }
                    
            // The row's label is mapped back to an id through the attribute list. When labels
            // repeat, the last match wins. When nothing matches, the id is empty.
            foreach (AttributeDTO curitem in leftlistbox.Items)
            {
                if (curitem != null && curitem.Label == attributelabel)
                {
                    attributestr = curitem.Id;
                }
            }
            // The row's position is the index into sortcolumns and sortdirections. Combo index 0
            // means ascending.
            int curindex = sortlistbox.Items.IndexOf(curgrid);
            if (curcombo.SelectedIndex == 0) 
            {
                sortdirections[curindex] = "true";
            }
            else
            {
                sortdirections[curindex] = "false";
            }
        }

        private void bottomremoveconditions(object sender, RoutedEventArgs e)
        {
            // Only the single SelectedItem is removed; with nothing selected, the method returns
            // without changes.
            Grid selectedsorter = sortlistbox.SelectedItem as Grid;
            if (selectedsorter == null)
            {
                return;
            }
            string attributelabel = "";
            foreach (Object curobj in selectedsorter.Children)
            {
                if (curobj is TextBlock)
                {
                    attributelabel = (curobj as TextBlock).Text;
                }
            }
            string attributestr = "";
            foreach (AttributeDTO curitem in leftlistbox.Items)
            {
                if (curitem != null && curitem.Label == attributelabel)
                {
                    attributestr = curitem.Id;
                }
            }
            // The row's index is read before the row is removed. The same position is then dropped
            // from both lists, so they stay aligned with the remaining rows.
            int currentindex =  sortlistbox.Items.IndexOf(selectedsorter);
            sortcolumns.RemoveAt(currentindex);
            sortdirections.RemoveAt(currentindex);
            sortlistbox.Items.Remove(selectedsorter);
        }

        /// <summary>
        /// Moves the selected column one place up. swapcolumnids(current, previous) puts the
        /// current id before the previous one: with columnids [a, b, c] and c selected, c is
        /// removed and inserted at b's index, giving [a, c, b].
        /// </summary>
        private void moveattributeup(object sender, RoutedEventArgs e)
        {
            if (rightlistbox.SelectedItem != null)
            {
                var currentatt = rightlistbox.SelectedItem as AttributeDTO;
                int index = rightlistbox.Items.IndexOf(currentatt);
                int count = rightlistbox.Items.Count;
                // Move the selected Item if it we have space to do so
                if (index != 0)
                {
                    // The list box and columnids change order together.
                    swapcolumnids(currentatt.Id, (rightlistbox.Items[index - 1] as AttributeDTO).Id);
                    // Removing the item first shifts later items down, so inserting at index - 1
                    // places it just before its old upper neighbour.
                    rightlistbox.Items.Remove(currentatt);
                    rightlistbox.Items.Insert(index - 1, currentatt);
                    rightlistbox.SelectedIndex = index - 1;
                }
            }
        }
        /// <summary>
        /// Moves the selected column one place down by putting the next id before the current one.
        /// With [a, b, c] and a selected, b is removed and inserted at a's index 0, giving [b, a,
        /// c].
        /// </summary>
        private void moveattributedown(object sender, RoutedEventArgs e)
        {
            if (rightlistbox.SelectedItem != null)
            {
                var currentatt = rightlistbox.SelectedItem as AttributeDTO;
                var index = rightlistbox.Items.IndexOf(currentatt);
                int count = rightlistbox.Items.Count;
                // Move the selected Item if it we have space to do so
                if (index != count - 1)
                {
                    swapcolumnids((rightlistbox.Items[index + 1] as AttributeDTO).Id, currentatt.Id);
                    rightlistbox.Items.Remove(currentatt);
                    // After the removal, the old next item sits at index, so inserting at index +
                    // 1 places the selected item right after it.
                    rightlistbox.Items.Insert(index + 1, currentatt);
                    rightlistbox.SelectedIndex = index + 1;
                }
            }
        }

        /// <summary>
        /// Moves the selected sort row one place up; the top row has nowhere to go and stays where
        /// it is.
        /// </summary>
        private void bottommoveattributeup(object sender, RoutedEventArgs e)
        {
            if (sortlistbox.SelectedItem != null)
            {
                Grid curitem = sortlistbox.SelectedItem as Grid;
                int index = sortlistbox.Items.IndexOf(curitem);
                int count = sortlistbox.Items.Count;
                // Move the selected Item if it we have space to do so
                if (index != 0)
                {
                    // The rows, sortcolumns and sortdirections move together.
                    swapsortkeys(index, index - 1);
                    sortlistbox.Items.Remove(curitem);
                    sortlistbox.Items.Insert(index - 1, curitem);
                    sortlistbox.SelectedIndex = index - 1;
                }
            }
        }
        /// <summary>
        /// Moves the selected sort row one place down. swapsortkeys runs after the row move here,
        /// which gives the same result because it swaps by the indices read before the move.
        /// </summary>
        private void bottommoveattributedown(object sender, RoutedEventArgs e)
        {
            if (sortlistbox.SelectedItem != null)
            {
               Grid curitem = sortlistbox.SelectedItem as Grid;
                var index = sortlistbox.Items.IndexOf(curitem);
                int count = sortlistbox.Items.Count;
                // Move the selected Item if it we have space to do so
                if (index != count - 1)
                {
                    sortlistbox.Items.Remove(curitem);
                    sortlistbox.Items.Insert(index + 1, curitem);
                    swapsortkeys(index, index + 1);
                    sortlistbox.SelectedIndex = index + 1;
                }
            }
        }

        /// <summary>
        /// Puts first just before second in columnids, as the list box shows them after the move.
        /// </summary>
        private void swapcolumnids(string first, string second)
        {
            // When either id is missing from columnids, or both ids are the same, columnids is
            // left unchanged.
            if (first != second && columnids.Contains(first) && columnids.Contains(second))
            {
                columnids.Remove(first);
                columnids.Insert(columnids.IndexOf(second), first);
            }
        }

        /// <summary>
        /// Swaps the entries at two positions in both sortcolumns and sortdirections, so a column
        /// keeps its direction when its row moves. Both positions must be valid indices.
        /// </summary>
        private void swapsortkeys(int first, int second)
        {
            string column = sortcolumns[first];
            sortcolumns[first] = sortcolumns[second];
            sortcolumns[second] = column;
            string direction = sortdirections[first];
            sortdirections[first] = sortdirections[second];
            sortdirections[second] = direction;
        }
    }
}
