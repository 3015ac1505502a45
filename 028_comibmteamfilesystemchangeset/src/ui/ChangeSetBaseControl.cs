using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.changeset.ui
{
    /// <summary>
    /// A page of the change set explorer: a tree built from the view's data provider, with the
    /// context menu of the changed items (open in compare editor, change access control, expand
    /// children). A double click or Enter on a file opens its change in the compare editor.
    /// </summary>
    public abstract class ChangeSetBaseControl : UserControl
    {
        private static readonly Uri TemplatesUri = new Uri("/com.ibm.team.filesystem.changeset;component/src/ui/ChangeSetTemplates.xaml", UriKind.Relative);

        protected readonly TreeView tree = new TreeView();
        private readonly OpenInCompareEditorHandler openInCompareEditorHandler;
        private readonly ChangeAccessControlHandler changeAccessControlHandler;
        private readonly ExpandChildrenHandler expandChildrenHandler;

        protected ChangeSetBaseControl(RawChangeSetDataProvider dataProvider)
        {
            DataProvider = dataProvider;
            RepositoryURL = dataProvider.RepositoryURL;
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = TemplatesUri });

            Style itemStyle = new Style(typeof(TreeViewItem));
            itemStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("Expanded") { Mode = BindingMode.TwoWay }));
            tree.ItemContainerStyle = itemStyle;
            tree.ItemsSource = CreateTree();
            tree.ContextMenu = new ContextMenu();
            tree.ContextMenuOpening += OnContextMenuOpening;
            tree.MouseDoubleClick += delegate(object sender, MouseButtonEventArgs e) { OpenSelectedInCompareEditor(e.OriginalSource as DependencyObject); };
            tree.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Enter)
                {
                    OpenSelectedInCompareEditor(e.OriginalSource as DependencyObject);
                }
            };
            Content = tree;

            openInCompareEditorHandler = new OpenInCompareEditorHandler(this);
            changeAccessControlHandler = new ChangeAccessControlHandler(this);
            expandChildrenHandler = new ExpandChildrenHandler(this);
            CommandBindings.Add(openInCompareEditorHandler.Binding);
            CommandBindings.Add(changeAccessControlHandler.Binding);
            CommandBindings.Add(expandChildrenHandler.Binding);
        }

        /// <summary>
        /// The id of the page, as the view's page switch and the handlers name it.
        /// </summary>
        public abstract string PageID { get; }

        public RawChangeSetDataProvider DataProvider { get; private set; }

        public string RepositoryURL { get; private set; }

        /// <summary>
        /// The roots of the page's tree, built from the data provider.
        /// </summary>
        protected abstract IList<ChangesetTreeItem> CreateTree();

        public ChangesetTreeItem GetSelectedItem()
        {
            return tree.SelectedItem as ChangesetTreeItem;
        }

        public List<ChangesetTreeItem> GetSelectedItems()
        {
            List<ChangesetTreeItem> items = new List<ChangesetTreeItem>();
            ChangesetTreeItem selected = GetSelectedItem();
            if (selected != null)
            {
                items.Add(selected);
            }
            return items;
        }

        /// <summary>
        /// Expands the item and everything below it; with collapse set, collapses them instead.
        /// </summary>
        public void ExpandChildren(ChangesetTreeItem item, bool collapse)
        {
            item.Expanded = !collapse;
            foreach (ChangesetTreeItem child in item)
            {
                ExpandChildren(child, collapse);
            }
        }

        /// <summary>
        /// Expands or collapses the whole tree.
        /// </summary>
        public void ExpandAll(bool expand)
        {
            foreach (ChangesetTreeItem root in (IEnumerable<ChangesetTreeItem>)tree.ItemsSource)
            {
                ExpandChildren(root, !expand);
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ChangesetTreeItem selected = GetSelectedItem();
            if (selected == null)
            {
                e.Handled = true;
                return;
            }
            ContributedMenuItem expand = new ContributedMenuItem
            {
                Command = expandChildrenHandler.Command,
                Header = expandChildrenHandler.ActionTitle,
                MenuGroup = MenuGroup.NAVIGATE_OPEN
            };
            expand.CommandBindings.Add(expandChildrenHandler.Binding);
            tree.ContextMenu.Items.Clear();
            ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(this, selected.Handle ?? selected),
                new[] { openInCompareEditorHandler.GetContributedMenuItem(), changeAccessControlHandler.GetContributedMenuItem(), expand },
                tree.ContextMenu);
        }

        private void OpenSelectedInCompareEditor(DependencyObject source)
        {
            if (CustomTreeView.FindParentTreeViewItem(source) != null)
            {
                openInCompareEditorHandler.ExecuteCommandExplicitly(this);
            }
        }
    }

    /// <summary>
    /// The changes page: component, change set, folder, changed item.
    /// </summary>
    public class ChangeSetChangesControl : ChangeSetBaseControl
    {
        public ChangeSetChangesControl(RawChangeSetDataProvider dataProvider)
            : base(dataProvider)
        {
            tree.ItemTemplate = (DataTemplate)FindResource("ChangesetDataTemplate");
        }

        public override string PageID
        {
            get { return ChangeSetConfigInput.CHANGESET; }
        }

        protected override IList<ChangesetTreeItem> CreateTree()
        {
            return DataProvider.CreateChangesTree();
        }
    }

    /// <summary>
    /// The structural page: component, folder, and the changes of all the change sets in it.
    /// </summary>
    public class StructuralChangesControl : ChangeSetBaseControl
    {
        public StructuralChangesControl(RawChangeSetDataProvider dataProvider)
            : base(dataProvider)
        {
            ChangesetTreeItem.control = this;
            tree.ItemTemplateSelector = new StructuralChangesTemplateSelector();
        }

        public override string PageID
        {
            get { return ChangeSetConfigInput.STRUCTURAL; }
        }

        protected override IList<ChangesetTreeItem> CreateTree()
        {
            return DataProvider.CreateStructuralTree();
        }
    }
}
