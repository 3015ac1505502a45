/*
 * Picks the tree template by item type: EditorLinksTreeItem objects get
 * "LinksTreeItemDataTemplate", and everything else, including null, gets
 * "LinksTreeRootDataTemplate".
 */
using com.ibm.team.workitem.ui.editors.data;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.utils
{
    /// <summary>
    ///  Selects the data template based on the given object type.
    /// </summary>
    public class EditorLinksTreeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null && item is EditorLinksTreeItem)
            {
                // Resources are looked up from the container, so the container must be a
                // FrameworkElement.
                return ((FrameworkElement)container).TryFindResource("LinksTreeItemDataTemplate") as HierarchicalDataTemplate;
            }
            else
            {
                return ((FrameworkElement)container).TryFindResource("LinksTreeRootDataTemplate") as HierarchicalDataTemplate;
            }
        }
    }
}
