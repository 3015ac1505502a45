/*
 * Picks the WPF template for nodes in the process-area picker tree: team areas and project areas
 * get their own templates, and every other item gets a shared one. Templates are found with
 * TryFindResource on the container, so each key must be reachable from it, and a missing key gives
 * null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.repository.common;
using com.ibm.team.process.ui.usercontrols;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.process.ui.usercontrols.processareapicker
{
	public class ProcessAreaTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// A TreeItem that is not a ProcessAreaTreeItem, a null item, or an item of another
			// type all skip this branch and get the common template.
			if (item != null && item is TreeItem)
			{
				ProcessAreaTreeItem producer = item as ProcessAreaTreeItem;
				if (producer != null)
				{
					if (producer.Type.Equals(ProcessAreaTreeItemType.TEAMAREA))
					{
						// Using "as" means a resource stored under this key that is not a
						// HierarchicalDataTemplate also comes back as null.
						return ((FrameworkElement)container).TryFindResource("PAPickerTeamAreaDataTemplate") as HierarchicalDataTemplate;
					}
					if (producer.Type.Equals(ProcessAreaTreeItemType.PROJECTAREA))
					{
						return ((FrameworkElement)container).TryFindResource("PAPickerProjectAreaDataTemplate") as HierarchicalDataTemplate;
					}
				}
			}
			
			return ((FrameworkElement)container).TryFindResource("PACommonDataTemplate") as HierarchicalDataTemplate;
		}
	}

}
