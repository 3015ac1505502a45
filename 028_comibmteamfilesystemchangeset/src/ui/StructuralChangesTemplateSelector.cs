/*
 * Chooses a HierarchicalDataTemplate for each change set tree node by its ChangesetTreeItemType.
 * Templates are looked up by resource key through the static control held on ChangesetTreeItem, so
 * that control must be set before the tree renders. Nodes that are not ChangesetTreeItem
 * instances, or whose type has no case, get null, which leaves WPF to apply its default template.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace com.ibm.team.filesystem.changeset.ui
{
    public class StructuralChangesTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(Object node, DependencyObject container)
        {
            data.ChangesetTreeItem treeItem = node as data.ChangesetTreeItem;
            if (node != null)
            {
                if(treeItem != null)
                {
                    switch (treeItem.Type)
                    {
                        // All three folder kinds share one folder template.
                        case data.ChangesetTreeItemType.FOLDER:
                        case data.ChangesetTreeItemType.IN_FOLDER:
                        case data.ChangesetTreeItemType.OUT_FOLDER:
                            // FindResource throws if the key is missing, and the as cast yields
                            // null if the resource is not a HierarchicalDataTemplate.
                            return data.ChangesetTreeItem.control.FindResource("ChangesetFolderDataTemplate") as HierarchicalDataTemplate;
                        case data.ChangesetTreeItemType.FILE:
                            return data.ChangesetTreeItem.control.FindResource("ChangesetFileDataTemplate") as HierarchicalDataTemplate;
                        case data.ChangesetTreeItemType.SYMLINK:
                            return data.ChangesetTreeItem.control.FindResource("ChangesetSymLinkDataTemplate") as HierarchicalDataTemplate;
                        case data.ChangesetTreeItemType.COMPONENT:
                            return data.ChangesetTreeItem.control.FindResource("ComponentDataTemplate") as HierarchicalDataTemplate;
                        // Unresolved items and groups share a single template.
                        case data.ChangesetTreeItemType.UNRESOLVED:
                        case data.ChangesetTreeItemType.GROUP:
                            return data.ChangesetTreeItem.control.FindResource("UnresolvedOrGroupDataTemplate") as HierarchicalDataTemplate;
                    }
                }
            }

            return null;
        }
    }
}
