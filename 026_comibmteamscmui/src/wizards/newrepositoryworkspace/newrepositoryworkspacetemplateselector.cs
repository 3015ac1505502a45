/*
 * Chooses the data template for each item of the new repository workspace tree. NewRepoWSTreeItem
 * items of stream, project area or component type get the template stored under the matching key,
 * looked up with TryFindResource from the container. Every other item gets CommonDataTemplate;
 * this covers null, objects that are not TreeItem, TreeItems that are not NewRepoWSTreeItem, and
 * other item types.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.filesystem.common.@internal;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.client;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.filesystem.common;

namespace com.ibm.team.scm.ui.wizards.newrepositoryworkspace
{
    public class NewRepositoryWorkspaceTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null && item is TreeItem)
            {
                var treeItem = item as NewRepoWSTreeItem;
                if (treeItem != null)
                {
                    switch (treeItem.Type)
                    {
                        case NewRepoWSTreeItemType.STREAM:
                            // Each lookup yields null when the key is missing or the resource is a
                            // DataTemplate that is not hierarchical; a resource of another type
                            // fails the DataTemplate cast.
                            return (DataTemplate)((FrameworkElement)container).TryFindResource("NewWSStreamDataTemplate") as HierarchicalDataTemplate;
                        
                        case NewRepoWSTreeItemType.PROJECTAREA:
                            return (DataTemplate)((FrameworkElement)container).TryFindResource("NewWSProjectAreaDataTemplate") as HierarchicalDataTemplate;

                        case NewRepoWSTreeItemType.COMPONENT:
                            return (DataTemplate)((FrameworkElement)container).TryFindResource("NewWSComponentDataTemplate") as HierarchicalDataTemplate;

                    }
                }
            }

            return (DataTemplate)((FrameworkElement)container).TryFindResource("CommonDataTemplate") as HierarchicalDataTemplate;
        }
    }
}
