/*
 * Shows the connected project areas as a checkbox tree and records which ones the user checked.
 * Building the tree starts from the constructor: RepaintTree resets a root item and asks a
 * PendingChildrenComputer to fill it, using PopulateProjectAreas as its children provider. Check
 * changes, added children and the select/deselect buttons all lead back to
 * UpdateSelectionInformation, which recounts checked items to enable or disable the deselect
 * button. The chosen areas are captured only when PerformAction runs, so GetSelectedProjectAreas
 * returns an empty list until the action has been performed.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.resources;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    /// <summary>
    /// Interaction logic for ProjectAreasConfigurationDialog.xaml
    /// </summary>
    public partial class ProjectAreasConfigurationDialog : RTCDialog
    {
        /// <summary>
        /// The project areas offered for selection, kept as the list passed in rather than a copy;
        /// PopulateProjectAreas builds one checkbox item per entry.
        /// </summary>
        private readonly List<ProjectAreaWorkingCopy> connectedProjectAreaList;
        /// <summary>
        /// Holds the result of the last PerformAction; empty until then.
        /// </summary>
        private List<ProjectAreaWorkingCopy> selectedProjectAreaList = new List<ProjectAreaWorkingCopy>();
        /// <summary>
        /// Created once and then reused: RepaintTree clears it instead of replacing it, so the
        /// TreeView's DataContext keeps pointing at the same root.
        /// </summary>
        private TreeItem root = null;
        
        private PendingChildrenComputer pendingChildrenComputer = null;

        public ProjectAreasConfigurationDialog(List<ProjectAreaWorkingCopy> inputList)
        {
            // The buttonPanel and TreeView fields come from the XAML, so InitializeComponent must
            // run before they are used below.
            InitializeComponent();
            this.connectedProjectAreaList = inputList;
            buttonPanel.SetActionHandler(this);
            RepaintTree();
            UpdateSelectionInformation();
        }

        public override void PerformAction()
        {
            // This clears the list returned earlier in place, so a caller still holding that list
            // sees it emptied before the new list replaces the field.
            selectedProjectAreaList.Clear();
            selectedProjectAreaList = GetCheckedElements();
            base.PerformAction();
        }

        /// <summary>
        /// Gets the selected project areas
        /// </summary>
        /// <returns>the selected project areas</returns>
        public List<ProjectAreaWorkingCopy> GetSelectedProjectAreas()
        {
            return selectedProjectAreaList;
        }

        /// <summary>
        /// Callback when check state of some element changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnCheckStateChanged(object sender, EventArgs e)
        {
            // Queued at Background priority instead of called directly, so the recount runs after
            // the work already queued for the current change.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(UpdateSelectionInformation));
            // Any check change counts as an edit, so the action button is enabled even if the
            // selection ends up as it was.
            buttonPanel.EnableActionButton = true;
        }

        /// <summary>
        /// Returns true if others should be configured with same selection
        /// </summary>
        public bool ApplyConfigurations { get; private set; }

        private void RepaintTree()
        {
            // The computer and its handlers are set up only on the first repaint, so repeated
            // repaints do not subscribe the same handlers twice.
            if (pendingChildrenComputer == null)
            {
                pendingChildrenComputer = new PendingChildrenComputer(Dispatcher);
                pendingChildrenComputer.ChildrenProviders += new PendingChildrenComputer.GetChildrenInBackground(PopulateProjectAreas);
                pendingChildrenComputer.ChildrenAdded += ProjectAreasAdded;
                // Expanding any TreeViewItem in this dialog is routed to the computer, which can
                // then resolve that node's pending children.
                AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(pendingChildrenComputer.OnNodeExpanded));
            }

            if (root == null)
            {
                root = new TreeItem("Root", null, null, null);
            }
            // Clearing and adding the placeholder happen before the computation starts, so the
            // root never keeps stale project-area items from an earlier fill.
            root.Clear();
            root.Add(new UnresolvedChildrenPlaceholderItem(root));

            TreeView_ProjectAreas.DataContext = root;
            pendingChildrenComputer.StartPendingChildrenComputation(root);
        }

        private List<TreeItem> PopulateProjectAreas(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> childrenList = new List<TreeItem>();
            // The monitor is given 100 units, of which this method reports 10 up front and 70
            // after the loop. Done in the finally block closes the monitor even if building an
            // item throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.ProjectAreaSelection_CONNECTED_PROJECT_AREA, 100);
            try
            {
                monitor.Worked(10);
                Uri uri = WorkItemImagePool.GetImageUri("project-area-not-sel.gif", "Dialog/");
                foreach (ProjectAreaWorkingCopy workingCopy in connectedProjectAreaList)
                {
                    // Every item starts unchecked and carries its working copy, which
                    // GetCheckedElements later reads back as the handle.
                    CheckboxTreeItem item = new CheckboxTreeItem(workingCopy.DTO.Name, uri, parent, workingCopy, false, null);
                    // The event is static (one for all items): subscribed once.
                    CheckboxTreeItem.CheckStateChanged -= OnCheckStateChanged;
                    CheckboxTreeItem.CheckStateChanged += OnCheckStateChanged;
                    childrenList.Add(item);
                }
                monitor.Worked(70);
            }
            finally
            {
                monitor.Done();
            }
            return childrenList;
        }

        private void ProjectAreasAdded(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(UpdateSelectionInformation));
        }

        private void UpdateSelectionInformation()
        {
            // For example, with two of five areas checked the count is 2 and Deselect All is
            // enabled; with none checked it is disabled.
            int checkedItemCount = GetCheckedElements().Count;
            Button_DeSelectAll.IsEnabled = checkedItemCount > 0;
        }

        private List<ProjectAreaWorkingCopy> GetCheckedElements()
        {
            List<ProjectAreaWorkingCopy> checkedProjectAreas = new List<ProjectAreaWorkingCopy>();
            // Only the root's direct children are examined, which matches PopulateProjectAreas
            // adding the project areas as a flat list.
            foreach (TreeItem treeItem in root)
            {
                CheckboxTreeItem item = treeItem as CheckboxTreeItem;
                if (item != null)
                {
                    // A null IsChecked (the indeterminate state) counts as checked here, together
                    // with true.
                    if (item.IsChecked.GetValueOrDefault() || !item.IsChecked.HasValue)
                    {
                        ProjectAreaWorkingCopy workingCopy = item.Handle as ProjectAreaWorkingCopy;
                        checkedProjectAreas.Add(workingCopy);
                    }
                }
            }
            return checkedProjectAreas;
        }

        #region Event handling

        private void ApplyOthersCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ApplyConfigurations = true;
            buttonPanel.EnableActionButton = true;
        }

        private void ApplyOthersCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ApplyConfigurations = false;
            buttonPanel.EnableActionButton = true;
        }

        private void selectAll_Click(object sender, RoutedEventArgs e)
        {
            CheckAllItems(true);
        }

        private void unselectAll_Click(object sender, RoutedEventArgs e)
        {
            CheckAllItems(false);
        }

        private void CheckAllItems(bool check)
        {
            // Every item is cleared recursively first. For select-all, only the top-level items
            // are then checked, through the IsChecked setter rather than SetCheckedState.
            UncheckAllItems(root);
            if (check)
            {
                foreach (TreeItem treeItem in root)
                {
                    CheckboxTreeItem item = treeItem as CheckboxTreeItem;
                    if (item != null)
                    {
                        item.IsChecked = true;
                    }
                }
            }
            UpdateSelectionInformation();
        }

        private void UncheckAllItems(TreeItem parent)
        {
            foreach (TreeItem treeItem in parent)
            {
                CheckboxTreeItem item = treeItem as CheckboxTreeItem;
                if (item != null)
                {
                    item.SetCheckedState(false);
                    UncheckAllItems(item);
                }
            }
        }
        #endregion
    }
}
