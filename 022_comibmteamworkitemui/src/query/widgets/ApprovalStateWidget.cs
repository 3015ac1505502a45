/*
 * Lets the user edit one approval-state condition of a query and turns it back into a
 * JsonExpressionDTO. The constructor stores its inputs and calls Updatedata, which fills the
 * operator list, fetches the project area's approval states to bind the listbox and adds one
 * checkbox per variable. Selection changes and removal call the controller's EnableSave.
 * closeattributebox takes the widget out of the shared bottom grid and shifts the following cells
 * back one place. returncurrentvalues converts the chosen operator, states and variables into ids.
 */
namespace com.ibm.team.workitem.ui.query.widgets
{
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui.wpf;
    using com.ibm.team.workitem.client;
    using com.ibm.team.workitem.client.internalimpl;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.editors.data;
    using com.ibm.team.workitem.ui.query.controller;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media.Animation;
    using com.ibm.team.workitem.ui.editors.presentation;

    /// <summary>
    /// Interaction logic for ApprovalStateWidget.xaml
    /// </summary>
    public partial class ApprovalStateWidget : UserControl
    {
        /// <summary>
        /// Grid shared with the other condition widgets; this widget sits in one of its cells and
        /// closeattributebox repacks it.
        /// </summary>
        private Grid bottomgrid;
        /// <summary>
        /// Value set for the attribute; its UiItems supply the ids written to the expression,
        /// matched to approval states by label.
        /// </summary>
        private UIItemSetDTO allvalues;
        private PresentationDTO presentation;
        /// <summary>
        /// Variables offered for the attribute, one checkbox each; Updatedata calls ToList on it,
        /// so it must not be null.
        /// </summary>
        private VariableDTO[] var;
        /// <summary>
        /// Approval states as fetched in Updatedata, in the same order as the list bound to the
        /// listbox; returncurrentvalues indexes it with positions taken from that list.
        /// </summary>
        private UIItemDTO[] approvalitems;
        private readonly QueryEditorData editordata;
        QueryEditorController controller;

        public ApprovalStateWidget(QueryEditorData data, ref Grid grid, UIItemSetDTO queryvalues, PresentationDTO present, string selected, string op, UIItemDTO[] attributevals, VariableDTO[] variables, QueryEditorController control)
        {
            this.InitializeComponent();
            editordata = data;
            this.controller = control;
            presentation = present;
            this.allvalues = queryvalues;
            var = variables;
            this.bottomgrid = grid;
            listbox.SelectionChanged += new SelectionChangedEventHandler(ListboxSelectionChanged);
            this.Updatedata(grid, queryvalues, present, selected, op, attributevals);
        }

        private void ListboxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            noofvalues.Text = "No. of values selected: " + listbox.SelectedItems.Count;
            this.controller.EnableSave(sender, e);
        }

        private void Updatedata(Grid grid, UIItemSetDTO queryvalues, PresentationDTO present, string selected, string op, UIItemDTO[] attributevals)
        {
            this.label.Text = present.Attribute.Label;
            int index = 0;
            this.operatorbox.SelectedIndex = 0;
            foreach (OperatorDTO operator1 in present.Operators)
            {
                this.operatorbox.Items.Add(operator1.Label);
                // Index 0 is always chosen first, and any later operator whose id equals op then
                // replaces it, so an unmatched op keeps the first operator. Example: ids a and b
                // with op b select index 0, then 1.
                if (operator1.Id == op || index == 0)
                {
                    this.operatorbox.SelectedIndex = index;
                }
                index++;
            }
            this.noofvalues.Text = "No. of values selected: " + listbox.SelectedItems.Count;
            // Approval states are fetched for the editor's project area with null as the second
            // argument; each becomes an ApprovalState holding its id and label.
            UIItemDTO[] array = WorkItemClient.DefaultInstance.GetApprovalStates(editordata.ProjectArea, null);
            this.approvalitems = array;

            List<ApprovalState> Approvalslist = new List<ApprovalState>();
            if (array != null && array.Length > 0)
            {
                foreach (UIItemDTO i in array)
                {
                    ApprovalState add = new ApprovalState(i.Id, i.Label, null);
                    Approvalslist.Add(add);
                }
            }


            // With no states fetched, DataContext is not assigned here and the listbox gets no
            // list from this method.
            if (Approvalslist != null && Approvalslist.Count > 0)
            {
                // ToList copies the references, so IndexOf on the bound list still finds the same
                // ApprovalState objects the listbox reports as selected.
                var templist = Approvalslist.ToList();
                listbox.DataContext = templist;
            }
            var varlist = var.ToList();
            if (varlist != null && varlist.Count > 0)
            {
                foreach (VariableDTO v in varlist)
                {
                    CheckBox checkboxitem = new CheckBox();
                    checkboxitem.Margin = new Thickness(10, 0, 10, 0);
                    checkboxitem.Content = v.Label;
                    checkboxitem.CommandParameter = v;
                    this.chkboxgrid.Children.Add(checkboxitem);
                }
            }
        }

        /// <summary>
        /// Removes this widget from bottomgrid and walks every cell after its old position in
        /// row-major order, moving whatever sits in the next cell (the next column, or column 0 of
        /// the following row) back into the current one; TextBlocks are never moved. Example with 3
        /// columns, widgets at (0,0) (0,1) (0,2) (1,0) and a button at (1,1): removing (0,1) moves
        /// (0,2) to (0,1), (1,0) to (0,2) and the button to (1,0).
        /// </summary>
        private void closeattributebox(object sender, RoutedEventArgs e)
        {
            if ((sender is Button))
            {
                ApprovalStateWidget grid = this;

                if (grid != null)
                {
                    // get the current posistion of the grid
                    int row = Grid.GetRow(grid);
                    int col = Grid.GetColumn(grid);

                    // remove the prior grid from the main query grid
                    int tempcol = col;
                    this.bottomgrid.Children.Remove(grid);


                    // move all grids up by one - place a grid in the previous grids spot
                    for (int tempRow = row; tempRow < this.bottomgrid.RowDefinitions.Count; tempRow++)
                    {
                        // The loop bounds re-read RowDefinitions and ColumnDefinitions on each
                        // pass, so definitions removed below shorten the walk.
                        for (int tempCol = tempcol; tempCol < this.bottomgrid.ColumnDefinitions.Count; tempCol++)
                        {
                            int newCol = tempCol + 1;
                            int newRow = tempRow;         // get the values of one col over and one row down
                            int remrow = 0;
                            // if we need to go back to the first column, then move down one row
                            if (newCol == this.bottomgrid.ColumnDefinitions.Count)
                            {
                                newCol = 0;
                                newRow = newRow + 1;
                                remrow = 1;
                            }

                            // get the name of the widget at that spot
                            UIElement copiedgrid = new UIElement();
                            // The search starts from a fresh UIElement. When no element occupies
                            // the next cell, the null check below still passes and the moves only
                            // touch that detached placeholder.
                            foreach (UIElement comp in this.bottomgrid.Children)
                            {
                                if (Grid.GetRow(comp) == newRow && Grid.GetColumn(comp) == newCol)
                                {
                                    if ((comp is TextBlock)) continue;
                                    copiedgrid = comp;
                                    break;
                                }
                            }

                            // if it exists, then move one behind 
                            if (copiedgrid != null)
                            {
                                // A Button also trims the layout. If it came from column 0 of the
                                // next row, that row (tempRow + 1) is deleted once the button
                                // moves up. If it lands in row 0, every column to its right is
                                // removed, counting down so indices stay valid. Example: with 3
                                // columns and the button moved to (0,1), column 2 is removed,
                                // leaving 2.
                                if ((copiedgrid is Button))
                                {

                                    // move back
                                    Grid.SetColumn(copiedgrid, tempCol);
                                    Grid.SetRow(copiedgrid, tempRow);
                                    //If add delete
                                    if (remrow == 1) { this.bottomgrid.RowDefinitions.RemoveAt(tempRow + 1); remrow = 0; }

                                    //has to be removed from top of stack always.     
                                    if (tempRow == 0)
                                    {
                                        for (int i = this.bottomgrid.ColumnDefinitions.Count - 1; i > tempCol; i--)
                                        {
                                            this.bottomgrid.ColumnDefinitions.RemoveAt(i);
                                        }
                                    }

                                }

                                else
                                {



                                    Grid.SetColumn(copiedgrid, tempCol);
                                    Grid.SetRow(copiedgrid, tempRow);
                                }
                            }
                        }
                        // Only the first row starts after the removed widget's column; later rows
                        // are scanned from column 0.
                        tempcol = 0;
                    }

                    if (this.bottomgrid.Children.Count > 1)
                    {
                        this.controller.EnableSave(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the VariableDTO of each checked box in panel order; it returns null rather than
        /// an empty list when the panel is empty or nothing is checked.
        /// </summary>
        public List<VariableDTO> updatevariables()
        {
            if (chkboxgrid.Children != null && chkboxgrid.Children.Count > 0)
            {
                var myCollection = chkboxgrid.Children;
                List<VariableDTO> vars = new List<VariableDTO>();
                foreach (var c in myCollection)
                {
                    if ((c is CheckBox))
                    {
                        if (((CheckBox)c).IsChecked == true)
                        {
                            var variableitem = ((CheckBox)c).CommandParameter as VariableDTO;
                            if (variableitem != null)
                                vars.Add(variableitem);
                        }
                    }
                }
                if (vars.Count > 0)
                {
                    return vars;
                }
            }
            return null;
        }

        public JsonExpressionDTO returncurrentvalues()
        {
            JsonExpressionDTO newd = new JsonExpressionDTO();
            newd.Attribute = this.presentation.Attribute.Id;
            // The operator id is found by matching the combobox label against the presentation's
            // operators. With no match the Operator stays unset, and if labels repeat the last
            // match wins.
            string whoselected = this.operatorbox.SelectedItem as string;
            foreach (OperatorDTO operatorDTO in this.presentation.Operators)
            {
                if (operatorDTO.Label == whoselected)
                {
                    newd.Operator = operatorDTO.Id;
                }
            }
            newd.Values = new List<string>();
            if (this.listbox.SelectedItems.Count > 0)
            {
                var dfg = this.listbox.SelectedItems;
                if (dfg != null && dfg.Count > 0)
                {
                    // Selected ApprovalState objects are mapped to their source items by position,
                    // and values are matched back to allvalues by label.
                    List<ApprovalState> states = this.listbox.DataContext as List<ApprovalState>;
                    foreach (ApprovalState state in dfg)
                    {
                        // Example: with states Pending and Approved bound in that order and
                        // Approved selected, position is 1 and approvalitems[1].Label is Approved.
                        // The id of every allvalues item labelled Approved is then added, while a
                        // label absent from allvalues adds nothing.
                        int position = states.IndexOf(state);
                        foreach (UIItemDTO uiItem in this.allvalues.UiItems)
                        {
                            if (uiItem.Label == this.approvalitems[position].Label)
                            {
                                newd.Values.Add(uiItem.Id);
                            }
                        }
                    }
                }
            }
            //if only variables are selected insert default value.
            if (newd.Values.Count == 0)
                newd.Values.Add("_YNh4MOlsEdq4xpiOKg5hvA");
            // Variables end up null when no checkbox is checked, since updatevariables returns
            // null then.
            newd.Variables = updatevariables();
            return newd;
        }

        // Has no runtime parameter implemented.
        public int hasparametervaluesfunction()
        {
            return 0;
        }
    }

}
