/*
 * Edits one query condition whose values come from a fixed set. The constructor fills an operator
 * combo box and a list box from the presentation and the value set. It then either switches to
 * run-time mode, when the first variable's Id is "parameterVariable", or builds one checkbox per
 * variable. runtimeselect flips between the two modes, and every list selection change refreshes
 * the count text and calls the controller's EnableSave. returncurrentvalues turns the selections
 * back into Ids in a JsonExpressionDTO, so the list box labels and allvals must stay in step;
 * closeattributebox removes the widget from the shared bottom grid and moves the later cells back
 * one place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.query.widgets
{
    /// <summary>
    /// Interaction logic for filteredwidget.xaml
    /// </summary>
    public partial class filteredwidget : UserControl, com.ibm.team.workitem.ui.query.controller.IQueryWidget
    {
        /// <summary>
        /// Grid shared with the sibling condition widgets; kept so closeattributebox can remove
        /// this widget and repack the cells after it.
        /// </summary>
        Grid bottomgrid;
        com.ibm.team.workitem.ui.query.controller.QueryEditorController controller;
        /// <summary>
        /// Variables passed in; the first entry's Id chooses run-time mode, and otherwise each
        /// entry becomes a checkbox.
        /// </summary>
        com.ibm.team.workitem.query.rest.dto.VariableDTO[] dat;
        com.ibm.team.workitem.query.rest.dto.PresentationDTO presentation;
        /// <summary>
        /// Full value set; returncurrentvalues maps the selected labels back to item Ids through
        /// it.
        /// </summary>
        com.ibm.team.workitem.rest.dto.UIItemSetDTO allvals;
        
        public filteredwidget(ref Grid grid, com.ibm.team.workitem.rest.dto.UIItemSetDTO queryvals, com.ibm.team.workitem.query.rest.dto.PresentationDTO present, string selected, string op, com.ibm.team.workitem.query.rest.dto.VariableDTO[] data, com.ibm.team.workitem.ui.query.controller.QueryEditorController control)
        {
            this.InitializeComponent();
            // Collapsed before updatedata runs, so the run-time check there starts from the
            // value-selection layout.
            this.runtimegrid.Visibility = Visibility.Collapsed;
            this.controller = control;
            // Attached before updatedata fills and preselects the list, so the preselection can
            // also reach EnableSave.
            this.listbox.SelectionChanged += new SelectionChangedEventHandler(listbox_SelectionChanged);
            this.bottomgrid = grid;
            this.presentation = present;
            this.allvals = queryvals;
            this.dat = data;
            updatedata(grid, queryvals, present, selected, op);
      
        }

        void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.noofvalues.Text = "No. of values selected: " + listbox.SelectedItems.Count;
            controller.EnableSave(sender, e);
        }
        private void updatedata(Grid grid, com.ibm.team.workitem.rest.dto.UIItemSetDTO queryvals, com.ibm.team.workitem.query.rest.dto.PresentationDTO present, string selected, string op)
        {
            this.label.Text = present.Attribute.Label;
            int index=0;
            // Index 0 is the default operator when none of the operators has the given Id. It is
            // set again as the first item is added.
            this.operatorbox.SelectedIndex = 0;
            if (present.Operators != null)
            {
                foreach (com.ibm.team.workitem.query.rest.dto.OperatorDTO s in present.Operators)
                {
                    this.operatorbox.Items.Add(s.Label);
                    // The Id match overrides the index-0 default; when several operators share the
                    // Id, the last one stays selected. Example: operators with Ids a, b, c and op
                    // b end with SelectedIndex 1.
                    if (s.Id == op || index == 0)
                    {
                        this.operatorbox.SelectedIndex = index;
                    }
                    index++;
                }
            }
            int newindex = 0;
            foreach (com.ibm.team.workitem.query.rest.dto.UIItemDTO i in queryvals.UiItems)
            {
                this.listbox.Items.Add(i.Label);
                // A single matching Id is preselected through SelectedIndex; with repeated Ids the
                // last match is the one set.
                if (selected == i.Id)
                {
                    this.listbox.SelectedIndex = newindex;
                }
                newindex++;
            }
            this.noofvalues.Text = "No. of values selected: " + listbox.SelectedItems.Count;
            if (dat != null)
            {
                // At construction runtimegrid has just been collapsed, so the choice rests on the
                // first variable's Id, compared case-sensitively. In run-time mode no checkboxes
                // are built yet; runtimeselect adds them later.
                if (dat[0].Id == "parameterVariable" && this.runtimegrid.Visibility == System.Windows.Visibility.Collapsed)
                {
                    this.chkboxgrid.Visibility = Visibility.Collapsed;
                    this.listbox.Visibility = Visibility.Collapsed;
                    this.noofvalues.Visibility = Visibility.Collapsed;
                    this.runtimegrid.Visibility = Visibility.Visible;
                }
                else
                {
                    updatevariablevalues();
                }
            }
        }
        //Static variable values
        private void updatevariablevalues()
        {
            //For setting the checked boxes in static variables
            if (dat != null)
            {
                // Each variable gets its own auto-height row and checkbox, so a second call would
                // add a second set; runtimeselect checks for existing checkboxes first.
                foreach (com.ibm.team.workitem.query.rest.dto.VariableDTO s in dat)
                {
                    this.chkboxgrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    var chk = new CheckBox();
                    chk.Content = s.Label;
                    // The DTO travels on CommandParameter so updatevariables can return the
                    // checked variables without a separate lookup.
                    chk.CommandParameter = s;
                    chk.Margin = new Thickness(5, 5, 5, 5);
                    // Uses the row just added, giving one checkbox per row in the order of dat.
                    Grid.SetRow(chk, chkboxgrid.RowDefinitions.Count - 1);
                    if (dat != null)
                    {
                        // Since s is itself an entry of dat, a matching Id is always found, so
                        // each checkbox starts checked.
                        foreach (com.ibm.team.workitem.query.rest.dto.VariableDTO v in dat)
                        {
                            if (v.Id == s.Id)
                            {
                                chk.IsChecked = true;
                            }
                        }
                    }
                    this.chkboxgrid.Children.Add(chk);
                }
            }
        }
        /// <summary>
        /// Removes this widget from bottomgrid and fills the gap by moving each later non-TextBlock
        /// child back one cell in row-major order, starting at the widget's own cell.
        /// </summary>
        private void closeattributebox(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                filteredwidget w = this;

                if (w != null)
                {
                    Int32 row = Grid.GetRow(w);
                    Int32 column = Grid.GetColumn(w);
                    Int32 tempcol = column;
                    this.bottomgrid.Children.Remove(w);
                    // Walks the cells from the freed one to the end. tempcol starts at the
                    // widget's column for the first row and is reset to 0 for every later row.
                    for (int i = row; i < this.bottomgrid.RowDefinitions.Count; i++)
                    {
                        for (int j = tempcol; j < this.bottomgrid.ColumnDefinitions.Count; j++)
                        {
                            int newj = j + 1;
                            int newi = i;
                            int tempflag = 0;
                            // Past the last column the source cell wraps to column 0 of the next
                            // row, and tempflag records that the move crosses rows. Example: with
                            // 3 columns and the widget at (0,1), cell (0,1) takes (0,2), then cell
                            // (0,2) takes (1,0).
                            if (newj == this.bottomgrid.ColumnDefinitions.Count)
                            {
                                newj = 0;
                                newi += 1;
                                tempflag = 1;
                            }
                            // When no child sits in the source cell, newele stays this new
                            // element, which is not in the grid, so positioning it below changes
                            // nothing on screen.
                            UIElement newele = new UIElement();
                            foreach (UIElement s in this.bottomgrid.Children)
                            {
                                // TextBlock children in the source cell are left where they are;
                                // the first other child found is moved.
                                if (Grid.GetRow(s) == newi && Grid.GetColumn(s) == newj && !(s is TextBlock))
                                {
                                    newele = s;
                                    break;
                                }

                            }
                            if (newele != null)
                            {
                                // Moving a Button also trims the grid: a wrapped move drops the
                                // row it came from, and in row 0 every column to the right of j is
                                // dropped. Example: one row of 3 columns, widget at (0,0), Button
                                // at (0,2); the Button lands at (0,1), column 2 is removed, and
                                // the loop ends because j reaches the new count of 2.
                                if (newele is Button)
                                {
                                    Grid.SetColumn(newele, j);
                                    Grid.SetRow(newele, i);
                                    if (tempflag == 1)
                                    {
                                        // RowDefinitions.Count is read on every pass, so removing
                                        // row i+1 also shortens the outer loop.
                                        this.bottomgrid.RowDefinitions.RemoveAt(i + 1);
                                        tempflag = 0;
                                    }
                                    if (i == 0)
                                    {
                                        for (int x = (this.bottomgrid.ColumnDefinitions.Count - 1); x > j; x--)
                                        {
                                            this.bottomgrid.ColumnDefinitions.RemoveAt(x);
                                        }
                                    }
                                }
                                else
                                {
                                    Grid.SetColumn(newele, j);
                                    Grid.SetRow(newele, i);
                                }
                            }
                        }
                        tempcol = 0;
                    }
                    // EnableSave is called only while more than one child is left in bottomgrid.
                    if (this.bottomgrid.Children.Count > 1)
                    {
                        this.controller.EnableSave(sender, e);
                    }
                }
            }
        }
        /// <summary>
        /// Switches between run-time mode and value-selection mode. On the way back it adds the
        /// variable checkboxes when none are present yet.
        /// </summary>
        private void runtimeselect(object sender, RoutedEventArgs e)
        {
            if (this.runtimegrid.Visibility == System.Windows.Visibility.Collapsed)
            {
                this.chkboxgrid.Visibility = Visibility.Collapsed;
                this.listbox.Visibility = Visibility.Collapsed;
                this.noofvalues.Visibility = Visibility.Collapsed;
                this.runtimegrid.Visibility = Visibility.Visible;
                return;
            }
            // Checkboxes are built here only if none exist, which covers a widget that started in
            // run-time mode and so never ran updatevariablevalues.
            if (!this.chkboxgrid.Children.OfType<CheckBox>().Any())
            {
                updatevariablevalues();
            }
            this.chkboxgrid.Visibility = Visibility.Visible;
            this.listbox.Visibility = Visibility.Visible;
            this.noofvalues.Visibility = Visibility.Visible;
            this.runtimegrid.Visibility = Visibility.Collapsed;
        }
        //Return the Static variables selected
        public List<com.ibm.team.workitem.query.rest.dto.VariableDTO> updatevariables()
        {
            UIElementCollection arr = this.chkboxgrid.Children;
            // Returns null, not an empty list, both when there are no children and when no
            // checkbox is checked.
            if (arr != null && arr.Count > 0)
            {
                List<com.ibm.team.workitem.query.rest.dto.VariableDTO> returnvar = new List<com.ibm.team.workitem.query.rest.dto.VariableDTO>();
                foreach (var i in arr)
                {
                    if (i is CheckBox)
                    {
                        // IsChecked is a nullable bool; comparing with true treats an
                        // indeterminate box like an unchecked one.
                        if (((System.Windows.Controls.CheckBox)(i)).IsChecked == true)
                        {
                            com.ibm.team.workitem.query.rest.dto.VariableDTO temp = ((System.Windows.Controls.CheckBox)(i)).CommandParameter as com.ibm.team.workitem.query.rest.dto.VariableDTO;
                            if (temp != null)
                            {
                                returnvar.Add(temp);
                            }
                        }
                    }
                }
                if (returnvar.Count > 0)
                {
                    return returnvar;
                }
            }
            return null;
        }

        public com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO returncurrentvalues()
        {
            com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO tempjson = new com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO();
            tempjson.Attribute = presentation.Attribute.Id;
            string oper = this.operatorbox.SelectedItem as string;
            if (presentation.Operators != null)
            {
                foreach (OperatorDTO i in presentation.Operators)
                {
                    // Operators are matched by label because the combo box holds labels only; if
                    // several share the label, the last one's Id is kept, and with no match
                    // Operator stays unset.
                    if (i.Label == oper)
                    {
                        tempjson.Operator = i.Id;
                    }
                }
            }
            tempjson.Values = new List<string>();

            if (this.listbox.SelectedItems.Count > 0)
            {
                System.Collections.IList temp = this.listbox.SelectedItems;
                if (temp != null && temp.Count > 0)
                {
                    foreach (var i in temp)
                    {
                        foreach (com.ibm.team.workitem.query.rest.dto.UIItemDTO j in this.allvals.UiItems)
                        {
                            // The cast makes this a reference comparison. It finds the item
                            // because the list box entries are the same Label string objects from
                            // queryvals.UiItems that the constructor also stored in allvals.
                            if ((object)j.Label == i)
                            {
                                tempjson.Values.Add(j.Id);
                            }
                        }
                    }
                }
            }
            // Variables is null when no checkbox is checked, including in run-time mode before any
            // checkbox was built.
            tempjson.Variables = updatevariables();

            return tempjson;
        }

        public bool HasRunTimeParameter()
        {
            // Read straight from the grid's visibility, so it follows every runtimeselect toggle.
            return this.runtimegrid.Visibility == System.Windows.Visibility.Visible;
        }
    }
}
