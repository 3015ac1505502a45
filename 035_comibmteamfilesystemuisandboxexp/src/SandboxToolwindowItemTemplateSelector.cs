/*
 * Picks the WPF template for each tree entry: sandbox-type SandboxTreeItem entries get the
 * SandboxDataTemplate resource, and everything else, null items included, falls back to
 * FileOrFolderDataTemplate, both looked up from the container.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.filesystem.ui.sandboxexplorer {
	public class SandboxToolwindowItemTemplateSelector : DataTemplateSelector {
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if(item != null && item is SandboxTreeItem) {
				SandboxTreeItem treeItem = item as SandboxTreeItem;
				if(treeItem.Type.Equals(SandboxTreeItemType.SANDBOX)) {
					return ((FrameworkElement)container).TryFindResource("SandboxDataTemplate") as HierarchicalDataTemplate;
				}
			}

			return ((FrameworkElement)container).TryFindResource("FileOrFolderDataTemplate") as HierarchicalDataTemplate;
		}
	}
}
