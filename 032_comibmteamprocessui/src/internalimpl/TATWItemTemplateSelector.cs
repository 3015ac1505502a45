/*
 * Picks a tree node's display template by the item's runtime kind and, for TATreeItem, by its Type
 * value. Each template is looked up by resource key from the container, so the keys must be
 * defined in a resource scope the container can reach. A kind or type that has no entry of its own
 * falls back to CommonDataTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.process.ui.internalimpl
{
    public class TATWItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            // The Type checks run in order and the first match wins; a TATreeItem whose Type
            // matches none of them gets the common template, not the feed or history ones below.
            if (item != null && item is TATreeItem)
            {
                TATreeItem taItem = item as TATreeItem;
                if (taItem.Type.Equals(TATreeItemType.REPOSITORY_CONNECTIONS_ROOT))
                {
                    // TryFindResource returns null for a missing key, and the "as" cast also
                    // yields null if the resource is not a HierarchicalDataTemplate; either way no
                    // template is returned. The cast of container throws if it is not a
                    // FrameworkElement.
                    return ((FrameworkElement)container).TryFindResource("ConnectionDataTemplate") as HierarchicalDataTemplate;
                }
                if (taItem.Type.Equals(TATreeItemType.REPOSITORY_CONNECTIONS_OBJECT))
                {
                    return ((FrameworkElement)container).TryFindResource("ConnectionObjectDataTemplate") as HierarchicalDataTemplate;
                }
                if (taItem.Type.Equals(TATreeItemType.PROJECT_AREA))
                {
                    return ((FrameworkElement)container).TryFindResource("ProjectAreaDataTemplate") as HierarchicalDataTemplate;
                }
                if (taItem.Type.Equals(TATreeItemType.MY_TEAM_AREA_ROOT))
                {
                    return ((FrameworkElement)container).TryFindResource("TeamAreaDataTemplate") as HierarchicalDataTemplate;
                }
                if (taItem.Type.Equals(TATreeItemType.FAVOURITES))
                {
                    return ((FrameworkElement)container).TryFindResource("FavouritesDataTemplate") as HierarchicalDataTemplate;
                }
                if (taItem.Type.Equals(TATreeItemType.FEEDS_ROOT))
                {
                    return ((FrameworkElement)container).TryFindResource("FeedsDataTemplate") as HierarchicalDataTemplate;
                }
                if (taItem.Type.Equals(TATreeItemType.FEEDS_OBJECT))
                {
                    return ((FrameworkElement)container).TryFindResource("FeedsObjectDataTemplate") as HierarchicalDataTemplate;
                }
                return ((FrameworkElement)container).TryFindResource("CommonDataTemplate") as HierarchicalDataTemplate;
            }
            // Feed items reuse the same template as a FEEDS_OBJECT tree item, so changing that
            // resource affects both.
            if (item != null && item is feeds.IFeedTreeItem)
            {
                return ((FrameworkElement)container).TryFindResource("FeedsObjectDataTemplate") as HierarchicalDataTemplate;
            }
            if (item != null && item is web.IWorkItemHistoryTreeItem)
            {
                return ((FrameworkElement)container).TryFindResource("WorkItemHistoryObjectDataTemplate") as HierarchicalDataTemplate;
            }
            return ((FrameworkElement)container).TryFindResource("CommonDataTemplate") as HierarchicalDataTemplate;
        }
    }
}
