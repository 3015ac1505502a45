/*
 * Lets the user build one query condition for an attribute whose values are picked from a list.
 * The control shows the attribute label, an operator combo box, a list box of UIItemDTO entries,
 * and a runtime panel that can take the list's place. The constructor keeps the shared grid, the
 * variables, the presentation and the controller, then calls updatedata to fill the controls from
 * the DTOs. Changes to the operator, to the list selection or to the grid layout call the
 * controller's EnableSave. returncurrentvalues maps what is shown back to Ids in a
 * JsonExpressionDTO, and HasRunTimeParameter reports which panel is showing.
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

    /// <summary>
    /// Interaction logic for ProcessAreaWidget.xaml
    /// </summary>
    public partial class ProcessAreaWidget : UserControl, IQueryWidget
    {
        /// <summary>
        /// The grid that holds this widget among its siblings. closeattributebox removes the widget
        /// from it and moves each later cell back one place.
        /// </summary>
        private Grid bottomgrid;

        /// <summary>
        /// The variables passed at construction. updatedata reads only the Id of the first entry,
        /// to decide whether to start on the runtime panel.
        /// </summary>
        private VariableDTO[] var;

        /// <summary>
        /// Receives EnableSave calls when the operator, the list selection or the grid layout
        /// changes.
        /// </summary>
        private QueryEditorController controller;
        /// <summary>
        /// Supplies the attribute Id and the operator label/Id pairs that returncurrentvalues uses
        /// to turn the shown operator label back into its Id.
        /// </summary>
        private PresentationDTO presentation;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessAreaWidget"/> class.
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
        public ProcessAreaWidget(ref Grid grid, UIItemSetDTO queryvals, PresentationDTO present, string selected, string op, VariableDTO[] variables, UIItemDTO[] attributevals, QueryEditorController control)
        {
            // Must run first, because it creates the named XAML elements that every following line
            // uses.
            this.InitializeComponent();
            this.bottomgrid = grid;
            // Collapsed here as the default, so updatedata shows the runtime panel only when the
            // first variable calls for it.
            this.runtimegrid.Visibility = Visibility.Collapsed;
            this.var = variables;
            this.presentation = present;
            this.controller = control;
            // Subscribed before updatedata, with the controller already set, so preselecting an
            // operator during population already raises this handler and reaches EnableSave.
            this.operatorbox.SelectionChanged += this.operatorbox_SelectionChanged; 
            this.updatedata(grid, queryvals, present, selected, op, attributevals);
        }


        private void operatorbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.controller.EnableSave(sender, e);
        }

        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the count label in step with the selection; updatedata writes the first value
            // of this label.
            this.noofvalues.Text = "No of values selected: " + this.listbox.SelectedItems.Count;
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
            Grid grid, UIItemSetDTO queryvals, PresentationDTO present, string selected, string op, UIItemDTO[] attributevals)
        {
            // present, present.Attribute and present.Operators are used without checks, so all
            // three must be non-null here.
            this.label.Text = present.Attribute.Label;
            // Index of the operator being added, so the one whose Id equals op is preselected;
            // with no match the box is left unselected.
            int z = 0;
            foreach(var x in present.Operators)
            {
                this.operatorbox.Items.Add(x.Label);
                if (x.Id == op) this.operatorbox.SelectedIndex = z;
                ++z;
            }

            // When variables are given and the first has Id "parameterVariable", the list and its
            // count are hidden and the runtime panel is shown instead. A non-null array needs at
            // least one entry here.
            if (this.var != null && this.var[0].Id == "parameterVariable")
            {
                this.listbox.Visibility = Visibility.Collapsed;
                this.noofvalues.Visibility = Visibility.Collapsed;
                this.runtimegrid.Visibility = Visibility.Visible;
            }

            {
                // Labels go into Items here; WPF throws when ItemsSource is set while Items is
                // not empty, so Items is cleared before ItemsSource is set below.
                int y = 0;
                // queryvals itself is used without a check; only a null UiItems is skipped.
                if (queryvals.UiItems != null)
                {
                    foreach (UIItemDTO x in queryvals.UiItems)
                    {
                        this.listbox.Items.Add(x.Label);
                        if (selected == x.Id) this.listbox.SelectedIndex = y;
                        ++y;
                    }
                }
            }
            // Entries from attributevals become the list's real items. A null array leaves the
            // list empty.
            if (attributevals != null)
                foreach (UIItemDTO x in attributevals)
                {
                    this.values.Add(x);
                }
            this.listbox.Items.Clear();
            // From here on, Items reflects values, so SelectedItems holds UIItemDTO objects, as
            // returncurrentvalues expects.
            this.listbox.ItemsSource = this.values;

            {
                int y = 0;
                // The selection is made again against the UIItemDTO entries, matching selected by
                // Id. y grows for every item, not only for a match, so it stays equal to the
                // item's index. For example, with Ids A, B, C and selected B, index 1 is selected.
                // Setting SelectedIndex replaces any earlier selection, so with duplicate Ids the
                // last match is kept.
                foreach (UIItemDTO x in this.listbox.Items)
                {
                    if (selected == x.Id)
                        this.listbox.SelectedIndex = y; ++y;
                }
            }
            // Makes each UIItemDTO entry display its Label rather than its ToString text.
            this.listbox.DisplayMemberPath = "Label";
            this.noofvalues.Text = "No of values Selected: " + this.listbox.SelectedItems.Count;
        }
        /// <summary>
        /// The backing list for the list box's ItemsSource. Its initializer runs before the
        /// constructor body, so the list exists when updatedata adds to it.
        /// </summary>
        private List<UIItemDTO> values = new List<UIItemDTO>();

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
            // Only a Button sender is handled; any other sender leaves the grid untouched.
            if (sender as Button != null)
            {
                ProcessAreaWidget widget;
                widget = this;
                if (widget != null)
                {
                    // The widget's cell is read before the widget is removed, because the shift
                    // starts from that cell.
                    int rowno = Grid.GetRow(widget);
                    int colno = Grid.GetColumn(widget);
                    int saveval = colno;

                    this.bottomgrid.Children.Remove(widget);

                    // Every later element moves back one cell in row-major order. Each cell (a, b)
                    // from the freed one onward takes the element of the next cell, which is (a, b
                    // + 1), or (a + 1, 0) past the last column. Both loop bounds are read again on
                    // each pass, because definitions may be removed along the way. Example with 3
                    // columns and the widget at (0, 1): (0, 2) moves to (0, 1), then (1, 0) moves
                    // to (0, 2).
                    for (int a = rowno; a < this.bottomgrid.RowDefinitions.Count; a++)
                    {
                        for (int b = saveval; b < this.bottomgrid.ColumnDefinitions.Count; b++)
                        {
                            int c = b + 1;
                            int d = a;
                            int grid = 0;
                            // The next cell wraps to column 0 of the following row. grid records
                            // the wrap, so a Button moved up can take its old row definition with
                            // it.
                            if (c == this.bottomgrid.ColumnDefinitions.Count)
                            {
                                c = 0;
                                d++;
                                grid = 1;
                            }

                            // When no matching child sits in the next cell, this stays a new
                            // UIElement outside the grid, and setting its row and column below
                            // changes nothing on screen.
                            var tempnewcolumn = new UIElement();

                            foreach (UIElement child in this.bottomgrid.Children)
                            {
                                if (Grid.GetRow(child) == d)
                                {
                                    if (Grid.GetColumn(child) == c)
                                    {
                                        // TextBlock children are passed over, so the first other
                                        // element in the cell is the one moved.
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
                                // Moving a Button back also shrinks the grid. After a wrap, the
                                // row the Button left is removed, and in row 0 every column after
                                // b is removed.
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

                        // Rows after the first processed row are shifted starting from column 0.
                        saveval = 0;
                    }

                    // EnableSave is called only when more than one child remains after the
                    // removal.
                    if (this.bottomgrid.Children.Count > 1)
                    { 
                      this.controller.EnableSave(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// The returncurrentvalues.
        /// </summary>
        /// <returns>
        /// </returns>
        public JsonExpressionDTO returncurrentvalues()
        {
            // Builds the condition from what is shown now: the attribute Id, the operator Id and
            // the selected value Ids, with Variables set to null.
            JsonExpressionDTO jsonExpressionDto = new JsonExpressionDTO();
            jsonExpressionDto.Attribute = this.presentation.Attribute.Id;
            var optemp = this.operatorbox.SelectedItem as string;
            // The combo box holds labels, so the operator Id is found by label. If two operators
            // share a label, the last one wins; with no match, Operator keeps its default.
            foreach (var j in this.presentation.Operators)
            {
                if (j.Label == optemp)
                    jsonExpressionDto.Operator = j.Id;
            }

            jsonExpressionDto.Values = new List<string>();

            // Each selected UIItemDTO from values contributes its Id. With nothing selected,
            // Values stays empty.
            if (this.listbox.SelectedItems.Count > 0)
            {
                var val = this.listbox.SelectedItems;
                if (val != null && val.Count > 0)
                {
                    foreach (UIItemDTO a in val)
                    {
                        jsonExpressionDto.Values.Add(a.Id);
                    }
                }
            }
            jsonExpressionDto.Variables = null;
            return jsonExpressionDto;
        }

        /// <summary>
        /// Toggles between the list with its count and the runtime panel, so that exactly one of
        /// the two is visible afterward.
        /// </summary>
        private void runtimeselect(object sender, RoutedEventArgs e)
        {
            if (this.runtimegrid.Visibility == Visibility.Collapsed)
            {
                this.listbox.Visibility = Visibility.Collapsed;
                this.noofvalues.Visibility = Visibility.Collapsed;
                this.runtimegrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.listbox.Visibility = Visibility.Visible;
                this.noofvalues.Visibility = Visibility.Visible;
                this.runtimegrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns true while the runtime panel is shown, whether updatedata or runtimeselect
        /// showed it.
        /// </summary>
        public bool HasRunTimeParameter()
        {
            return this.runtimegrid.Visibility == Visibility.Visible;
        }
    }
}
