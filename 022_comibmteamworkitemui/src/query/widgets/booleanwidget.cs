/*
 * Edits one boolean condition of a query through an operator combobox and a true/false radio pair,
 * and implements IQueryWidget. The constructor gives the pair a fresh group name, hooks operator
 * and radio changes to the controller's EnableSave, and calls updatedata to fill the operators and
 * restore the saved choice. If the first variable is the parameter variable, a runtime textbox
 * replaces the radio panel, and runtimeselect toggles between the two. returncurrentvalues turns
 * the current state into a JsonExpressionDTO, and closeattributebox removes the widget from the
 * shared grid and shifts later cells back.
 */
namespace com.ibm.team.workitem.ui.query.widgets
{
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.query.controller;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for booleanwidget.xaml
    /// </summary>
    public partial class booleanwidget : System.Windows.Controls.UserControl, IQueryWidget
    {
        /// <summary>
        /// Variables for the attribute; only dat[0] is examined, so a non-null array must have at
        /// least one element.
        /// </summary>
        private VariableDTO[] dat;
        private Grid bottomgrid;
        private PresentationDTO presentation;
        private UIItemSetDTO allvals;
        private QueryEditorController controller;
        public booleanwidget(ref Grid grid, UIItemSetDTO queryvals, PresentationDTO present, string selected, string op, VariableDTO[] data, QueryEditorController control)
        {
            this.InitializeComponent();
            this.controller = control;
            // A unique group name keeps this widget's radio pair from joining the pair of
            // another boolean widget.
            var str = Guid.NewGuid().ToString();
            this.TrueRadio1.GroupName = this.FalseRadio1.GroupName = str;
            // Passing true registers for events already marked handled, so EnableSave still runs
            // when the radio button has handled the mouse-up itself.
            TrueRadio1.AddHandler(UIElement.MouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(EnableSave), true);
            FalseRadio1.AddHandler(UIElement.MouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(EnableSave), true);

            // The runtime textbox starts hidden; updatedata shows it only for the parameter
            // variable.
            this.runtimetextbox.Visibility = System.Windows.Visibility.Collapsed;
            this.operatorbox.SelectionChanged += new SelectionChangedEventHandler(operatorbox_SelectionChanged);
            this.bottomgrid = grid;
            this.presentation = present;
            allvals = queryvals;
            this.dat = data;
            this.updatedata(grid, queryvals, present, selected, op);
        }

        void operatorbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.controller.EnableSave(sender, e);
        }

        private void EnableSave(object sender, System.Windows.RoutedEventArgs e)
        {
            this.controller.EnableSave(sender, e);
        }

       

        private void updatedata(Grid grid, UIItemSetDTO queryvals, PresentationDTO present, string selected, string op)
        {
           
            //get the Attribute Name
            this.label.Text = present.Attribute.Label;

            int index = 0;
            this.operatorbox.SelectedIndex = 0;
          
                if (present.Operators != null)
                {
                    foreach (OperatorDTO operain in present.Operators)
                    {
                        //get operator name
                        this.operatorbox.Items.Add(operain.Label);
                        // The first operator is preselected, and an operator whose id equals op
                        // replaces it; null Operators leaves the combobox empty.
                        if (operain.Id == op || index == 0)
                        {
                            this.operatorbox.SelectedIndex = index;
                        }
                        index++;

                    }
                }
                // Only the exact lowercase strings true and false restore a choice; any other
                // value, including null, leaves both radios unchecked.
                if (selected == "true")
                {
                    this.TrueRadio1.IsChecked = true;
                }

                if (selected == "false")
                {
                    this.FalseRadio1.IsChecked = true;
                }
           
            // The parameter variable swaps the radio panel for the runtime textbox, which
            // HasRunTimeParameter then reports as true.
            if (this.dat != null && this.dat[0].Id == "parameterVariable")
            {
                this.runtimetextbox.Visibility = System.Windows.Visibility.Visible;
                this.wrappanel.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Removes this widget from bottomgrid and walks the cells after its old position row by
        /// row. At each cell it moves the element from the next cell, or from column 0 of the next
        /// row at the last column, back into the current one; TextBlocks stay put. Example with 2
        /// columns, widgets at (0,0) (0,1) and a button at (1,0): removing (0,0) moves (0,1) to
        /// (0,0) and the button to (0,1), after which row 1 is deleted.
        /// </summary>
        private void closeattributebox(object sender, RoutedEventArgs e)
        {
            if ((sender is Button))
            {
                booleanwidget grid = this;

                if (grid != null)
                {
                    // get the current posistion of the grid
                    int row = Grid.GetRow(grid);
                    int col = Grid.GetColumn(grid);

                    // remove the prior grid from the main query grid
                    int tempcol = col;
                    bottomgrid.Children.Remove(grid);


                    // move all grids up by one - place a grid in the previous grids spot
                    for (int tempRow = row; tempRow < this.bottomgrid.RowDefinitions.Count; tempRow++)
                    {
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
                            // Starting from a fresh UIElement means a missing element leaves that
                            // placeholder in place, so the null check passes and only the detached
                            // placeholder is moved.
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
                                // When the button wraps up from the next row, that now-empty row
                                // definition is removed. A button landing in row 0 removes every
                                // column to its right, counting down so indices stay valid.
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
                        // Rows after the first are scanned from column 0.
                        tempcol = 0;
                    }
                    // EnableSave is called only while bottomgrid still has more than one child.
                    if (this.bottomgrid.Children.Count > 1)
                    {
                        this.controller.EnableSave(sender, e);
                    }
                  
                }
            }
        }
       

        /// <summary>
        /// Each branch makes one of the radio panel and the runtime textbox visible and collapses
        /// the other, so after every call exactly one of them shows.
        /// </summary>
        private void runtimeselect(object sender, RoutedEventArgs e)
        {
            if (wrappanel.Visibility == System.Windows.Visibility.Visible)
            {
                wrappanel.Visibility = System.Windows.Visibility.Collapsed;
                runtimetextbox.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                runtimetextbox.Visibility = System.Windows.Visibility.Collapsed;
                wrappanel.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public JsonExpressionDTO returncurrentvalues()
        {
            JsonExpressionDTO newd = new JsonExpressionDTO();
            newd.Attribute = this.presentation.Attribute.Id;
            // The operator id comes from matching the selected label; it stays unset when nothing
            // matches or Operators is null.
            string whoselected = this.operatorbox.SelectedItem as string;
            if (this.presentation.Operators != null)
            foreach (OperatorDTO operatorDTO in this.presentation.Operators)
            {
                if (operatorDTO.Label == whoselected)
                {
                    newd.Operator = operatorDTO.Id;
                }
            }
            newd.Values = new System.Collections.Generic.List<string>();
            
                // The shared group name lets at most one radio be checked, so Values holds true,
                // false, or nothing when neither is set.
                if (TrueRadio1.IsChecked == true)
                {
                    newd.Values.Add("true");
                }
                if (FalseRadio1.IsChecked == true)
                {
                    newd.Values.Add("false");
                }

            

            // Variables are always sent as null; dat is not copied into the expression.
            newd.Variables = null;
            return newd;
        }

        public bool HasRunTimeParameter()
        {
            // True only while the runtime textbox is visible, whether shown by updatedata or by
            // runtimeselect.
            if (this.runtimetextbox.Visibility == Visibility.Visible) return true;
            else return false;
        }
    }
}
