/*
 * Implements one AND/OR group of a work item query editor as a WPF control. Condition widgets sit
 * in bottomgrid in rows of up to three, ahead of the add-condition button, and nested groups sit
 * as rows of maingrid. A group is either built empty or rebuilt from a TermDTO. When rebuilt, each
 * attribute expression becomes a widget through the presentation and value lists in
 * QueryEditorData, and nested terms become nested Subconditions, all sharing one running index
 * passed by ref. New conditions start as an attribute picker, and choosing an attribute replaces
 * the picker with a widget built from server-supplied presentation and queryable values.
 * returntermexp turns the widgets and nested groups back into a Term, recursing through each child
 * group.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using System.Collections;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.repository.service.@internal;
using com.ibm.team.workitem.rest;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.repository.service;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.client.util;
using com.ibm.team.workitem.ui.explorer.internalimpl;
using com.ibm.team.workitem.ui.query.widgets;
using com.ibm.team.workitem.common;



namespace com.ibm.team.workitem.ui.query.controller
{
    /// <summary>
    /// Interaction logic for Subconditions.xaml
    /// </summary>
    public partial class Subconditions : UserControl, IQueryControlWidget
    {
        /// <summary>
        /// Shared editor state: the project area, the attribute tree for the picker, and the
        /// Presentationlist and Uiitemsetdto lists indexed by the running expression number.
        /// </summary>
        QueryEditorData data;
        /// <summary>
        /// Receives EnableSave notifications and is handed to every widget and nested group this
        /// control creates.
        /// </summary>
        QueryEditorController controller;
        WorkItemRetrievalStrategy RetrievalStrategy;
        /// <summary>
        /// flg is set to 1 only when displayallwidgets lets the first restored widget take column 0
        /// in place of conditiontextbox's text, which stops a column being added for it; it is
        /// reset right after that check. The row and col fields are shadowed by locals in the
        /// methods shown.
        /// </summary>
        int row, col, flg,co,c, removeflag;

        private string[] columnids = new string[] { "id", "owner", "summary", "internalState", "internalPriority", "internalSeverity", "modified" };
        private static string[] ColumnsToFetch = new string[] { "id", "summary", "internalPriority", "internalSeverity", "workItemType", "modified", "owner", "target","category", "creator", "internalState", "foundIn", "internalTags" };
        private string[] sortcolumns = new string[] { "modified" };
        private string[] sortdir = new string[] { "false" };
        private List<UserControl> listofwidgets = new List<UserControl>();

        /// <summary>
        /// Builds this group's Term. The operator comes from Title, where index 0 is And and any
        /// other index is Or. Then comes one AttributeExpression per IQueryWidget among
        /// bottomgrid's visual children, in child order, followed by the Term of every
        /// IQueryControlWidget child of tempmaingrid, which recurses through nested groups.
        /// Pickers, text and the add button are skipped because they are neither widget kind.
        /// </summary>
        Term runbyexpression(Grid tempmaingrid)
        {
            ITeamRepository top = data.ProjectArea.Parent;
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(top);
            IQueryRestService service = manager.GetModeledRestServiceInterface<IQueryRestService>();

            int count = VisualTreeHelper.GetChildrenCount(bottomgrid);

            Term term = new Term(Title.SelectedIndex == 0 ? Operator.And : Operator.Or);
            List<AttributeExpression> listadd = new List<AttributeExpression>();
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(bottomgrid, i);
               
                if (child is IQueryWidget)
                {
                    IQueryWidget iw = child as IQueryWidget;  
                    if(iw !=null)
                    { 
                    JsonExpressionDTO expression = iw.returncurrentvalues();
                    // QueryUtils turns the widget's attribute, operator, values and variables into
                    // the model expression that the Term holds.
                    listadd.Add(QueryUtils.CreateAttributeExpressionForParameters(expression.Attribute, expression.Operator, expression.Values, expression.Variables));
                    
                    }
                }
            }
            foreach(AttributeExpression expressions in listadd)
            {
                term.AddExpression(expressions);
            }
            count = VisualTreeHelper.GetChildrenCount(tempmaingrid);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(tempmaingrid, i);
                if (child is IQueryControlWidget)
                {
                    IQueryControlWidget subwidget = child as IQueryControlWidget;
                    // Each nested group contributes one sub-term, so the query tree mirrors the
                    // nesting of Subconditions controls.
                    term.AddExpression(subwidget.returntermexp());
                }
            }
            return term;
          
        }
        public Subconditions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the condition widget for one attribute, picking the class by the presentation's
        /// WidgetClass string. With selectedattribute set, as for a freshly picked attribute, the
        /// presentation and queryable values come from the server, archived values are excluded and
        /// no value is preselected. With selectedattribute null, as when restoring a saved query,
        /// pre and data.Uiitemsetdto[no] are used and selected becomes the initial value. An
        /// unknown widget class gives null, which both callers report with a message box before
        /// stopping.
        /// </summary>
        public object selectwidget(PresentationDTO pre, ref Grid gridtoadd, int no, string selected, string op, UIItemDTO[] attributevals, AttributeDTO selectedattribute,VariableDTO[] variables)
        {
            UserControl widg;
            PresentationDTO presentation= new PresentationDTO();
            UIItemSetDTO attributevalues = new UIItemSetDTO();
            string values="";
         if(selectedattribute!=null)
            {
                ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(data.ProjectArea.Parent);

               IWorkItemRestService service = manager
						.GetModeledRestServiceInterface<IWorkItemRestService>();
					// The lookup is scoped to the attribute id and the editor's project area.
					ParmsGetAllQueryableValues parms = new ParmsGetAllQueryableValues();
                    parms.attributeId = selectedattribute.Id;
                    parms.includeArchived = false;
                    parms.projectAreaItemId = data.ProjectArea.DTO.ItemId;
					presentation = QueryEditorClient.DefaultInstance.GetPresentation(selectedattribute.Id, data.ProjectArea, null);
					attributevalues =service.getAllQueryableValues(parms, null);
            }
         else
         {
             presentation = pre;
             attributevalues = data.Uiitemsetdto[no];
             values = selected;
         }
            // Matching is exact and case-sensitive on the full class name, and any other value
            // falls to default.
            switch (presentation.WidgetClass)
            {
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.ListWidget":
                    widg = new listwidget(ref gridtoadd, attributevalues, presentation, values,op, variables,this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.FilteredListWidget":
                    widg = new filteredwidget(ref gridtoadd, attributevalues, presentation, values, op, variables, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.ContributorWidget":
                    widg = new contributorwidget(data, ref gridtoadd, attributevalues, presentation, values, op, attributevals, variables, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.ProcessAreaWidget":
                    widg = new ProcessAreaWidget(ref gridtoadd, attributevalues, presentation, values, op, variables, attributevals, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.DateWidget":
                    widg = new datewidget(ref gridtoadd, attributevalues, presentation, values, op, variables, attributevals, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.TextWidget":
                    widg = new textwidget(ref gridtoadd, attributevalues, presentation, values, op, variables, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.BooleanWidget":
                    widg = new booleanwidget(ref gridtoadd, attributevalues, presentation, values, op, variables, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.DurationWidget":
                    widg = new durationwidget(ref gridtoadd, attributevalues, presentation, values, op, variables, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.MessageWidget":
                    widg = new messagewidget(ref gridtoadd, attributevalues, presentation, values, op, variables, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.TagWidget":
                    widg = new tagwidget(ref gridtoadd, attributevalues, presentation, values, op, variables, this.controller);
                    return widg;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.ApprovalStateWidget":
                    widg = new ApprovalStateWidget(data, ref gridtoadd, attributevalues, presentation, values, op, attributevals, variables, this.controller);
                    return widg;
                default: return null;
            }
        }

        /// <summary>
        /// Restores one saved condition. It builds the widget from pre and the value set at index
        /// no, places it in the add button's slot and moves the button one column right. Only the
        /// first value's Id is passed as the initial value. When the button reaches column 3 it
        /// wraps to column 0 of the last row, and a row is added first if the button was on
        /// bottomgrid's last row. Example: a widget placed at (row 0, col 2) pushes the button to
        /// (0,3); with one row, a second row is added and the button moves to (1,0).
        /// </summary>
        public void displayallwidgets(ref Grid gridtoadd, TermDTO term, int no, PresentationDTO pre, String op, UIItemDTO[] attributevals,VariableDTO[] variables, int count)
        {
            int col = Grid.GetColumn(addcondtbutton);
            int row = Grid.GetRow(addcondtbutton);
            // Non-empty text with the button at (0,1) means the group has no conditions yet, so
            // the widget takes column 0 and flg keeps a new column from being added for it.
            if (row == 0 && col == 1 && conditiontextbox.Text != "")
            {
                conditiontextbox.Text = "";
                col = 0; flg = 1;
            }
            string valuescurrent = "";
            // A condition with a null or empty value array starts with an empty value.
            if(term.AttributeExpressions[count].Values!=null && term.AttributeExpressions[count].Values.Length>0)
            {
                valuescurrent = term.AttributeExpressions[count].Values[0].Id;
            }
            else
            {
                valuescurrent = "";
            }

            UserControl newwidget = (UserControl)selectwidget(pre,ref gridtoadd, no,valuescurrent,op, attributevals,null,variables);
            if (newwidget == null)
            {
                MessageBox.Show("Widget class not created for this attribute widget class");
                return;
            }
            // On the first row each new widget needs its own grid column, while later rows reuse
            // the columns the first row created.
            if (row == 0 && flg == 0)
            {
                gridtoadd.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            flg = 0;
          
            Grid.SetColumn(newwidget, col);
            Grid.SetRow(newwidget, row);
            newwidget.Margin = new Thickness(5, 5, 5, 5);
            Grid.SetColumn(addcondtbutton, col + 1);
            gridtoadd.Children.Add(newwidget);
            if (Grid.GetColumn(addcondtbutton) >= 3)
            {
                if (Grid.GetRow(addcondtbutton) == (bottomgrid.RowDefinitions.Count - 1))
                {
                    gridtoadd.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                Grid.SetRow(addcondtbutton, (gridtoadd.RowDefinitions.Count - 1));
                Grid.SetColumn(addcondtbutton, 0);
                // When the wrap first creates the second row, the last column, which held the
                // button on row 0, is dropped because the button now sits on row 1.
                if (gridtoadd.RowDefinitions.Count - 1 == 1)
                {

                    gridtoadd.ColumnDefinitions.RemoveAt(gridtoadd.ColumnDefinitions.Count - 1);
                }
            }
        }
         
        public Subconditions(QueryEditorData editordata,QueryEditorController control)
        {
            InitializeComponent();

            data = editordata;
            this.controller = control;
        }
        /// <summary>
        /// Adds one nested group per TermDTO, each in a new auto-height bottom row of tempmaingrid.
        /// no is passed by ref so each nested constructor advances the shared index. This keeps the
        /// index in step with the lists in the order the terms are walked: a term's own expressions
        /// first, then its nested terms.
        /// </summary>
        public void displaysubwidgets(ref Grid tempmaingrid, TermDTO[] terms, ref int no)
        {
            foreach (TermDTO term in terms)
            {
                tempmaingrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Subconditions subcondition = new Subconditions(data, term, ref no,this.controller);

                // closebuttonclick removes the nested group from the parent grid stored in this
                // Tag.
                subcondition.maingrid.Tag = tempmaingrid;
                Grid.SetRow(subcondition, tempmaingrid.RowDefinitions.Count - 1);
                tempmaingrid.Children.Add(subcondition);
            }
        }
        /// <summary>
        /// refnum indexes data.Presentationlist and Uiitemsetdto across all groups, while count is
        /// the expression's position within this term. Example: a term with two expressions entered
        /// with refnum 3 uses entries 3 and 4 and leaves refnum at 5 for whatever is walked next.
        /// </summary>
        public void displayattributes(TermDTO term, ref int refnum)
        {
            int count = 0;
            
            PresentationDTO pre;
            foreach (AttributeExpressionDTO comp in term.AttributeExpressions)
            {
                pre = data.Presentationlist[refnum];
                displayallwidgets(ref bottomgrid,term,refnum, pre,comp.Operator.Id, comp.Values,comp.Variables, count);

                refnum = refnum + 1;
                co++;
                count++;
            }
        }
        /// <summary>
        /// Rebuilds a group from a saved TermDTO. Only the exact string "AND" selects And, and
        /// anything else, null included, selects Or. Attributes are restored before nested terms,
        /// so the shared index no is consumed in that order.
        /// </summary>
        public Subconditions(QueryEditorData editordata, TermDTO term, ref int no,QueryEditorController control)
        {
            data = editordata;
            this.controller = control;

            // InitializeComponent must run before Title, bottomgrid and maingrid are used below.
            InitializeComponent();
            if (term.Operator == "AND")
            {
                Title.SelectedIndex = 0;
            }
            else
                Title.SelectedIndex = 1;
            displayattributes(term, ref no);
            if (term.TermExpressions != null)
            {
                displaysubwidgets(ref maingrid, term.TermExpressions,ref no);
            }
        }

        // Listeners for components
        private void closebuttonclick(object sender, RoutedEventArgs e)
        {
            // When maingrid.Tag holds no Grid, nothing is removed and EnableSave is not called.
            if (sender is Button)
            {
                Grid tempmain = maingrid.Tag as Grid;
                if (tempmain != null)
                {
                    tempmain.Children.Remove(this);
                    this.controller.EnableSave(sender, e);
                }
            }
        }
        /// <summary>
        /// Handles OK in a New Condition picker. The button's Tag is the picker grid, whose row and
        /// column are kept so the new widget takes its place. The selected label is read from the
        /// picker's ListBox and matched to an attribute in data.TreeDto. It is then passed to
        /// selectwidget as selectedattribute, so presentation and values are fetched from the
        /// server and the index 0 is ignored there.
        /// </summary>
        public void chooseattribute(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Grid originalgrid = (sender as Button).Tag as Grid;
                int row = Grid.GetRow(originalgrid);
                int col = Grid.GetColumn(originalgrid);

                bottomgrid.Children.Remove(originalgrid);
                string selectedname = "";
                int count = VisualTreeHelper.GetChildrenCount(originalgrid);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(originalgrid, i);
                    if (child is ListBox)
                    {
                        ListBox listatrf = child as ListBox;
                        // SelectedItem is null when nothing is chosen, which the check below
                        // treats like an empty name.
                        selectedname = listatrf.SelectedItem as string;

                    }

                }
                if (selectedname != "" && selectedname!=null)
                {
                    AttributeDTO selectedattrib=new AttributeDTO();
                    TreeDTO[] items = data.TreeDto.Children;
                   
                    foreach (TreeDTO item in items)
                    {
                        AttributeDTO temp = item.Item;
                        // Labels are matched exactly, and the first tree item whose label
                        // equals the selected name wins. If nothing matches, selectedattrib
                        // stays a new empty AttributeDTO rather than null, so selectwidget still
                        // takes the server path.
                        if (temp != null && selectedname == temp.Label)
                        {
                            selectedattrib = temp;
                            break;
                        }

                    }
                    UserControl newwidget = selectwidget(null, ref bottomgrid, 0,selectedname,"",null,selectedattrib,null) as UserControl;
                    if (newwidget == null)
                    {
                        MessageBox.Show("Widget class not created for this attribute widget class");
                        return;
                    }
                    newwidget.Margin = new Thickness(5, 5, 5, 5);
                    Grid.SetColumn(newwidget, col);
                    Grid.SetRow(newwidget, row);
                    bottomgrid.Children.Add(newwidget);
                    this.controller.EnableSave(sender, e);
                }
                else
                    MessageBox.Show("No Attribute Selected");
            }
        }
        /// <summary>
        /// Adds a new empty group. The button's Tag is the picker grid, and two Parent steps reach
        /// the grid that receives a new auto-height row holding the new Subconditions. The new
        /// group's close button removes it from this group's maingrid. Nothing is added if the
        /// second step does not yield a Grid.
        /// </summary>
        public void andorclick(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Grid maingrid = (sender as Button).Tag as Grid;
                Grid topgrid = (maingrid).Parent as Grid;
                Grid parent = (topgrid).Parent as Grid;
                if (parent != null)
                {
                    parent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    Subconditions subcondition = new Subconditions(data,this.controller);
                    
                    subcondition.maingrid.Tag = this.maingrid;
                    Grid.SetRow(subcondition, parent.RowDefinitions.Count - 1);
                    parent.Children.Add(subcondition);
                }
            }
        }
        /// <summary>
        /// Removes a picker and shifts every later cell back one slot in reading order. Each slot
        /// (i,j) pulls in the first non-TextBlock child found in the next slot, which is (i,j+1),
        /// or (i+1,0) when j+1 equals the column count. When the add button is pulled back across a
        /// row, the emptied row i+1 is removed, and on row 0 the columns right of the button are
        /// removed too. Example with three columns and a picker at (0,1): the child at (0,2) moves
        /// to (0,1), then the child at (1,0) moves to (0,2).
        /// </summary>
        private void close_click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Grid originalgrid = (sender as Button).Tag as Grid;
                if (originalgrid != null)
                {
                    int row = Grid.GetRow(originalgrid);
                    int col = Grid.GetColumn(originalgrid);
                    int colori = col;
                    int rowori = row;
                    bottomgrid.Children.Remove(originalgrid);
                    for (int i = row; i < bottomgrid.RowDefinitions.Count; i++)
                    {
                        for (int j = colori; j < bottomgrid.ColumnDefinitions.Count; j++)
                        {
                            int newindex = j + 1;
                            int indexr = i;
                            int removerecord = 0;
                            if (newindex == bottomgrid.ColumnDefinitions.Count)
                            {
                                newindex = 0; indexr = indexr + 1; removerecord = 1;
                            }
                            // ui starts as a detached element, not null, so when the next slot is
                            // empty the moves below touch only that element and leave the grid
                            // unchanged.
                            UIElement ui = new UIElement();
                            foreach (UIElement child in bottomgrid.Children)
                            {
                                // TextBlock children are left where they are and never pulled into
                                // an earlier slot.
                                if ((Grid.GetRow(child) == indexr) && Grid.GetColumn(child) == newindex && !(child is TextBlock))
                                {

                                    ui = child; break;
                                }
                            }

                            if (ui != null)
                            {
                                if (ui is Button)
                                {
                                    Grid.SetColumn(ui, j); Grid.SetRow(ui, i);
                                    if (removerecord == 1)
                                    {
                                        bottomgrid.RowDefinitions.RemoveAt(i + 1);
                                        removerecord = 0;
                                    }
                                    if (i == 0)
                                    {
                                        for (int k = bottomgrid.ColumnDefinitions.Count - 1; k > j; k--)
                                        {
                                            bottomgrid.ColumnDefinitions.RemoveAt(k);
                                        }
                                    }
                                }
                                else
                                {

                                    Grid.SetColumn(ui, j);
                                    Grid.SetRow(ui, i);
                                }
                            }
                        }
                        // Rows after the first are scanned from column 0.
                        colori = 0;


                    }
                    // EnableSave is called only while more than one child remains in bottomgrid.
                    if(bottomgrid.Children.Count>1)
                    this.controller.EnableSave(sender, e);
                    
                }
            }
        }

        /// <summary>
        /// Fills a New Condition picker as a grid of two columns and five rows. The header and
        /// close X go in row 0, the attribute list in row 2, OK in row 3 and add And/OR in row 4.
        /// Each button's Tag is the picker grid itself, which is how close_click, chooseattribute
        /// and andorclick find it. The list holds the labels of the attribute items directly under
        /// data.TreeDto, and it stays empty if the tree or its children are missing.
        /// </summary>
        private  void initializelistbox(ref Grid newlistbox)
        {

            newlistbox.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            newlistbox.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            newlistbox.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            newlistbox.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            newlistbox.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            newlistbox.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            newlistbox.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TextBlock disp = new TextBlock();
            disp.Text = "New Condition ";
            disp.Foreground = Brushes.White;
            disp.Background = Brushes.Transparent;
            disp.FontWeight = FontWeights.Bold;
            disp.Margin = new Thickness(5, 5, 5, 5);
            newlistbox.Background = Brushes.LightSteelBlue;

            Button close = new Button();
            close.Height = 20;
            close.Width = 20;
            close.Content = "X";
            close.Background = Brushes.Transparent;
            close.BorderBrush = Brushes.Transparent;
            close.Foreground = Brushes.Red;
            close.FontWeight = FontWeights.UltraBold;
            close.HorizontalAlignment = HorizontalAlignment.Right;
            close.Click += new RoutedEventHandler(close_click);
            close.Tag = newlistbox;
            Grid.SetColumn(close, 1);
            Grid.SetRow(close, 0);
            ListBox templistbox = new ListBox();

            Button addbutton = new Button();
            addbutton.MinHeight = 20;
            addbutton.Content = "OK";
            addbutton.Click += new RoutedEventHandler(chooseattribute);

            addbutton.Tag = newlistbox;
            ArrayList list = new ArrayList();

            if (data.TreeDto != null && data.TreeDto.Children != null && data.TreeDto.Children.Length > 0)
            {
                foreach (TreeDTO child in data.TreeDto.Children)
                {
                    if (child.Item != null && child.Item is AttributeDTO)
                    {
                        AttributeDTO attrdto = child.Item;
                        templistbox.Items.Add(attrdto.Label);
                    }
                }


            }
            // The labels are copied out, sorted with ArrayList's default comparer, which uses
            // current-culture string order, and added back in sorted order.
            foreach(object itemlb in templistbox.Items)
            {
                list.Add(itemlb);
            }
            templistbox.Items.Clear();

            list.Sort();
            foreach (object itemadd in list)
            {
                templistbox.Items.Add(itemadd);
            }


            templistbox.Width = 250;
            templistbox.Height = 200;
            templistbox.Margin = new Thickness(5, 5, 5, 5);

            Button andor = new Button();
            
            andor.Content = "add And/OR";
            andor.Click += new RoutedEventHandler(andorclick);
            andor.MinHeight = 20;
            andor.Tag = newlistbox;

            Grid.SetColumn(disp, 0);
            Grid.SetRow(disp, 0);
            Grid.SetColumn(addbutton, 0);
            Grid.SetRow(addbutton, 3);
            Grid.SetRow(templistbox, 2);
            Grid.SetColumn(templistbox, 0);
            Grid.SetRow(andor, 4);
            Grid.SetColumn(andor, 0);
            newlistbox.Children.Add(disp);
            newlistbox.Children.Add(close);
            newlistbox.Children.Add(templistbox);
            newlistbox.Children.Add(addbutton);
            newlistbox.Children.Add(andor);


        }
        /// <summary>
        /// Inserts a New Condition picker where the next condition goes, using the same slot rules
        /// as displayallwidgets. While conditiontextbox has text, the picker takes column 0 of the
        /// last row, the text is cleared and the add button stays put. Otherwise the picker takes
        /// the button's column and the button moves right, with a column added when on row 0. The
        /// wrap at column 3 matches displayallwidgets.
        /// </summary>
        private void addcondtevent(object sender, RoutedEventArgs e)
        {
            Grid newlistbox = new Grid();
            initializelistbox(ref newlistbox);
            newlistbox.Margin = new Thickness(5, 5, 5, 5);
            if (conditiontextbox.Text != "")
            {

                Grid.SetColumn(newlistbox, 0);
                Grid.SetRow(newlistbox, bottomgrid.RowDefinitions.Count - 1);
                bottomgrid.Children.Add(newlistbox);
                conditiontextbox.Text = "";
            }
            else
            {
                Grid.SetRow(newlistbox, bottomgrid.RowDefinitions.Count - 1);
                Grid.SetColumn(newlistbox, Grid.GetColumn(addcondtbutton));
                bottomgrid.Children.Add(newlistbox);

                if (Grid.GetRow(addcondtbutton) == 0)
                {
                    bottomgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    Grid.SetColumn(addcondtbutton, bottomgrid.ColumnDefinitions.Count - 1);
                    Grid.SetRow(addcondtbutton, bottomgrid.RowDefinitions.Count - 1);
                }
                else
                {
                    Grid.SetColumn(addcondtbutton, Grid.GetColumn(addcondtbutton) + 1);
                    Grid.SetRow(addcondtbutton, bottomgrid.RowDefinitions.Count - 1);
                }
            }
            if (Grid.GetColumn(addcondtbutton) >= 3)
            {
                if (Grid.GetRow(addcondtbutton) == (bottomgrid.RowDefinitions.Count - 1))
                {
                    bottomgrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                Grid.SetRow(addcondtbutton, (bottomgrid.RowDefinitions.Count - 1));
                Grid.SetColumn(addcondtbutton, 0);
                if (bottomgrid.RowDefinitions.Count - 1 == 1)
                {

                    bottomgrid.ColumnDefinitions.RemoveAt(bottomgrid.ColumnDefinitions.Count - 1);
                }

            }
        }

        private void UserControlToolTip_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// IQueryControlWidget entry point: a parent group calls this on each nested group, which
        /// then reads its own maingrid in turn.
        /// </summary>
        public Term returntermexp()
        {
          return  runbyexpression(maingrid);
        }
    }
}
