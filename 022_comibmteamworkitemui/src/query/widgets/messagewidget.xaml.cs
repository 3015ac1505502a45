/*
 * Edits one query condition that has an operator but no values. The constructor fills the operator
 * combo box from the presentation and preselects the operator whose Id equals op, and any later
 * operator change calls the controller's EnableSave. returncurrentvalues reports the attribute Id
 * and the chosen operator Id with Values and Variables both null, and HasRunTimeParameter always
 * returns false. closeattributebox takes the widget out of the shared grid and moves the later
 * cells back one place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.query.widgets
{
    /// <summary>
    /// Interaction logic for messagewidget.xaml
    /// </summary>
    public partial class messagewidget : UserControl, com.ibm.team.workitem.ui.query.controller.IQueryWidget
    {
        /// <summary>
        /// Shared layout grid that closeattributebox removes this widget from and then repacks.
        /// </summary>
        Grid bottomgrid;
        com.ibm.team.workitem.ui.query.controller.QueryEditorController controller;
        com.ibm.team.workitem.query.rest.dto.VariableDTO[] dat;
        com.ibm.team.workitem.query.rest.dto.PresentationDTO presentation;
        com.ibm.team.workitem.rest.dto.UIItemSetDTO allvals;

        public messagewidget(ref Grid grid, com.ibm.team.workitem.rest.dto.UIItemSetDTO queryvals, com.ibm.team.workitem.query.rest.dto.PresentationDTO present, string selected, string op, com.ibm.team.workitem.query.rest.dto.VariableDTO[] data, com.ibm.team.workitem.ui.query.controller.QueryEditorController control)
        {
            this.InitializeComponent();
            this.controller = control;
            // Attached before updatedata fills the combo box, so the selections made there can
            // also reach EnableSave.
            this.operatorbox.SelectionChanged += new SelectionChangedEventHandler(operatorbox_SelectionChanged);
            this.bottomgrid = grid;
            this.presentation = present;
            this.allvals = queryvals;
            this.dat = data;
            updatedata(grid, queryvals, present, selected, op);
        }

        void operatorbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            controller.EnableSave(sender, e);
        }
        private void updatedata(Grid grid, com.ibm.team.workitem.rest.dto.UIItemSetDTO queryvals, com.ibm.team.workitem.query.rest.dto.PresentationDTO present, string selected, string op)
        {
            this.label.Text = present.Attribute.Label;
            int index = 0;
            // Index 0 is the fallback when no operator has the Id op; the first added item is
            // selected in any case.
            this.operatorbox.SelectedIndex = 0;
            // With Operators null the combo box stays empty, and returncurrentvalues then leaves
            // Operator unset.
            if (present.Operators != null)
            {
                foreach (com.ibm.team.workitem.query.rest.dto.OperatorDTO s in present.Operators)
                {
                    this.operatorbox.Items.Add(s.Label);
                    // A match on op overrides the first-item default; with several operators of
                    // the same Id, the last one wins.
                    if (s.Id == op || index == 0)
                    {
                        this.operatorbox.SelectedIndex = index;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Removes this widget from bottomgrid and moves each later non-TextBlock child back one
        /// cell in row-major order, wrapping from the last column to column 0 of the next row.
        /// </summary>
        private void closeattributebox(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                messagewidget w = this;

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
                            // Example: with 2 columns and the widget at (0,1), the only move in
                            // row 0 takes the child from (1,0), and tempflag is set because the
                            // move crosses rows.
                            if (newj == this.bottomgrid.ColumnDefinitions.Count)
                            {
                                newj = 0;
                                newi += 1;
                                tempflag = 1;
                            }
                            // When the source cell is empty, this detached element is positioned
                            // instead, which leaves the grid unchanged.
                            UIElement newele = new UIElement();
                            foreach (UIElement s in this.bottomgrid.Children)
                            {
                                if (Grid.GetRow(s) == newi && Grid.GetColumn(s) == newj && !(s is TextBlock))
                                {
                                    newele = s;
                                    break;
                                }

                            }
                            if (newele != null)
                            {
                                // Moving a Button also shrinks the grid: a cross-row move removes
                                // the emptied row, and a move in row 0 removes every column after
                                // j.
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
                    // EnableSave runs only while more than one child remains in bottomgrid.
                    if (this.bottomgrid.Children.Count > 1)
                    {
                        this.controller.EnableSave(sender, e);
                    }
                }
            }
        }

        public com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO returncurrentvalues()
        {
            com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO tempjson = new com.ibm.team.workitem.ui.query.controller.JsonExpressionDTO();
            tempjson.Attribute = presentation.Attribute.Id;
            string oper = this.operatorbox.SelectedItem as string;
            // Returns the operator Id whose label matches the selected label. If nothing is
            // selected, or the Operators list is null, Operator stays unset.
            if (presentation.Operators != null)
            foreach (OperatorDTO i in presentation.Operators)
            {
                if (i.Label == oper)
                {
                    tempjson.Operator = i.Id;
                }
            }
            // This widget carries no values or variables, so both are sent as null.
            tempjson.Values = null;

            tempjson.Variables = null;

            return tempjson;
        }

        public bool HasRunTimeParameter()
        {
            // This widget has no run-time mode.
            return false;
        }
    }
}
