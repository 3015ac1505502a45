/*
 * Lets the user build one query condition for an attribute whose values are typed into a text box
 * as comma-separated text. The control shows the attribute label, an operator combo box, the text
 * box inside a list grid, and a runtime panel that can take that grid's place. The constructor
 * keeps the shared grid, the presentation, the value set, the variables and the controller, then
 * calls updatedata to fill the combo box and the text box. Changes to the operator or the text
 * box, and removal from the grid, call the controller's EnableSave. returncurrentvalues splits the
 * text on commas into the values of a JsonExpressionDTO.
 */
namespace com.ibm.team.workitem.ui.query.widgets
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.query.controller;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for tagwidget.xaml
    /// </summary>
    public partial class tagwidget : UserControl, IQueryWidget
    {
        /// <summary>
        /// The grid shared with sibling widgets. closeattributebox moves later cells back into the
        /// space this widget leaves.
        /// </summary>
        private Grid bottomgrid;
        private QueryEditorController controller;

        /// <summary>
        /// The variables given at construction. updatedata reads only the first entry's Id.
        /// </summary>
        private VariableDTO[] dat;

        /// <summary>
        /// Supplies the attribute Id and the operator label/Id pairs that returncurrentvalues
        /// reads.
        /// </summary>
        private PresentationDTO presentation;
        private UIItemSetDTO allvals;

        /// <summary>
        /// Initializes a new instance of the <see cref="tagwidget"/> class.
        /// </summary>
        /// <param name="grid">
        /// A reference to the grid.
        /// </param>
        /// <param name="queryvals">
        /// The query values.
        /// </param>
        /// <param name="present">
        /// The present.
        /// </param>
        /// <param name="selected">
        /// The selected.
        /// </param>
        /// <param name="data">
        /// The data used for populating.
        /// </param>
        public tagwidget(ref Grid grid, UIItemSetDTO queryvals, PresentationDTO present, string selected, string op, VariableDTO[] data, QueryEditorController control)
        {
            // Must come before the other lines, since it creates the named XAML elements they use.
            this.InitializeComponent();
            this.controller = control;
            // Collapsed by default, so that only updatedata or runtimeselect can show it.
            this.runtimegrid.Visibility = Visibility.Collapsed;
            // The text box's SelectionChanged event is routed to this handler, which takes plain
            // RoutedEventArgs.
            this.WidgettextBox.SelectionChanged += this.WidgettextBox_TextChanged;
            // Subscribed before updatedata, with the controller already set, so the operator
            // preselection during population already reaches EnableSave.
            this.operatorbox.SelectionChanged += this.operatorbox_SelectionChanged;
            this.bottomgrid = grid;
            this.presentation = present;
            this.allvals = queryvals;
            this.dat = data;
            this.updatedata(grid, queryvals, present, selected, op);
            
        }

        private void operatorbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.controller.EnableSave(sender, e);
        }

        private void WidgettextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            this.controller.EnableSave(sender, e);
        }

        /// <summary>
        /// The updatedata.
        /// </summary>
        /// <param name="grid">
        /// The grid.
        /// </param>
        /// <param name="queryvals">
        /// The queryvals.
        /// </param>
        /// <param name="present">
        /// The present.
        /// </param>
        /// <param name="selected">
        /// The selected.
        /// </param>
        private void updatedata(
            Grid grid, UIItemSetDTO queryvals, PresentationDTO present, string selected, string op)
        {
            this.label.Text = present.Attribute.Label;
            // Index 0 is the default when no operator Id equals op; it is set again as the first
            // item is added.
            this.operatorbox.SelectedIndex = 0;
            int z = 0;
            // A null Operators leaves the combo box empty, and returncurrentvalues then finds no
            // operator Id.
            if (present.Operators != null)
                foreach (var x in present.Operators)
                {
                    this.operatorbox.Items.Add(x.Label);
                    // Matches op by Id, as ProcessAreaWidget does.
                    if (x.Id == op || z == 0) this.operatorbox.SelectedIndex = z;
                    ++z;
                }
            // selected is shown as it is, so a comma-separated string here is split into values
            // again by returncurrentvalues.
            this.WidgettextBox.Text = selected;

            // When variables are given and the first has Id "parameterValue", the list grid is
            // hidden and the runtime panel is shown. A non-null array needs at least one entry
            // here.
            if (this.dat != null && this.dat[0].Id == "parameterValue")
            {
                this.ListMainGrid.Visibility = Visibility.Collapsed;
                this.runtimegrid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The closeattributebox.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void closeattributebox(object sender, RoutedEventArgs e)
        {
            // Only a Button sender is handled.
            if (sender as Button != null)
            {
                tagwidget widget;
                widget = this;
                if (widget != null)
                {
                    int rowno = Grid.GetRow(widget);
                    int colno = Grid.GetColumn(widget);
                    int saveval = colno;

                    this.bottomgrid.Children.Remove(widget);

                    // Shifts every later element back one cell in row-major order, as
                    // ProcessAreaWidget does. Each cell takes the element of (a, b + 1), or of (a
                    // + 1, 0) past the last column, with the bounds read again as definitions are
                    // removed. Example with 2 columns and the widget at (0, 0): (0, 1) moves to
                    // (0, 0), then (1, 0) moves to (0, 1).
                    for (int a = rowno; a < this.bottomgrid.RowDefinitions.Count; a++)
                    {
                        for (int b = saveval; b < this.bottomgrid.ColumnDefinitions.Count; b++)
                        {
                            int c = b + 1;
                            int d = a;
                            int grid = 0;
                            if (c == this.bottomgrid.ColumnDefinitions.Count)
                            {
                                c = 0;
                                d++;
                                grid = 1;
                            }
                            // When no non-TextBlock child is in the next cell, this stays a new
                            // UIElement outside the grid, so the moves below affect nothing on
                            // screen.
                            var tempnewcolumn = new UIElement();
                            foreach (UIElement child in this.bottomgrid.Children)
                            {
                                if (Grid.GetRow(child) == d)
                                {
                                    if (Grid.GetColumn(child) == c)
                                    {
                                        if (!(child is TextBlock))
                                        {
                                            tempnewcolumn = child; 
                                            break;
                                        }
                                    }
                                }
                            }
                            if (tempnewcolumn != null)
                            {
                                // Moving a Button back drops the row it left after a wrap and, in
                                // row 0, every column after b.
                                if (tempnewcolumn is Button)
                                {
                                    Grid.SetColumn(tempnewcolumn, b);
                                    Grid.SetRow(tempnewcolumn, a);

                                    if (grid == 1)
                                    {
                                        this.bottomgrid.RowDefinitions.RemoveAt(a + 1);
                                        grid = 0;
                                    }

                                    if (a == 0)
                                    {
                                        for (int i = this.bottomgrid.ColumnDefinitions.Count - 1; i > b; i--)
                                        {
                                            this.bottomgrid.ColumnDefinitions.RemoveAt(i);
                                        }
                                    }
                                }
                                else
                                {
                                    Grid.SetColumn(tempnewcolumn, b);
                                    Grid.SetRow(tempnewcolumn, a);
                                }
                            }
                        }

                        saveval = 0;
                    }
                    // EnableSave is called only when more than one child remains.
                    if (this.bottomgrid.Children.Count > 1)
                    {
                     this.controller.EnableSave(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles between the list grid and the runtime panel; afterward exactly one of the two is
        /// visible.
        /// </summary>
        private void runtimeselect(object sender, RoutedEventArgs e)
        {
            if (this.runtimegrid.Visibility == Visibility.Collapsed)
            {
                this.ListMainGrid.Visibility = Visibility.Collapsed;
                this.runtimegrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.ListMainGrid.Visibility = Visibility.Visible;
                this.runtimegrid.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// The returncurrentvalues.
        /// </summary>
        /// <returns>
        /// </returns>
        public JsonExpressionDTO returncurrentvalues()
        {
            var jsonExpressionDto = new JsonExpressionDTO();
            jsonExpressionDto.Attribute = this.presentation.Attribute.Id;

            // The operator Id is found by matching labels. The last match wins, and with no match
            // Operator keeps its default.
            var optemp = this.operatorbox.SelectedItem as string;
            if (this.presentation.Operators != null)
            foreach (var j in this.presentation.Operators)
            {
                if (j.Label == optemp)
                    jsonExpressionDto.Operator = j.Id;
            }
            jsonExpressionDto.Values = new List<string>();
            // Splits on commas with no trimming: "a, b" gives "a" and " b", and empty text gives
            // one empty string. The result replaces the list created just above.
            string[] val = this.WidgettextBox.Text.Split(',');
            jsonExpressionDto.Values = System.Linq.Enumerable.ToList(val);
            jsonExpressionDto.Variables = null;
            return jsonExpressionDto;
        }

        /// <summary>
        /// Returns true while the runtime panel is visible.
        /// </summary>
        public bool HasRunTimeParameter()
        {
            return this.runtimegrid.Visibility == Visibility.Visible;
        }
    }
}
