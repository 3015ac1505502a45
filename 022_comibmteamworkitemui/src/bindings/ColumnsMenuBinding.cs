/*
 * Drives the toolbar's columns submenu for the explorer's current query. The first execution fills
 * the submenu with one checkable item per attribute column of the project area, checked where the
 * query view already shows that column, and opens it; later executions reuse those items until
 * ResetColumnsMenu clears them. Clicking an item toggles the column in a dictionary of visible
 * columns, writes that set back into the current query's view and asks the explorer to update.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.ui.utils.comparer;
using com.ibm.team.workitem.ui.utils.editableProperties;
using com.ibm.team.foundation.ui;
using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;

namespace com.ibm.team.workitem.ui.bindings
{
    public class ColumnsMenuBinding : CommandBinding
    {
        private readonly WorkItemExplorer control;      
		/// <summary>
		/// True once the submenu items exist; ContributeColumnsMenuItems skips rebuilding while it
		/// stays true.
		/// </summary>
		private Boolean installedColumnMenu;
        /// <summary>
        /// Columns currently shown, keyed by attribute id; rebuilt from the query view when the
        /// menu is installed and edited in place by ToggleColumn.
        /// </summary>
        private Dictionary<String, QueryViewColumn> queryViewColumns;
		/// <summary>
		/// Menu item for each attribute id so ToggleColumn can update its check mark; when ids
		/// repeat, only the first item is kept.
		/// </summary>
		private Dictionary<String, MenuItem> availableMenuItems;
        
        public ColumnsMenuBinding(WorkItemExplorer control)
		{
            this.control = control;
			this.Command = WorkItemCommands.ColumnsMenu;
            this.CanExecute += CmdCanExecute_ColumnsMenu;
			this.Executed += CmdExecuted_ColumnsMenu;            
		}
        
		public void CmdExecuted_ColumnsMenu(object sender, ExecutedRoutedEventArgs e)
		{
			// The submenu is opened only when items exist; if no columns were available the menu
			// stays closed and a later execution tries the build again.
			Boolean hasAttributeColumns = ContributeColumnsMenuItems();
			if(hasAttributeColumns) {			
			    ShowSubMenu();            
			}
            e.Handled = true;
		}

        public void CmdCanExecute_ColumnsMenu(object sender, CanExecuteRoutedEventArgs e)
        {
            Boolean canExecute = false;
            IWorkItemQuery workItemQuery = control.GetCurrentInput();

            if (workItemQuery != null && workItemQuery.WorkItemSource != null)
            {
                Boolean isResolved = workItemQuery.WorkItemSource.IsResolved;
                ProjectAreaWorkingCopy projectArea = workItemQuery.WorkItemSource.ProjectArea;
                Boolean hasAttributeColumns = false;
                Dictionary<String, List<SelectionListItem>> propertyToValueListMap = null;
                if (projectArea != null)
                {
                    hasAttributeColumns = !(AttributeFactory.DefaultInstance.GetAttributesList(projectArea)==null);
                    propertyToValueListMap = PresentationPropertiesMap.GetPropertyToValueListMap(projectArea);
                }
                 // All five conditions must hold; for example, a resolved source with attributes
                 // but a query still loading leaves the command disabled.
                 canExecute = control.IsResultListActive() && isResolved &&
                             hasAttributeColumns && propertyToValueListMap != null &&
                             !control.IsLoadingQueryResults();
            }
            e.CanExecute = canExecute;

        }

        public void ResetColumnsMenu()
        {
            // Clearing the flag makes the next execution rebuild both the items and the
            // visible-column set from the query current at that time.
            installedColumnMenu = false;
            control.GetToolBarPage().columnsMenu.Items.Clear();
        }
        
        private void RefreshColumns()
        {
            queryViewColumns = new Dictionary<string, QueryViewColumn>();

            IWorkItemQuery currentInput = control.GetCurrentInput();
            if (currentInput != null)
            {
                QueryView view = currentInput.View;
                if (view != null)
                {                    
                    List<QueryViewColumn> columns = view.Columns;
                    foreach (QueryViewColumn column in columns)
                    {
                        // If two view columns share an attribute identifier, the first one is
                        // kept.
                        if (!queryViewColumns.ContainsKey(column.AttributeIdentifier))
                        {
                            queryViewColumns.Add(column.AttributeIdentifier, column);
                        }
                    }
                    
                }
            }
        }

        private Boolean IsColumnVisible(String columnId)
        {
            if (queryViewColumns.ContainsKey(columnId))
            {
                return true;
            }
            return false;
        }

        private void ToggleColumn(String columnId)
        {
            bool isChecked;
            if(queryViewColumns.ContainsKey(columnId)) {
                queryViewColumns.Remove(columnId);
                isChecked = false;
            } else {
                queryViewColumns.Add(columnId, new QueryViewColumn(columnId, QueryViewColumnSortDirection.NONE, 0, -1, true));
                isChecked = true;
            }

            MenuItem menuItem = availableMenuItems[columnId];
            menuItem.IsChecked = isChecked;

            // Removing the last column re-adds summary through a nested toggle, so the view keeps
            // at least one column; that nested call writes the view and calls UpdateView before
            // this call does the same again.
            if (queryViewColumns.Count == 0)
            {
                ToggleColumn("summary");
            }


            IWorkItemQuery currentInput = control.GetCurrentInput();
            if (currentInput != null)
            {
                QueryView view = currentInput.View;
                // The whole visible set replaces the view's column list, so newly added columns
                // carry the settings given in the constructor call above.
                view.Columns = new List<QueryViewColumn>(queryViewColumns.Values);
                control.GetCurrentInput().View = view;
            }
            // Called even when there is no current input; the argument tells whether the column
            // was added (true) or removed (false).
            control.UpdateView(isChecked);
        }

        private Boolean ContributeColumnsMenuItems()
        {
            if (!installedColumnMenu)
            {
                installedColumnMenu = true;

                RefreshColumns();
                availableMenuItems = new Dictionary<string, MenuItem>();
                // Assumes a current input with a work item source, which CmdCanExecute_ColumnsMenu
                // checks before the command can run.
                ProjectAreaWorkingCopy projectArea = control.GetCurrentInput().WorkItemSource.ProjectArea;
                AttributeColumnFactory factory = new AttributeColumnFactory(projectArea);
                List<AttributeColumn> availableColumns = factory.GetColumns();
                        
                if (availableColumns != null)
                {
                    availableColumns.Sort(new AttributeColumnComparer());

                    foreach (AttributeColumn column in availableColumns)
                    {
                        Attribute attr = column.Attribute;
                        // The attribute with id all gets no menu item.
                        if (!attr.Id.Equals("all"))
                        {
                            MenuItem mi = new MenuItem();

                            mi.Header = attr.Label;
                            mi.Tag = attr;
                            mi.IsChecked = IsColumnVisible(attr.Id);

                            mi.Click += ColumnMenuItemClick;

                            control.GetToolBarPage().columnsMenu.Items.Add(mi);
                            if (!availableMenuItems.ContainsKey(attr.Id))
                            {
                                availableMenuItems.Add(attr.Id, mi);
                            }
                        }
                    }
                }
                else
                {
                    // With no columns the flag is reset, so the method returns false and the next
                    // execution retries the build.
                    installedColumnMenu = false;
                }
            }
            return installedColumnMenu;
        }
        
		private void ShowSubMenu()
        {
            control.GetToolBarPage().columnsMenu.IsSubmenuOpen = true;
        }
               
        private void ColumnMenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem menu = (MenuItem)sender;
            Attribute att = (Attribute)menu.Tag;
            String id = att.Id;

            ToggleColumn(id);            
        }
    }
}
