using System.Windows;
using System.Windows.Input;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Delete in the links tree of the work item editor removes the selected links (as the
    /// Remove button does).
    /// </summary>
    public class CreateRemoveWorkItemLinkBinding : CommandBinding
    {
        public CreateRemoveWorkItemLinkBinding()
        {
            Command = ApplicationCommands.Delete;
            CanExecute += OnCanExecute;
            Executed += OnExecuted;
        }

        private static void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            EditorLinksAttributeWidget widget = sender as EditorLinksAttributeWidget;
            e.CanExecute = widget != null && widget.HasSelectedLinks();
        }

        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            EditorLinksAttributeWidget widget = sender as EditorLinksAttributeWidget;
            if (widget != null)
            {
                widget.RemoveSelectedLinks(e);
            }
            e.Handled = true;
        }
    }

    public partial class EditorLinksAttributeWidget
    {
        /// <summary>True when links (not only group headers) are selected.</summary>
        internal bool HasSelectedLinks()
        {
            foreach (object item in LinksTreeView.GetSelectedItems() ?? new System.Collections.Generic.List<object>())
            {
                if (item is data.EditorLinksTreeItem)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Removes the selected links, as the Remove button does.</summary>
        internal void RemoveSelectedLinks(RoutedEventArgs e)
        {
            LinksRemoveButton_Click(this, e);
        }
    }
}
