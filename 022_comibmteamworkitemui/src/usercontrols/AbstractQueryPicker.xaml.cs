/*
 * Shows the connected project areas as a tree in a WPF user control and reports which query item
 * is selected. The constructor first loads the XAML, then gets the tree view from a subclass hook.
 * If that hook throws, it uses a plain TreeView instead. The tree's data context is one root item
 * per connected project area, each built by a provider the subclass supplies. Node expansion goes
 * to a PendingChildrenComputer. Once the top-level containers exist, top-level TATreeItem entries
 * are expanded. OnSelectionChanged, which a subclass must wire, keeps the current selection.
 * Double-click and Enter raise their events only while that selection is non-null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.workitem.ui.projectareaselection;

namespace com.ibm.team.workitem.ui.usercontrols
{
    public abstract partial class AbstractQueryPicker : UserControl
    {
        #region Instance variables
        /// <summary>
        /// Receives the Expanded event of every node in the tree and is tied to this control's
        /// Dispatcher.
        /// </summary>
        private readonly PendingChildrenComputer pendingChildrenComputer;

        /// <summary>
        /// Set only by OnSelectionChanged and null until then; the double-click and Enter events
        /// check it.
        /// </summary>
        private TreeItem selectedItem;
        protected TreeView workItemTreeView;

        public event EventHandler QueryDoubleClicked;
        public event EventHandler EnterPressedOnQuery;
        #endregion

        #region Constructor
        public AbstractQueryPicker()
        {
            // This must come first, so that queriesGrid and the Resources read by GetResource
            // exist when the subclass builds its tree.
            InitializeComponent();

            try
            {
                // This abstract call runs before the subclass constructor body, so an override can
                // only use state that is already set.
                workItemTreeView = CreateWorkitemTreeView();
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Info, "Control should not have reached here. This means Query Picker not initialized properly. Going ahead with default to complete constructor: " +e);
                // The fallback tree has no selection handler wired here, so selectedItem stays
                // null and neither event is raised.
                workItemTreeView = new TreeView();
            }

            queriesGrid.Children.Add(workItemTreeView);
            SetCommandBindings();

            this.pendingChildrenComputer = new PendingChildrenComputer(this.Dispatcher);


            // Load the tree
            workItemTreeView.DataContext = GetAllProjectAreaItems();

            // Registered on the tree itself, so Expanded events bubbling up from nested
            // TreeViewItems are caught as well as top-level ones.
            workItemTreeView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(this.pendingChildrenComputer.OnNodeExpanded));
            workItemTreeView.MouseDoubleClick += new MouseButtonEventHandler(workItemTreeView_MouseDoubleClick);
            workItemTreeView.KeyDown += new KeyEventHandler(workItemTreeView_KeyDown);
            workItemTreeView.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
        }
        #endregion

        #region Abstract methods

        protected abstract TreeView CreateWorkitemTreeView();
        protected abstract WorkItemTreeViewDataProvider GetWorkitemDataProvider(ProjectAreaWorkingCopy projectArea);

        #endregion

        #region Public methods

        public virtual TreeItem GetSelectedItem()
        {
            return selectedItem;
        }

        public virtual List<Object> GetSelectedTreeItems()
        {
            // When nothing is selected, this list holds a single null rather than being empty.
            return new List<object>(new object[] { GetSelectedItem() });
        }
        #endregion

        #region Private methods

        protected object GetResource(object resourceKey)
        {
            // A missing key yields null instead of an exception, so callers must test the result.
            if (Resources != null && Resources.Contains(resourceKey))
                return Resources[resourceKey];
            return null;
        }

        private void SetCommandBindings()
        {
            CommandBindings.Add(new ShowWorkItemsBinding());
        }

        protected void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            TreeView treeView = (TreeView)e.Source;
            if (treeView != null)
            {
                TreeItem newTreeItem = (TreeItem)treeView.SelectedItem;
                // The field is overwritten on every change, and becomes null when the tree's
                // selection is cleared.
                selectedItem = newTreeItem;
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Earlier generator statuses are ignored, and only top-level Items are checked, so
            // nested TATreeItem nodes are not expanded here.
            if (workItemTreeView.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                foreach (Object o in workItemTreeView.Items)
                {
                    if (o is TATreeItem)
                    {
                        TreeViewItem treeViewItem = (TreeViewItem)workItemTreeView.ItemContainerGenerator.ContainerFromItem(o);
                        treeViewItem.IsExpanded = true;
                    }
                }
            }
        }

        private void workItemTreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (selectedItem != null)
            {
                QueryDoubleClicked(sender, e);
            }
        }

        private void workItemTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && selectedItem != null)
            {
                EnterPressedOnQuery(sender, e);
            }
        }

        protected TreeItems GetAllProjectAreaItems()
        {
            TreeItems tempTreeItems = new TreeItems();
            List<ProjectAreaWorkingCopy> projectAreas = ProjectAreaPicker.GetAllConnectedProjectAreas(false);
            // A null or empty list returns an empty TreeItems, which leaves the tree blank.
            if (null != projectAreas && projectAreas.Count > 0)
            {
                foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
                {
                    WorkItemTreeViewDataProvider workitemsDataProvider = GetWorkitemDataProvider(projectArea);
                    // Each provider adds exactly one root, of ProjectArea type, so the tree has
                    // one top-level node per project area.
                    TreeItem workItemTreeItem = workitemsDataProvider.GetRootItem(RootNodeType.ProjectArea);
                    tempTreeItems.Add(workItemTreeItem);
                }
            }

            return tempTreeItems;
        }

        #endregion
    }
}
