/*
 * Edits one dashboard section's name, refresh interval and chosen project areas. The constructor
 * copies the current values from the expander and the model into the text boxes, then builds a
 * tree whose root starts with a placeholder child. The PendingChildrenComputer, created once per
 * dialog, fills the root by calling PopulateProjectAreas, which makes one checkbox item per
 * connected project area. An item starts checked when the model's stored configuration matches it.
 * Checking or unchecking any item enables the action button. PerformAction writes the edited
 * values back to the expander and the model, then calls the base action.
 */
namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.dialogs;
    using com.ibm.team.foundation.ui.usercontrols.expander;
    using com.ibm.team.process.client.internalimpl;
    using com.ibm.team.process.common;
    using com.ibm.team.workitem.ui.resources;

    /// <summary>
    /// Interaction logic for ConfigureQuerySectionDialog.xaml
    /// </summary>
    public partial class ConfigureQuerySectionDialog : RTCDialog
    {
        /// <summary>
        /// Only PerformAction sets this, and only ever to true, so it stays true for the dialog's
        /// lifetime once any change is applied.
        /// </summary>
        internal bool IsDirty { get; private set; }
        private AbstractExpanderItem expander;
        private ExpressionSectionDataModel model;
        private TreeItem root;
        private PendingChildrenComputer pendingChildrenComputer;

        public ConfigureQuerySectionDialog(AbstractExpanderItem expander, ExpressionSectionDataModel model)
        {
            this.expander = expander;
            this.model = model;

            // Must run before buttonPanel and the text boxes are used, because InitializeComponent
            // creates those XAML elements.
            this.InitializeComponent();
            this.buttonPanel.SetActionHandler(this);

            // set up initial section name
            SectionNameTextBox.Text = expander.Name;

            RefreshIntervalTextBox.Text = model.RefreshInterval.ToString();

            this.Title = WorkItemUIResources.TeamDashboard_ConfigureSectionDialogTitle;
            this.RepaintTree();
        }

        private void OnCheckStateChanged(object sender, EventArgs e)
        {
            this.buttonPanel.EnableActionButton = true;
        }

        public override void PerformAction()
        {
            int refreshIntervalValue;
            // Text that is not a number, or is outside the int range, fails to parse and leaves
            // the interval unchanged. For example, "abc" and "99999999999" are both ignored, while
            // "-5" parses and is stored.
            var isValidValue = int.TryParse(RefreshIntervalTextBox.Text, out refreshIntervalValue);
            // IsDirty is set only when the interval or the section name really changes;
            // project-area updates below do not set it.
            if (isValidValue && refreshIntervalValue != this.model.RefreshInterval)
            {
                this.model.RefreshInterval = refreshIntervalValue;
                IsDirty = true;
            }
            // This is a plain string comparison, so clearing the box counts as a change to an
            // empty name.
            if (SectionNameTextBox.Text != this.expander.Name)
            {
                this.expander.Name = SectionNameTextBox.Text;
                IsDirty = true;
            }
            // The selection is pushed on every action, even when nothing was checked or unchecked.
            this.model.UpdateSelectedProjectAreas(this.GetCheckedElements());
            base.PerformAction();
        }

        #region Display project area selection

        /// <summary>
        /// The guards keep a single computer, a single Expanded handler and a single root node
        /// across repeated calls. Each call still empties the root and loads it again.
        /// </summary>
        private void RepaintTree()
        {
            // init pending computer
            if (this.pendingChildrenComputer == null)
            {
                this.pendingChildrenComputer = new PendingChildrenComputer(this.Dispatcher);
                this.pendingChildrenComputer.ChildrenProviders += this.PopulateProjectAreas;
                this.AddHandler(System.Windows.Controls.TreeViewItem.ExpandedEvent, new RoutedEventHandler(this.pendingChildrenComputer.OnNodeExpanded));
            }

            // set up root node
            if (this.root == null)
            {
                this.root = new TreeItem("Root", null, null, null); //$NON-NLS-1$
            }

            this.root.Clear();
            // The placeholder marks the root as having children that have not been resolved yet,
            // so the computer has something to replace.
            this.root.Add(new UnresolvedChildrenPlaceholderItem(this.root));

            TreeView_ProjectAreas.DataContext = this.root;

            this.pendingChildrenComputer.StartPendingChildrenComputation(this.root);
        }

        private List<TreeItem> PopulateProjectAreas(TreeItem parent, IProgressMonitor monitor)
        {
            var children = new List<TreeItem>();

            // The monitor gets 100 units but only reports 10 plus 70. Done in the finally block
            // closes it even when a later step throws.
            monitor = ProgressMonitorUtil.BeginWork(
                monitor,
                WorkItemUIResources.ProjectAreaSelection_CONNECTED_PROJECT_AREA,
                100);

            try
            {
                monitor.Worked(10);

                var workItemUriLight = WorkItemImagePool.GetImageUri("project-area-not-sel.gif", "Dialog/");

                // fix stored project areas as the project area ids maybe invalid in case of move/rename.
                var selectedPrjInputs = this.model.GetProjectAreaConfigInfo();

                var projectAreas = ProcessClient.DefaultInstance.GetConnectedProjectAreas();

                var updatedInputs = new List<ProjectAreaSectionInput>();

                // When there are no connected project areas (null or empty), an empty list is
                // returned and the tree shows no items.
                if (projectAreas != null && projectAreas.Count > 0)
                {
                    foreach (var prjArea in projectAreas)
                    {
                        var matches = false;
                        foreach (var selectedPrjInput in selectedPrjInputs)
                        {
                            // An item counts as a match only when both the item id and the
                            // repository id agree. A stored entry with the same item id from
                            // another repository does not check the box.
                            if (prjArea.DTO.ItemId == selectedPrjInput.ProjectAreaItemId && prjArea.Parent.RepositoryId == selectedPrjInput.RepositoryId)
                            {
                                matches = true;
                                updatedInputs.Add(selectedPrjInput);
                                break;
                            }
                        }

                        var theItem = new CheckboxTreeItem(prjArea.DTO.Name, workItemUriLight, parent, prjArea, matches);

                        // Any check change enables the action button so the selection can be
                        // saved.
                        // The event is static (one for all items): subscribed once.
                        CheckboxTreeItem.CheckStateChanged -= this.OnCheckStateChanged;
                        CheckboxTreeItem.CheckStateChanged += this.OnCheckStateChanged;

                        children.Add(theItem);
                    }
                }

                monitor.Worked(70);
            }
            finally
            {
                monitor.Done();
            }

            return children;
        }

        private List<ProjectAreaSectionInput> GetCheckedElements()
        {
            var checkedElements = new List<ProjectAreaSectionInput>();
            // This looks only at the root's direct children, skipping the placeholder and any item
            // that is not a CheckboxTreeItem.
            foreach (TreeItem node in this.root)
            {
                var checkedNode = node as CheckboxTreeItem;

                if (checkedNode == null)
                {
                    continue;
                }

                // IsChecked is a nullable bool and only false is skipped. Both true and null (the
                // indeterminate state) are collected.
                if ((checkedNode.IsChecked != true) && (checkedNode.IsChecked != null))
                {
                    continue;
                }

                // An item whose Handle is not a ProjectAreaWorkingCopy contributes nothing, even
                // when it is checked.
                var workingCopy = checkedNode.Handle as ProjectAreaWorkingCopy;
                if (workingCopy != null)
                {
                    checkedElements.Add(new ProjectAreaSectionInput { ProjectAreaItemId = workingCopy.DTO.ItemId, RepositoryId = workingCopy.Parent.RepositoryId });
                }
            }

            return checkedElements;
        }

        #endregion
    }
}
