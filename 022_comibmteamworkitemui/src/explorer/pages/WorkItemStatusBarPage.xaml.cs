using System.Windows.Controls;
using com.ibm.team.workitem.ui.explorer.quicksearch;
using com.ibm.team.workitem.ui.wrappers;
using System.Windows;

namespace com.ibm.team.workitem.ui.explorer.pages
{
    /// <summary>
    /// This class represents the Status Bar containing work item information seen at the top of the page
    /// </summary>
    public partial class WorkItemStatusBarPage : UserControl
    {
        private WorkItemExplorer control;

        public WorkItemStatusBarPage(WorkItemExplorer control)
        {
            this.control = control;
            // InitializeComponent creates statusBarGrid, so it must run before the grid is used.
            // QuickSearch is added after the CurrentWork display declared in XAML.
            InitializeComponent();
            com.ibm.team.workitem.ui.explorer.quicksearch.QuickSearch quickSearch = new explorer.quicksearch.QuickSearch();
            statusBarGrid.Children.Add(quickSearch);
        }
    }
}
