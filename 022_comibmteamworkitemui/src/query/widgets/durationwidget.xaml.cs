/*
 * Edits one duration condition of a query as a WPF control. It shows the attribute label, fills an
 * operator list from the presentation's operators, and either shows a stored millisecond value as
 * "Nh Mm Ss" text or, when the selected value is "0", swaps to a runtime panel. Operator and text
 * changes go to the controller's EnableSave. When the query is read back, returncurrentvalues
 * turns the chosen operator label into its id and returns the text box text as the single value.
 * closeattributebox removes the control from the shared grid and moves later cells back one
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.workitem.query.rest.dto;

using com.ibm.team.workitem.rest.dto;

using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.query.controller;

namespace com.ibm.team.workitem.ui.query.widgets
{
    /// <summary>
    /// durationwidget
    /// </summary>
    public partial class durationwidget : System.Windows.Controls.UserControl, IQueryWidget
    {
        #region "Attributes"
        /// <summary>
        /// Holds the selected value: "0" means runtime, "" means no value, and anything else is
        /// read as a millisecond count.
        /// </summary>
        private String sel = "";
        /// <summary>
        /// The earliest DateTime, used as the base for the millisecond split; a negative count
        /// would fall below it and make AddMilliseconds throw.
        /// </summary>
        readonly DateTime date0 = new DateTime(1, 1, 1, 0, 0, 0);
        #endregion

        #region "Constructors"
        /// <summary>
        /// Fields must be set before updatedata runs, and runtimegrid starts collapsed so
        /// updatedata only has to switch it on for the "0" case.
        /// </summary>
        public durationwidget(ref Grid grid, UIItemSetDTO queryvals, PresentationDTO present,
            String selected, String op, VariableDTO[] data, QueryEditorController control)
        {
            InitializeComponent();

            runtimegrid.Visibility = Visibility.Collapsed;
            controller = control;
            textBox.SelectionChanged += WidgettextBox_SelectionChanged;

            operatorbox.SelectionChanged += operatorbox_SelectionChanged;

            bottomgrid = grid;
            presentation = present;
            allvals = queryvals;
            sel = selected;
            dat = data;

            textBox.ToolTip = WorkItemUIResources.DurationValidation_Tooltip;

            this.updatedata(grid, queryvals, present, selected, op);
        }
        #endregion

        #region "Widget - UI Controls"
        void operatorbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            controller.EnableSave(sender, e);
        }

        void WidgettextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            controller.EnableSave(sender, e);
        }

        #endregion

        #region "Initialization"
        private void updatedata(Grid grid, UIItemSetDTO queryvals, PresentationDTO present, String selected, String op)
        {
            //Setting label
            label.Text = present.Attribute.Label;
            // Setting operator box and selecting the operator
            int i = 0;
            // Falls back to the first operator when none matches op; it is set again as the first
            // item is added.
            operatorbox.SelectedIndex = 0;
            if (present.Operators != null)
            {
                foreach (OperatorDTO child in present.Operators)
                {
                    operatorbox.Items.Add(child.Label);
                    // The i == 0 test picks the first item as a fallback; a later match replaces
                    // it, so with ids [a, b] and op "b" index 1 is selected.
                    if (child.Id == op || i == 0)
                    {
                        operatorbox.SelectedIndex = i;
                    }
                    i++;
                }
            }

            //Setting textbox based on variables
            if (selected == "0")
            {
                // Showing runtimegrid makes HasRunTimeParameter return true.
                widgetgrid.Visibility = Visibility.Collapsed;
                runtimegrid.Visibility = Visibility.Visible;
            }
            else if (selected != "")
            {
                // Convert.ToInt64 throws on text that is not an integer or lies outside the Int64
                // range.
                updatevariablevalues();
            }

        }

        private void updatevariablevalues()
        {
            // Getting the time 
            Int64 mSec = Convert.ToInt64(sel);
            // sel is read as a millisecond count from the zero instant, so the Minute and Second
            // fields give the split; the millisecond remainder is dropped.
            DateTime date = date0.AddMilliseconds(mSec);
            // Whole hours are counted from the milliseconds, so a duration past 24 hours stays as
            // hours: 90061000 ms gives 25h 1m 1s.
            Int64 hours = mSec / 3600000;
            // Example: 3723500 ms gives hours 1, min 2, sec 3; the 500 ms left over is dropped,
            // giving "1h 2m 3s".
            int min = date.Minute;
            int sec = date.Second;

            // returncurrentvalues sends this text as the value, not the millisecond count.
            textBox.Text = hours + "h " + min + "m " + sec + "s";
        }

        private void closeattributebox(object sender, RoutedEventArgs e)
        {
            // Remove this widget from the grid, then shift everything after it back by one cell

            if (sender is Button)
            {
                durationwidget d_widget = this;

                if (d_widget != null)
                {

                    // The widget's cell is read before removal; it becomes the first cell to fill.
                    int oldrow = Grid.GetRow(d_widget);
                    int oldcol = Grid.GetColumn(d_widget);

                    int stcol = oldcol;
                    bottomgrid.Children.Remove(d_widget);

                    // Cells are walked in row order, each taking the element from the cell after
                    // it; only the first row starts at the widget's column, and stcol is reset to
                    // 0 after it.
                    for (int r = oldrow; r < bottomgrid.RowDefinitions.Count; r++)
                    {
                        for (int c = stcol; c < bottomgrid.ColumnDefinitions.Count; c++)
                        {
                            int nextc = c + 1;
                            int nextr = r;
                            int chg = 0;

                            // Past the last column the next cell wraps to column 0 of the next
                            // row, and chg records the wrap; with 3 columns, c = 2 looks at (r +
                            // 1, 0).
                            if (nextc == bottomgrid.ColumnDefinitions.Count)
                            {
                                nextc = 0;
                                nextr++;
                                chg = 1;
                            }

                            //look for child
                            UIElement uiele = new UIElement();
                            foreach (UIElement child in bottomgrid.Children)
                            {
                                // TextBlocks are skipped, so the first other element in the next
                                // cell is the one moved.
                                if (Grid.GetRow(child) == nextr && Grid.GetColumn(child) == nextc && !(child is TextBlock))
                                {
                                    uiele = child;
                                    break;
                                }
                            }

                            if (uiele != null)
                            {
                                if (uiele is Button)
                                {
                                    Grid.SetColumn(uiele, c);
                                    Grid.SetRow(uiele, r);

                                    // When a Button moves up from the start of the next row, the
                                    // row after r is removed.
                                    if (chg == 1)
                                    {
                                        bottomgrid.RowDefinitions.RemoveAt(r + 1);
                                        chg = 0;
                                    }

                                    // When the Button ends in row 0, columns to its right are
                                    // removed so the grid is no wider than what remains.
                                    if (r == 0)
                                    {
                                        for (int i = bottomgrid.ColumnDefinitions.Count - 1; i > c; i--)
                                        {
                                            bottomgrid.ColumnDefinitions.RemoveAt(i);
                                        }
                                    }
                                }
                                else
                                {
                                    Grid.SetColumn(uiele, c);
                                    Grid.SetRow(uiele, r);
                                }
                            }
                        }
                        stcol = 0;
                    }

                    // EnableSave is only called while more than one child remains in the grid.
                    if (bottomgrid.Children.Count > 1)
                    {
                        controller.EnableSave(sender, e);
                    }

                }
            }

        }

        /// <summary>
        /// Toggles between the value panel and the runtime panel; HasRunTimeParameter reports which
        /// one is showing.
        /// </summary>
        private void runtimeselect(object sender, RoutedEventArgs e)
        {
            if (runtimegrid.Visibility == Visibility.Collapsed)
            {
                widgetgrid.Visibility = Visibility.Collapsed;
                runtimegrid.Visibility = Visibility.Visible;
            }
            else
            {
                widgetgrid.Visibility = Visibility.Visible;
                runtimegrid.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
        #region IQueryWidget Members

        public JsonExpressionDTO returncurrentvalues()
        {
            JsonExpressionDTO vals = new JsonExpressionDTO();
            //Set the attribute
            vals.Attribute = presentation.Attribute.Id;

            // Find Correct Operation 
            String selectedoperator = operatorbox.SelectedItem as String;
            // The operator id is found by matching labels; if labels repeat the last match wins,
            // and with no match Operator is not set.
            if (presentation.Operators != null)
            foreach (OperatorDTO op in presentation.Operators)
            {
                if (op.Label == selectedoperator)
                {
                    vals.Operator = op.Id;
                }
            }

            // Set the values!
            vals.Values = new List<String>();
            // The text is sent as typed, in the "Nh Mm Ss" form when loaded from a stored value.
            vals.Values.Add(textBox.Text);
            vals.Variables = null;

            return vals;
        }

        public Boolean HasRunTimeParameter()
        {
            return runtimegrid.Visibility == Visibility.Visible;
        }
        #endregion

        #region Attributes
        /// <summary>
        /// The grid shared by all query widgets; this control removes itself from it and moves the
        /// widgets after it.
        /// </summary>
        private Grid bottomgrid;
        private QueryEditorController controller;
        private VariableDTO[] dat;
        private PresentationDTO presentation;
        private UIItemSetDTO allvals;
        #endregion
    }
}
