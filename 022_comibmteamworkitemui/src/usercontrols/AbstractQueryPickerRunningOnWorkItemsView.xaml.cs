/*
 * Shows a tree of saved queries, with one root per connected project area, and tracks which tree
 * item is selected so callers can read it or react to a double-click or Enter. The constructor
 * asks the subclass for the tree view, adds it to the XAML grid and sets the list of roots as its
 * DataContext. It then wires the expansion, mouse, key and container-generation handlers.
 * Subclasses supply the tree, which binds its items to that DataContext, and the data provider
 * that builds each project area's root. The selection field is written only by OnSelectionChanged,
 * which subclasses attach to their tree.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.projectareaselection;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.workitem.ui.usercontrols
{
    public abstract partial class AbstractQueryPickerRunningOnWorkItemsView : UserControl
    {
        /// <summary>
        /// Receives every TreeViewItem expansion routed up from the tree and is built with this
        /// control's Dispatcher.
        /// </summary>
        private readonly PendingChildrenComputer pendingChildrenComputer;
        /// <summary>
        /// Last item reported by OnSelectionChanged; it is null until something is selected, and
        /// both query events fire only when it is set.
        /// </summary>
        private TreeItem selectedItem;
        /// <summary>
        /// Set once in the constructor, either to the subclass's tree or to a plain TreeView
        /// fallback.
        /// </summary>
        protected TreeView workItemTreeView;

        public event EventHandler QueryDoubleClicked;
        public event EventHandler EnterPressedOnQuery;
        
        /// <summary>
        /// Called from the base constructor before any derived constructor body runs, so overrides
        /// must not depend on state that a derived constructor sets.
        /// </summary>
        protected abstract TreeView CreateWorkitemTreeView();
        /// <summary>
        /// Called once per connected project area by GetAllProjectAreaItems, which first runs
        /// during construction.
        /// </summary>
        protected abstract WorkItemTreeViewDataProvider GetWorkitemDataProvider(ProjectAreaWorkingCopy projectArea);

        public AbstractQueryPickerRunningOnWorkItemsView()
        {
            // InitializeComponent must run first so the XAML resources and queriesGrid exist
            // before the subclass looks up its template and the tree is added to the grid.
            InitializeComponent();
            try
            {
                workItemTreeView = CreateWorkitemTreeView();
                
            }
            catch (Exception e)
            {
                // A failure while creating the tree is logged and replaced by an empty TreeView so
                // the constructor can finish; that fallback has no selection handler and no item
                // template.
                RTCTrace.Msg(TraceLevel.Info, "Control should not have reached here. This means Query Picker not initialized properly. Going ahead with default to complete constructor: " + e);
                workItemTreeView = new TreeView();
            }
            queriesGrid.Children.Add(workItemTreeView);
            SetCommandBindings();
            pendingChildrenComputer = new PendingChildrenComputer(this.Dispatcher);
            // The subclass trees bind ItemsSource with a path-less Binding, so this root list
            // itself becomes their item source.
            workItemTreeView.DataContext = GetAllProjectAreaItems();
            // Registered on the tree, so expansions of nodes at any depth bubble up to the
            // computer.
            workItemTreeView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(pendingChildrenComputer.OnNodeExpanded));
            workItemTreeView.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(workItemTreeView_MouseDoubleClick);
            workItemTreeView.KeyDown += new System.Windows.Input.KeyEventHandler(workItemTreeView_KeyDown);
            workItemTreeView.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
        }

        public virtual TreeItem GetSelectedItem()
        {
            return selectedItem;
        }

        public virtual List<Object> GetSelectedTreeItems()
        {
            // Always holds exactly one element, which is null when nothing is selected.
            return new List<Object>() { GetSelectedItem() };
        }

        protected virtual void SetCommandBindings()
        {
            this.CommandBindings.Add(new ShowWorkItemsBinding());
        }

        protected object GetResource(Object resourceKey)
        {
            // Returns null when the key is missing, and callers then keep their defaults.
            if (this.Resources != null && this.Resources.Contains(resourceKey))
            {
                return this.Resources[resourceKey];
            }
            return null;
        }

        protected void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            TreeView tree = (TreeView)e.Source;
            if (tree != null)
            {
                // SelectedItem must be a TreeItem or null; any other type makes this cast throw.
                TreeItem element = (TreeItem)tree.SelectedItem;
                selectedItem = element;
            }
        }

        protected TreeItems GetAllProjectAreaItems()
        {
            TreeItems items = new TreeItems();
            // A null or empty list yields an empty TreeItems, so the tree shows no roots.
            List<ProjectAreaWorkingCopy> projectAreaList = ProjectAreaPicker.GetAllConnectedProjectAreas(false);
            if (projectAreaList != null && projectAreaList.Count > 0)
            {
                foreach (ProjectAreaWorkingCopy projectArea in projectAreaList)
                {
                    WorkItemTreeViewDataProvider dataProvider = GetWorkitemDataProvider(projectArea);
                    // Each project area contributes one ALL_QUERIES root, in the order the list
                    // returns them.
                    TreeItem root = dataProvider.GetRootItem(RootNodeType.ALL_QUERIES);
                    items.Add(root);
                }
            }
            return items;
        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Runs on every generator status change, but acts only after the containers exist,
            // because ContainerFromItem finds nothing before then.
            if (workItemTreeView.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                foreach (object item in workItemTreeView.Items)
                {
                    // Only top-level TATreeItem entries are expanded; nested items are not visited
                    // here.
                    if (item is TATreeItem)
                    {
                        TreeViewItem tvi = (TreeViewItem)workItemTreeView.ItemContainerGenerator.ContainerFromItem(item);
                        tvi.IsExpanded = true;                        
                    }
                }
            }
        }

        void workItemTreeView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (selectedItem != null)
            {
                QueryDoubleClicked(sender, e);
            }
        }

        void workItemTreeView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only the Return key counts, and only while an item is selected.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (selectedItem != null)
                {
                    EnterPressedOnQuery(sender, e);
                }
            }
        }
    }
}
