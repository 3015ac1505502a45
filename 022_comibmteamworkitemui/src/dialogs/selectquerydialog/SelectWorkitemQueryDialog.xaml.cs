/*
 * A dialog that hosts a query picker tree and, on confirm, turns the selected tree items into a
 * project area and a query DTO. The constructor chooses one of three picker kinds from the two
 * flags, places it in the grid and sends its double-click and Enter events to HandleUserAction,
 * which confirms only for query nodes. PerformAction reads either the single selection or the
 * whole selection list, fills ProjectArea and SelectedQuery (plus the two parallel lists in
 * multi-select mode), then hands off to the base dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.usercontrols;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.dialogs.selectquerydialog
{
    /// <summary>
    /// Interaction logic for SelectWorkitemQueryDialog.xaml
    /// </summary>
    public partial class SelectWorkitemQueryDialog : RTCDialog
    {
        /// <summary>
        /// Fixed at construction; PerformAction uses it to choose between the picker's single
        /// selected item and its full selection list.
        /// </summary>
        private bool multiSelect;

        public ProjectAreaWorkingCopy ProjectArea { get; private set; }

        public QueryDTO SelectedQuery { get; private set; }

        /// <summary>
        /// Kept parallel to SelectedQueryList: both are appended together in PerformAction, so
        /// index i of each comes from the same tree item.
        /// </summary>
        public List<ProjectAreaWorkingCopy> ProjectAreaList { get; private set; }

        public List<QueryDTO> SelectedQueryList { get; private set; }

        public AbstractQueryPickerRunningOnWorkItemsView Picker { get; private set; }

        public SelectWorkitemQueryDialog(bool allowMultiSelect, bool hideDynamicQueries)
        {
            InitializeComponent();
            multiSelect = allowMultiSelect;

            ProjectAreaList = new List<ProjectAreaWorkingCopy>();
            SelectedQueryList = new List<QueryDTO>();

            // hideDynamicQueries only has an effect with multi-select; the single-select picker is
            // created whatever its value.
            if (allowMultiSelect)
            {
                if (hideDynamicQueries)
                    Picker = new StaticQueryPickerWithMultiSelectRunningOnWorkItemsView();
                else
                    Picker = new QueryPickerWithMultiSelectRunningOnWorkItemsView();
        	}
        	else
        	{
                Picker = new QueryPickerRunningOnWorkItemsView();
        	}
            pickerGrid.Children.Add(Picker);
            buttonPanel.SetActionHandler(this);
            // These events go through HandleUserAction rather than straight to PerformAction, so
            // they only confirm when a query node is selected.
            Picker.QueryDoubleClicked += HandleUserAction;
            Picker.EnterPressedOnQuery += HandleUserAction;
        }

        public SelectWorkitemQueryDialog(bool allowMultiSelect) :
            this(allowMultiSelect, false)
        { }

        public SelectWorkitemQueryDialog() :
            this(false)
        { }

        /// <summary>
        /// Adapts PerformAction to the (sender, EventArgs) event-handler signature.
        /// </summary>
        private void PerformAction(object sender, EventArgs args)
        {
            PerformAction();
        }

        public override void PerformAction()
        {
            ProjectAreaWorkingCopy projectArea = null;
            QueryDTO queryDto = null;
            // In single-select mode, a tree item that is not a query yields nulls from
            // GetDetailsFromSelection, so both properties are set to null; an item of any other
            // class leaves them unchanged.
            if (!multiSelect)
            {
                TreeItem wItem = Picker.GetSelectedItem();
                if (wItem != null && wItem is WorkItemTreeViewItem)
                {
                    GetDetailsFromSelection(wItem as WorkItemTreeViewItem, out projectArea, out queryDto);
                    ProjectArea = projectArea;
                    SelectedQuery = queryDto;
                }

            }
            else
            {
                List<object> selectedItems = Picker.GetSelectedTreeItems();
                foreach (object selection in selectedItems)
                {
                    if (selection != null && selection is WorkItemTreeViewItem)
                    {
                        GetDetailsFromSelection(selection as WorkItemTreeViewItem, out projectArea, out queryDto);

                        // Pairs are kept only when both halves are non-null, so non-query items
                        // are skipped and the two lists stay the same length.
                        if (projectArea != null && queryDto != null)
                        {
                            ProjectAreaList.Add(projectArea);
                            SelectedQueryList.Add(queryDto);
                        }
                    }
                }
                // Example: three selected items, two of them queries, give lists of length 2, and
                // the single-value properties take the first kept pair; with no queries kept they
                // are not assigned.
                if (ProjectAreaList.Count > 0 && SelectedQueryList.Count > 0)
                {
                    ProjectArea = ProjectAreaList[0];
                    SelectedQuery = SelectedQueryList[0];
                }
            }
            // The base action runs whether or not anything usable was selected.
            base.PerformAction();
        }

        private void HandleUserAction(object sender, EventArgs e)
        {
            // this is here because perform action is disabled on projectarea
            TreeItem artifact = Picker.GetSelectedItem();
            if (artifact != null && artifact is WorkItemTreeViewItem)
            {
                WorkItemTreeViewItem workitemTreeViewItem = (WorkItemTreeViewItem)artifact;
                if (workitemTreeViewItem.Type == WorkItemTreeItemType.WORK_ITEM_QUERY)
                {
                    PerformAction();
                }
            }
            // Marking the routed event handled stops the double-click or Enter from bubbling to
            // parent elements, even when no query was selected.
            if (e is RoutedEventArgs)
            {
                (e as RoutedEventArgs).Handled = true;
            }
        }

        public override void CancelAction()
        {
            base.CancelAction();
        }

        /// <summary>
        /// Both outputs start as null, so any item that is not a query yields nulls; for a query
        /// the DTO is obtained by casting the item's Handle.
        /// </summary>
        private void GetDetailsFromSelection(WorkItemTreeViewItem selection, out ProjectAreaWorkingCopy projectarea, out QueryDTO queryDto)
        {
            projectarea = null;
            queryDto = null;
            if (selection != null && selection.Type == WorkItemTreeItemType.WORK_ITEM_QUERY)
            {
                projectarea = WorkItemTeamArtifactsMenuManager.GetProjectArea(selection);
                queryDto = (QueryDTO)selection.Handle;
            }
        }
    }
}
