/*
 * Edits one query condition whose values are picked from a list. The constructor fills a list box
 * from the value set and an operator combo box from the presentation. It switches to run-time mode
 * when the first variable's Id is "parametervariable"; run-time mode shows runtimegrid and hides
 * secondgrid, and runtimeselect flips between the two. Each selection change updates the count
 * text and calls the controller's EnableSave. returncurrentvalues turns the chosen labels back
 * into item Ids and reports Variables as null, while closeattributebox takes the widget out of the
 * shared grid and moves the later cells back one place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.query.widgets
{
    /// <summary>
    /// Interaction logic for listwidget.xaml
    /// </summary>
    public partial class listwidget : UserControl,com.ibm.team.workitem.ui.query.controller.IQueryWidget
    {
        /// <summary>
        /// Shared layout grid that closeattributebox removes this widget from and then repacks.
        /// </summary>
        Grid bottomgrid;
        com.ibm.team.workitem.ui.query.controller.QueryEditorController controller;
        com.ibm.team.workitem.query.rest.dto.PresentationDTO presentation;
        /// <summary>
        /// Full value set, kept for mapping the selected labels to Ids in returncurrentvalues.
        /// </summary>
        com.ibm.team.workitem.rest.dto.UIItemSetDTO allvalues;
        com.ibm.team.workitem.query.rest.dto.VariableDTO[] var;
        public listwidget(ref Grid grid, com.ibm.team.workitem.rest.dto.UIItemSetDTO queryvals, com.ibm.team.workitem.query.rest.dto.PresentationDTO present, string selected, string op, com.ibm.team.workitem.query.rest.dto.VariableDTO[] variables, com.ibm.team.workitem.ui.query.controller.QueryEditorController control)
        {
            this.InitializeComponent();
            this.bottomgrid = grid;
            this.controller = control;
            this.runtimegrid.Visibility = Visibility.Collapsed;
            this.allvalues = queryvals;
            this.presentation = present;
            // Attached before updatedata, so the preselected value can also reach EnableSave.
            this.listbox.SelectionChanged += new SelectionChangedEventHandler(listbox_SelectionChanged);
            updatedata(grid, queryvals, present, selected, op, variables);
        }

        void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            noofvalues.Text = "No of values selected: "+ this.listbox.SelectedItems.Count;
            controller.EnableSave(sender, e);
        }
        private void updatedata(Grid grid, com.ibm.team.workitem.rest.dto.UIItemSetDTO queryvals, com.ibm.team.workitem.query.rest.dto.PresentationDTO present, string selected, string op, com.ibm.team.workitem.query.rest.dto.VariableDTO[] variables)
        {
            int tempindex = 0;
            foreach (com.ibm.team.workitem.query.rest.dto.UIItemDTO s in queryvals.UiItems)
            {
                this.listbox.Items.Add(s.Label);
                // With repeated Ids, the last match is the one left in SelectedIndex.
                if (selected == s.Id)
                {
                    this.listbox.SelectedIndex = tempindex;
                }
                tempindex++;
            }
            noofvalues.Text = "No of values selected: "+ listbox.SelectedItems.Count;
            this.label.Text = present.Attribute.Label;
            int index = 0;
            this.operatorbox.SelectedIndex = 0;
            foreach (com.ibm.team.workitem.query.rest.dto.OperatorDTO s in present.Operators)
            {
                this.operatorbox.Items.Add(s.Label);
                // The first operator is selected by default and replaced by the one whose Id
                // equals op. Example: operators x, y with op y give SelectedIndex 1, while op z
                // keeps 0.
                if (s.Id == op || index == 0)
                {
                    this.operatorbox.SelectedIndex = index;
                }
                index++;
            }
            // Only the first variable is tested, against the case-sensitive string
            // "parametervariable"; the variables are not stored or shown by this widget.
            if (variables != null && variables[0].Id == "parametervariable")
            {
                this.runtimegrid.Visibility = Visibility.Visible;
                this.secondgrid.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Removes this widget from bottomgrid and shifts each later non-TextBlock child back one
        /// cell in row-major order, wrapping from the last column to column 0 of the next row.
        /// </summary>
        private void closeattributebox(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                listwidget w = this;

                if (w != null)
                {
                    Int32 row = Grid.GetRow(w);
                    Int32 column = Grid.GetColumn(w);
                    Int32 tempcol = column;
                    this.bottomgrid.Children.Remove(w);
                    for (int i = row; i < this.bottomgrid.RowDefinitions.Count; i++)
                    {
                        for (int j = tempcol; j < this.bottomgrid.ColumnDefinitions.Count; j++)
                        {
                            int newj = j + 1;
                            int newi = i;
                            int tempflag = 0;
                            // tempflag marks a move across rows. When the moved child is a Button,
                            // such a move removes the row it came from, and a Button moved within
                            // row 0 drops every column after j.
                            if (newj == this.bottomgrid.ColumnDefinitions.Count)
                            {
                                newj = 0;
                                newi += 1;
                                tempflag = 1;
                            }
                            // If nothing is found in the source cell, this detached element is
                            // positioned instead, which leaves the grid unchanged.
                            UIElement newele = new UIElement();
                            foreach (UIElement s in this.bottomgrid.Children)
                            {
                                if (Grid.GetRow(s) == newi && Grid.GetColumn(s) == newj && !(s is TextBlock))
                                {
                                    newele = s;
                                    break;
                                }

                            }
                            // RowDefinitions.Count and ColumnDefinitions.Count are read on each
                            // pass, so rows and columns removed below also shorten the loops.
                            if (newele != null)
                            {
                                if (newele is Button)
                                {
                                    Grid.SetColumn(newele, j);
                                    Grid.SetRow(newele, i);
                                    if (tempflag == 1)
                                    {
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
                    // Save is enabled only while bottomgrid still has more than one child.
                    if (this.bottomgrid.Children.Count > 1)
                    {
                        this.controller.EnableSave(sender, e);
                    }
                }
            }
        }
        private void runtimeselect(object sender, RoutedEventArgs e)
        {
            // secondgrid and runtimegrid are always kept in opposite states, so
            // HasRunTimeParameter follows each toggle.
            if (this.secondgrid.Visibility == System.Windows.Visibility.Visible)
            {
                this.secondgrid.Visibility = Visibility.Collapsed;
                this.runtimegrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.secondgrid.Visibility = Visibility.Visible;
                this.runtimegrid.Visibility = Visibility.Collapsed;
            }
        }
        public com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO returncurrentvalues()
        {
            com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO tempjson = new com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO();
            tempjson.Attribute = presentation.Attribute.Id;
            string oper = this.operatorbox.SelectedItem as string;
            foreach (OperatorDTO i in presentation.Operators)
            {
                if (i.Label == oper)
                {
                    tempjson.Operator = i.Id;
                }
            }
            tempjson.Values = new List<string>();

            if (this.listbox.SelectedItems.Count > 0)
            {
                System.Collections.IList temp = this.listbox.SelectedItems;
                if (temp != null && temp.Count > 0)
                {
                    // Values are saved as item Ids, looked up from the selected labels.
                    foreach (var i in temp)
                    {
                        // The first item with an equal label wins because of the break; if no item
                        // has the label, the label text itself is added. Example: selecting a
                        // label whose item Id is 12 adds 12, while an unknown label is added as it
                        // is.
                        string newlist = i.ToString();
                        foreach (com.ibm.team.workitem.query.rest.dto.UIItemDTO s in allvalues.UiItems)
                        {
                            if (s.Label == newlist)
                            {
                                newlist = s.Id;
                                break;
                            }
                        }
                        tempjson.Values.Add(newlist);
                    }
                }
            }
            // Variables is null for this widget, even in run-time mode.
            tempjson.Variables = null;

            return tempjson;
        }

        public bool HasRunTimeParameter()
        {
            // Reports run-time mode as set by updatedata or the last runtimeselect toggle.
            return this.runtimegrid.Visibility == Visibility.Visible;
        }
    }
}
